// Stand-in for the host program's plugin API (no registry serves it): the device contracts that a
// cash register plugin implements, and the tasks, settings and results that pass through them.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Data.Device
{
    public enum State
    {
        STOPPED,
        READY,
        PERMANENTLY_FAILED
    }

    public class DeviceInfo
    {
        public State State { get; set; }
        public string Comment { get; set; }
        public DeviceSettings Settings { get; set; }
    }

    public interface ICashRegisterInfo
    {
        Guid Id { get; }
    }

    public class CashRegisterChequeExtensions
    {
    }
}

namespace Resto.Front.Api.Data.Device.Settings
{
    public class DeviceSettings
    {
        public Guid DeviceId { get; set; }
        public List<DeviceSetting> Settings { get; set; } = new List<DeviceSetting>();
    }

    public class CashRegisterSettings : DeviceSettings
    {
        public string FactoryCode { get; set; }
        public string Description { get; set; }
        public string FriendlyName { get; set; }
        public List<FiscalRegisterPaymentType> FiscalRegisterPaymentTypes { get; set; }
        public List<FiscalRegisterTaxItem> FiscalRegisterTaxItems { get; set; }
    }

    public abstract class DeviceSetting
    {
        public string Name { get; set; }
        public string Label { get; set; }
    }

    public class DeviceStringSetting : DeviceSetting
    {
        public string Value { get; set; }
        public int MaxLength { get; set; }
    }

    public enum DeviceNumberSettingKind
    {
        Integer,
        Decimal
    }

    public class DeviceNumberSetting : DeviceSetting
    {
        public DeviceNumberSettingKind SettingKind { get; set; }
        public decimal? Value { get; set; }
    }

