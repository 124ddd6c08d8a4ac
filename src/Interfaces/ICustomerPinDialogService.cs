/*
 * Contract for a dialog service that takes a PIN and a customer name and returns CustomerPinData.
 */
using Resto.Front.Api.ETimsFiscalPlugin.Models;

namespace Resto.Front.Api.ETimsFiscalPlugin.Interfaces
{
    internal interface ICustomerPinDialogService
    {
        CustomerPinData Show(string customerPin, string customerName);
    }
}
