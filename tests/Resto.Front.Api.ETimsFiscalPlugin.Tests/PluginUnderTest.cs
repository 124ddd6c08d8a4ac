/*
 * Builds the plugin from DIContainer's registrations, with this class answering for storage and
 * both dialogs, so tests set dialog answers and read invoice numbers from a list. The constructor
 * order matters: the service replacement starts, the container is built, credentials are encrypted
 * into Settings.Default and the point of sale is added to the host. Only then are device settings
 * made and the cash register created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETimsService;
using FrontHost;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Devices;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Models;
using Resto.Front.Api.ETimsFiscalPlugin.Properties;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Project.Infrastructure;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Storages;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Resto.Front.Api.ETimsFiscalPlugin.Tests
{
    /// <summary>
    /// The plugin's services as DIContainer registers them, with the stand-in host services, the
    /// tax-invoicing service replacement, an in-memory storage and the two dialogs answered here.
    /// </summary>
    internal sealed class PluginUnderTest : IDisposable, IStorage, ICustomerPinDialogService, IOrderNumberDialogService
    {
        /// <summary>
        /// Invoice numbers in the order they were added. The last entry is the current counter, and
        /// each entry's cheque task id links a number to its sale.
        /// </summary>
        private readonly List<InvoiceReceiptNumber> _numbers = new List<InvoiceReceiptNumber>();

        public PluginUnderTest(string serviceUrl = null, DeviceSetting changedSetting = null)
        {
            Service = new ETimsServer(0, "user", "secret");
            var services = new ServiceCollection();
            DIContainer.RegisterServices(services);
            // These come after RegisterServices. With Microsoft's container the last registration
            // of a service type is the one resolved, so they replace the plugin's own.
            services.AddSingleton<IStorage>(this);
            services.AddSingleton<ICustomerPinDialogService>(this);
            services.AddSingleton<IOrderNumberDialogService>(this);
            Services = services.BuildServiceProvider();

            // The encryptor comes from the built container, so credentials can only be written
            // after it. They match the user and secret the service was created with.
            var encryptor = Services.GetRequiredService<IEncryptor>();
            Settings.Default["UserName"] = encryptor.Encrypt("user");
            Settings.Default["Password"] = encryptor.Encrypt("secret");

            Host.Operations.PointsOfSale.Add(PointOfSale);
            Factory = Services.GetRequiredService<ICashRegisterFactory>();
            // serviceUrl points the register away from the service replacement, as RuleTests does
            // with a raw TCP listener.
            var settings = PluginRunner.DeviceSettings(Factory, serviceUrl ?? Service.Url);
            if (changedSetting != null)
            {
                // The name must match a default setting: an unknown name gives index -1 and the
                // assignment throws.
                settings.Settings[settings.Settings.FindIndex(x => x.Name == changedSetting.Name)] = changedSetting;
            }

            CashRegister = Factory.Create(PointOfSale.Id, settings);
        }

        public HostServices Host { get; } = new HostServices();
        public ETimsServer Service { get; }
        public ServiceProvider Services { get; }
        public PointOfSale PointOfSale { get; } = new PointOfSale { Id = Guid.NewGuid() };
        public ICashRegisterFactory Factory { get; }
        public ICashRegister CashRegister { get; }
        public HostOperations Operations => Host.Operations;
        /// <summary>
        /// Throws when nothing was received, and fails the cast for item uploads, which arrive as
        /// arrays.
        /// </summary>
        public JObject LastRequest => (JObject)Service.Received.Last();

        /// <summary>What the customer PIN dialog answers, and what it was shown.</summary>
        public CustomerPinData CustomerPinAnswer { get; set; } = CustomerPinData.CreateEmpty();
        public (string pin, string name) CustomerPinShown { get; private set; }

        /// <summary>What the order number dialog answers.</summary>
        public string OrderNumberAnswer { get; set; }

        public Product AddProduct(string name, string number, ProductType type = ProductType.Goods, string taxCategory = "B", bool isActive = true)
        {
            var product = new Product { Name = name, Number = number, Price = 100, Type = type, TaxCategoryName = taxCategory, IsActive = isActive };
            Operations.Products.Add(product);
            return product;
        }

        /// <summary>
        /// One sale line, paid in full in cash: amount 2 at price 100 gives a sum and a cash
        /// payment of 200, with VAT 16 and tax id "B".
        /// </summary>
        public static ChequeTask Order(Guid orderId, int orderNumber, Product product, decimal amount, decimal price, bool isRefund = false) =>
            new ChequeTask
            {
                Id = Guid.NewGuid(), OrderId = orderId, OrderNumber = orderNumber, IsRefund = isRefund, OperationTime = DateTime.Now,
                CashPayment = amount * price,
                Sales = { new ChequeSale { ProductId = product.Id, Code = product.Number, Amount = amount, Price = price, Sum = amount * price, Vat = 16, TaxId = "B" } }
            };

        /// <summary>The front's way through a cheque: the processor first, then the device.</summary>
        public CashRegisterResult Sell(ChequeTask chequeTask)
        {
            // The processor prepares the receipt the device then needs. SaleTests shows that
            // DoCheque alone fails.
            Services.GetRequiredService<IChequeTaskProcessor>().BeforeDoCheckAction(chequeTask, PointOfSale, new CashRegisterChequeExtensions(), null);
            return CashRegister.DoCheque(chequeTask, null, null);
        }

        public string DirectIo(string command) =>
            CashRegister.DirectIo(new DirectIoTask { Command = new DirectIoCommand { Name = command } }, null).Message;

        public void Dispose()
        {
            Services.Dispose();
            Service.Dispose();
        }

        void IStorage.SetInvoiceNumber(int number)
        {
            // An empty list gives null, and null >= number is false, so the first number is always
            // added. After that a number is kept only when it is above the last: after 100, a seed
            // of 100 or 5 is ignored.
            if (!(_numbers.LastOrDefault()?.Number >= number))
            {
                _numbers.Add(InvoiceReceiptNumber.Create(Guid.Empty, number));
            }
        }

        /// <summary>
        /// Adds with no check, so a test can move the counter back.
        /// </summary>
        public void SaveInvoiceNumber(InvoiceReceiptNumber invoiceReceiptNumber) => _numbers.Add(invoiceReceiptNumber);

        /// <summary>
        /// The first entry for the task id, or null.
        /// </summary>
        InvoiceReceiptNumber IStorage.GetInvoiceReceiptNumberByChequeTaskId(Guid chequeTaskId) => _numbers.FirstOrDefault(x => x.ChequeTaskId == chequeTaskId);

        /// <summary>A copy, as a database read gives.</summary>
        public InvoiceReceiptNumber GetLastInvoiceReceiptNumber() =>
            _numbers.Select(x => InvoiceReceiptNumber.Create(x.ChequeTaskId, x.Number)).LastOrDefault();

        CustomerPinData ICustomerPinDialogService.Show(string customerPin, string customerName)
        {
            CustomerPinShown = (customerPin, customerName);
            return CustomerPinAnswer;
        }

        string IOrderNumberDialogService.Show() => OrderNumberAnswer;
    }
}
