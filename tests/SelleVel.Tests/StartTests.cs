using System.Linq;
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
                Assert.Contains("Run Simulation", menu);
                Assert.Contains("Quick View", menu);
                Office.CommandBarPopup sim = (Office.CommandBarPopup)host.App.CommandBars["Worksheet Menu Bar"].Controls["Simulation"];
                Office.CommandBarControl run = sim.Controls["Run Simulation"];
                Assert.Equal("14128", run.Parameter);
                Assert.NotNull(host.App.CommandBars["Active Chart"]);
                Assert.IsType<RiskAMPTools>(host.AddIn.Object);
                host.Quit();
            });
        }
    }
}
