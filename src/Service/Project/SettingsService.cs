/*
 * Returns the stored user name and password from application settings; ETimsFiscalHttpClient
 * decrypts both before building its Basic authorization header.
 */
using Resto.Front.Api.ETimsFiscalPlugin.Attributes;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Properties;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Project
{
    internal class SettingsService : ISettingsService
    {
        [Encryption]
        public string UserName => Settings.Default.UserName;

        [Encryption]
        public string Password => Settings.Default.Password;
    }
}
