/*
 * Contract with a single call that sends new sale items and returns a string result.
 */
namespace Resto.Front.Api.ETimsFiscalPlugin.Interfaces
{
    internal interface ISalesItemManager
    {
        string SendNewSaleItems();
    }
}
