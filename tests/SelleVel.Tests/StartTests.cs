/*
 * Checks that loading the add-in puts its commands on the worksheet menu, gives the Simulation
 * entries their expected parameters, adds Edit to the Active Chart bar and exposes the tools
 * object, and that quitting the host disposes a Quick View form left open.
 */
using System.Linq;
using System.Windows.Forms;
using ExcelHost;
using Xunit;
using Office = Microsoft.Office.Core;

namespace SelleVel.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoadingPutsTheCommandsOnTheMenuAndQuitShutsDown()
        {
            Ui.Run(() =>
            {
                Host host = Host.FromText("[Sheet1]\nA1 1\n");
                string menu = host.Execute("menu");
                Assert.Contains("Insert Random Distribution", menu);
                Assert.Contains("Correlation", menu);
                Office.CommandBarPopup sim = (Office.CommandBarPopup)host.App.CommandBars["Worksheet Menu Bar"].Controls["Simulation"];
                Assert.Equal("14128", sim.Controls["Run Simulation"].Parameter);
                Assert.Equal("14137", sim.Controls["Register"].Parameter);
                Assert.Contains("Edit", string.Join(",", host.App.CommandBars["Active Chart"].Controls.Cast<Office.CommandBarControl>().Select(c => c.Caption)));
                Assert.IsType<RiskAMPTools>(host.AddIn.Object);

                host.Execute("menu Quick View");
                // Exactly one Quick View form must be open, so that its disposal after Quit can be
                // checked.
                Form quickView = Application.OpenForms.OfType<QuickView>().Single();
                host.Quit();
                Assert.True(quickView.IsDisposed);
            });
        }
    }
}
