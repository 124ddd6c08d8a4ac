/*
 * Factory through which the front makes cash register instances for this plugin, reporting the
 * plugin name as both its code and its description. On each Create it writes the device id and
 * settings into the shared plugin settings object, then builds the register through the service
 * provider. The default settings are built once, in the constructor, and are then kept on the
 * factory.
 */
using System;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Devices;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Service.CashRegisters;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Project;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.CashRegisterFactories
{
    internal sealed class CashRegisterFactory : ICashRegisterFactory
    {
        private readonly IPluginCashRegisterSettings _talrodexCashRegisterSettings;
        private readonly IServiceProvider _serviceProvider;

        public CashRegisterFactory(IServiceProvider serviceProvider, IPluginCashRegisterSettings cashRegisterSettings)
        {
            DefaultDeviceSettings = cashRegisterSettings.GetDefaultDeviceSettings();
            _talrodexCashRegisterSettings = cashRegisterSettings;
            _serviceProvider = serviceProvider;
        }

        public string FactoryCode => GlobalConst.NamePlugin;
        public string Description => GlobalConst.NamePlugin;
        public DeviceSettings DefaultDeviceSettings { get; private set; }

        public ICashRegister Create(Guid deviceId, CashRegisterSettings settings)
        {
            // The shared settings are updated before CashRegister.CreateNew runs, so anything the
            // new register reads from them while it is created sees this device's id and settings.
            // Creating another device overwrites these values.
            _talrodexCashRegisterSettings.UpdateDeviceId(deviceId);
            _talrodexCashRegisterSettings.Update(settings);
            // Also stamps the id on the cached default settings, which are a single object kept
            // across calls.
            DefaultDeviceSettings.DeviceId = deviceId;

            return CashRegister.CreateNew(deviceId, _serviceProvider);
        }
    }
}
