/*
 * Holds the cash register settings for the plugin. Six public static setting templates define the
 * fields the front shows, and GetDefaultDeviceSettings bundles them with the payment types and tax
 * items. The typed properties look up current values by name in whichever DeviceSettings was last
 * passed to Update; until then they read the defaults built in the constructor. Update and
 * UpdateDeviceId replace their value outright and log when they start and finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.ETimsFiscalPlugin.Enums;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Resources;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Project;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.CashRegisterFactories
{
    internal sealed class PluginCashRegisterSettings : IPluginCashRegisterSettings
    {
        private readonly ILog _log;

        public PluginCashRegisterSettings(IPluginContextWrapper pluginContext)
        {
            // Runs before _log is assigned, which works because GetDefaultDeviceSettings and its
            // helpers never use the log.
            DeviceSettings = GetDefaultDeviceSettings();
            _log = pluginContext.Log;
        }

        /// <summary>
        /// Each template's Name is the nameof of its matching property, and GetSetting finds values
        /// by that name, so renaming a property changes the key.
        /// </summary>
        public static readonly DeviceStringSetting DefaultUrlSetting =
            new DeviceStringSetting()
            {
                Name = nameof(UrlSetting),
                Label = Language.URL,
                Value = "",
                MaxLength = 50
            };
        
        public static readonly DeviceStringSetting DefaultTinSetting =
            new DeviceStringSetting()
            {
                Name = nameof(TinSetting),
                Label = Language.Tin,
                Value = "",
                MaxLength = 50
            };
        
        public static readonly DeviceStringSetting DefaultBhfIDSetting =
            new DeviceStringSetting()
            {
                Name = nameof(BhfIDSetting),
                Label = Language.BhfIDSetting,
                Value = "",
                MaxLength = 50
            };
        
        public static readonly DeviceStringSetting DefaultDvcSrlNoSetting =
            new DeviceStringSetting()
            {
                Name = nameof(DvcSrlNoSetting),
                Label = Language.DvcSrlNoSetting,
                Value = "",
                MaxLength = 50
            };
        
        /// <summary>
        /// The only numeric setting, an integer with a default of 1.
        /// </summary>
        public static readonly DeviceNumberSetting DefaultInvoiceNoStartSetting =
            new DeviceNumberSetting()
            {
                Name = nameof(InvoiceNoStartSetting),
                Label = Language.InvoiceNoStartSetting,
                SettingKind = DeviceNumberSettingKind.Integer,
                Value = 1
            };

        public static readonly DeviceStringSetting DefaultItemClassCodeSetting =
            new DeviceStringSetting()
            {
                Name = nameof(ItemClassCodeSetting),
                Label = Language.ItemClassCodeSetting,
                Value = "",
                MaxLength = 50
            };

        public DeviceSettings DeviceSettings { get; private set; }
        public Guid DeviceId { get; private set; }
        
        /// <summary>
        /// Replaces the whole settings object rather than merging, so any setting missing from the
        /// new object makes its property return null.
        /// </summary>
        public void Update(DeviceSettings settings)
        {
            _log.StartMethod("settings is", settings);
            DeviceSettings = settings;
            _log.FinishMethod();
        }

        public void UpdateDeviceId(Guid newDeviceId)
        {
            _log.StartMethod("newDeviceId is", newDeviceId);
            DeviceId = newDeviceId;
            _log.FinishMethod();
        }

        /// <summary>
        /// Returns the default device settings.
        /// </summary>
        public CashRegisterSettings GetDefaultDeviceSettings()
        {
            // Gathers the templates by reflection over every public static field of this class, so
            // a new public static field that is not a DeviceSetting would make the cast throw.
            return new CashRegisterSettings()
            {
                FactoryCode = GlobalConst.NamePlugin,
                Description = GlobalConst.NamePlugin,
                FriendlyName = GlobalConst.NamePlugin,
                Settings = typeof(PluginCashRegisterSettings)
                    .GetFields(BindingFlags.Public | BindingFlags.Static)
                    .Select(info => (DeviceSetting) info.GetValue(null))
                    .ToList(),
                FiscalRegisterPaymentTypes = GetPaymentTypes(),
                FiscalRegisterTaxItems = GetTaxes()
            };
        }

        public DeviceStringSetting UrlSetting =>
            GetSetting<DeviceStringSetting>(nameof(UrlSetting));
        
        public DeviceStringSetting TinSetting =>
            GetSetting<DeviceStringSetting>(nameof(TinSetting));
        
        public DeviceStringSetting BhfIDSetting =>
            GetSetting<DeviceStringSetting>(nameof(BhfIDSetting));
        
        public DeviceStringSetting DvcSrlNoSetting =>
            GetSetting<DeviceStringSetting>(nameof(DvcSrlNoSetting));
        
        public DeviceNumberSetting InvoiceNoStartSetting =>
            GetSetting<DeviceNumberSetting>(nameof(InvoiceNoStartSetting));
        
        public DeviceStringSetting ItemClassCodeSetting =>
            GetSetting<DeviceStringSetting>(nameof(ItemClassCodeSetting));

        /// <summary>
        /// Builds one payment type per PaymentTypeCode name. Id is the member's integer value as
        /// text, and Name is the localized resource string, falling back to the member name.
        /// </summary>
        private List<FiscalRegisterPaymentType> GetPaymentTypes()
        {
            var paymentTypes = new List<FiscalRegisterPaymentType>();

            foreach (var uType in Enum.GetNames(typeof(PaymentTypeCode)))
            {
                // The name comes from the same enum, so parsing it always succeeds and the result
                // is not checked.
                Enum.TryParse<PaymentTypeCode>(uType, out var typeCode);
                var uTypeName = Language.ResourceManager.GetString(typeCode.ToString(), System.Globalization.CultureInfo.CurrentUICulture) ?? typeCode.ToString();
                // Because of the fallback above, this is reached only when a resource string
                // exists but is empty.
                if (string.IsNullOrEmpty(uTypeName))
                {
                    throw new NullReferenceException($"Payment name for {typeCode} is null or empty.");
                }
                paymentTypes.Add(new FiscalRegisterPaymentType
                {
                    Id = ((int)typeCode).ToString(),
                    Name = uTypeName
                });
            }

            return paymentTypes;
        }

        /// <summary>
        /// Five fixed tax items with codes A to E. Every entry passes the same true, false and 0
        /// arguments, so only the code and the label differ.
        /// </summary>
        private List<FiscalRegisterTaxItem> GetTaxes()
        {
            return new List<FiscalRegisterTaxItem>
            {
                new FiscalRegisterTaxItem(
                    "A",
                    true,
                    false,
                    0,
                    "А - Exempt"),
                
                new FiscalRegisterTaxItem(
                    "B",
                    true,
                    false,
                    0,
                    "B-16%"),
                
                new FiscalRegisterTaxItem(
                    "C",
                    true,
                    false,
                    0,
                    "C-0$"),
                
                new FiscalRegisterTaxItem(
                    "D",
                    true,
                    false,
                    0, 
                    "D - Non Vat"),
                
                new FiscalRegisterTaxItem(
                    "E",
                    true,
                    false,
                    0,
                    "E-8%")
            };
        }

        /// <summary>
        /// Returns null when no setting has the name. The cast throws InvalidCastException if the
        /// stored setting is of another type, and a null DeviceSettings or Settings list also
        /// throws.
        /// </summary>
        private T GetSetting<T>(string name) where T : DeviceSetting => (T) DeviceSettings.Settings.FirstOrDefault(setting => setting.Name == name);
    }
}