    public class FiscalRegisterPaymentType
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class FiscalRegisterTaxItem
    {
        public FiscalRegisterTaxItem(string code, bool isEnabled, bool isDefault, decimal percent, string name)
        {
            Code = code;
            IsEnabled = isEnabled;
            IsDefault = isDefault;
            Percent = percent;
            Name = name;
        }

        public string Code { get; }
        public bool IsEnabled { get; }
        public bool IsDefault { get; }
        public decimal Percent { get; }
        public string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Device.Tasks
{
    public class ChequeTask
    {
        public Guid? Id { get; set; }
        public Guid OrderId { get; set; }
        public int OrderNumber { get; set; }
        public bool IsRefund { get; set; }
        public DateTime OperationTime { get; set; }
        public List<ChequeSale> Sales { get; set; } = new List<ChequeSale>();
        public decimal CashPayment { get; set; }
        public List<ChequeCardPayment> CardPayments { get; set; } = new List<ChequeCardPayment>();
        public decimal CreditSum { get; set; }
    }

    public class ChequeSale
    {
        public Guid ProductId { get; set; }
        public string Code { get; set; }
        public decimal? Amount { get; set; }
        public decimal? Price { get; set; }
        public decimal? Sum { get; set; }
        public decimal? DiscountSum { get; set; }
        public decimal? Vat { get; set; }
        public string TaxId { get; set; }
    }

    public class ChequeCardPayment
    {
        public decimal Sum { get; set; }
    }

    public class PayInTask
    {
        public decimal Sum { get; set; }
        public string CashierName { get; set; }
    }

    public class PayOutTask
    {
        public decimal Sum { get; set; }
        public string CashierName { get; set; }
    }

    public class DirectIoTask
    {
        public DirectIoCommand Command { get; set; }
    }

    public class DirectIoCommand
    {
        public string Name { get; set; }
    }

    public class XReportTask { }

    public class ZReportTask { }

    public class BillTask { }

    public class OpenSessionTask { }

    public class PrintTextTask { }

    public class CustomerDisplayTextTask { }

    public class GetCashRegisterStatusTask { }
}

namespace Resto.Front.Api.Data.Device.Results
{
    public class CashRegisterResult
    {
        /// <summary>
        /// Every argument but dateTime is dropped in this stub, so only DateTime can be read back,
        /// while the host's CashRegisterResult keeps each of them as a property.
        /// </summary>
        public CashRegisterResult(decimal? cashSum, decimal? totalIncomeSum, decimal? totalReturnSum, int? sessionNumber,
            int? documentNumber, int? chequeNumber, string serialNumber, string dateTime, string fiscalNumber,
            string registrationNumber, string message)
        {
            DateTime = dateTime;
        }

        public string DateTime { get; }
    }

    public class CashRegisterStatus
    {
        public int ErrorCode { get; set; }
        public string StatusBarInfo { get; set; }
    }

    public class CashRegisterDriverParameters
    {
        public bool CanPrintText { get; set; }
        public bool CanPrintBarcode { get; set; }
        public bool CanPrintLogo { get; set; }
        public bool CanPrintQRCode { get; set; }
        public bool CanUseFontSizes { get; set; }
        public int Font0Width { get; set; }
        public int Font1Width { get; set; }
        public int Font2Width { get; set; }
        public bool IsCancellationSupported { get; set; }
        public bool ZeroCashOnClose { get; set; }
        public bool IsBillTaskSupported { get; set; }
        public bool IsRegisterStatusSupported { get; set; }
        public bool SupportsPayInAfterSessionClose { get; set; }
        public bool PrintNonFiscalPrepayCheque { get; set; }
        public bool PrintDatailedChequeWithPrepay { get; set; }
        public bool IsCustomDuplicateCheckSupported { get; set; }
    }

    /// <summary>A document that a direct IO command hands back to the front.</summary>
    public class Document
    {
    }

    public class DirectIoResult
    {
        public DirectIoResult(Document document, string message)
        {
            Document = document;
            Message = message;
        }

        public Document Document { get; }
        public string Message { get; }
    }

    public class SupportedCommand
    {
        public SupportedCommand(string code, string name)
        {
            Code = code;
            Name = name;
        }

        public string Code { get; }
        public string Name { get; }
    }

    public class QueryInfoResult
    {
        public List<SupportedCommand> SupportedCommands { get; set; }
    }

    public class BeforeDoCheckActionResult
    {
    }

    public class PostResult
    {
    }
}

namespace Resto.Front.Api.Devices
{
    public interface IOperationDataContext
    {
    }

    public interface IDevice : IDisposable
    {
        string DeviceName { get; }
        Guid DeviceId { get; }
        void Setup(DeviceSettings settings);
        void Start();
        void Stop();
        void RemoveDevice();
        DeviceInfo GetDeviceInfo();
    }

    public interface ICashRegister : IDevice
    {
        CashRegisterDriverParameters GetCashRegisterDriverParameters();
        CashRegisterStatus GetCashRegisterStatus(GetCashRegisterStatusTask task);
        CashRegisterResult GetCashRegisterData();
        QueryInfoResult GetQueryInfo();
        DirectIoResult DirectIo(DirectIoTask task, IUser cashier);
        CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager, IOperationDataContext context);
        CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager);
        CashRegisterResult DoPayIn(PayInTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoPayOut(PayOutTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoOpenSession(OpenSessionTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoXReport(XReportTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoZReport(ICafeSession cafeSession, ZReportTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult PrintText(PrintTextTask task, IUser cashier);
        void CustomerDisplayIdle(TimeSpan timeToIdle);
        void CustomerDisplayText(CustomerDisplayTextTask task);
        bool IsDrawerOpened();
        void OpenDrawer(IUser cashier, IViewManager viewManager);
    }

    public interface ICashRegisterFactory
    {
        string FactoryCode { get; }
        string Description { get; }
        DeviceSettings DefaultDeviceSettings { get; }
        ICashRegister Create(Guid deviceId, CashRegisterSettings settings);
    }

    public interface IChequeTaskProcessor
    {
        bool IsPrimary { get; }
        BeforeDoCheckActionResult BeforeDoCheckAction(ChequeTask chequeTask, ICashRegisterInfo device, CashRegisterChequeExtensions chequeExtensions, IViewManager viewManager);
        void AfterDoCheckAction(ChequeTask chequeTask, PostResult result, ICashRegisterInfo device, IViewManager viewManager);
        void BeforeOpenSession(ICashRegisterInfo device, IUser authUser, IViewManager viewManager);
        void AfterOpenSession(ICashRegisterInfo device, PostResult result, IViewManager viewManager);
        void BeforePayIn(ICashRegisterInfo device, decimal sumToPayIn, bool isCloseSession, IUser cashier, IViewManager viewManager);
        void AfterPayIn(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager);
        void BeforePayOut(ICashRegisterInfo device, decimal availableSum, ref decimal sumToPayOut, bool isCloseSession, IUser cashier, IViewManager viewManager);
        void AfterPayOut(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager);
        void BeforeXReport(ICashRegisterInfo device, IUser authUser, IViewManager viewManager);
        void AfterXReport(ICashRegisterInfo device, PostResult result, IViewManager viewManager);
        void BeforeZReport(ICashRegisterInfo device, decimal cashRest, IUser authUser, IViewManager viewManager);
        void AfterZReport(ICashRegisterInfo device, PostResult result, IUser authUser, IViewManager viewManager);
    }
}
