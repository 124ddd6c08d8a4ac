/*
 * Exercises the cash register's direct I/O commands: uploading host products to the tax-invoicing
 * service, listing and rejecting command names, and reprinting a stored receipt. Each test builds
 * and disposes its own PluginUnderTest.
 */
using System;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.ETimsFiscalPlugin.Resources;
using Xunit;

namespace Resto.Front.Api.ETimsFiscalPlugin.Tests
{
    public class CommandTests
    {
        [Fact]
        public void ItemUploadSendsWhatTheServiceLacks()
        {
            using (var plugin = new PluginUnderTest())
            {
                var sugar = plugin.AddProduct("Sugar", "1");
                plugin.AddProduct("Milk", "2", ProductType.Modifier);
                plugin.AddProduct("Tea", "3", ProductType.Dish);
                plugin.AddProduct("Old", "4", isActive: false);

                // The dish and the inactive product are left out, so Sugar and Milk make 2. Their
                // codes differ only in the type digit: 1 for goods and 2 for a modifier.
                Assert.Equal("2 of 2 items added", plugin.DirectIo("SendItems"));
                Assert.Equal(new[] { "KE1OUU0000001", "KE2OUU0000002" }, plugin.Service.Items.Select(x => (string)x["itemCode"]).OrderBy(x => x));

                plugin.AddProduct("Salt", "5");
                // Items the service already holds are skipped, so Salt is sent alone.
                Assert.Equal("1 of 1 items added", plugin.DirectIo("SendItems"));
                Assert.Equal("KE1OUU0000005", (string)plugin.Service.Received.Last().Single()["itemCode"]);

                // Once renamed, Sugar is sent again under its old code, and the service's refusal
                // is listed on its own line.
                sugar.Name = "Brown sugar";
                Assert.Equal(
                    $"0 of 1 items added{Environment.NewLine}Brown sugar: KE1OUU0000001 - Item KE1OUU0000001 already exists",
                    plugin.DirectIo("SendItems"));
            }
        }

        [Fact]
        public void CommandListAndUnknownCommand()
        {
            using (var plugin = new PluginUnderTest())
            {
                var commands = plugin.CashRegister.GetQueryInfo().SupportedCommands;

                Assert.Equal(new[] { "PrintReceipt", "SendItems" }, commands.Select(x => x.Code));
                Assert.Equal(new[] { Language.PrintReceipt, Language.SendItems }, commands.Select(x => x.Name));
                // An unknown name gives this fixed text, not an exception.
                Assert.Equal("ERROR Get QueryInfoType", plugin.DirectIo("Unknown"));
            }
        }

        [Fact]
        public void ReprintPrintsTheStoredReceiptOrSaysWhyNot()
        {
            using (var plugin = new PluginUnderTest())
            {
                plugin.Sell(PluginUnderTest.Order(Guid.NewGuid(), 7, plugin.AddProduct("Tea", "1"), 1, 100));

                plugin.OrderNumberAnswer = "7";
                Assert.Equal(Language.Ok, plugin.DirectIo("PrintReceipt"));
                Assert.Equal(2, plugin.Operations.Printed.Count);
                // The reprint is the document stored at sale time, so its markup matches the first
                // print.
                Assert.Equal(plugin.Operations.Printed[0].document.Markup.ToString(), plugin.Operations.Printed[1].document.Markup.ToString());

                plugin.OrderNumberAnswer = "abc";
                // Bad or unknown order numbers only answer with a message and print nothing.
                Assert.Equal("Failed to parse the order number from: 'abc'.", plugin.DirectIo("PrintReceipt"));
                plugin.OrderNumberAnswer = "99";
                Assert.Equal(Language.NoDocumentFoundForTheReceipt + "99", plugin.DirectIo("PrintReceipt"));
                Assert.Equal(2, plugin.Operations.Printed.Count);
            }
        }
    }
}
