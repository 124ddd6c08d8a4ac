/*
 * Contract for keeping customer PIN data per order id and reading it back by the same id.
 */
using System;
using Resto.Front.Api.ETimsFiscalPlugin.Models;

namespace Resto.Front.Api.ETimsFiscalPlugin.Interfaces
{
    internal interface ICustomerPinDataMemoryCache
    {
        void Add(Guid orderId, CustomerPinData customerPinData);
        CustomerPinData GetCustomerPinData(Guid orderId);
    }
}
