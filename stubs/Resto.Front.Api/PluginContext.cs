// Stand-in for the host program's plugin API (no registry serves it): the plugin context and the
// host services that src/ calls. The host program sets the services before it creates a plugin.
using System;
using System.Collections.Generic;
using System.Globalization;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Devices;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
        public static IPluginIntegrationService Integration { get; set; }
        public static INotificationService Notifications { get; set; }

        /// <summary>What the host does when a plugin asks to be stopped.</summary>
        public static Action ShutdownRequested { get; set; }

        public static void Shutdown() => ShutdownRequested?.Invoke();
    }

    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
    }

    public interface IPluginIntegrationService
    {
        string GetDataStorageDirectoryPath();
    }

    public interface INotificationService
    {
        IObservable<(CultureInfo culture, CultureInfo uiCulture)> CurrentCultureChanged { get; }
    }

    public interface IOperationService
    {
        void AddNotificationMessage(string message, string source, TimeSpan timeout);
        void AddErrorMessage(string message, string source, TimeSpan timeout);
        void AddOrUpdateCustomData(string key, string value);
        string TryGetCustomData(string key);
        IRestaurant GetHostRestaurant();
        ITerminal GetHostTerminal();
        ITerminalSettings GetHostTerminalSettings();
        IReadOnlyList<IPointOfSale> GetHostTerminalPointsOfSale();
        IProduct TryGetProductById(Guid productId);
        IReadOnlyList<IProduct> GetAllProducts();
        Document GetReceiptMarkup(ChequeTask chequeTask, CashRegisterChequeExtensions chequeExtensions, ICashRegisterInfo cashRegister);
        Document GetReportMarkupById(string reportId, ICashRegisterInfo cashRegister);
        IPrinterRef GetReportPrinter();
        void Print(IPrinterRef printer, Document document);
        void PrintReceiptCheque(Guid cashRegisterId, Document document);
        (Guid buttonId, IDisposable registration) AddButtonToPaymentScreen(string caption, bool isChecked, bool isEnabled,
            Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> callback, string iconGeometry);
        IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor chequeTaskProcessor);
        IDisposable RegisterCashRegisterFactory(ICashRegisterFactory cashRegisterFactory);
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) => ModuleId = moduleId;

        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.Attributes.JetBrains
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class PluginSettingsException : Exception
    {
        public PluginSettingsException(string message) : base(message)
        {
        }
    }

    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message) : base(message)
        {
        }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
    }
}
