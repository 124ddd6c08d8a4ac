/*
 * Contract for a dialog that returns an order number as text.
 */
namespace Resto.Front.Api.ETimsFiscalPlugin.Interfaces
{
    internal interface IOrderNumberDialogService
    {
        string Show();
    }
}
