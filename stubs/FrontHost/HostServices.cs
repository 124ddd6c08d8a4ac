// Stand-in for the host program's services (the host itself is not rebuilt): plain in-memory
// implementations that print what the plugin posts and keep what it stores and registers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Xml.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Devices;
using Resto.Front.Api.UI;

namespace FrontHost
{
    /// <summary>The host's services, set into PluginContext when created.</summary>
    public sealed class HostServices : IPluginIntegrationService, INotificationService
    {
        public HostServices()
        {
            PluginContext.Log = Log;
            PluginContext.Operations = Operations;
            PluginContext.Integration = this;
            PluginContext.Notifications = this;
            PluginContext.ShutdownRequested = () =>
            {
                IsShutDown = true;
                Console.WriteLine("[host] the plugin asked to be shut down");
            };
        }

        public HostLog Log { get; } = new HostLog();
        public HostOperations Operations { get; } = new HostOperations();
        public bool IsShutDown { get; private set; }
        public IObservable<(CultureInfo culture, CultureInfo uiCulture)> CurrentCultureChanged { get; } = new Subject<(CultureInfo, CultureInfo)>();

        public string GetDataStorageDirectoryPath() => Path.Combine(Path.GetTempPath(), "FrontHost");
    }

    /// <summary>Prints warnings and errors.</summary>
    public sealed class HostLog : ILog
    {
        /// <summary>
        /// Info messages are dropped in this stub, whereas the host's log records them.
        /// </summary>
        public void Info(string message)
        {
        }

        public void Warn(string message) => Write("warn", message);

        public void Error(string message) => Write("error", message);

        /// <summary>
        /// Only the first line of each warning or error is printed here, while the host's log keeps
        /// the whole message.
        /// </summary>
        private static void Write(string level, string message) => Console.WriteLine($"[log {level}] {message.Split('\n')[0]}");
    }

    public sealed class HostOperations : IOperationService
    {
        public List<(string printer, Document document)> Printed { get; } = new List<(string, Document)>();
        public Dictionary<string, string> CustomData { get; } = new Dictionary<string, string>();
        public List<IProduct> Products { get; } = new List<IProduct>();
        public List<IPointOfSale> PointsOfSale { get; } = new List<IPointOfSale>();
        public List<(string caption, Action<(IOrder, IOperationService, IViewManager)> callback)> PaymentScreenButtons { get; } =
            new List<(string, Action<(IOrder, IOperationService, IViewManager)>)>();
        public List<IChequeTaskProcessor> ChequeTaskProcessors { get; } = new List<IChequeTaskProcessor>();
        public List<ICashRegisterFactory> CashRegisterFactories { get; } = new List<ICashRegisterFactory>();
        public Restaurant Restaurant { get; } = new Restaurant { Name = "Cafe", LegalName = "Cafe Ltd", Currency = new Currency { IsoName = "KES" } };
        public Terminal Terminal { get; } = new Terminal { Id = Guid.NewGuid(), Culture = CultureInfo.InvariantCulture, UICulture = CultureInfo.InvariantCulture };
        public Printer ReportPrinter { get; } = new Printer { Name = "report printer" };

        /// <summary>
        /// The source and timeout are ignored and the message only goes to the console, unlike the
        /// host, which shows it on the front's screen for the given timeout.
        /// </summary>
        public void AddNotificationMessage(string message, string source, TimeSpan timeout) => Console.WriteLine($"[notification] {message}");

        public void AddErrorMessage(string message, string source, TimeSpan timeout) => Console.WriteLine($"[error] {message}");

        public void AddOrUpdateCustomData(string key, string value) => CustomData[key] = value;

        public string TryGetCustomData(string key) => CustomData.TryGetValue(key, out var value) ? value : null;

        public IRestaurant GetHostRestaurant() => Restaurant;

        public ITerminal GetHostTerminal() => Terminal;

        public ITerminalSettings GetHostTerminalSettings() => Terminal;

        public IReadOnlyList<IPointOfSale> GetHostTerminalPointsOfSale() => PointsOfSale;

        public IProduct TryGetProductById(Guid productId) => Products.FirstOrDefault(product => product.Id == productId);

        public IReadOnlyList<IProduct> GetAllProducts() => Products;

