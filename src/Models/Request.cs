/*
 * Builds the JSON body sent for a sale or refund receipt from a cheque task, and also holds the
 * fields a reply can fill in. Create is the entry point: it turns the cheque's sales into
 * SalesItem lines, picks one payment code from the cheque's payment totals, reads the currency
 * from the host restaurant and, for refunds, a stored original invoice number, then passes all of
 * it to the public constructor. Properties are set only through constructors, and any that are
 * null are left out of the JSON.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.ETimsFiscalPlugin.Enums;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Project;
using Resto.Front.Api.Devices;

namespace Resto.Front.Api.ETimsFiscalPlugin.Models
{
    internal class Request
    {
        /// <summary>
        /// Passed as the exchange rate by Create, so every request it builds carries an exchange
        /// rate of 0.
        /// </summary>
        private const int _defaultRate = 0;
        /// <summary>
        /// Starting value for the original invoice number; it stays null, and so is omitted from
        /// the JSON, unless the cheque is a refund.
        /// </summary>
        private const string _noReturnValue = null;

        [JsonProperty("invoiceNo", NullValueHandling = NullValueHandling.Ignore)]
        public int? InvoiceNo { get; private set; }

        [JsonProperty("traderInvoiceNo", NullValueHandling = NullValueHandling.Ignore)]
        public string TraderInvoiceNo { get; private set; }

        [JsonProperty("traderOrgInvoiceNo", NullValueHandling = NullValueHandling.Ignore)]
        public string TraderOrgInvoiceNo { get; private set; }

        [JsonProperty("totalAmount", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? TotalAmount { get; private set; }

        [JsonProperty("totalTaxableAmount", NullValueHandling = NullValueHandling.Ignore)]
        public double? TotalTaxableAmount { get; private set; }

        [JsonProperty("totalTaxAmount", NullValueHandling = NullValueHandling.Ignore)]
        public double? TotalTaxAmount { get; private set; }

        [JsonProperty("paymentType", NullValueHandling = NullValueHandling.Ignore)]
        public PaymentTypeCode PaymentType { get; private set; }

        [JsonProperty("salesTypeCode", NullValueHandling = NullValueHandling.Ignore)]
        public SalesTypeCode SalesTypeCode { get; private set; }

        [JsonProperty("receiptTypeCode", NullValueHandling = NullValueHandling.Ignore)]
        public ReceiptTypeCode ReceiptTypeCode { get; private set; }

        [JsonProperty("salesStatusCode", NullValueHandling = NullValueHandling.Ignore)]
        public SalesStatusCode SalesStatusCode { get; private set; }

        [JsonProperty("salesDate", NullValueHandling = NullValueHandling.Ignore)]
        public string SalesDate { get; private set; }

        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string Currency { get; private set; }

        [JsonProperty("internalData", NullValueHandling = NullValueHandling.Ignore)]
        public string InternalData { get; private set; }

        [JsonProperty("signature", NullValueHandling = NullValueHandling.Ignore)]
        public string Signature { get; private set; }

        [JsonProperty("scdcId", NullValueHandling = NullValueHandling.Ignore)]
        public string ScdcId { get; private set; }

        [JsonProperty("scuReceiptDate", NullValueHandling = NullValueHandling.Ignore)]
        public string ScuReceiptDate { get; private set; }

        [JsonProperty("scuReceiptNo", NullValueHandling = NullValueHandling.Ignore)]
        public int? ScuReceiptNo { get; private set; }

        [JsonProperty("invoiceVerificationUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string InvoiceVerificationUrl { get; private set; }

        [JsonProperty("exchangeRate", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? ExchangeRate { get; private set; }

        [JsonProperty("salesItems", NullValueHandling = NullValueHandling.Ignore)]
        public List<SalesItem> SalesItems { get; private set; }

        [JsonProperty("customerPin", NullValueHandling = NullValueHandling.Ignore)]
        public string CustomerPin { get; private set; }

        [JsonProperty("customerName", NullValueHandling = NullValueHandling.Ignore)]
        public string CustomerName { get; private set; }

        /// <summary>
        /// Used by Newtonsoft.Json when reading a request back; it also fills the reply-side fields
        /// such as InternalData, Signature, ScdcId and ScuReceiptNo that the public constructor
        /// leaves null.
        /// </summary>
        [JsonConstructor]
        private Request(int? invoiceNo, string traderInvoiceNo, decimal? totalAmount, double? totalTaxableAmount, double? totalTaxAmount, PaymentTypeCode paymentType, SalesTypeCode salesTypeCode, ReceiptTypeCode receiptTypeCode, SalesStatusCode salesStatusCode, string salesDate, string currency, string internalData, string signature, string scdcId, string scuReceiptDate, int? scuReceiptNo, string invoiceVerificationUrl, decimal? exchangeRate, List<SalesItem> salesItems, string customerPin, string customerName)
        {
            TraderInvoiceNo = traderInvoiceNo;
            TotalAmount = totalAmount;
            PaymentType = paymentType;
            SalesTypeCode = salesTypeCode;
            ReceiptTypeCode = receiptTypeCode;
            SalesStatusCode = salesStatusCode;
            SalesDate = salesDate;
            Currency = currency;

            InvoiceNo = invoiceNo;
            TotalTaxableAmount = totalTaxableAmount;
            TotalTaxAmount = totalTaxAmount;
            
            InternalData = internalData;
            Signature = signature;
            ScdcId = scdcId;
            ScuReceiptDate = scuReceiptDate;
            ScuReceiptNo = scuReceiptNo;
            InvoiceVerificationUrl = invoiceVerificationUrl;
            ExchangeRate = exchangeRate;
            SalesItems = salesItems;
            CustomerPin = customerPin;
            CustomerName = customerName;
        }

        /// <summary>
        /// Sets only the fields a trader sends; invoice number, tax totals and the signing fields
        /// stay null and are therefore not serialized.
        /// </summary>
        public Request(string traderInvoiceNo, string traderOrgInvoiceNo, decimal totalAmount, PaymentTypeCode paymentType, SalesTypeCode salesTypeCode, ReceiptTypeCode receiptTypeCode, SalesStatusCode salesStatusCode, string salesDate, string currency, decimal exchangeRate, List<SalesItem> salesItems, string customerPin, string customerName)
        {
            TraderInvoiceNo = traderInvoiceNo;
            TraderOrgInvoiceNo = traderOrgInvoiceNo;
            TotalAmount = totalAmount;
            PaymentType = paymentType;
            SalesTypeCode = salesTypeCode;
            ReceiptTypeCode = receiptTypeCode;
            SalesStatusCode = salesStatusCode;
            SalesDate = salesDate;
            Currency = currency;
            ExchangeRate = exchangeRate;
            SalesItems = salesItems;
            CustomerPin = customerPin;
            CustomerName = customerName;
        }

        /// <summary>
        /// invoiceNumber becomes TraderInvoiceNo as its decimal text, e.g. 42 gives "42".
        /// customerPin and customerName default to empty strings, which are not null and so are
        /// still written to the JSON.
        /// </summary>
        internal static Request Create(int invoiceNumber, ChequeTask chequeTask, SalesTypeCode salesTypeCode, SalesStatusCode salesStatusCode, IPluginContextWrapper pluginContext, IOperationDataContext context, string customerPin = "", string customerName = "") 
        {
            // Converted once and reused both as the line items and as the source of the total
            // amount.
            var sellRequest = SalesItem.CreateFoSells(chequeTask.Sales, pluginContext);
            var paymentType = GetPaymentType(chequeTask);
            var currency = pluginContext.Operation.GetHostRestaurant().Currency.IsoName;
            // A refund cheque becomes a credit note; any other cheque is an ordinary sale.
            var receiptTypeCode = chequeTask.IsRefund ? ReceiptTypeCode.Credit_Note : ReceiptTypeCode.Sale;

            string traderOrgInvoiceNo = _noReturnValue;
            if (chequeTask.IsRefund)
            {
                // Looked up in the operation's custom data under a key built from the cheque's
                // order id, so a refund carries the original invoice number only if a value was
                // saved under that key for the same order.
                traderOrgInvoiceNo = pluginContext.Operation.TryGetCustomData<string>(GlobalConst.GetPluginReturnKey(chequeTask.OrderId));
            }
                     
            // The total is the sum of line amounts with a missing amount counted as 0, e.g. lines
            // of 150, null and 50 give 200; the sale date is the cheque's operation time as 14
            // digits from year down to second.
            return new Request(invoiceNumber.ToString(), traderOrgInvoiceNo, sellRequest.Sum(x => x.Amount.GetValueOrDefault()), paymentType, salesTypeCode, receiptTypeCode, salesStatusCode, chequeTask.OperationTime.ToString("yyyyMMddHHmmss"), currency, _defaultRate, sellRequest, customerPin, customerName);
        }

        /// <summary>
        /// Gives a specific code only when exactly one of cash, card and credit is positive and the
        /// other two are zero; mixed payments, or all three zero, give Other. Example: cash 300,
        /// cards 0, credit 0 gives Cash; cash 100 with card 200 gives Other.
        /// </summary>
        private static PaymentTypeCode GetPaymentType(ChequeTask chequeTask)
        {
            PaymentTypeCode paymentType = PaymentTypeCode.Other;
            // A missing card payment list counts as a card total of 0.
            var cardSum = chequeTask.CardPayments?.Sum(x => x.Sum) ?? 0;

            if (chequeTask.CashPayment > 0 && cardSum == 0 && chequeTask.CreditSum == 0)
            {
                paymentType = PaymentTypeCode.Cash;
            }
            else if (chequeTask.CashPayment == 0 && cardSum > 0 && chequeTask.CreditSum == 0)
            {
                paymentType = PaymentTypeCode.Debit_Credit_Card;
            }
            else if (chequeTask.CashPayment == 0 && cardSum == 0 && chequeTask.CreditSum > 0)
            {
                paymentType = PaymentTypeCode.Credit;
            }

            return paymentType;
        }
    }
}
