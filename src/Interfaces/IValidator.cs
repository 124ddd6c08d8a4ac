/*
 * Contract for a configuration check that returns validity and an error text through an out
 * parameter.
 */
namespace Resto.Front.Api.ETimsFiscalPlugin.Interfaces
{
    internal interface IValidator
    {
        bool IsValidConfig(out string error);
    }
}
