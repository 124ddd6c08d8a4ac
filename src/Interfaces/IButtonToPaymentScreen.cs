/*
 * Contract for an action keyed by an order id.
 */
using System;

namespace Resto.Front.Api.ETimsFiscalPlugin.Interfaces
{
    internal interface IButtonToPaymentScreen
    {
        void CustomerPinButton(Guid orderId);
    }
}
