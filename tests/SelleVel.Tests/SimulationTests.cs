/*
 * Tests that each build an Excel host from a text sheet description, drive it through menu
 * commands, macros and the add-in object on the single UI thread that Ui.Run provides, and check
 * cells, shapes, message texts and add-in properties. MakePosDef's message boxes are answered in
 * order through Ui.Answer with Say, which records each box's text for later asserts. Every host is
 * quit in a finally block, and the static engine version text and decimal separator are put back
 * after a test changes them, because later tests share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ExcelHost;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace SelleVel.Tests
{
    public class SimulationTests
    {
        // Answers a message box with the caption and keeps its text.
        static Tuple<string, Action<Form>> Say(string caption, List<string> said, DialogResult result)
        {
            // Reads the box's private field by reflection, then setting DialogResult closes the
            // modal form and hands that result back to the code that showed it.
            return Ui.On(caption, f => { said.Add(Ui.Field<string>(f, "msgbox_text")); f.DialogResult = result; });
        }

        /// <summary>
        /// For a multi-cell range this gives a 2-D array of formulas, not values, so tests can
        /// check that formulas such as "=0.05*2" survive.
        /// </summary>
        static object Formulas(Host host, string range) { return host.App[range, Type.Missing].Formula; }

        /// <summary>
        /// Compares two 3x3 arrays, indexed from 1 as Excel returns them, to 9 decimal places;
        /// larger arrays are only checked in their top-left 3x3 block.
        /// </summary>
        static void Near(Array expected, object actual)
        {
            foreach (int i in new[] { 1, 2, 3 })
                foreach (int j in new[] { 1, 2, 3 })
                    Assert.Equal((double)expected.GetValue(i, j), (double)((Array)actual).GetValue(i, j), 9);
        }

        [Fact]
        public void RunSimulationCollectsChartCellsAndRedrawsChartsEngineWindowsGetMacrosRegisterRefused()
        {
            Ui.Run(() =>
            {
                Host host = Host.FromText("[SimRun]\nC3 =NormalValue(10, 2)\n");
                try
                {
                    RiskAMPTools tools = (RiskAMPTools)host.AddIn.Object;
                    Excel.Shapes shapes = ((Excel.Worksheet)host.App.ActiveSheet).Shapes;
                    Clipboard.SetText("x");
                    // Pastes one chart for C3 and keeps its shape ID, so after the run the test
                    // can tell a redrawn chart from the old one.
                    tools.PasteActiveChart("QuickView", "'SimRun'!C3", null, "0|200|150");
                    int id = shapes.Item("RiskAMP Chart").ID;

                    host.Execute("menu Run Simulation");
                    Array values = (Array)host.App.Run("SimulationValuesArray", host.App["C3", Type.Missing]);
                    // Every trial of the run is collected for C3, so the array length equals the
                    // engine's trial count.
                    Assert.Equal(Engine.EngineAddIn.Trials, values.Length);
                    Assert.Equal(1, shapes.Count);
                    // Still one shape but with a new ID: the chart was replaced rather than a
                    // second one added.
                    Assert.NotEqual(id, shapes.Item("RiskAMP Chart").ID);

                    // Each pair is a menu caption and the macro name that the host's output must
                    // show, followed by a colon, when that menu is run.
                    string[][] windows = { new[] { "Chart Wizard", "RiskAMPChartWizard" }, new[] { "Advanced Properties", "RiskAMP_AdvancedProps" },
                        new[] { "Help", "RiskAMP_OpenHelp" }, new[] { "About", "RiskAMP_AboutRiskAMP" } };
                    foreach (string[] w in windows)
                        Assert.Contains(w[1] + ":", host.Execute("menu " + w[0]));
                    // Registration is refused, and the flag stays false afterwards.
                    Assert.Contains("registration refused", host.Execute("menu Register"));
                    Assert.False(tools.IsRegistered);
                }
                finally { host.Quit(); }
            });
        }

        [Fact]
        public void MakePosDefReportsOrReplacesAndUndoRepeatSwap()
        {
            Ui.Run(() =>
            {
                // E1:F2 is [[1,0.5],[0.5,1]], which is positive-definite; A1:C3 is
                // [[1,0.9,0.1],[0.9,1,0.9],[0.1,0.9,1]], with C1 and A3 as formulas, and its
                // determinant is 0.19 - 0.729 + 0.071 = -0.468, so it is not.
                Host host = Host.FromText("[Sheet1]\nA1 1\nB1 0.9\nC1 =0.05*2\nA2 0.9\nB2 1\nC2 0.9\nA3 =C1\nB3 0.9\nC3 1\n"
                    + "E1 1\nF1 0.5\nE2 0.5\nF2 1\n");
                try
                {
                    List<string> said = new List<string>();
                    host.Execute("select E1:F2");
                    Ui.Answer(() => host.Execute("call MakePosDef"), Say("Matrix Check", said, DialogResult.OK));
                    Assert.Equal("Matrix is positive-definite", said[0]);

                    object old = Formulas(host, "A1:C3");
                    Excel.Range matrix = host.App["A1:C3", Type.Missing];
                    // The macro's adjusted matrix is computed here independently, so the sum of
                    // squared differences from the current values gives the aggregate error the
                    // command should report.
                    Array adjusted = (Array)host.App.Run("RiskAMP_MatrixMakePositiveDefinite", matrix);
                    Array values = (Array)matrix.Value2;
                    double error = 0;
                    foreach (int i in new[] { 1, 2, 3 })
                        foreach (int j in new[] { 1, 2, 3 })
                            error += Math.Pow((double)adjusted.GetValue(i, j) - (double)values.GetValue(i, j), 2);

                    said.Clear();
                    host.Execute("select A1:C3");
                    // The first box reports the check and is answered OK; the second gives the
                    // error and is answered Yes, after which the cells hold the adjusted values.
                    Ui.Answer(() => host.Execute("call MakePosDef"),
                        Say("Matrix Check", said, DialogResult.OK), Say("Matrix Check", said, DialogResult.Yes));
                    Assert.Equal("Matrix is NOT positive-definite", said[0]);
                    Assert.Contains(string.Format("Aggregate error is {0:0.0000%}.", error), said[1]);
                    Assert.True(error > 0);
                    Near(adjusted, matrix.Value2);

                    // Undo must restore the original formulas, not just their values, and repeat
                    // must apply the same adjustment again.
                    host.Execute("undo");
                    Assert.Equal(old, Formulas(host, "A1:C3"));
                    Assert.Equal("=0.05*2", Formulas(host, "C1"));
                    host.Execute("repeat");
                    Near(adjusted, matrix.Value2);
                }
                finally { host.Quit(); }
            });
        }

        [Fact]
        public void StatusFollowsTheEngineVersionText()
        {
            string saved = Engine.EngineAddIn.VersionText;
            try
            {
                // Each version text gets its own host, so the add-in reads it at load: "3.10" is
                // enabled but unregistered, "3.10R" is enabled and registered, and "3.10X" is not
                // enabled.
                foreach (string version in new[] { "3.10", "3.10R", "3.10X" })
                {
                    Engine.EngineAddIn.VersionText = version;
                    Ui.Run(() =>
                    {
                        Host host = Host.FromText("[Sheet1]\nA1 1\n");
                        try
                        {
                            RiskAMPTools tools = (RiskAMPTools)host.AddIn.Object;
                            Assert.True(tools.IsLoaded);
                            Assert.Equal(version != "3.10X", tools.IsEnabled);
                            Assert.Equal(version == "3.10R", tools.IsRegistered);
                            Assert.Equal(version, tools.XLLVersion);
                        }
                        finally { host.Quit(); }
                    });
                }
            }
            finally { Engine.EngineAddIn.VersionText = saved; }
        }

        [Fact]
        public void MakePosDefRefusesANonSquareOrAllZeroSelection()
        {
            Ui.Run(() =>
            {
                // A1:B3 is 3 rows by 2 columns, and D1:E2 is square but all zeros; each selection
                // must be refused with its own message.
                Host host = Host.FromText("[Sheet1]\nA1 1\nB1 0.5\nA2 0.5\nB2 1\nA3 0\nB3 0\nD1 0\nE1 0\nD2 0\nE2 0\n");
                try
                {
                    foreach (string[] c in new[] { new[] { "A1:B3", "same number of rows" }, new[] { "D1:E2", "non-zero values" } })
                    {
                        object before = Formulas(host, c[0]);
                        List<string> said = new List<string>();
                        host.Execute("select " + c[0]);
                        Ui.Answer(() => host.Execute("call MakePosDef"), Say("Invalid Selection", said, DialogResult.OK));
                        Assert.Contains(c[1], said[0]);
                        // A refused selection leaves the formulas unchanged and sets no undo
                        // procedure.
                        Assert.Equal(before, Formulas(host, c[0]));
                        Assert.Null(host.App.UndoProcedure);
                    }
                }
                finally { host.Quit(); }
            });
        }

        [Fact]
        public void ResolveReferenceOrValueGivesNumbersAndTheDefaultForErrors()
        {
            Ui.Run(() =>
            {
                Host host = Host.FromText("[Sheet1]\nB3 7\nB4 =1/0\nB5 text\n");
                try
                {
                    RiskAMPTools tools = (RiskAMPTools)host.AddIn.Object;
                    // With 9 as the default, a literal, a reference and an expression over B3 (7*2
                    // = 14) resolve to numbers, while the error cell, -3e9 and the text cell all
                    // give the default.
                    Assert.Equal("2.5", tools.resolveReferenceOrValueDouble2("2.5", 9));
                    Assert.Equal("7", tools.resolveReferenceOrValueDouble2("B3", 9));
                    Assert.Equal("14", tools.resolveReferenceOrValueDouble2("B3*2", 9));
                    Assert.Equal("9", tools.resolveReferenceOrValueDouble2("B4", 9));
                    Assert.Equal("9", tools.resolveReferenceOrValueDouble2("-3e9", 9));
                    Assert.Equal("9", tools.resolveReferenceOrValueDouble2("B5", 9));
                }
                finally { host.Quit(); }
            });
        }

        [Fact]
        public void InsertFormulaConvertsACommaDecimalFormula()
        {
            Ui.Run(() =>
            {
                Host host = Host.FromText("[Sheet1]\nA1 1\n");
                string saved = RiskAMPTools.cultureDecimalSeparator;
                try
                {
                    RiskAMPTools tools = (RiskAMPTools)host.AddIn.Object;
                    // With a comma separator, "0,5; 1" is stored as "0.5, 1"; the cell evaluates
                    // to a double, and the selection moves to the inserted cell.
                    RiskAMPTools.cultureDecimalSeparator = ",";
                    tools.UpdateInsertRange("B5");
                    tools.InsertFormula("=NormalValue( 0,5; 1 )");
                    Assert.Equal("=NormalValue( 0.5, 1 )", Formulas(host, "B5"));
                    Assert.IsType<double>(host.App["B5", Type.Missing].Value2);
                    Assert.Equal("B5", ((Excel.Range)host.App.Selection)[false, false]);

                    // With a period separator the formula is written as given.
                    RiskAMPTools.cultureDecimalSeparator = ".";
                    tools.UpdateInsertRange("B6");
                    tools.InsertFormula("=UniformValue(1,2)");
                    Assert.Equal("=UniformValue(1,2)", Formulas(host, "B6"));
                }
                finally { RiskAMPTools.cultureDecimalSeparator = saved; host.Quit(); }
            });
        }
    }
}
