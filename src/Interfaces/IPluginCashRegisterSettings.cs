/*
 * Contract exposing the cash register's device setting objects, its device id and its default
 * settings, with methods that take new DeviceSettings or a new device id.
 */
using System;
using Resto.Front.Api.Data.Device.Settings;

namespace Resto.Front.Api.ETimsFiscalPlugin.Interfaces
{
    internal interface IPluginCashRegisterSettings
    {
        DeviceStringSetting UrlSetting { get; }
        DeviceStringSetting TinSetting { get; }
        DeviceStringSetting BhfIDSetting { get; }
        DeviceStringSetting DvcSrlNoSetting { get; }
        DeviceNumberSetting InvoiceNoStartSetting { get; }
        DeviceSettings DeviceSettings { get; }
        DeviceStringSetting ItemClassCodeSetting { get; }

        Guid DeviceId { get; }
        CashRegisterSettings GetDefaultDeviceSettings();
        void Update(DeviceSettings settings);
        void UpdateDeviceId(Guid newDeviceId);
    }
}
