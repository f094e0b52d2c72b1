/*
 * Drives a scripted workbook host, through its command strings and the add-in's own dialogs, to
 * check charts placed on the sheet as pictures. It covers how those charts are named and described
 * in their alternative text, how a simulation, a resize or an edit replaces them, and how their
 * popup reorders and deletes them. Each test builds a fresh Host from the two-cell Book and quits
 * it in a finally block. C2 is computed from B2 so that the pair correlates. The helpers find
 * shapes of the active sheet by name and reach dialog controls through Ui by their field names.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ExcelHost;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace SelleVel.Tests
{
    public class ActiveChartTests
    {
        /// <summary>
        /// B2 is random and C2 is twice B2 plus noise, so a simulation gives both cells data and
        /// gives the correlation chart a clear trend.
        /// </summary>
        const string Book = "[Sheet1]\nB2 =NormalValue(10, 2)\nC2 =B2*2+NormalValue(0, 1)\n";
        /// <summary>
        /// Name of the saved Quick View chart settings. The settings test restores the value, or
        /// deletes it, once it has finished.
        /// </summary>
        const string QvKey = "QVProperties";

        /// <summary>
        /// Shapes come back in the sheet collection's order, which the delete check relies on when
        /// it compares the remaining names in sequence.
        /// </summary>
        static Excel.Shape[] Shapes(Host host)
        {
            return ((Excel.Worksheet)host.App.ActiveSheet).Shapes.Cast<Excel.Shape>().ToArray();
        }

        static Excel.Shape Chart(Host host, string name)
        {
            // Single throws when no shape or more than one shape has the name, so every lookup
            // also checks that names are unique.
            return Shapes(host).Single(s => s.Name == name);
        }

        // What the user sees of a picture but its ID (which a redraw changes)
        static string Look(Excel.Shape s)
        {
            // Left and ZOrderPosition are included so that a moved chart, or one put back at a
            // different depth, shows up as a different look.
            return string.Join("|", s.Name, s.AlternativeText, s.Left, s.Top, s.Width, s.Height, s.ZOrderPosition);
        }

        static void Click(Form form, string button)
        {
            // Clicks through PerformClick, so the button's handler runs as it would for the user,
            // including any DialogResult it sets.
            Ui.Field<Button>(form, button).PerformClick();
        }

        static T Open<T>() where T : Form
        {
            // Single fails unless exactly one form of the type is open. Several embeds in one host
            // therefore rely on one QuickView form being reused, and the embed test checks that it
            // is hidden rather than gone.
            return Application.OpenForms.OfType<T>().Single();
        }

        static int FillAlpha(string props)
        {
            // Field 4 of the pipe-separated properties is parsed as a signed ARGB integer, and A
            // is its top byte. For example, 0x80FF0000 parses negative and gives an alpha of 128.
            return Color.FromArgb(int.Parse(props.Split('|')[4])).A;
        }

        // Quick View on B2 with fresh data; returns its chart's properties
        static string QuickViewWithData(Host host)
        {
            // The cell is selected first because Quick View opens on the selection, and B2 then
            // becomes the reference written into the embedded chart's text.
            host.Execute("select B2");
            host.Execute("menu Quick View");
            QuickView qv = Open<QuickView>();
            // linkLabel1 produces the fresh data. The properties are read after that click and
            // before any embed, so they can be compared with the text stored on the shape.
            Ui.Click(Ui.Field<LinkLabel>(qv, "linkLabel1"));
            return Ui.Field<RAMPChartCtl>(qv, "chart").ChartProperties;
        }

        static string EmbedQuickView(Host host)
        {
            string props = QuickViewWithData(host);
            LinkLabel embed = Ui.Field<LinkLabel>(Open<QuickView>(), "linkEmbed");
            // The embed link must be enabled once data is shown; clicking a disabled link would
            // test nothing.
            Assert.True(embed.Enabled);
            Ui.Click(embed);
            return props;
        }

        // Correlation of B2 (selected) and C2 (typed) with fresh data, embedded through the chart's own menu
        static string EmbedCorrelation(Host host)
        {
            host.Execute("select B2");
            host.Execute("menu Correlation");
            CorrelationView cv = Open<CorrelationView>();
            // C2 is typed into the RefEdit's inner text box rather than set through a property, so
            // the dialog reacts as it does to typing.
            Ui.Field<TextBox>(Ui.Field<ExcelExtensions.RefEdit>(cv, "reCell2"), "tbAddress").Text = "C2";
            Ui.Click(Ui.Field<LinkLabel>(cv, "linkLabel1"));
            RAMPChartCtl chart = Ui.Field<RAMPChartCtl>(cv, "chart");
            string props = chart.ChartProperties;
            // The embed goes through the chart's context menu item, not a dialog link. Single
            // throws if the text matches no item or several items.
            chart.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Embed Active Chart").PerformClick();
            return props;
        }

        [Fact]
        public void EmbeddingFromQuickViewAndCorrelationPastesNamedActiveCharts()
        {
            Ui.Run(() =>
            {
                Host host = Host.FromText(Book);
                try
                {
                    // The properties are captured before embedding, so the stored text must match
                    // exactly what the dialog showed.
                    string qvProps = EmbedQuickView(host);
                    Assert.False(Open<QuickView>().Visible);
                    Excel.Shape qv = Chart(host, "RiskAMP Chart");
                    // The alternative text is laid out as lines separated by CRLF: the chart kind,
                    // the quoted sheet reference, then the properties.
                    Assert.StartsWith("QuickView\r\n'Sheet1'!B2\r\n" + qvProps + "\r\n", qv.AlternativeText);
                    Assert.Contains("Active Chart", qv.AlternativeText);

                    // The second embedded chart takes the base name with " 1" appended, and it
                    // lists both references, selected cell first.
                    string cvProps = EmbedCorrelation(host);
                    Excel.Shape cv = Chart(host, "RiskAMP Chart 1");
                    Assert.StartsWith("Correlation\r\n'Sheet1'!B2\r\n'Sheet1'!C2\r\n" + cvProps + "\r\n", cv.AlternativeText);
                    // Two embeds must leave exactly two shapes; a duplicate paste would make this
                    // fail.
                    Assert.Equal(2, Shapes(host).Length);
                }
                finally { host.Quit(); }
            });
        }

        [Fact]
        public void ActiveChartsAreRedrawnAfterASimulationAndWhenResized()
        {
            Ui.Run(() =>
            {
                Host host = Host.FromText(Book);
                try
                {
                    EmbedQuickView(host);
                    EmbedCorrelation(host);
                    // Moving one chart makes its look differ from its original place, so the
                    // comparison after the simulation proves that the user's position is kept, not
                    // recomputed.
                    Chart(host, "RiskAMP Chart").Left = 300; // the user moves one aside
                    string alt = Chart(host, "RiskAMP Chart").AlternativeText;
                    Excel.Shape[] before = Shapes(host);
                    string[] looks = before.Select(Look).ToArray();

                    // A simulation redraws every chart. The looks must match shape for shape,
                    // while no ID from before may survive, which shows that each picture was
                    // replaced rather than edited.
                    host.Execute("menu Run Simulation");
                    Excel.Shape[] after = Shapes(host);
                    Assert.Equal(looks, after.Select(Look).ToArray());
                    Assert.Empty(after.Select(s => s.ID).Intersect(before.Select(s => s.ID)));

                    Ui.Pump(1300);
                    // The IDs are read after pumping, so the resize is the only change the next
                    // comparison can see.
                    int qvId = Chart(host, "RiskAMP Chart").ID, cvId = Chart(host, "RiskAMP Chart 1").ID;
                    // Resizing one chart replaces only that one. It gets a new ID at 300 by 210,
                    // with the size compared to zero decimal places, and its alternative text is
                    // unchanged, while the other chart keeps its ID.
                    host.Execute("resize RiskAMP Chart 300 210");
                    Ui.Pump(1300);
                    Excel.Shape qv = Chart(host, "RiskAMP Chart");
                    Assert.NotEqual(qvId, qv.ID);
                    Assert.Equal(300, qv.Width, 0);
                    Assert.Equal(210, qv.Height, 0);
                    Assert.Equal(alt, qv.AlternativeText);
                    Assert.Equal(cvId, Chart(host, "RiskAMP Chart 1").ID);

                    // Shrunk under 2 px the chart cannot be drawn: painting it, the refresh and a simulation
                    // leave the application as they found it
                    host.Execute("resize RiskAMP Chart 1 1");
                    // Record.Exception swallows whatever the simulation throws. Only the
                    // application flags are checked, so the chart code must restore them even on a
                    // failing path.
                    Ui.Pump(1300);
                    Record.Exception(() => host.Execute("menu Run Simulation"));
                    Assert.True(host.App.EnableEvents);
                    Assert.True(host.App.ScreenUpdating);
                }
                finally { host.Quit(); }
            });
        }

        [Fact]
        public void EditingAnActiveChartReplacesItWithTheNewOptionsOnOkOnly()
        {
            Ui.Run(() =>
            {
                Host host = Host.FromText(Book);
                try
                {
                    // Two quick-view charts are embedded so that the first one sits behind
                    // another. The final check that the edited chart keeps ZOrderPosition 1 shows
                    // it is not moved to the top.
                    string props = EmbedQuickView(host);
                    EmbedQuickView(host);
                    Excel.Shape chart = Chart(host, "RiskAMP Chart");
                    string look = Look(chart);
                    // This gives an alpha that always differs from the current one and stays
                    // within 0 to 255. For example, 240 becomes 277 % 256, which is 21.
                    int alpha = (FillAlpha(props) + 37) % 256;
                    host.Execute("select RiskAMP Chart");
                    bool managerShown = false;
                    // Edit opens the chart manager and then the properties dialog. The handler
                    // records whether the manager is visible while the dialog is up, changes the
                    // alpha and cancels.
                    Ui.Answer(() => host.Execute("menu Edit"), Ui.On("Chart Properties", f =>
                    {
                        managerShown = Open<ChartManager>().Visible;
                        Ui.Field<NumericUpDown>(f, "nudFillAlpha").Value = alpha;
                        f.DialogResult = DialogResult.Cancel;
                    }));
                    Assert.True(managerShown);
                    Assert.False(Open<ChartManager>().Visible);
                    // After Cancel, the same shape object must remain with the same look, so a
                    // cancelled edit redraws nothing.
                    Assert.Same(chart, Chart(host, "RiskAMP Chart"));
                    Assert.Equal(look, Look(chart));

                    Ui.Answer(() => host.Execute("menu Edit"), Ui.On("Chart Properties", f =>
                    {
                        Ui.Field<NumericUpDown>(f, "nudFillAlpha").Value = alpha;
                        f.DialogResult = DialogResult.OK;
                    }));
                    // OK replaces the shape, which gets a new ID, and writes the new alpha into
                    // the third text line.
                    Excel.Shape edited = Chart(host, "RiskAMP Chart");
                    Assert.NotEqual(chart.ID, edited.ID);
                    // The text is split on LF alone, so each line keeps its trailing CR, as the
                    // expected first two lines show.
                    string[] lines = edited.AlternativeText.Split('\n');
                    Assert.Equal(new[] { "QuickView\r", "'Sheet1'!B2\r" }, lines.Take(2).ToArray());
                    Assert.Equal(alpha, FillAlpha(lines[2]));
                    // The replacement keeps the old position and size and stays at the back.
                    Assert.Equal(new object[] { chart.Left, chart.Top, chart.Width, chart.Height, 1 },
                        new object[] { edited.Left, edited.Top, edited.Width, edited.Height, edited.ZOrderPosition });
                }
                finally { host.Quit(); }
            });
        }
        [Fact]
        public void RightClickOnAnActiveChartOpensItsPopupWhoseCommandsOrderAndDeleteIt()
        {
            Ui.Run(() =>
            {
                // The host is given a version argument, and the popup of a selected chart must
                // still offer the chart commands.
                Host host = Host.FromText(Book, "11.0");
                try
                {
                    EmbedQuickView(host);
                    host.Execute("select RiskAMP Chart");
                    Assert.Contains("[Active Chart]", host.Execute("rightclick"));
                }
                finally { host.Quit(); }

                // Three charts give the ordering commands room to move: the first chart starts at
                // position 1 of 3.
                host = Host.FromText(Book);
                try
                {
                    EmbedQuickView(host);
                    EmbedQuickView(host);
                    EmbedQuickView(host);
                    host.Execute("select B2");
                    // With a cell selected, the chart section must be missing from the popup.
                    Assert.DoesNotContain("[Active Chart]", host.Execute("rightclick"));
                    host.Execute("select RiskAMP Chart");
                    string popup = host.Execute("rightclick");
                    Assert.Contains("[Active Chart]", popup);
                    Assert.Contains("Send to Back", popup);

                    Excel.Shape first = Chart(host, "RiskAMP Chart");
                    // Traced stacking positions: Bring to Front takes 1 to 3, Send Backward takes
                    // 3 to 2, Send to Back takes 2 to 1, Bring Forward takes 1 to 2.
                    host.Execute("menu Bring to Front");
                    Assert.Equal(3, first.ZOrderPosition);
                    host.Execute("menu Send Backward");
                    Assert.Equal(2, first.ZOrderPosition);
                    host.Execute("menu Send to Back");
                    Assert.Equal(1, first.ZOrderPosition);
                    host.Execute("menu Bring Forward");
                    Assert.Equal(2, first.ZOrderPosition);
                    // Delete removes only the selected first chart, and the other two keep their
                    // numbered names.
                    host.Execute("menu Delete");
                    Assert.Equal(new[] { "RiskAMP Chart 1", "RiskAMP Chart 2" }, Shapes(host).Select(c => c.Name).ToArray());
                }
                finally { host.Quit(); }
            });
        }

        [Fact]
        public void EditingAChartWhoseReferenceIsGoneAsksForANewOne()
        {
            Ui.Run(() =>
            {
                Host host = Host.FromText(Book);
                try
                {
                    EmbedQuickView(host);
                    Excel.Shape chart = Chart(host, "RiskAMP Chart");
                    string alt = chart.AlternativeText;
                    // Pointing the stored reference at a sheet that does not exist makes Edit ask
                    // for a new reference instead of opening the properties.
                    chart.AlternativeText = alt.Replace("'Sheet1'!B2", "'Gone'!B2");
                    host.Execute("select RiskAMP Chart");
                    host.Execute("menu Edit");
                    UpdateReferenceDialog urd = Open<UpdateReferenceDialog>();
                    Assert.True(urd.Visible);
                    Assert.Equal("'Gone'!B2", Ui.Field<Label>(urd, "lOriginal").Text);
                    // Only "C2" is typed, yet the stored text gets the sheet-qualified
                    // 'Sheet1'!C2, so the dialog qualifies a bare address with the current sheet.
                    Ui.Field<TextBox>(Ui.Field<ExcelExtensions.RefEdit>(urd, "reNew"), "tbAddress").Text = "C2";
                    Click(urd, "bOK");
                    Assert.False(urd.Visible);
                    Excel.Shape redrawn = Chart(host, "RiskAMP Chart");
                    // OK redraws the chart as a new shape whose text differs from the original
                    // only in the reference.
                    Assert.NotEqual(chart.ID, redrawn.ID);
                    Assert.Equal(alt.Replace("'Sheet1'!B2", "'Sheet1'!C2"), redrawn.AlternativeText);
                }
                finally { host.Quit(); }
            });
        }

        [Fact]
        public void ChartPropertiesPreviewRevertCancelAndOkAndCarryOverToTheNextDialog()
        {
            // The stored value is read before the test changes it, and had records whether one
            // existed, so the finally block can put the settings back as they were.
            string saved = null;
            bool had = Settings.GetString(QvKey, ref saved);
            try
            {
                Ui.Run(() =>
                {
                    Host host = Host.FromText(Book);
                    string kept;
                    try
                    {
                        string original = QuickViewWithData(host);
                        QuickView qv = Open<QuickView>();
                        RAMPChartCtl chart = Ui.Field<RAMPChartCtl>(qv, "chart");
                        ToolStripItem item = chart.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Chart Properties");
                        int alpha = (FillAlpha(original) + 37) % 256;
                        string preview = null, reverted = null;
                        // Apply previews the alpha on the live chart, and Revert restores the
                        // original. A second Apply and then Cancel must also leave the original.
                        Ui.Answer(() => item.PerformClick(), Ui.On("Chart Properties", f =>
                        {
                            Ui.Field<NumericUpDown>(f, "nudFillAlpha").Value = alpha;
                            Click(f, "bApply");
                            preview = chart.ChartProperties;
                            Click(f, "bRevert");
                            reverted = chart.ChartProperties;
                            Ui.Field<NumericUpDown>(f, "nudFillAlpha").Value = alpha;
                            Click(f, "bApply");
                            f.DialogResult = DialogResult.Cancel;
                        }));
                        Assert.Equal(alpha, FillAlpha(preview));
                        Assert.Equal(original, reverted);
                        Assert.Equal(original, chart.ChartProperties);

                        // OK keeps the new alpha on the chart, and closing Quick View with its OK
                        // button then stores it for later dialogs.
                        Ui.Answer(() => item.PerformClick(), Ui.On("Chart Properties", f =>
                        {
                            Ui.Field<NumericUpDown>(f, "nudFillAlpha").Value = alpha;
                            f.DialogResult = DialogResult.OK;
                        }));
                        kept = chart.ChartProperties;
                        Assert.Equal(alpha, FillAlpha(kept));
                        Click(qv, "bOK");
                        Assert.False(qv.Visible);
                    }
                    finally { host.Quit(); }

                    // A second host opens Quick View without fresh data, and its chart must show
                    // the properties kept by the first host.
                    host = Host.FromText(Book);
                    try
                    {
                        host.Execute("select B2");
                        host.Execute("menu Quick View");
                        Assert.Equal(kept, Ui.Field<RAMPChartCtl>(Open<QuickView>(), "chart").ChartProperties);
                    }
                    finally { host.Quit(); }
                });
            }
            finally
            {
                // If nothing existed before, the value is deleted from the current user's key.
                // Passing false makes a missing value raise no error.
                if (had)
                    Settings.SetString(QvKey, saved);
                else
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\SelleVel", true))
                        key.DeleteValue(QvKey, false);
            }
        }

        [Fact]
        public void UpdateReferenceRewritesOnlyThatShapesAltTextOnAnySheet()
        {
            Ui.Run(() =>
            {
                // A second sheet supplies a target reference and an active sheet other than the
                // one holding the charts.
                Host host = Host.FromText(Book + "[Other]\nA1 1\n");
                try
                {
                    // The correlation chart is embedded first, so it becomes charts[0], which is
                    // the only chart whose text is rewritten.
                    EmbedCorrelation(host);
                    EmbedQuickView(host);
                    Excel.Shape[] charts = Shapes(host);
                    string[] alts = charts.Select(c => c.AlternativeText).ToArray();
                    host.Execute("sheet Other");
                    ((RiskAMPTools)host.AddIn.Object).UpdateReference(charts[0].ID, "'Sheet1'!B2", "'Other'!A1");
                    Assert.Equal("Other", ((Excel.Worksheet)host.App.ActiveSheet).Name);
                    host.Execute("sheet Sheet1");
                    Excel.Shape[] now = Shapes(host);
                    Assert.Equal(alts[0].Replace("'Sheet1'!B2", "'Other'!A1"), now[0].AlternativeText);
                    // The quick-view chart also holds 'Sheet1'!B2 in its text, yet it must stay
                    // untouched because only the given ID is updated.
                    Assert.Equal(alts[1], now[1].AlternativeText);
                }
                finally { host.Quit(); }
            });
        }
    }
}
