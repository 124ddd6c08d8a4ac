/*
 * Acts as a fiscal cash register for the host front-office API. For a cheque it takes a receipt
 * document already cached under the cheque id and numbers it one above the last stored invoice. It
 * then sends the sale to the fiscal HTTP service, appends the returned signature and QR data to
 * the receipt, saves the number, prints, and attaches the results to the order. Pay-in and pay-out
 * build their own XML receipt, and X and Z reports print host report markup. A single state field,
 * set by Start, Stop and RemoveDevice, feeds the device info and status replies; the invoice
 * counter is seeded at construction and again in Setup.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.ETimsFiscalPlugin.Enums;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Project;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Storages;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using IDevice = Resto.Front.Api.Devices.IDevice;
using ICashRegister = Resto.Front.Api.Devices.ICashRegister;
using Document = Resto.Front.Api.Data.Print.Document;
using Resto.Front.Api.ETimsFiscalPlugin.Models;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.CashRegisters
{
    /// <summary>
    /// Serves both the host's cash-register and device interfaces; all collaborators come from a
    /// service provider, and the private constructor leaves CreateNew as the only way to build one.
    /// </summary>
    internal sealed class CashRegister : ICashRegister, IDevice
    {
        public string DeviceName => GlobalConst.NamePlugin;
        /// <summary>
        /// Assigned once in the constructor; printing calls use the configured device id from the
        /// plugin settings, not this value.
        /// </summary>
        public Guid DeviceId { get; private set; }

        private readonly IPluginCashRegisterSettings _pluginCashRegister;
        private readonly IETimsFiscalHttpClient _eTimsFiscalHttpClient;
        private readonly ICustomerPinDataMemoryCache _customerPinData;
        private readonly IPluginContextWrapper _pluginContextWrapper;
        private readonly IReceiptMemoryCache _receiptMemoryCache;
        private readonly IQueryInfoManager _queryInfoManager;
        private readonly IStorage _storage;
        /// <summary>
        /// Holds the enum's default value until Start, Stop or RemoveDevice assigns it;
        /// GetDeviceInfo and GetCashRegisterStatus only read it.
        /// </summary>
        private State _deviceState;
        private readonly ILog _log;

        #region Use for dll

        /// <summary>
        /// Factory used instead of the private constructor, so every instance resolves its
        /// dependencies from the given provider.
        /// </summary>
        internal static CashRegister CreateNew(Guid deviceId, IServiceProvider serviceProvider)
        {
            return new CashRegister(deviceId, serviceProvider);
        }

        #endregion

        /// <summary>
        /// GetRequiredService throws when a service is not registered, so a missing dependency
        /// stops construction. The log is read from the wrapper only after the wrapper is resolved,
        /// and seeding runs last because it needs both storage and settings.
        /// </summary>
        private CashRegister(Guid deviceId, IServiceProvider serviceProvider)
        {
            _pluginCashRegister = serviceProvider.GetRequiredService<IPluginCashRegisterSettings>();
            _eTimsFiscalHttpClient = serviceProvider.GetRequiredService<IETimsFiscalHttpClient>();
            _customerPinData = serviceProvider.GetRequiredService<ICustomerPinDataMemoryCache>();
            _pluginContextWrapper = serviceProvider.GetRequiredService<IPluginContextWrapper>();
            _receiptMemoryCache = serviceProvider.GetRequiredService<IReceiptMemoryCache>();
            _queryInfoManager = serviceProvider.GetRequiredService<IQueryInfoManager>();
            _storage = serviceProvider.GetRequiredService<IStorage>();
            _log = _pluginContextWrapper.Log;
            DeviceId = deviceId;
            InitializationDefaultNumberInvoice();
        }

        private void InitializationDefaultNumberInvoice()
        {
            // Seeds the stored invoice counter with the configured start value, or 1 when none is
            // set; storage adds it only above the latest number, so numbers already used stay used.
            _storage.SetInvoiceNumber((int)(_pluginCashRegister.InvoiceNoStartSetting.Value ?? 1));
        }

        private void DoReport(ReportType reportType)
        {
            // Takes the register whose id matches the plugin's configured device id, passing over
            // points of sale without a register; if none matches, reading CashRegister throws.
            var cashRegister =  _pluginContextWrapper.Operation.GetHostTerminalPointsOfSale().FirstOrDefault(x => x.CashRegister?.Id == _pluginCashRegister.DeviceId).CashRegister;
            // The report id is the enum member's name, so ReportType.X_REPORT asks the host for
            // markup "X_REPORT".
            var document = _pluginContextWrapper.Operation.GetReportMarkupById($"{reportType}", cashRegister);
            // Reports go to the host's report printer rather than through PrintReceiptCheque on
            // the fiscal device.
            var printerQueueRef =  _pluginContextWrapper.Operation.GetReportPrinter();
            _pluginContextWrapper.Operation.Print(printerQueueRef, document);
        }

        public void Dispose()
        {
        }

        public CashRegisterDriverParameters GetCashRegisterDriverParameters()
        {
            // Font widths are characters per line for each font; CanUseFontSizes is false, so
            // callers are told not to switch sizes.
            var driverParameters = new CashRegisterDriverParameters()
            {
                CanPrintText = true,
                CanPrintBarcode = true,
                CanPrintLogo = true,
                CanPrintQRCode = true,
                CanUseFontSizes = false,
                Font0Width = 44,
                Font1Width = 42,
                Font2Width = 22,
                IsCancellationSupported = false,
                ZeroCashOnClose = false,
                IsBillTaskSupported = true,
                IsRegisterStatusSupported = false,
                SupportsPayInAfterSessionClose = false,
                PrintNonFiscalPrepayCheque = true,
                PrintDatailedChequeWithPrepay = false,
                IsCustomDuplicateCheckSupported = false,
            };
            return driverParameters;
        }

        public DirectIoResult DirectIo(DirectIoTask task, IUser cashier)
        {
            _log.StartMethod();
            // A null command name is rejected before parsing, because Enum.TryParse would
            // otherwise just fail and hide the cause.
            if (task.Command.Name == null)
            {
                throw new ArgumentNullException(nameof(task.Command.Name));
            }

            // The command name must match a QueryInfoType member exactly, since the parse is
            // case-sensitive. An unknown name returns a result carrying an error text instead of
            // throwing, so the host gets a reply either way.
            var result = Enum.TryParse(task.Command.Name, out QueryInfoType queryInfoType)
                ? _queryInfoManager.InitialCommandCode(queryInfoType)
                : new DirectIoResult(null, "ERROR Get QueryInfoType");
            _log.FinishMethod(); 
            return result;
        }

        public CashRegisterResult DoPayIn(PayInTask task, IUser cashier, IViewManager viewManager)
        {
            _log.StartMethod("task is", task); 
            // Pay-in and pay-out differ only in the flag, which picks the title and amount labels.
            var document = BuildPayInOutDocument(true, task.Sum, task.CashierName);
            _pluginContextWrapper.Operation.PrintReceiptCheque(_pluginCashRegister.DeviceId, document);
            _log.FinishMethod();
            // The returned result carries only a timestamp; no counters or totals are reported
            // back.
            return GetCashRegisterData();
        }

        public CashRegisterResult DoPayOut(PayOutTask task, IUser cashier, IViewManager viewManager)
        {
            _log.StartMethod("task is", task); 
            var document = BuildPayInOutDocument(false, task.Sum, task.CashierName);
            _pluginContextWrapper.Operation.PrintReceiptCheque(_pluginCashRegister.DeviceId, document);
            _log.FinishMethod();
            return GetCashRegisterData();
        }

        /// <summary>
        /// Builds host print markup as XML, using centered lines, left/right pairs and a rule, then
        /// casts it to Document. Nothing is sent to the fiscal service, so these receipts carry no
        /// signature or QR code.
        /// </summary>
        private Document BuildPayInOutDocument(bool isPayIn, decimal sum, string cashierName)
        {
            _log.StartMethod($"isPayIn {isPayIn} ,sum, {sum}"); 
            var restaurant = _pluginContextWrapper.Operation.GetHostRestaurant();
            string title = isPayIn ? Resources.Language.PayInTitle : Resources.Language.PayOutTitle;
            string amountLabel = isPayIn ? Resources.Language.PayInAmountLabel : Resources.Language.PayOutAmountLabel;
            // Joins both names with a fixed separator, e.g. "North" and "North Ltd" become "North
            // - - - North Ltd".
            string businessName = restaurant.Name + " - - - " + restaurant.LegalName;
            // Uses local time and a fixed day-month-year pattern, e.g. 5 March at 14:07 prints as
            // "05.03.2025 14:07"-style text.
            string dateStr = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            // N2 always shows two decimals with group separators from the current culture, e.g.
            // 1234.5 gives "1,234.50" under an English culture.
            string sumStr = sum.ToString("N2");

            var document = (Document)new System.Xml.Linq.XElement("doc",
                    new System.Xml.Linq.XElement("center", "******************************************"),
                    new System.Xml.Linq.XElement("center", businessName),
                    new System.Xml.Linq.XElement("center", "******************************************"),
                    new System.Xml.Linq.XElement("center", title),
                    new System.Xml.Linq.XElement("pair",
                        new System.Xml.Linq.XAttribute("left", Resources.Language.DateLabel),
                        new System.Xml.Linq.XAttribute("right", dateStr)),
                    new System.Xml.Linq.XElement("pair",
                        new System.Xml.Linq.XAttribute("left", Resources.Language.CashierLabel),
                        new System.Xml.Linq.XAttribute("right", cashierName ?? string.Empty)),
                    new System.Xml.Linq.XElement("line"),
                    new System.Xml.Linq.XElement("pair",
                        new System.Xml.Linq.XAttribute("left", amountLabel),
                        new System.Xml.Linq.XAttribute("right", sumStr)),
                    new System.Xml.Linq.XElement("center", string.Format(Resources.Language.AllSumsInCurrency, restaurant.Currency.IsoName)),
                    new System.Xml.Linq.XElement("center", Resources.Language.ThankYouMessage));

            _log.FinishMethod("document", document);
            return document;
        }

        public CashRegisterResult DoXReport(XReportTask task, IUser cashier, IViewManager viewManager)
        {
            // Both reports only print host markup; neither contacts the fiscal service, and each
            // returns the same timestamp-only result.
            DoReport(ReportType.X_REPORT);
            return GetCashRegisterData();
        }

        public CashRegisterResult DoZReport(ICafeSession cafeSession, ZReportTask task, IUser cashier, IViewManager viewManager)
        {
            DoReport(ReportType.Z_REPORT);
            return GetCashRegisterData();
        }

        /// <summary>
        /// The order of steps matters. The receipt is fetched first, and the sale must succeed
        /// before the number is saved, the receipt printed and custom data written. Any failure
        /// throws PaymentActionFailedException before anything is stored or printed, so a rejected
        /// sale consumes no invoice number.
        /// </summary>
        public CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager, Resto.Front.Api.Devices.IOperationDataContext context)
        {
            _log.StartMethod(new string('=', 30));

            // A null cheque id is looked up as Guid.Empty, so a missing id fails here like a
            // receipt that was never cached.
            if (!_receiptMemoryCache.TryGetReceipt(chequeTask.Id ?? Guid.Empty, out Document document))
            {
                _log.DebugError("Error get receipt");
                throw new PaymentActionFailedException(Resources.Language.ErrorGetReceipt);
            }

            var lastInvoiceReceiptNumber = _storage.GetLastInvoiceReceiptNumber();
            // The new number is one above the last saved one, e.g. last 41 gives invoiceNo 42. It
            // becomes durable only through SaveInvoiceNumber below.
            var invoiceNo = ++lastInvoiceReceiptNumber.Number;
            var customerPinData = _customerPinData.GetCustomerPinData(chequeTask.OrderId); 

            var request = Request.Create(invoiceNumber: invoiceNo, chequeTask: chequeTask, SalesTypeCode.Normal, SalesStatusCode.WaitForApproval, _pluginContextWrapper, context, customerPinData.CustomerPin, customerPinData.CustomerName);
            // Blocks on the HTTP task with Result, so the host thread waits for the fiscal
            // service; a faulted task surfaces as an AggregateException, not as
            // PaymentActionFailedException.
            var response = _eTimsFiscalHttpClient.SendData<Request, PaymentResponse>(request, SendType.Sale).Result;

            if (response.IsSuccessful == false)
            {
                _log.DebugError("IsSuccessful = false", response);
                throw new PaymentActionFailedException($"{response.Message}, {response.StatusCode}");
            }

            // Fiscal data is appended to the cached document itself, so the printed copy and the
            // copy stored on the order both include it.
            UpdateReceiptDocument(document, response);

            // Links the saved number to the cheque id, again using Guid.Empty when the id is null.
            var invoiceReceiptNumber = InvoiceReceiptNumber.Create(chequeTask.Id ?? Guid.Empty, invoiceNo);
            _storage.SaveInvoiceNumber(invoiceReceiptNumber);

            _log.DebugInfo($"PrintReceiptCheque({_pluginCashRegister.DeviceId}, {document})");
            _pluginContextWrapper.Operation.PrintReceiptCheque(_pluginCashRegister.DeviceId, document);

            // The finished document is stored under a key built from the order number, replacing
            // any earlier copy for that order.
            _pluginContextWrapper.Operation.AddOrUpdateCustomData(GlobalConst.GetPluginKey(chequeTask.OrderNumber), document);
            // Only sales record their invoice number under the order's return key, so a refund
            // never replaces the number of the sale it reverses.
            if (!chequeTask.IsRefund)
            {
                _pluginContextWrapper.Operation.AddOrUpdateCustomData(GlobalConst.GetPluginReturnKey(chequeTask.OrderId), invoiceNo);
            }

            _log.FinishMethod();
            return GetCashRegisterData();
        }

        /// <summary>
        /// Appends fiscal lines in a fixed order: heading, SCU id, invoice pair, internal data,
        /// signature, optional customer name and PIN, then the QR code. With no DataRequest it
        /// leaves the document unchanged and the cheque still prints.
        /// </summary>
        private void UpdateReceiptDocument(Document document, PaymentResponse response)
        {
            _log.StartMethod(); 
            if (response.DataRequest == null)
            {
                _log.DebugError("response.DataRequest is null"); 
                return;
            }
            
            document.Markup.Add(new System.Xml.Linq.XElement("center",Resources.Language.SCUInformation));

            var elementScuId = new System.Xml.Linq.XElement("pair",
                new System.Xml.Linq.XAttribute("left", Resources.Language.SCUID),
                new System.Xml.Linq.XAttribute("right", response.DataRequest.ScdcId));
            document.Markup.Add(elementScuId);

            // Shows the SCU receipt number and the invoice number joined by a slash, e.g. 17 and
            // 42 give "17/42".
            var elementInvoice = new System.Xml.Linq.XElement("pair",
                new System.Xml.Linq.XAttribute("left", Resources.Language.CUInvoiceNo),
                new System.Xml.Linq.XAttribute("right", $"{response.DataRequest.ScuReceiptNo}/{response.DataRequest.InvoiceNo}"));

            document.Markup.Add(elementInvoice);

            // Null internal data and signature become empty values, so the pairs still print with
            // a blank right side.
            var elementInternalData = new System.Xml.Linq.XElement("pair",
                new System.Xml.Linq.XAttribute("left", Resources.Language.InternalData),
                new System.Xml.Linq.XAttribute("right", response.DataRequest.InternalData ?? ""));

            document.Markup.Add(elementInternalData);

            var elementSignature = new System.Xml.Linq.XElement("pair",
                new System.Xml.Linq.XAttribute("left", Resources.Language.ReceiptSignature),
                new System.Xml.Linq.XAttribute("right", response.DataRequest.Signature ?? ""));

            document.Markup.Add(elementSignature);

            // Customer name and PIN lines appear only when the response carries non-empty values.
            if (!string.IsNullOrEmpty(response.DataRequest.CustomerName))
            {
                var elementCustomerName = new System.Xml.Linq.XElement("pair",
                    new System.Xml.Linq.XAttribute("left", Resources.Language.CustomerName),
                    new System.Xml.Linq.XAttribute("right", response.DataRequest.CustomerName));

                document.Markup.Add(elementCustomerName);
            }

            if (!string.IsNullOrEmpty(response.DataRequest.CustomerPin))
            {
                var elementCustomerPin = new System.Xml.Linq.XElement("pair",
                    new System.Xml.Linq.XAttribute("left", Resources.Language.CustomerPin),
                    new System.Xml.Linq.XAttribute("right", response.DataRequest.CustomerPin));

                document.Markup.Add(elementCustomerPin);
            }

            // The QR code encodes the verification URL with high error correction, inside a
            // centered block.
            var qrCode = new System.Xml.Linq.XElement("center",
                new System.Xml.Linq.XElement("qrcode",
                    new System.Xml.Linq.XAttribute("size", "normal"),
                    new System.Xml.Linq.XAttribute("correction", "high"),
                    response.DataRequest.InvoiceVerificationUrl)
            );
            document.Markup.Add(qrCode);
            _log.FinishMethod(); 
        }

        public CashRegisterResult GetCashRegisterData()
        {
            _log.StartMethod();
            // Every argument except one is null; the only value filled in is the current local
            // time formatted by the current culture.
            var cashRegisterResult = new CashRegisterResult(null, null, null, null, null, null, null, DateTime.Now.ToString(), null, null, null);
            _log.FinishMethod("cashRegisterResult is", cashRegisterResult);
            return cashRegisterResult;
        }

        public DeviceInfo GetDeviceInfo()
        {
            // The comment repeats the state's enum name, so the host sees the same text as the
            // state.
            return new DeviceInfo
            {
                State = _deviceState,
                Comment = _deviceState.ToString(),
                Settings = _pluginCashRegister.DeviceSettings,
            };
        }

        public QueryInfoResult GetQueryInfo()
        {
            _log.StartMethod();
            // Query results come entirely from the query manager; this method only adds logging
            // around the call.
            var queryInfoResult = _queryInfoManager.GetQueryInfoResult();
            _log.FinishMethod();
            return queryInfoResult;
        }

        #region Not implemented interface memthods

        public void CustomerDisplayIdle(TimeSpan timeToIdle)
        {
        }

        public void CustomerDisplayText(CustomerDisplayTextTask task)
        {
        }

        public CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager)
        {
            return GetCashRegisterData();
        }

        public CashRegisterResult DoOpenSession(OpenSessionTask task, IUser cashier, IViewManager viewManager)
        {
            return GetCashRegisterData();
        }

        public CashRegisterStatus GetCashRegisterStatus(GetCashRegisterStatusTask task)
        {
            _log.StartMethod();
            var cashRegisterStatus = new CashRegisterStatus();
            // Always reports error code 0; the status bar shows the current state's name.
            cashRegisterStatus.ErrorCode = 0;
            cashRegisterStatus.StatusBarInfo = _deviceState.ToString();
            _log.FinishMethod();
            return cashRegisterStatus;
        }

        public bool IsDrawerOpened()
        {
            // Always reports the drawer as closed, and OpenDrawer does nothing.
            return false;
        }

        public void OpenDrawer(IUser cashier, IViewManager viewManager)
        {
        }

        public CashRegisterResult PrintText(PrintTextTask task, IUser cashier)
        {
            return GetCashRegisterData();
        }

        public void RemoveDevice()
        {
            // Marks the device as permanently failed; only a later Start returns it to READY.
            _deviceState = State.PERMANENTLY_FAILED;
        }

        public void Start()
        {
            _deviceState = State.READY;
        }

        public void Stop()
        {
            _deviceState = State.STOPPED;
        }

        public void Setup(DeviceSettings settings)
        {
            _log.StartMethod();
            // Settings are updated first so that the reseed below reads the new start value.
            _pluginCashRegister.Update(settings);
           // Applying settings seeds the counter as the constructor does; only a start value above
           // the latest number moves invoice numbering on to it.
           _storage.SetInvoiceNumber((int)(_pluginCashRegister.InvoiceNoStartSetting.Value ?? 1));
            _log.FinishMethod();
        }

        #endregion
    }
}
