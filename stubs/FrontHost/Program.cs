// Stand-in host program: the shortest example that does the host's part. It lays the built
// plugin into its own folder with its .config, writes the credentials into that .config (the
// user's own step), runs the plugin in a domain whose configuration file is that .config, and, if
// the plugin registered its device, runs one sale against the tax-invoicing service replacement.
using System;
using System.IO;
using System.Linq;
using System.Xml;
using ETimsService;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Devices;

namespace FrontHost
{
    public static class Program
    {
        /// <summary>FrontHost.exe user-name password</summary>
        public static void Main(string[] args)
        {
            var userName = args.ElementAtOrDefault(0) ?? string.Empty;
            var password = args.ElementAtOrDefault(1) ?? string.Empty;
            using (var service = new ETimsServer(0, userName, password))
            {
                Console.WriteLine($"[host] tax-invoicing service replacement at {service.Url}");
                var folder = PluginRunner.LayPlugin(AppDomain.CurrentDomain.BaseDirectory, userName, password);
                PluginRunner.InOwnDomain(folder).Run(service.Url);
            }
        }
    }

    public sealed class PluginRunner : MarshalByRefObject
    {
        public const string PluginName = "Resto.Front.Api.ETimsFiscalPlugin";

        /// <summary>Copies the built plugin into its own folder and writes the credentials into its .config.</summary>
        public static string LayPlugin(string buildFolder, string userName, string password)
        {
            var folder = Path.Combine(buildFolder, "Plugins", PluginName);
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(buildFolder, "*.dll").Concat(Directory.GetFiles(buildFolder, "*.exe")))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            }

            var config = new XmlDocument();
            config.Load(Path.Combine(buildFolder, PluginName + ".dll.config"));
            config.SelectSingleNode("//setting[@name='UserName']/value").InnerText = userName;
            config.SelectSingleNode("//setting[@name='Password']/value").InnerText = password;
            config.Save(ConfigurationFile(folder));
            return folder;
        }

        public static string ConfigurationFile(string folder) => Path.Combine(folder, PluginName + ".dll.config");

        public static PluginRunner InOwnDomain(string folder)
        {
            var setup = new AppDomainSetup { ApplicationBase = folder, ConfigurationFile = ConfigurationFile(folder) };
            var domain = AppDomain.CreateDomain(PluginName, null, setup);
            return (PluginRunner)domain.CreateInstanceAndUnwrap(typeof(PluginRunner).Assembly.FullName, typeof(PluginRunner).FullName);
        }

        /// <summary>The device's settings as the user would fill them in: the defaults, with the service's URL.</summary>
        public static CashRegisterSettings DeviceSettings(ICashRegisterFactory factory, string serviceUrl)
        {
            var defaults = (CashRegisterSettings)factory.DefaultDeviceSettings;
            return new CashRegisterSettings
            {
                FactoryCode = defaults.FactoryCode,
                Settings = defaults.Settings
                    .Select(setting => setting.Name == "UrlSetting" ? new DeviceStringSetting { Name = setting.Name, Value = serviceUrl } : setting)
                    .ToList()
            };
        }

        /// <summary>Starts the plugin, runs one sale if it started and registered its device, and stops it.</summary>
        public void Run(string serviceUrl)
        {
            var host = new HostServices();
            var plugin = new global::Resto.Front.Api.ETimsFiscalPlugin.ETimsFiscalPlugin();
            var factory = host.Operations.CashRegisterFactories.FirstOrDefault();
            var processor = host.Operations.ChequeTaskProcessors.FirstOrDefault();
            if (!host.IsShutDown && factory != null && processor != null)
            {
                var pointOfSale = new PointOfSale { Id = Guid.NewGuid() };
                host.Operations.PointsOfSale.Add(pointOfSale);
                var tea = new Product { Name = "Tea", Number = "1", Price = 100, Type = ProductType.Goods };
                host.Operations.Products.Add(tea);
                var cashRegister = factory.Create(pointOfSale.Id, DeviceSettings(factory, serviceUrl));
                var sale = new ChequeTask
                {
                    Id = Guid.NewGuid(), OrderId = Guid.NewGuid(), OrderNumber = 1, OperationTime = DateTime.Now, CashPayment = 200,
                    Sales = { new ChequeSale { ProductId = tea.Id, Code = tea.Number, Amount = 2, Price = 100, Sum = 200, Vat = 16, TaxId = "B" } }
                };
                processor.BeforeDoCheckAction(sale, pointOfSale, new CashRegisterChequeExtensions(), null);
                cashRegister.DoCheque(sale, null, null);
            }

            plugin.Dispose();
        }
    }
}
