/*
 * Checks that pay-in, pay-out and X/Z report slips are printed through the host, and that pay-ins
 * and pay-outs send nothing to the tax-invoicing service.
 */
using System.Linq;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.ETimsFiscalPlugin.Resources;
using Xunit;

namespace Resto.Front.Api.ETimsFiscalPlugin.Tests
{
    public class ReportTests
    {
        [Fact]
        public void PayInAndPayOutSlipsArePrintedNotSent()
        {
            using (var plugin = new PluginUnderTest())
            {
                plugin.CashRegister.DoPayIn(new PayInTask { Sum = 1234.5m, CashierName = "Ann" }, null, null);
                plugin.CashRegister.DoPayOut(new PayOutTask { Sum = 20m, CashierName = "Bob" }, null, null);

                var slips = plugin.Operations.Printed.Select(x => (x.printer, text: x.document.Markup.ToString())).ToList();
                // Cash slips go to the register's own printer, named by the point of sale id.
                Assert.All(slips, x => Assert.Equal($"cash register {plugin.PointOfSale.Id}", x.printer));
                Assert.Contains(Language.PayInTitle, slips[0].text);
                Assert.Contains("right=\"Ann\"", slips[0].text);
                // Amounts appear in N2 format in the current culture, so 1234.5 is compared after
                // the same formatting.
                Assert.Contains($"left=\"{Language.PayInAmountLabel}\" right=\"{1234.5m:N2}\"", slips[0].text);
                Assert.Contains("All totals are in KES", slips[0].text);
                Assert.Contains(Language.PayOutTitle, slips[1].text);
                Assert.Contains($"left=\"{Language.PayOutAmountLabel}\" right=\"{20m:N2}\"", slips[1].text);
                // Neither slip reaches the service.
                Assert.Empty(plugin.Service.Received);
            }
        }

        [Fact]
        public void XAndZReportsArePrintedOnTheReportPrinter()
        {
            using (var plugin = new PluginUnderTest())
            {
                plugin.CashRegister.DoXReport(new XReportTask(), null, null);
                plugin.CashRegister.DoZReport(null, new ZReportTask(), null, null);

                Assert.Equal(new[] { "report printer", "report printer" }, plugin.Operations.Printed.Select(x => x.printer));
                // Each report is identified by the text of its center element.
                Assert.Equal(new[] { "X_REPORT", "Z_REPORT" }, plugin.Operations.Printed.Select(x => x.document.Markup.Element("center").Value));
            }
        }
    }
}
