/*
 * Follows cheques through PluginUnderTest.Sell. A sale is sent to the tax-invoicing service,
 * printed with its signature data and stored for reprints and refunds, and a refund names the
 * sale's invoice. A refusal, or a cheque the processor never saw, fails the payment, and a
 * customer PIN set on the payment screen goes with the sale.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Models;
using Resto.Front.Api.ETimsFiscalPlugin.Resources;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Project;
using Resto.Front.Api.Exceptions;
using Xunit;

namespace Resto.Front.Api.ETimsFiscalPlugin.Tests
{
    public class SaleTests
    {
        [Fact]
        public void SaleIsSignedPrintedAndStored()
        {
            using (var plugin = new PluginUnderTest())
            {
                var orderId = Guid.NewGuid();
                var task = PluginUnderTest.Order(orderId, 7, plugin.AddProduct("Tea", "1"), 2, 100);
                plugin.Sell(task);

                var request = plugin.LastRequest;
                // A fresh plugin's first sale goes out as invoice 2, with receipt type "S" for a
                // sale and payment type "01" for the all-cash payment.
                Assert.Equal("2", (string)request["traderInvoiceNo"]);
                Assert.Equal("S", (string)request["receiptTypeCode"]);
                Assert.Equal("01", (string)request["paymentType"]);
                Assert.Equal(200m, (decimal)request["totalAmount"]);
                var line = request["salesItems"].Single();
                Assert.Equal(100m, (decimal)line["unitPrice"]);
                Assert.Equal(200m, (decimal)line["amount"]);
                // qty is read as a double, while money fields are decimal.
                Assert.Equal(2d, (double)line["qty"]);

                var (printer, printed) = plugin.Operations.Printed.Single();
                Assert.Equal($"cash register {plugin.PointOfSale.Id}", printer);
                var markup = printed.Markup.ToString();
                Assert.Contains($"left=\"{Language.SCUID}\" right=\"{plugin.Service.ScdcId}\"", markup);
                Assert.Contains($"left=\"{Language.CUInvoiceNo}\" right=\"1/2\"", markup);
                Assert.Contains(Language.ReceiptSignature, markup);
                Assert.Contains($"{plugin.Service.Url}/verify", printed.Markup.Descendants("qrcode").Single().Value);

                // The receipt markup is kept as JSON in custom data under a key made from order
                // number 7; PrintReceipt reprints from it.
                var stored = JsonConvert.DeserializeObject<Document>(plugin.Operations.CustomData[GlobalConst.GetPluginKey(7)]);
                Assert.Equal(markup, stored.Markup.ToString());
                // The invoice number is kept under a key made from the order id, and a refund
                // later reads it there.
                Assert.Equal("2", plugin.Operations.CustomData[GlobalConst.GetPluginReturnKey(orderId)]);
                // Storage ties the same number to the cheque task id.
                Assert.Equal(2, ((IStorage)plugin).GetInvoiceReceiptNumberByChequeTaskId(task.Id.Value).Number);
            }
        }

        [Fact]
        public void PointsOfSaleWithoutThisRegisterDoNotStopTheSale()
        {
            using (var plugin = new PluginUnderTest())
            {
                // The host's only point of sale now has no cash register, while the device was
                // made for another id.
                plugin.Operations.PointsOfSale.Clear();
                plugin.Operations.PointsOfSale.Add(new PointOfSaleWithoutRegister());

                plugin.Sell(PluginUnderTest.Order(Guid.NewGuid(), 7, plugin.AddProduct("Tea", "1"), 1, 100));

                Assert.Single(plugin.Operations.Printed);
            }
        }

        private sealed class PointOfSaleWithoutRegister : IPointOfSale
        {
            public ICashRegisterInfo CashRegister => null;
        }

        [Fact]
        public void RefundNamesTheSalesInvoice()
        {
            using (var plugin = new PluginUnderTest())
            {
                var orderId = Guid.NewGuid();
                var tea = plugin.AddProduct("Tea", "1");
                plugin.Sell(PluginUnderTest.Order(orderId, 7, tea, 2, 100));
                // Same order id and product, marked as a refund.
                plugin.Sell(PluginUnderTest.Order(orderId, 7, tea, 2, 100, isRefund: true));

                var refund = plugin.LastRequest;
                Assert.Equal("R", (string)refund["receiptTypeCode"]);
                // The refund points back to invoice 2 through the order-id key and takes the next
                // number, 3, for itself.
                Assert.Equal("2", (string)refund["traderOrgInvoiceNo"]);
                Assert.Equal("3", (string)refund["traderInvoiceNo"]);
                Assert.Equal(2, plugin.Operations.Printed.Count);
                // The refund leaves that key holding the sale's number.
                Assert.Equal("2", plugin.Operations.CustomData[GlobalConst.GetPluginReturnKey(orderId)]);
            }
        }

        [Fact]
        public void RefusedSaleOrUncachedReceiptFailsThePayment()
        {
            using (var plugin = new PluginUnderTest())
            {
                var tea = plugin.AddProduct("Tea", "1");
                plugin.Sell(PluginUnderTest.Order(Guid.NewGuid(), 7, tea, 1, 100));
                // The counter goes back, so the next sale asks for an invoice number the service already signed.
                plugin.SaveInvoiceNumber(Service.Storages.InvoiceReceiptNumber.Create(Guid.Empty, 1));

                // The service refuses invoice 2 a second time, which surfaces as
                // PaymentActionFailedException carrying the service's message.
                var refused = Assert.Throws<PaymentActionFailedException>(() => plugin.Sell(PluginUnderTest.Order(Guid.NewGuid(), 8, tea, 1, 100)));
                Assert.Contains("already exists", refused.Message);
                Assert.Single(plugin.Operations.Printed);
                // After the refusal nothing new is printed, the counter stays at 1 and no receipt
                // is stored for order 8.
                Assert.Equal(1, plugin.GetLastInvoiceReceiptNumber().Number);
                Assert.False(plugin.Operations.CustomData.ContainsKey(GlobalConst.GetPluginKey(8)));

                var uncached = Assert.Throws<PaymentActionFailedException>(() =>
                    plugin.CashRegister.DoCheque(PluginUnderTest.Order(Guid.NewGuid(), 9, tea, 1, 100), null, null));
                Assert.Equal(Language.ErrorGetReceipt, uncached.Message);
            }
        }

        [Fact]
        public void CustomerPinFromThePaymentScreenGoesWithTheSale()
        {
            using (var plugin = new PluginUnderTest())
            {
                var orderId = Guid.NewGuid();
                plugin.CustomerPinAnswer = CustomerPinData.Create("P051234567X", "Jane Doe");
                plugin.Services.GetRequiredService<IButtonToPaymentScreen>().CustomerPinButton(orderId);
                // Pressed twice: the dialog records only its last call, so this shows the second
                // press opened with the PIN and name saved by the first.
                plugin.Services.GetRequiredService<IButtonToPaymentScreen>().CustomerPinButton(orderId);
                Assert.Equal(("P051234567X", "Jane Doe"), plugin.CustomerPinShown);

                plugin.Sell(PluginUnderTest.Order(orderId, 7, plugin.AddProduct("Tea", "1"), 1, 100));

                // The saved PIN and name go into the request and onto the printed receipt for the
                // same order id.
                Assert.Equal("P051234567X", (string)plugin.LastRequest["customerPin"]);
                Assert.Equal("Jane Doe", (string)plugin.LastRequest["customerName"]);
                Assert.Contains($"left=\"{Language.CustomerPin}\" right=\"P051234567X\"", plugin.Operations.Printed.Single().document.Markup.ToString());
            }
        }
    }
}
