/*
 * Read-only user name and password for the settings.
 */
namespace Resto.Front.Api.ETimsFiscalPlugin.Interfaces
{
    internal interface ISettingsService
    {
        string UserName { get; }
        string Password { get;  }
    }
}
