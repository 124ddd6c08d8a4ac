/*
 * Tests the rules behind a sales request: payment type, tax code and tourist tax from the tax
 * category, item codes, when a service response counts as successful, and how the HTTP client
 * reports failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using FrontHost;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.ETimsFiscalPlugin.Enums;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Models;
using Xunit;

namespace Resto.Front.Api.ETimsFiscalPlugin.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Each row sets cash, card and credit sums for a 200 order. A single non-zero kind picks
        /// its own type, and a 100/100 split of cash and card falls to Other.
        /// </summary>
        [Theory]
        [InlineData(200, 0, 0, "Cash")]
        [InlineData(0, 200, 0, "Debit_Credit_Card")]
        [InlineData(0, 0, 200, "Credit")]
        [InlineData(100, 100, 0, "Other")]
        public void RequestPicksThePaymentType(int cash, int card, int credit, string expected)
        {
            using (var plugin = new PluginUnderTest())
            {
                var task = PluginUnderTest.Order(Guid.NewGuid(), 1, plugin.AddProduct("Tea", "1"), 2, 100);
                // Replaces the 200 cash payment that Order puts in, so only the row's sums count.
                task.CashPayment = cash;
                task.CardPayments.Add(new ChequeCardPayment { Sum = card });
                task.CreditSum = credit;

                var request = Request.Create(1, task, SalesTypeCode.Normal, SalesStatusCode.WaitForApproval, plugin.Services.GetRequiredService<IPluginContextWrapper>(), null);

                Assert.Equal(expected, request.PaymentType.ToString());
            }
        }

        [Fact]
        public void TouristTaxIsTakenOutAndTaxCodeReadFromTheCategory()
        {
            using (var plugin = new PluginUnderTest())
            {
                // The part after "+" is the tourist tax and the part before it is the tax code. A
                // decimal point or a comma both parse, as the 2.5 cases show.
                var levied = plugin.AddProduct("Room", "1", taxCategory: "B+2");
                var task = PluginUnderTest.Order(Guid.NewGuid(), 1, levied, 1, 116);

                var line = SalesItem.CreateFoSells(task.Sales, plugin.Services.GetRequiredService<IPluginContextWrapper>()).Single();

                // The levy comes off the line: 116 in gives 114 for both amount and unit price.
                Assert.Equal(114m, line.Amount);
                Assert.Equal(114m, line.UnitPrice);
                Assert.Equal("B", levied.GetTaxCode());
                Assert.Equal(2m, levied.GetTouristTax());
                Assert.Equal(2.5m, plugin.AddProduct("Spa", "4", taxCategory: "B+2.5").GetTouristTax());
                Assert.Equal(2.5m, plugin.AddProduct("Gym", "5", taxCategory: "B+2,5").GetTouristTax());
                // With no "+", the whole category is the code and the tourist tax is 0.
                Assert.Equal("Exempt", plugin.AddProduct("Bread", "2", taxCategory: "Exempt").GetTaxCode());
                Assert.Equal(0m, plugin.AddProduct("Tea", "3").GetTouristTax());
            }
        }

        [Fact]
        public void ItemCodeTakesCountryTagTypeAndUnit()
        {
            var imported = new Product { Number = "15", Type = ProductType.Service, MeasuringUnitName = "KG",
                ProductTags = new List<IProductTag> { new ProductTag { GroupName = "orgCountryCode", Value = "UG" } } };
            var local = new Product { Number = "15", Type = ProductType.Modifier, MeasuringUnitName = "box" };

            // The code is built from country, type digit, "OU", unit and the number padded to
            // seven digits: the UG tag, 3 for a service, KG and 15 give UG3OUKG0000015.
            Assert.Equal("UG3OUKG0000015", ETimsItemCode.Create(imported).GetCode(imported.Number));
            // Without a country tag the code starts with KE, a modifier gives 2, and the unit
            // "box" becomes U.
            Assert.Equal("KE2OUU0000015", ETimsItemCode.Create(local).GetCode(local.Number));
            Assert.Equal("L", ETimsItemCode.MapUnit("l"));
        }

        /// <summary>
        /// Only a 200 status with no errors and no "already exists" message counts as success.
        /// </summary>
        [Theory]
        [InlineData("{\"status\":200,\"message\":\"Invoice signed\"}", true)]
        [InlineData("{\"status\":200,\"message\":\"Invoice 2 already exists\"}", false)]
        [InlineData("{\"status\":200,\"message\":\"ok\",\"errors\":[{\"index\":0,\"itemCode\":\"A\",\"message\":\"bad\"}]}", false)]
        [InlineData("{\"status\":400,\"message\":\"Bad request\"}", false)]
        public void ResponseSucceedsOnlyOnPlainOk(string json, bool expected)
        {
            Assert.Equal(expected, JsonConvert.DeserializeObject<SalesItemResponse>(json).IsSuccessful);
        }

        [Fact]
        public void ClientAnswersAnErrorWhenTheServiceIsDown()
        {
            using (var plugin = new PluginUnderTest())
            {
                plugin.Service.Dispose();

                var response = Get(plugin);

                // The failure comes back as a 500 response with a message, not as an exception
                // from Result.
                Assert.Equal(HttpStatusCode.InternalServerError, response.Status);
                Assert.False(string.IsNullOrEmpty(response.Message));
                Assert.False(response.IsSuccessful);
            }
        }

        [Fact]
        public async Task ClientAnswersAnErrorWhenTheBodyIsNotJson()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint
            // below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var answer = Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    // One read takes in the request, up to 4096 bytes; its content is not checked.
                    stream.Read(new byte[4096], 0, 4096);
                    // A 200 reply whose 14-byte body is HTML, so the status is fine but JSON
                    // parsing fails.
                    var reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 14\r\nConnection: close\r\n\r\n<html>hi</html");
                    stream.Write(reply, 0, reply.Length);
                }
            });

            using (var plugin = new PluginUnderTest($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}"))
            {
                var response = Get(plugin);
                await answer;
                listener.Stop();

                Assert.Equal(HttpStatusCode.InternalServerError, response.Status);
                // A parse failure is also reported as 500, with a message starting "JSON Error".
                Assert.StartsWith("JSON Error", response.Message);
            }
        }

        /// <summary>
        /// Sends a null body as a GetItems request and blocks on the task's result.
        /// </summary>
        private static SalesItemResponse Get(PluginUnderTest plugin) =>
            plugin.Services.GetRequiredService<IETimsFiscalHttpClient>().SendData<object, SalesItemResponse>(null, SendType.GetItems).Result;
    }
}