        /// <summary>The host's own receipt layout: a line a sale, then the total.</summary>
        public Document GetReceiptMarkup(ChequeTask chequeTask, CashRegisterChequeExtensions chequeExtensions, ICashRegisterInfo cashRegister)
        {
            var markup = new XElement("doc", new XElement("center", $"Order {chequeTask.OrderNumber}"));
            foreach (var sale in chequeTask.Sales)
            {
                markup.Add(new XElement("pair",
                    new XAttribute("left", $"{TryGetProductById(sale.ProductId)?.Name} {sale.Amount} x {sale.Price}"),
                    new XAttribute("right", sale.Sum)));
            }

            markup.Add(new XElement("pair", new XAttribute("left", "Total"), new XAttribute("right", chequeTask.Sales.Sum(sale => sale.Sum))));
            return (Document)markup;
        }

        public Document GetReportMarkupById(string reportId, ICashRegisterInfo cashRegister) =>
            (Document)new XElement("doc", new XElement("center", reportId), new XElement("pair", new XAttribute("left", "Register"), new XAttribute("right", cashRegister.Id)));

        public IPrinterRef GetReportPrinter() => ReportPrinter;

        /// <summary>
        /// Nothing reaches a printer in this stub: the document is kept in Printed and its markup
        /// is written to the console.
        /// </summary>
        public void Print(IPrinterRef printer, Document document) => Record(printer.Name, document);

        public void PrintReceiptCheque(Guid cashRegisterId, Document document) => Record($"cash register {cashRegisterId}", document);

        private void Record(string printer, Document document)
        {
            Printed.Add((printer, document));
            Console.WriteLine($"[printed on {printer}]{Environment.NewLine}{document.Markup}");
        }

        /// <summary>
        /// isChecked, isEnabled and iconGeometry are ignored and no button is shown; unlike the
        /// host, this stub only keeps the caption and callback in PaymentScreenButtons until the
        /// registration is disposed.
        /// </summary>
        public (Guid buttonId, IDisposable registration) AddButtonToPaymentScreen(string caption, bool isChecked, bool isEnabled,
            Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> callback, string iconGeometry) =>
            (Guid.NewGuid(), Register(PaymentScreenButtons, (caption, callback)));

        public IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor chequeTaskProcessor) => Register(ChequeTaskProcessors, chequeTaskProcessor);

        public IDisposable RegisterCashRegisterFactory(ICashRegisterFactory cashRegisterFactory) => Register(CashRegisterFactories, cashRegisterFactory);

        private static IDisposable Register<T>(List<T> list, T item)
        {
            list.Add(item);
            return new Registration(() => list.Remove(item));
        }

        private sealed class Registration : IDisposable
        {
            private readonly Action _remove;

            public Registration(Action remove) => _remove = remove;

            public void Dispose() => _remove();
        }
    }

    public sealed class Restaurant : IRestaurant
    {
        public string Name { get; set; }
        public string LegalName { get; set; }
        public ICurrency Currency { get; set; }
    }

    public sealed class Currency : ICurrency
    {
        public string IsoName { get; set; }
    }

    public sealed class Terminal : ITerminal, ITerminalSettings
    {
        public Guid Id { get; set; }
        public CultureInfo Culture { get; set; }
        public CultureInfo UICulture { get; set; }
    }

    public sealed class Printer : IPrinterRef
    {
        public string Name { get; set; }
    }

    public sealed class PointOfSale : IPointOfSale, ICashRegisterInfo
    {
        public Guid Id { get; set; }
        public ICashRegisterInfo CashRegister => this;
    }

    public sealed class Order : IOrder
    {
        public Guid Id { get; set; }
    }

    public sealed class Product : IProduct, ITaxCategory
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Number { get; set; }
        public decimal Price { get; set; }
        public bool IsActive { get; set; } = true;
        public ProductType Type { get; set; }
        public string MeasuringUnitName { get; set; } = "pcs";
        public string TaxCategoryName { get; set; } = "B";
        public ITaxCategory TaxCategory => this;
        string ITaxCategory.Name => TaxCategoryName;
        public IReadOnlyList<IProductTag> ProductTags { get; set; } = new List<IProductTag>();
    }

    public sealed class ProductTag : IProductTag, IProductTagGroup
    {
        public string GroupName { get; set; }
        public string Value { get; set; }
        public IProductTagGroup Group => this;
        string IProductTagGroup.Name => GroupName;
    }
}
