/*
 * Tests the device side of the plugin: the factory's default settings, the cash register's state
 * changes and invoice-counter seeding, and three services resolved from the container (storage,
 * encryptor and config validator).
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Properties;
using Resto.Front.Api.ETimsFiscalPlugin.Resources;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Project.Infrastructure;
using Xunit;

namespace Resto.Front.Api.ETimsFiscalPlugin.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void FactoryOffersTheDefaultSettings()
        {
            using (var plugin = new PluginUnderTest())
            {
                var defaults = (CashRegisterSettings)plugin.Factory.DefaultDeviceSettings;

                // Settings, payment types and tax items are compared in order, so reordering the
                // defaults breaks these asserts.
                Assert.Equal(
                    new[] { "UrlSetting", "TinSetting", "BhfIDSetting", "DvcSrlNoSetting", "InvoiceNoStartSetting", "ItemClassCodeSetting" },
                    defaults.Settings.Select(x => x.Name));
                Assert.Equal(
                    new[] { Language.Cash, Language.Credit, Language.Cash_Credit, Language.BankCheck, Language.Debit_Credit_Card, Language.Mobile_Money, Language.Other },
                    defaults.FiscalRegisterPaymentTypes.Select(x => x.Name));
                // Payment type ids run "1" to "7" in the same order as the names above.
                Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, defaults.FiscalRegisterPaymentTypes.Select(x => x.Id));
                Assert.Equal(new[] { "A", "B", "C", "D", "E" }, defaults.FiscalRegisterTaxItems.Select(x => x.Code));
            }
        }

        [Fact]
        public void DeviceSeedsTheInvoiceCounterAndReportsItsState()
        {
            var firstInvoice = new DeviceNumberSetting { Name = "InvoiceNoStartSetting", Value = 100 };
            // changedSetting swaps the default invoice start for this one before the register is
            // created.
            using (var plugin = new PluginUnderTest(changedSetting: firstInvoice))
            {
                // Creating the register seeds the stored counter with the start value.
                Assert.Equal(100, plugin.GetLastInvoiceReceiptNumber().Number);
                plugin.Sell(PluginUnderTest.Order(Guid.NewGuid(), 1, plugin.AddProduct("Tea", "1"), 1, 100));
                // The first sale takes the next number, 100 + 1.
                Assert.Equal("101", (string)plugin.LastRequest["traderInvoiceNo"]);

                plugin.CashRegister.Start();
                Assert.Equal(State.READY, plugin.CashRegister.GetDeviceInfo().State);
                plugin.CashRegister.Stop();
                Assert.Equal("STOPPED", plugin.CashRegister.GetCashRegisterStatus(new GetCashRegisterStatusTask()).StatusBarInfo);
                plugin.CashRegister.RemoveDevice();
                Assert.Equal(State.PERMANENTLY_FAILED, plugin.CashRegister.GetDeviceInfo().State);
                // The register keeps the very setting object it was given, not a copy.
                Assert.Same(firstInvoice, plugin.CashRegister.GetDeviceInfo().Settings.Settings.Single(x => x.Name == firstInvoice.Name));
            }
        }

        [Fact]
        public void StorageOpensTheDatabaseThroughTheSqlServerCompactProvider()
        {
            // Only the constructor's effect is wanted, and the instance is dropped. No
            // PluginUnderTest is built, so the IStorage resolved below is the one DIContainer
            // registers, not the in-memory list.
            new FrontHost.HostServices();
            var services = new ServiceCollection();
            DIContainer.RegisterServices(services);
            using (var provider = services.BuildServiceProvider())
            {
                var storage = provider.GetRequiredService<IStorage>();

                // SQL Server Compact is not registered on this machine: the failure names its provider.
                var error = Assert.ThrowsAny<ArgumentException>(() => storage.SetInvoiceNumber(5));
                Assert.Contains("System.Data.SqlServerCe.4.0", error.Message);
            }
        }

        [Fact]
        public void EncryptorRoundTripsAndKnowsPlainText()
        {
            using (var plugin = new PluginUnderTest())
            {
                var encryptor = plugin.Services.GetRequiredService<IEncryptor>();
                // The non-ASCII character checks that the round trip keeps more than ASCII text.
                var cipherText = encryptor.Encrypt("pässword");

                Assert.NotEqual("pässword", cipherText);
                Assert.Equal("pässword", encryptor.Decrypt(cipherText));
                Assert.True(encryptor.IsEncrypt(cipherText));
                Assert.False(encryptor.IsEncrypt("pässword"));
            }
        }

        [Fact]
        public void ValidatorNamesTheEmptySetting()
        {
            using (var plugin = new PluginUnderTest())
            {
                var validator = plugin.Services.GetRequiredService<IValidator>();
                // The config is valid as built, since the PluginUnderTest constructor stores an
                // encrypted user name and password in Settings.Default.
                Assert.True(validator.IsValidConfig(out _));

                // Settings.Default is process-wide. The next PluginUnderTest writes the password
                // again, and tests do not run in parallel.
                Settings.Default["Password"] = string.Empty;
                Assert.False(validator.IsValidConfig(out var error));
                Assert.Contains("Password", error);
                // The error names just the empty setting, not every credential.
                Assert.DoesNotContain("UserName", error);
            }
        }
    }
}
