using System.Configuration;

namespace Resto.Front.Api.ETimsFiscalPlugin.Properties
{
    /// <summary>
    /// The plugin's credentials, read from the applicationSettings section of the plugin's .config,
    /// where EncryptConfig keeps them encrypted.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string UserName => (string)this[nameof(UserName)];

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string Password => (string)this[nameof(Password)];
    }
}
