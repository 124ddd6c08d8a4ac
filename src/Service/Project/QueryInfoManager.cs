/*
 * Backs the device's query-info commands by listing the commands the plugin offers and running the
 * one chosen. GetQueryInfoResult builds the list from the QueryInfoType enum. InitialCommandCode
 * sends a chosen value to one of two handlers. PrintReceipt reprints a stored receipt for an order
 * number the cashier enters, and SalesItemManager uploads missing sale items. The handler's text
 * is wrapped in a DirectIoResult with an empty document, and errors are reported the same way, as
 * text, rather than thrown.
 */
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.ETimsFiscalPlugin.Attributes;
using Resto.Front.Api.ETimsFiscalPlugin.Enums;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Models;
using Resto.Front.Api.ETimsFiscalPlugin.Resources;
using System;
using System.Collections.Generic;
using DocumentResults = Resto.Front.Api.Data.Device.Results.Document;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Project
{
    internal class QueryInfoManager : IQueryInfoManager
    {
        private readonly IPluginCashRegisterSettings _pluginCashRegister;
        private readonly IOrderNumberDialogService _orderNumberDialog;
        private readonly IPluginContextWrapper _pluginContextWrapper;
        private readonly ISalesItemManager _salesItemManager;
        private readonly ILog _log;

        public QueryInfoManager(
            IPluginContextWrapper pluginContext,
            ISalesItemManager salesItemManager,
            IPluginCashRegisterSettings pluginCashRegister,
            IOrderNumberDialogService orderNumberDialog)
        {
            _pluginCashRegister = pluginCashRegister;
            _orderNumberDialog = orderNumberDialog;
            _pluginContextWrapper = pluginContext;
            _salesItemManager = salesItemManager;
            _log = pluginContext.Log;
        }

        public QueryInfoResult GetQueryInfoResult()
        {
            _log.StartMethod();

            var supportedCommands = new List<SupportedCommand>();

            // Every enum value except None becomes a command, so a new QueryInfoType member is
            // listed here automatically and must also be handled in InitialCommandCode, whose
            // default branch throws; its display text is the Language resource named like the
            // value, and a missing resource gives a null text.
            foreach (QueryInfoType commandType in Enum.GetValues(typeof(QueryInfoType)))
            {
                if (commandType == QueryInfoType.None)
                    continue;

                supportedCommands.Add(new SupportedCommand(
                    commandType.ToString(),
                    Language.ResourceManager.GetString(commandType.ToString())));
            }

            QueryInfoResult result = new QueryInfoResult()
            {
                SupportedCommands = supportedCommands
            };

            _log.FinishMethod();
            return result;
        }

        public DirectIoResult InitialCommandCode(QueryInfoType queryInfoType)
        {
            _log.StartMethod($"queryInfoType is", queryInfoType);

            DirectIoResult result;

            try
            {
                string directIoResult;

                switch (queryInfoType)
                {
                    // None and any unlisted value throw, and the catch below turns the exception
                    // message into the command's result text.
                    case QueryInfoType.None:
                        throw new NotImplementedException($"QueryInfoType {queryInfoType} is not implemented.");

                    case QueryInfoType.PrintReceipt:
                        directIoResult = PrintReceipt();
                        break;

                    case QueryInfoType.SendItems:
                        directIoResult = _salesItemManager.SendNewSaleItems();
                        break;

                    default:
                        throw new NotImplementedException($"QueryInfoType {queryInfoType} is not implemented.");
                }

                result = new DirectIoResult(new DocumentResults(), directIoResult);
            }
            catch (Exception e)
            {
                _log.DebugError(e);

                // Errors return early as text in the result, so FinishMethod is not logged for
                // them.
                return new DirectIoResult(new DocumentResults(), e.Message);
            }

            _log.FinishMethod("directIoResult is", result);
            return result;
        }

        /// <summary>
        /// Asks the cashier for an order number and reprints the receipt document stored for it.
        /// Input that is not an integer, or an order with no stored document, returns a localized
        /// message naming the input or followed by the number instead of printing.
        /// </summary>
        private string PrintReceipt()
        {
            _log.StartMethod();

            string input = _orderNumberDialog.Show();

            // Non-numeric input, including null or empty input, returns the formatted
            // parse-failure message.
            if (int.TryParse(input, out int orderNumber))
            {
                _log.DebugInfo("Parsed order number is", orderNumber);
            }
            else
            {
                _log.DebugWarn("Failed to parse order number from input", input);
                return string.Format(Language.FailedToParseOrderNumberFromInput, input);
            }

            // The document must have been saved under the GetPluginKey form of the same number,
            // for example "P-42" for order 42 when the assembly name is "P".
            var document = _pluginContextWrapper.Operation.TryGetCustomData<Resto.Front.Api.Data.Print.Document>(GlobalConst.GetPluginKey(orderNumber));

            if (document is null)
            {
                _log.DebugWarn(
                    "No document found for the receipt.",
                    $"{nameof(orderNumber)} is {orderNumber}");

                // The message is the resource text followed directly by the number, with no
                // separator added.
                return $"{Language.NoDocumentFoundForTheReceipt}{orderNumber}";
            }

            // Prints on the device whose id is held in the cash register settings.
            _pluginContextWrapper.Operation.PrintReceiptCheque(_pluginCashRegister.DeviceId, document);
            _log.FinishMethod($"{nameof(PrintReceipt)} finished successfully.");

            return Language.Ok;
        }
    }
}
