/*
 * Opens the distribution, Quick View and correlation dialogs through the host's menu commands on
 * small one-sheet models. It checks what the user would see: formula text, which argument panel is
 * visible, the chart type, label texts and, in two tests, pixels of the drawn chart. Simulated
 * cases first mark reference cells through the engine's macro and run a simulation, then select a
 * cell, so the dialog reads that run's data. Each test builds its own Host and quits it in a
 * finally block. Some tests call dialog methods directly to feed inputs that would be hard to
 * reach through a model.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ExcelExtensions;
using ExcelHost;
using Xunit;

namespace SelleVel.Tests
{
    public class DialogTests
    {
        // Presses the menu button and gives the dialog it opened
        static T Open<T>(Host host, string menu) where T : Form
        {
            host.Execute("menu " + menu);
            Ui.Pump(100);
            // Last takes the newest form of the type, so a dialog left open by an earlier call
            // does not make the lookup fail as Single would.
            return Application.OpenForms.OfType<T>().Last();
        }

        static string Text(object form, string control) { return Ui.Field<Control>(form, control).Text; }

        /// <summary>
        /// The percent sign is trimmed so that percent labels parse too. For example, "10.0%" gives
        /// 10.0 on the same scale as the plain label.
        /// </summary>
        static double Number(object form, string label) { return double.Parse(Text(form, label).TrimEnd('%')); }

        static ChartType Chart(object form) { return Ui.Field<RAMPChartCtl>(form, "chart").chartType; }

        // The chart as the user sees it
        static Bitmap Picture(object form)
        {
            RAMPChartCtl chart = Ui.Field<RAMPChartCtl>(form, "chart");
            // The bitmap matches the control's size, so pixel coordinates below are fractions of
            // the chart as drawn on screen.
            Bitmap picture = new Bitmap(chart.Width, chart.Height);
            chart.DrawToBitmap(picture, new Rectangle(0, 0, chart.Width, chart.Height));
            return picture;
        }

        // The chart's blue line or fill, not the gray and black of its frame, grid and text
        static bool Blue(Color c) { return c.B - c.R > 20; }

        // Types into a RefEdit's box, as the user does
        static void Enter(object form, string refEdit, string text)
        {
            Ui.Field<TextBox>(Ui.Field<RefEdit>(form, refEdit), "tbAddress").Text = text;
            Ui.Pump(50);
        }

        static void Click(object form, string link) { Ui.Click(Ui.Field<LinkLabel>(form, link)); }

        // Marks reference cells, as the engine's own command does
        static void Mark(Host host, string cells)
        {
            // Runs the named macro on the given range, as the engine's own command does, so that a
            // simulation collects trials for those cells.
            host.App.Run("RiskAMP_AddReferenceCell", host.App[cells, Type.Missing]);
        }

        [Fact]
        public void InsertDistributionOpensOnTheCellsFormulaOkWritesTheEditAndCancelLeavesIt()
        {
            Ui.Run(() =>
            {
                Host host = Host.FromText("[Model]\nB2 =TriangularValue(1, 2, 6)\nC1 0.5\n");
                try
                {
                    host.Execute("select B2");
                    InsertDistribution d = Open<InsertDistribution>(host, "Insert Random Distribution");
                    // Opening on a triangular formula must show only the triangular panel, with
                    // the arguments reformatted with spaces.
                    Assert.True(Ui.Field<Panel>(d, "panelTriangularArguments").Visible);
                    Assert.False(Ui.Field<Panel>(d, "panelNormalArguments").Visible);
                    Assert.Equal("=TriangularValue( 1, 2, 6 )", Text(d, "tbFormula"));
                    // A constant argument stays in the RefEdit as its literal text, and the label
                    // beside it shows the value after "= ".
                    Assert.Equal("2", Ui.Field<RefEdit>(d, "reTriangularML").Address);
                    Assert.Equal("= 6", Text(d, "lTriangularMax"));

                    Enter(d, "reTriangularMax", "9");
                    Assert.Equal("=TriangularValue( 1, 2, 9 )", Text(d, "tbFormula"));
                    Assert.Equal("= 9", Text(d, "lTriangularMax"));
                    // A cell reference stays in the formula as typed, while the label shows the
                    // cell's value of 0.5.
                    Enter(d, "reTriangularMin", "C1");
                    Assert.Equal("=TriangularValue( C1, 2, 9 )", Text(d, "tbFormula"));
                    Assert.Equal("= 0.5", Text(d, "lTriangularMin"));

                    Ui.Field<Button>(d, "buttonOK").PerformClick();
                    Assert.False(d.Visible);
                    Microsoft.Office.Interop.Excel.Range b2 = host.App["B2", Type.Missing];
                    // OK writes the edited formula into B2, and the new value falls inside the new
                    // range of 0.5 to 9.
                    Assert.Equal("=TriangularValue( C1, 2, 9 )", b2.Formula);
                    Assert.InRange((double)b2.Value2, 0.5, 9);

                    host.Execute("select B2");
                    d = Open<InsertDistribution>(host, "Insert Random Distribution");
                    // Max is raised first so that min can be set to 2 without passing it. Max then
                    // drops to 2, leaving all three equal.
                    Enter(d, "reTriangularMax", "7");
                    // Min, mode and max all alike leave no range to draw
                    Enter(d, "reTriangularMin", "2");
                    Enter(d, "reTriangularMax", "2");
                    Assert.Equal(ChartType.None, Chart(d));

                    // Beta spans 0 to 1 whatever the last chart's minimum was: Beta(2, 2)'s mean marker stands in
                    // the middle, above the curve
                    Click(d, "linkBeta");
                    Ui.Pump(50);
                    Bitmap p = Picture(d);
                    // Samples three columns at the picture's horizontal middle across rows from 5
                    // onward, for example rows 5 to 14 for a 200-pixel height. At least one pixel
                    // there must be darker than near-white red, meaning the mean marker is drawn
                    // above the curve.
                    Assert.Contains(Enumerable.Range(5, p.Height / 10 - 10).SelectMany(y => Enumerable.Range(p.Width / 2 - 1, 3).Select(x => p.GetPixel(x, y))), c => c.R < 240);

                    Click(d, "linkPERT");
                    Enter(d, "rePERTMin", "0");
                    // A PERT range of zero width has nothing to draw, so the chart type must fall
                    // to None.
                    Enter(d, "rePERTMax", "0");
                    Assert.Equal(ChartType.None, Chart(d));
                    Ui.Field<Button>(d, "buttonCancel").PerformClick();
                    Assert.False(d.Visible);
                    // Cancel leaves B2 with the formula written by the earlier OK.
                    Assert.Equal("=TriangularValue( C1, 2, 9 )", host.App["B2", Type.Missing].Formula);
                }
                finally { host.Quit(); }
            });
        }

        [Fact]
        public void QuickViewShowsASimulatedCellsStatisticsAndHistogramAndItsLinkSimulatesAnother()
        {
            Ui.Run(() =>
            {
                Host host = Host.FromText("[Model]\nB2 =NormalValue(10, 2)\nB3 =B2/100 ; 0.0%\nB4 =UniformValue(0, 1)\n");
                try
                {
                    // Only B2 and B3 are marked, so B4 has no trials after the run. The Quick View
                    // and correlation checks below depend on that.
                    Mark(host, "B2:B3");
                    host.Execute("menu Run Simulation");
                    host.Execute("select B2");
                    QuickView qv = Open<QuickView>(host, "Quick View");
                    Assert.InRange(Number(qv, "lMean"), 9.7, 10.3);
                    Assert.InRange(Number(qv, "lSD"), 1.8, 2.2);
                    // The trials come from the engine's array macro. Min and max are compared
                    // within 0.5 because the labels are rounded.
                    double[] trials = ((Array)host.App.Run("SimulationValuesArray", host.App["B2", Type.Missing])).Cast<double>().ToArray();
                    Assert.InRange(Number(qv, "lMin") - trials.Min(), -0.5, 0.5);
                    Assert.InRange(Number(qv, "lMax") - trials.Max(), -0.5, 0.5);
                    Assert.Equal(ChartType.Histogram, Chart(qv));

                    host.Execute("select B3");
                    host.Execute("menu Quick View");
                    // B3 is B2/100 formatted as a percent, so its mean shows with a % sign and
                    // parses, once trimmed, to about 10, like B2's.
                    Assert.EndsWith("%", Text(qv, "lMean"));
                    Assert.InRange(Number(qv, "lMean"), 9.7, 10.3);
                    Assert.InRange(Number(qv, "lSD"), 1.8, 2.2);

                    host.Execute("select B4");
                    host.Execute("menu Quick View");
                    // The unmarked cell has no data, so a message takes the place of the chart.
                    Assert.StartsWith("There is no data available for this cell", Text(qv, "lMessage"));
                    Assert.Equal(ChartType.None, Chart(qv));

                    // After the link is clicked, B4 has data of its own, and its uniform mean near
                    // 0.5 appears with a histogram.
                    Click(qv, "linkLabel1");
                    Assert.StartsWith("This chart shows data from the last simulation", Text(qv, "lMessage"));
                    Assert.InRange(Number(qv, "lMean"), 0.45, 0.55);
                    Assert.Equal(ChartType.Histogram, Chart(qv));
                }
                finally { host.Quit(); }
            });
        }

        [Fact]
        public void CorrelationDrawsTwoSimulatedCellsAndSaysWhenOneHasNoData()
        {
            Ui.Run(() =>
            {
                Host host = Host.FromText("[Model]\nB2 =NormalValue(10, 2)\nB3 =B2*2+NormalValue(0, 1)\nB4 =UniformValue(0, 1)\n");
                try
                {
                    Mark(host, "B2:B3");
                    host.Execute("menu Run Simulation");
                    host.Execute("select B2");
                    CorrelationView cv = Open<CorrelationView>(host, "Correlation");
                    // Address1 starts as the selected cell, so only the second cell is typed.
                    Assert.Equal("B2", cv.Address1);

                    Enter(cv, "reCell2", "B3");
                    Assert.Equal(ChartType.Correlation, Chart(cv));
                    Assert.True(Ui.Field<RAMPChartCtl>(cv, "chart").EmbedOptionEnabled);
                    Assert.StartsWith("This chart shows data from the last simulation", cv.Message);

                    // Swapping in the unmarked cell clears the chart and disables embedding, since
                    // there is nothing to paste.
                    Enter(cv, "reCell2", "B4");
                    Assert.Equal(ChartType.None, Chart(cv));
                    Assert.False(Ui.Field<RAMPChartCtl>(cv, "chart").EmbedOptionEnabled);
                    Assert.StartsWith("There is no data available for one or both cells", cv.Message);
                }
                finally { host.Quit(); }
            });
        }

        [Fact]
        public void ParseCurrentFormulaShowsEachDistributionWithItsArgumentsAndIgnoresOthers()
        {
            Ui.Run(() =>
            {
                Host host = Host.FromText("[Model]\nB2 1\nC1 9\n");
                try
                {
                    host.Execute("select B2");
                    InsertDistribution d = Open<InsertDistribution>(host, "Insert Random Distribution");
                    // formula, the form's formula, panel, chart, a label and its text
                    var cases = new[]
                    {
                        Tuple.Create("=PERTValue(1, 2, 6, 3)", "=PERTValue( 1, 2, 6, 3 )", "PERT", ChartType.PERT, "lPERTLambda", "= 3"),
                        Tuple.Create("=PERTValue(1, 2, 6)", "=PERTValue( 1, 2, 6 )", "PERT", ChartType.PERT, "lPERTLambda", "= 4"),
                        Tuple.Create("=TriangularValue(1, 2, 6)", "=TriangularValue( 1, 2, 6 )", "Triangular", ChartType.Triangular, "lTriangularML", "= 2"),
                        Tuple.Create("=TruncatedNormalValue(10, 2, 5, 15)", "=TruncatedNormalValue( 10, 2, 5, 15 )", "Normal", ChartType.Normal, "lNormalMin", "= 5"),
                        Tuple.Create("=NormalValue(10, 2)", "=NormalValue( 10, 2 )", "Normal", ChartType.Normal, "lNormalSD", "= 2"),
                        Tuple.Create("=BetaValue(2, 30)", "=BetaValue( 2, 30 )", "Beta", ChartType.Beta, "lBetaV", "= 30"),
                        Tuple.Create("=UniformValue(C1, 11)", "=UniformValue( C1, 11 )", "Uniform", ChartType.Uniform, "lUniformMin", "= 9"),
                        Tuple.Create("=SUM(1, 2)", "=UniformValue( C1, 11 )", "Uniform", ChartType.Uniform, "lUniformMax", "= 11"),
                    };
                    // Each case feeds the formula straight to the dialog. The SUM case expects the
                    // state of the case before it to stay, so a formula of another kind is
                    // ignored.
                    foreach (var c in cases)
                    {
                        d.ParseCurrentFormula(c.Item1);
                        Ui.Pump(50);
                        Assert.Equal(c.Item2, Text(d, "tbFormula"));
                        // Each panel's visibility is compared with the formula text prefixed, so a
                        // failure names the case that broke.
                        foreach (string panel in new[] { "PERT", "Triangular", "Normal", "Beta", "Uniform" })
                            Assert.Equal(c.Item1 + (panel == c.Item3), c.Item1 + Ui.Field<Panel>(d, "panel" + panel + "Arguments").Visible);
                        Assert.Equal(c.Item4, Chart(d));
                        Assert.Equal(c.Item6, Text(d, c.Item5));
                    }
                }
                finally { host.Quit(); }
            });
        }

        [Fact]
        public void NormalTakesTheTruncatedFormWhileABoundIsFilled()
        {
            Ui.Run(() =>
            {
                Host host = Host.FromText("[Model]\nB2 1\n");
                try
                {
                    host.Execute("select B2");
                    InsertDistribution d = Open<InsertDistribution>(host, "Insert Random Distribution");
                    // A cell that holds no distribution opens on the standard normal default.
                    Assert.Equal("=NormalValue( 0, 1 )", Text(d, "tbFormula"));
                    // The curve spans the inner 85%, as the gridlines and the scale do: at the +1 gridline it stands
                    // at exp(-1/2) of its peak
                    Bitmap p = Picture(d);
                    // The margin 0.075 is half of the 15% outside the inner 85%, and 5.5/9 places
                    // x on the +1 mark of a scale nine units wide. For a 400-pixel width, x is 400
                    // × 0.5944, which rounds to 238. The axis is drawn at 90% of the height.
                    int x = (int)Math.Round(p.Width * (0.075 + 0.85 * 5.5 / 9)), axis = (int)(p.Height * 0.9);
                    int top = Enumerable.Range(0, axis).First(y => Blue(p.GetPixel(x, y)));
                    // The curve's height above the axis, taken over 80% of the picture height,
                    // must be near exp(-1/2), about 0.61.
                    Assert.InRange((axis - top) / (p.Height * 0.8), 0.57, 0.64);
                    Enter(d, "reNormalMax", "5");
                    // One bound switches to the truncated form, and the empty minimum stays as an
                    // empty argument between commas.
                    Assert.Equal("=TruncatedNormalValue( 0, 1, , 5 )", Text(d, "tbFormula"));
                    Enter(d, "reNormalMax", " ");
                    Enter(d, "reNormalMin", "-1");
                    // A cleared maximum is written as blank spaces rather than dropped, and
                    // clearing both bounds returns to the plain normal formula.
                    Assert.Equal("=TruncatedNormalValue( 0, 1, -1,   )", Text(d, "tbFormula"));
                    Enter(d, "reNormalMin", " ");
                    Assert.Equal("=NormalValue( 0, 1 )", Text(d, "tbFormula"));
                }
                finally { host.Quit(); }
            });
        }

        [Fact]
        public void ShowTableDataRoundsAllFourToOnePrecisionAndPercentTakesTwoPlacesOff()
        {
            Ui.Run(() =>
            {
                Host host = Host.FromText("[Model]\nB2 1\n");
                try
                {
                    host.Execute("select B2");
                    QuickView qv = Open<QuickView>(host, "Quick View");
                    // mean, sd, min, max, format; then the four labels
                    var cases = new[]
                    {
                        Tuple.Create(new[] { 10, 2.3, 4, 16 }, "General", "10.00 2.30 4.00 16.00"),   // one place widens to two
                        Tuple.Create(new[] { 0.123, 20, -30, 40 }, "0.00", "0.12 20.00 -30.00 40.00"), // a later value adds places
                        Tuple.Create(new[] { 0.1, 0.02, 0.036, 0.164 }, "0.0%", "10.0% 2.0% 3.6% 16.4%"),
                        Tuple.Create(new[] { 1, 1e-17, 1, 1 }, "General", "1.000000000000000 0.000000000000000 1.000000000000000 1.000000000000000"), // noise: 15 places at most
                    };
                    foreach (var c in cases)
                    {
                        double[] v = c.Item1;
                        // The values are fed straight into the table with a cell format. All four
                        // labels then share one number of places, set by the value that needs the
                        // most.
                        qv.ShowTableData("B2", v[0], v[1], v[2], v[3], 1000, c.Item2);
                        // In the percent case, 0.036 has three places, but shown as 3.6% it needs
                        // one, which matches the format's single place.
                        Assert.Equal(c.Item3, string.Join(" ", new[] { "lMean", "lSD", "lMin", "lMax" }.Select(l => Text(qv, l))));
                    }
                }
                finally { host.Quit(); }
            });
        }

        [Fact]
        public void QuickViewSaysASimulatedCellWhoseTrialsAreNoNumbersHasInvalidData()
        {
            Ui.Run(() =>
            {
                // An error trial comes back as its Int32 code, which converts; a text trial does not
                Host host = Host.FromText("[Model]\nB2 none\n");
                try
                {
                    // Marking the text cell makes the simulation collect trials that do not
                    // convert to numbers, so Quick View must report invalid data and draw no
                    // chart.
                    Mark(host, "B2");
                    host.Execute("menu Run Simulation");
                    host.Execute("select B2");
                    QuickView qv = Open<QuickView>(host, "Quick View");
                    Assert.StartsWith("This cell has invalid data", Text(qv, "lMessage"));
                    Assert.Equal(ChartType.None, Chart(qv));
                }
                finally { host.Quit(); }
            });
        }
    }
}
