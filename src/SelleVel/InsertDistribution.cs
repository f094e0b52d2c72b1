/*
 * A Windows Forms dialog that builds a worksheet formula calling one of the random-distribution
 * functions (PERT, Normal or TruncatedNormal, Triangular, Beta, Uniform), previews the
 * distribution on a chart, and passes the formula to Globals.ToolsInstance.InsertFormula on OK.
 * Each argument is edited in a RefEdit control. When its address changes, the value is resolved
 * into a paired label as "= value". The matching UpdateFormula method then rebuilds the formula
 * text from the raw addresses and redraws the chart from the numbers read back out of those
 * labels. SetStartupValuesMethod must run before use: its first call wires Application into every
 * RefEdit, seeds defaults and attaches handlers, and every call sets the target cell and, when a
 * formula is given, loads it through ParseCurrentFormula. Closing only hides the form, while
 * Cleanup saves the chart settings, unhooks that behaviour and really closes it.
 */
namespace SelleVel
{
    #region Namespaces...

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Data;
    using System.Windows.Forms;

    using Excel = Microsoft.Office.Interop.Excel;
    using System.Text.RegularExpressions;

    #endregion

    public class InsertDistribution : System.Windows.Forms.Form
    {
        /// <summary>
        /// Same signature as SetStartupValuesMethod; the constructor stores one instance of it in
        /// delegateStartup.
        /// </summary>
        public delegate void SetStartupValues(string address, string formula);

        /// <summary>
        /// Settings key under which the chart's property string is kept; the constructor reads it
        /// and SaveChartProperties writes it.
        /// </summary>
        private const string IDVKEY_PROPERTIES = "IDProperties";

        /// <summary>
        /// Excel application handed to every RefEdit and used to read the active sheet; set by the
        /// constructor and cleared by Cleanup.
        /// </summary>
        private Excel.Application m_app;
        public Excel.Application Application
        {
            get { return m_app; }
            set { m_app = value; }
        }

        /// <summary>
        /// Order matters: chart properties are saved while the chart still exists, and the
        /// FormClosing handler is removed before Close, because otherwise that handler would cancel
        /// the close and merely hide the form.
        /// </summary>
        public void Cleanup()
        {
            SaveChartProperties();

            Application = null;

            FormClosing -= InsertDistribution_FormClosing;

            Close();
        }

        #region Form Startup and Settings

        /// <summary>
        /// Save chart properties between uses
        /// </summary>
        public void SaveChartProperties()
        {
            // Stores the chart's whole property string so that the next constructor call can
            // restore it.
            Settings.SetString(IDVKEY_PROPERTIES, chart.ChartProperties);
        }

        #endregion

        #region Instance Variables...

        /// <summary>
        /// Character written between arguments in every generated formula; the constructor switches
        /// it to ';' when the culture's decimal separator is ',', so a decimal comma inside an
        /// argument is not read as a separator.
        /// </summary>
        private char fcArgumentSeparator = ',';

        #endregion

        /// <summary>
        /// InitializeComponent must run first, because every following step touches controls it
        /// creates.
        /// </summary>
        public InsertDistribution(Excel.Application app)
        {
            m_app = app;

            InitializeComponent();

            CenterToParent();

            // Example: with decimal separator "," the uniform formula comes out as "=UniformValue(
            // 0; 1 )" instead of "=UniformValue( 0, 1 )".
            if (RiskAMPTools.cultureDecimalSeparator.Equals(","))
            {
                fcArgumentSeparator = ';';
            }

            // The delegates are built once here. ShowPanel passes showPanelDelegate to BeginInvoke on
            // every panel change.
            showPanelDelegate = new ShowPanelHandler(ShowPanelHandlerMethod);
            delegateStartup = new SetStartupValues(SetStartupValuesMethod);

            // The chart's embed option is hidden in this dialog.
            chart.EmbedOptionVisible = false;
            string state = null;
            // GetString returns false when nothing is stored. A missing or blank saved string
            // leaves the ChartProperties value set in InitializeComponent untouched.
            if (! Settings.GetString(IDVKEY_PROPERTIES, ref state))
                state = null;

            if (state != null && ! state.Trim().Equals(""))
            {
                chart.ChartProperties = state;
            }

            // Makes a user close hide the form instead; Cleanup detaches this handler again.
            FormClosing += InsertDistribution_FormClosing;
        }

        /// <summary>
        /// Target of BeginInvoke in ShowPanel; it points at ShowPanelHandlerMethod.
        /// </summary>
        public ShowPanelHandler showPanelDelegate;

        public SetStartupValues delegateStartup;

        /// <summary>
        /// Guards the one-time setup in SetStartupValuesMethod; a second run would attach every
        /// AddressChanged handler again, so each edit would run its handler twice.
        /// </summary>
        private bool fInit = false;

        /// <summary>
        /// Takes an object because BeginInvoke hands its arguments over as an object array.
        /// </summary>
        public delegate void ShowPanelHandler(object panel);

        /// <summary>
        /// Panel behind the currently highlighted link, reset to white on the next highlight; null
        /// until the first one.
        /// </summary>
        private Control lastHighlightedParent = null;
        /// <summary>
        /// Kept in a field so reTarget_AddressChanged can detach and reattach the very same handler
        /// instance.
        /// </summary>
        private ExcelExtensions.RefEdit.AddressChangedHandler reTargetHandler;

        #region Form Event Handlers

        /// <summary>
        /// Addresses and labels are seeded before the handlers are attached, which is why each
        /// label text is set by hand here. Every call, first or not, then retargets the form, and a
        /// non-null formula replaces the current selection.
        /// </summary>
        public void SetStartupValuesMethod(string address, string formula)
        {
            if (! fInit)
            {
                fInit = true;

                // All sixteen RefEdits share the one Application; they need it before any address
                // is resolved.
                reTarget.App = reNormalMax.App = reNormalMin.App = reNormalMean.App = reNormalSD.App = reBetaV.App = reBetaW.App = reUniformMax.App = reUniformMin.App = reTriangularMax.App = reTriangularMin.App = reTriangularML.App = rePERTLambda.App = rePERTMax.App = rePERTMin.App = rePERTML.App = Application;

                reTargetHandler = new ExcelExtensions.RefEdit.AddressChangedHandler(reTarget_AddressChanged);
                reTarget.AddressChanged += reTargetHandler;

                reNormalMean.Address = "0";
                reNormalSD.Address = "1";
                lNormalMean.Text = "= 0";
                lNormalSD.Text = "= 1";
                reNormalMax.AddressChanged += reNormalMax_AddressChanged;
                reNormalMin.AddressChanged += reNormalMin_AddressChanged;
                reNormalMean.AddressChanged += reNormalMean_AddressChanged;
                reNormalSD.AddressChanged += reNormalSD_AddressChanged;

                rePERTMin.Address = "-1";
                rePERTML.Address = "0";
                rePERTMax.Address = "1";
                // A blank lambda is left out of the generated PERT formula, while the label still
                // shows 4 for the chart.
                rePERTLambda.Address = "";
                lPERTLambda.Text = "= 4";
                lPERTMin.Text = "= -1";
                lPERTML.Text = "= 0";
                lPERTMax.Text = "= 1";
                rePERTMin.AddressChanged += rePERTMin_AddressChanged;
                rePERTMax.AddressChanged += rePERTMax_AddressChanged;
                rePERTML.AddressChanged += rePERTML_AddressChanged;
                rePERTLambda.AddressChanged += rePERTLambda_AddressChanged;

                reBetaW.Address = "2";
                reBetaV.Address = "2";
                lBetaV.Text = "= 2";
                lBetaW.Text = "= 2";
                reBetaW.AddressChanged += reBetaW_AddressChanged;
                reBetaV.AddressChanged += reBetaV_AddressChanged;

                reTriangularMin.Address = "-1";
                reTriangularMax.Address = "1";
                reTriangularML.Address = "0"; lTriangularMin.Text = "= -1";
                lTriangularMax.Text = "= 1";
                lTriangularML.Text = "= 0";
                reTriangularMax.AddressChanged += reTriangularMax_AddressChanged;
                reTriangularMin.AddressChanged += reTriangularMin_AddressChanged;
                reTriangularML.AddressChanged += reTriangularML_AddressChanged;

                reUniformMax.Address = "1";
                reUniformMin.Address = "0";
                lUniformMax.Text = "= 1"; lUniformMin.Text = "= 0";
                reUniformMin.AddressChanged += reUniformMin_AddressChanged;
                reUniformMax.AddressChanged += reUniformMax_AddressChanged;

                // The form opens on the Normal panel, with its link highlighted and its formula
                // and chart built from the defaults above.
                highlight(linkNormal);
                UpdateFormulaNormal();
                ShowPanel(panelNormalArguments);
            }
            // Runs on every call, so the target and all argument controls follow the sheet that is
            // active at that moment.
            SetTargetCell(address);

            // With a null formula, whatever distribution and values were shown last stay as they
            // are.
            if (formula != null)
            {
                ParseCurrentFormula(formula);
            }
        }

        #region Event Handlers

        /// <summary>
        /// The address is resolved by resolveReferenceOrValueDouble2 into the label. For example,
        /// if cell A1 holds 5, the label reads "= 5", and UpdateFormulaUniform later strips the
        /// first two characters and converts "5".
        /// </summary>
        private void reUniformMax_AddressChanged(object source, string address)
        {
            lUniformMax.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(((ExcelExtensions.RefEdit) source).Address, "0");
            UpdateFormulaUniform();
        }

        private void reUniformMin_AddressChanged(object source, string address)
        {
            lUniformMin.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(((ExcelExtensions.RefEdit) source).Address, "0");
            UpdateFormulaUniform();
        }

        #endregion

        #region Update Formula Textbox

        private void UpdateFormulaUniform()
        {
            // Raw addresses go into the formula so that cell references stay live in the sheet.
            // Example: min A1 and max 10 with ',' give "=UniformValue( A1, 10 )".
            tbFormula.Text = String.Format("=UniformValue( {0}{1} {2} )", reUniformMin.Address, fcArgumentSeparator, reUniformMax.Address);
            chart.DrawUniform(Convert.ToDouble(lUniformMin.Text.Substring(2)), Convert.ToDouble(lUniformMax.Text.Substring(2)));
            // Forces the chart to repaint with the new curve.
            chart.Invalidate();
        }

        private void reBetaW_AddressChanged(object source, string address)
        {
            lBetaW.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(((ExcelExtensions.RefEdit) source).Address, "0");
            UpdateFormulaBeta();
        }

        private void reBetaV_AddressChanged(object source, string address)
        {
            lBetaV.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(((ExcelExtensions.RefEdit) source).Address, "0");
            UpdateFormulaBeta();
        }

        /// <summary>
        /// Builds "=BetaValue( W, V )", shape 1 first. With the defaults this is "=BetaValue( 2, 2
        /// )".
        /// </summary>
        private void UpdateFormulaBeta()
        {
            tbFormula.Text = String.Format("=BetaValue( {0}{1} {2} )", reBetaW.Address, fcArgumentSeparator, reBetaV.Address);
            chart.DrawBeta(Convert.ToDouble(lBetaW.Text.Substring(2)), Convert.ToDouble(lBetaV.Text.Substring(2)));
            chart.Invalidate();
        }

        private void reTriangularML_AddressChanged(object source, string address)
        {
            lTriangularML.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(((ExcelExtensions.RefEdit) source).Address, "0");
            UpdateFormulaTriangular();
        }

        private void reTriangularMax_AddressChanged(object source, string address)
        {
            lTriangularMax.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(((ExcelExtensions.RefEdit) source).Address, "0");
            UpdateFormulaTriangular();
        }

        private void reTriangularMin_AddressChanged(object source, string address)
        {
            lTriangularMin.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(((ExcelExtensions.RefEdit) source).Address, "0");
            UpdateFormulaTriangular();
        }

        private void UpdateFormulaTriangular()
        {
            // Argument order is min, most likely, max. With the defaults this gives
            // "=TriangularValue( -1, 0, 1 )".
            tbFormula.Text = string.Format("=TriangularValue( {0}{1} {2}{3} {4} )", reTriangularMin.Address, fcArgumentSeparator, reTriangularML.Address, fcArgumentSeparator, reTriangularMax.Address);
            chart.DrawTriangular(Convert.ToDouble(lTriangularMin.Text.Substring(2)), Convert.ToDouble(lTriangularML.Text.Substring(2)), Convert.ToDouble(lTriangularMax.Text.Substring(2)));
            chart.Invalidate();
        }

        private void rePERTLambda_AddressChanged(object source, string address)
        {
            // Lambda is resolved with "4" as the second argument, where the other PERT fields pass
            // 0.
            lPERTLambda.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(((ExcelExtensions.RefEdit) source).Address, "4");
            UpdateFormulaPERT();
        }

        private void rePERTML_AddressChanged(object source, string address)
        {
            lPERTML.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(((ExcelExtensions.RefEdit) source).Address, 0);
            UpdateFormulaPERT();
        }

        private void rePERTMax_AddressChanged(object source, string address)
        {
            lPERTMax.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(((ExcelExtensions.RefEdit) source).Address, 0);
            UpdateFormulaPERT();
        }

        private void rePERTMin_AddressChanged(object source, string address)
        {
            lPERTMin.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(((ExcelExtensions.RefEdit) source).Address, 0);
            UpdateFormulaPERT();
        }

        /// <summary>
        /// The closing parenthesis is added last, so the optional lambda can be appended first.
        /// Example: -1, 0, 1 with a blank lambda give "=PERTValue( -1, 0, 1 )", and with lambda 6
        /// they give "=PERTValue( -1, 0, 1, 6 )".
        /// </summary>
        private void UpdateFormulaPERT()
        {
            string formula = string.Format("=PERTValue( {0}{1} {2}{3} {4}", rePERTMin.Address, fcArgumentSeparator, rePERTML.Address, fcArgumentSeparator, rePERTMax.Address);

            if (rePERTLambda.Address != null && !rePERTLambda.Address.Trim().Equals(""))
            {
                formula += string.Format("{0} {1}", fcArgumentSeparator, rePERTLambda.Address);
            }

            formula += " )";
            tbFormula.Text = formula;
            // The chart always receives a lambda taken from its label, even when the formula
            // leaves it out.
            chart.DrawPERT(Convert.ToDouble(lPERTMin.Text.Substring(2)), Convert.ToDouble(lPERTML.Text.Substring(2)), Convert.ToDouble(lPERTMax.Text.Substring(2)), Convert.ToDouble(lPERTLambda.Text.Substring(2)));
            chart.Invalidate();
        }

        private void reNormalSD_AddressChanged(object source, string address)
        {
            lNormalSD.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(((ExcelExtensions.RefEdit) source).Address, 0);
            UpdateFormulaNormal();
        }

        private void reNormalMean_AddressChanged(object source, string address)
        {
            lNormalMean.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(((ExcelExtensions.RefEdit) source).Address, 0);
            UpdateFormulaNormal();
        }

        private void reNormalMin_AddressChanged(object source, string address)
        {
            // The bounds pass "" rather than 0 as the second argument. A label whose text is no
            // longer than "= " is what UpdateFormulaNormal treats as an undefined bound.
            lNormalMin.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(((ExcelExtensions.RefEdit) source).Address, "");
            UpdateFormulaNormal();
        }

        private void reNormalMax_AddressChanged(object source, string address)
        {
            lNormalMax.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(((ExcelExtensions.RefEdit) source).Address, "");
            UpdateFormulaNormal();
        }

        /// <summary>
        /// If both bound addresses are null or blank, NormalValue with mean and SD is built.
        /// Otherwise all four arguments are written, even a blank one: mean 0, SD 1, min 0 and a
        /// blank max give "=TruncatedNormalValue( 0, 1, 0,  )".
        /// </summary>
        private void UpdateFormulaNormal()
        {
            if ((reNormalMax.Address == null || reNormalMax.Address.Trim().Equals("")) && (reNormalMin.Address == null || reNormalMin.Address.Trim().Equals("")))
            {
                tbFormula.Text = String.Format("=NormalValue( {0}{1} {2} )", reNormalMean.Address, fcArgumentSeparator, reNormalSD.Address);
                chart.DrawNormal(Convert.ToDouble(lNormalMean.Text.Substring(2)), Convert.ToDouble(lNormalSD.Text.Substring(2)), false, 0, false, 0);
            }
            else
            {
                tbFormula.Text = string.Format("=TruncatedNormalValue( {0}{1} {2}{3} {4}{5} {6} )", reNormalMean.Address, fcArgumentSeparator, reNormalSD.Address, fcArgumentSeparator, reNormalMin.Address, fcArgumentSeparator, reNormalMax.Address);
                // A bound counts as defined only if its label holds more than the two-character "=
                // " prefix; the designer starts both bound labels as "=".
                bool minDefined = lNormalMin.Text.Length > 2;
                bool maxDefined = lNormalMax.Text.Length > 2;
                // Undefined bounds stay 0, and the paired flag passed to DrawNormal says whether
                // each value applies.
                double vMin = 0;
                double vMax = 0;
                if (minDefined)
                {
                    vMin = Convert.ToDouble(lNormalMin.Text.Substring(2));
                }
                if (maxDefined)
                {
                    vMax = Convert.ToDouble(lNormalMax.Text.Substring(2));
                }
                chart.DrawNormal(Convert.ToDouble(lNormalMean.Text.Substring(2)), Convert.ToDouble(lNormalSD.Text.Substring(2)), minDefined, vMin, maxDefined, vMax);
            }
            chart.Invalidate();
        }

        #endregion

        /// <summary>
        /// The greedy pattern takes everything between the first "(" and the last ")". That text is
        /// split on ',' only, each token is trimmed, and null is returned when there are no
        /// parentheses. Example: "=UniformValue( 0, 1.5 )" gives ["0", "1.5"].
        /// </summary>
        public string[] ParseArguments(string formula)
        {
            string[] tokens = null;

            Match m = Regex.Match(formula, @"\((.*)\)");
            if (! m.Success)
                return tokens;

            string argumentText = m.Groups[1].ToString();
            tokens = argumentText.Split(new char[] { ',' });

            for (int i = 0; i < tokens.Length; i++)
            {
                tokens[i] = tokens[i].Trim();
            }

            if (RiskAMPTools.cultureDecimalSeparator.Equals(","))
            {
                for (int i = 0; i < tokens.Length; i++)
                {
                    tokens[i] = tokens[i].Replace(".", ",");
                }
            }

            return tokens;
        }

        /// <summary>
        /// The function name is tested against a fixed series of case-insensitive prefixes. The
        /// first match selects its link and panel, copies the arguments by position (missing ones
        /// become ""), refreshes the labels and rebuilds the formula and chart. A formula matching
        /// none of them leaves the form unchanged.
        /// </summary>
        public void ParseCurrentFormula(string formula)
        {
            formula = formula.Trim();
            // The pattern is anchored at the start but allows spaces before and after "=", so "=
            // pertvalue(...)" also matches.
            Match m = Regex.Match(formula, @"^\s*=\s*PERTValue", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                highlight(linkPERT);
                ShowPanel(panelPERTArguments);

                string[] args = ParseArguments(formula);

                rePERTMin.Address = (args.Length > 0) ? args[0] : "";
                rePERTML.Address = (args.Length > 1) ? args[1] : "";
                rePERTMax.Address = (args.Length > 2) ? args[2] : "";
                // With only three arguments the lambda is "", so the rebuilt formula omits it
                // again.
                rePERTLambda.Address = (args.Length > 3) ? args[3] : "";
                lPERTLambda.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(rePERTLambda.Address, "4");
                lPERTML.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(rePERTML.Address, 0);
                lPERTMax.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(rePERTMax.Address, 0);
                lPERTMin.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(rePERTMin.Address, 0);

                UpdateFormulaPERT();
            }
            else
            {
                m = Regex.Match(formula, @"^\s*=\s*TriangularValue", RegexOptions.IgnoreCase);
                if (m.Success)
                {
                    highlight(linkTriangular);
                    ShowPanel(panelTriangularArguments);

                    string[] args = ParseArguments(formula);

                    reTriangularMin.Address = (args.Length > 0) ? args[0] : "";
                    reTriangularML.Address = (args.Length > 1) ? args[1] : "";
                    reTriangularMax.Address = (args.Length > 2) ? args[2] : "";
                    lTriangularML.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(reTriangularML.Address, "0");
                    lTriangularMax.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(reTriangularMax.Address, "0");
                    lTriangularMin.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(reTriangularMin.Address, "0");

                    UpdateFormulaTriangular();
                }
                else
                {
                    // "=TruncatedNormalValue" does not begin with "NormalValue", so this test
                    // never takes the truncated form.
                    m = Regex.Match(formula, @"^\s*=\s*NormalValue", RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        highlight(linkNormal);
                        ShowPanel(panelNormalArguments);

                        string[] args = ParseArguments(formula);

                        reNormalMean.Address = (args.Length > 0) ? args[0] : "";
                        reNormalSD.Address = (args.Length > 1) ? args[1] : "";
                        // For a two-argument NormalValue the bounds become "", and
                        // UpdateFormulaNormal therefore picks NormalValue again.
                        reNormalMin.Address = (args.Length > 2) ? args[2] : "";
                        reNormalMax.Address = (args.Length > 3) ? args[3] : "";
                        lNormalSD.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(reNormalSD.Address, 0);
                        lNormalMean.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(reNormalMean.Address, 0);
                        lNormalMin.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(reNormalMin.Address, "");
                        lNormalMax.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(reNormalMax.Address, "");

                        UpdateFormulaNormal();
                    }
                    else
                    {
                        // Handled exactly like NormalValue; the bound arguments, when present,
                        // make UpdateFormulaNormal keep the truncated function.
                        m = Regex.Match(formula, @"^\s*=\s*TruncatedNormalValue", RegexOptions.IgnoreCase);
                        if (m.Success)
                        {
                            highlight(linkNormal);
                            ShowPanel(panelNormalArguments);

                            string[] args = ParseArguments(formula);

                            reNormalMean.Address = (args.Length > 0) ? args[0] : "";
                            reNormalSD.Address = (args.Length > 1) ? args[1] : "";
                            reNormalMin.Address = (args.Length > 2) ? args[2] : "";
                            reNormalMax.Address = (args.Length > 3) ? args[3] : "";
                            lNormalSD.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(reNormalSD.Address, 0);
                            lNormalMean.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(reNormalMean.Address, 0);
                            lNormalMin.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(reNormalMin.Address, "");
                            lNormalMax.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(reNormalMax.Address, "");

                            UpdateFormulaNormal();
                        }
                        else
                        {
                            m = Regex.Match(formula, @"^\s*=\s*BetaValue", RegexOptions.IgnoreCase);
                            if (m.Success)
                            {
                                highlight(linkBeta);
                                ShowPanel(panelBetaArguments);

                                string[] args = ParseArguments(formula);

                                reBetaW.Address = (args.Length > 0) ? args[0] : "";
                                reBetaV.Address = (args.Length > 1) ? args[1] : "";
                                lBetaW.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(reBetaW.Address, "0");
                                lBetaV.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(reBetaV.Address, "0");

                                UpdateFormulaBeta();
                            }
                            else
                            {
                                m = Regex.Match(formula, @"^\s*=\s*UniformValue", RegexOptions.IgnoreCase);
                                if (m.Success)
                                {
                                    highlight(linkUniform);
                                    ShowPanel(panelUniformArguments);

                                    string[] args = ParseArguments(formula);

                                    reUniformMin.Address = (args.Length > 0) ? args[0] : "";
                                    reUniformMax.Address = (args.Length > 1) ? args[1] : "";
                                    lUniformMax.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(reUniformMax.Address, "0");
                                    lUniformMin.Text = "= " + Globals.ToolsInstance.resolveReferenceOrValueDouble2(reUniformMin.Address, "0");

                                    UpdateFormulaUniform();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the form and all entered values alive for the next use. Cleanup removes this
        /// handler when a real close is wanted.
        /// </summary>
        private void InsertDistribution_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel closing the form.
            e.Cancel = true;
            Hide();
        }

        /// <summary>
        /// UpdateInsertRange is told about the new target first. The handler is detached while the
        /// address is written back, so any AddressChanged raised by that assignment does not
        /// re-enter this method.
        /// </summary>
        private void reTarget_AddressChanged(object source, string address)
        {
            Globals.ToolsInstance.UpdateInsertRange(address);

            reTarget.AddressChanged -= reTargetHandler;

            // The target control is rebound to whatever sheet is active now.
            reTarget.ControllingSheet = (Excel.Worksheet) Application.ActiveSheet;
            reTarget.Address = address;

            reTarget.AddressChanged += reTargetHandler;

            // Every argument RefEdit follows the same active sheet as the target.
            reNormalMax.ControllingSheet = reNormalMin.ControllingSheet = reNormalMean.ControllingSheet = reNormalSD.ControllingSheet = reBetaV.ControllingSheet = reBetaW.ControllingSheet = reUniformMax.ControllingSheet = reUniformMin.ControllingSheet = reTriangularMax.ControllingSheet = reTriangularMin.ControllingSheet = reTriangularML.ControllingSheet = rePERTLambda.ControllingSheet = rePERTMax.ControllingSheet = rePERTMin.ControllingSheet = rePERTML.ControllingSheet = (Excel.Worksheet) Application.ActiveSheet;
        }

        /// <summary>
        /// Same rebinding as reTarget_AddressChanged, but it does not call UpdateInsertRange and
        /// leaves the handler attached while the address is set.
        /// </summary>
        public void SetTargetCell(string address)
        {
            reTarget.ControllingSheet = (Excel.Worksheet) Application.ActiveSheet;
            reTarget.Address = address;

            reNormalMax.ControllingSheet = reNormalMin.ControllingSheet = reNormalMean.ControllingSheet = reNormalSD.ControllingSheet = reBetaV.ControllingSheet = reBetaW.ControllingSheet = reUniformMax.ControllingSheet = reUniformMin.ControllingSheet = reTriangularMax.ControllingSheet = reTriangularMin.ControllingSheet = reTriangularML.ControllingSheet = rePERTLambda.ControllingSheet = rePERTMax.ControllingSheet = rePERTMin.ControllingSheet = rePERTML.ControllingSheet = (Excel.Worksheet) Application.ActiveSheet;
        }

        /// <summary>
        /// The sender must be a Control with a parent. Its parent panel takes the same light blue
        /// as the formula box, and the previously highlighted parent goes back to white.
        /// </summary>
        public void highlight(System.Object sender)
        {
            if (lastHighlightedParent != null)
            {
                lastHighlightedParent.BackColor = Color.FromName("white");
            }

            Control link = (Control) sender;
            lastHighlightedParent = link.Parent;
            lastHighlightedParent.BackColor = Color.FromArgb(222, 222, 255);
        }

        /// <summary>
        /// All five argument panels sit at the same location, so each one is set visible only if it
        /// is the requested panel, leaving just that one shown.
        /// </summary>
        public void ShowPanelHandlerMethod(object panel)
        {
            ((Control) panel).Visible = true;

            panelBetaArguments.Visible = (panel == panelBetaArguments);
            panelTriangularArguments.Visible = (panel == panelTriangularArguments);
            panelNormalArguments.Visible = (panel == panelNormalArguments);
            panelPERTArguments.Visible = (panel == panelPERTArguments);
            panelUniformArguments.Visible = (panel == panelUniformArguments);
        }

        public void ShowPanel(Control panel)
        {
            // BeginInvoke needs the window handle to exist and runs the switch later on the UI
            // thread, after the current handler returns.
            BeginInvoke(showPanelDelegate, new object[] { panel });
        }

        #region Event Handlers

        /// <summary>
        /// Each link keeps the values already typed for its distribution, so switching back
        /// rebuilds that distribution's formula and chart from them.
        /// </summary>
        private void linkBeta_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            highlight(sender);
            UpdateFormulaBeta();
            ShowPanel(panelBetaArguments);
        }

        private void linkPERT_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            highlight(sender);
            UpdateFormulaPERT();
            ShowPanel(panelPERTArguments);
        }

        private void linkNormal_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            highlight(sender);
            UpdateFormulaNormal();
            ShowPanel(panelNormalArguments);
        }

        private void linkTriangular_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            highlight(sender);
            UpdateFormulaTriangular();
            ShowPanel(panelTriangularArguments);
        }

        private void linkUniform_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            highlight(sender);
            UpdateFormulaUniform();
            ShowPanel(panelUniformArguments);
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // The formula box text is inserted exactly as built. The following Close is turned
            // into a Hide by the FormClosing handler.
            Globals.ToolsInstance.InsertFormula(tbFormula.Text);
            Close();
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // Through the FormClosing handler this hides the form with its state kept, so the next
            // SetStartupValuesMethod call finds it unchanged.
            Close();
        }

        #endregion

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Disposes the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.linkUniform = new System.Windows.Forms.LinkLabel();
            this.linkTriangular = new System.Windows.Forms.LinkLabel();
            this.linkBeta = new System.Windows.Forms.LinkLabel();
            this.linkPERT = new System.Windows.Forms.LinkLabel();
            this.linkNormal = new System.Windows.Forms.LinkLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panelUniformArguments = new System.Windows.Forms.Panel();
            this.lUniformMax = new System.Windows.Forms.Label();
            this.lUniformMin = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.reUniformMax = new ExcelExtensions.RefEdit();
            this.reUniformMin = new ExcelExtensions.RefEdit();
            this.panelBetaArguments = new System.Windows.Forms.Panel();
            this.lBetaV = new System.Windows.Forms.Label();
            this.lBetaW = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.reBetaV = new ExcelExtensions.RefEdit();
            this.reBetaW = new ExcelExtensions.RefEdit();
            this.panelTriangularArguments = new System.Windows.Forms.Panel();
            this.lTriangularMax = new System.Windows.Forms.Label();
            this.lTriangularML = new System.Windows.Forms.Label();
            this.lTriangularMin = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.reTriangularMax = new ExcelExtensions.RefEdit();
            this.label18 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.reTriangularML = new ExcelExtensions.RefEdit();
            this.reTriangularMin = new ExcelExtensions.RefEdit();
            this.panelPERTArguments = new System.Windows.Forms.Panel();
            this.lPERTLambda = new System.Windows.Forms.Label();
            this.lPERTMax = new System.Windows.Forms.Label();
            this.lPERTML = new System.Windows.Forms.Label();
            this.lPERTMin = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.rePERTLambda = new ExcelExtensions.RefEdit();
            this.rePERTMax = new ExcelExtensions.RefEdit();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.rePERTML = new ExcelExtensions.RefEdit();
            this.rePERTMin = new ExcelExtensions.RefEdit();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.panelNormalArguments = new System.Windows.Forms.Panel();
            this.lNormalMax = new System.Windows.Forms.Label();
            this.lNormalMin = new System.Windows.Forms.Label();
            this.lNormalSD = new System.Windows.Forms.Label();
            this.lNormalMean = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.reNormalMax = new ExcelExtensions.RefEdit();
            this.reNormalMin = new ExcelExtensions.RefEdit();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.reNormalSD = new ExcelExtensions.RefEdit();
            this.reNormalMean = new ExcelExtensions.RefEdit();
            this.label2 = new System.Windows.Forms.Label();
            this.panel6 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.tbFormula = new System.Windows.Forms.TextBox();
            this.chart = new SelleVel.RAMPChartCtl();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.reTarget = new ExcelExtensions.RefEdit();
            this.panel1.SuspendLayout();
            this.panelUniformArguments.SuspendLayout();
            this.panelBetaArguments.SuspendLayout();
            this.panelTriangularArguments.SuspendLayout();
            this.panelPERTArguments.SuspendLayout();
            this.panelNormalArguments.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // linkUniform
            // 
            this.linkUniform.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.linkUniform.AutoSize = true;
            this.linkUniform.Location = new System.Drawing.Point(5, 5);
            this.linkUniform.Name = "linkUniform";
            this.linkUniform.Size = new System.Drawing.Size(98, 13);
            this.linkUniform.TabIndex = 0;
            this.linkUniform.TabStop = true;
            this.linkUniform.Text = "Uniform Distribution";
            this.linkUniform.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkUniform.VisitedLinkColor = System.Drawing.Color.Blue;
            this.linkUniform.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkUniform_LinkClicked);
            // 
            // linkTriangular
            // 
            this.linkTriangular.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.linkTriangular.AutoSize = true;
            this.linkTriangular.Location = new System.Drawing.Point(5, 5);
            this.linkTriangular.Name = "linkTriangular";
            this.linkTriangular.Size = new System.Drawing.Size(109, 13);
            this.linkTriangular.TabIndex = 0;
            this.linkTriangular.TabStop = true;
            this.linkTriangular.Text = "Triangular Distribution";
            this.linkTriangular.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkTriangular.VisitedLinkColor = System.Drawing.Color.Blue;
            this.linkTriangular.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkTriangular_LinkClicked);
            // 
            // linkBeta
            // 
            this.linkBeta.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.linkBeta.AutoSize = true;
            this.linkBeta.Cursor = System.Windows.Forms.Cursors.Hand;
            this.linkBeta.Location = new System.Drawing.Point(5, 5);
            this.linkBeta.Name = "linkBeta";
            this.linkBeta.Size = new System.Drawing.Size(84, 13);
            this.linkBeta.TabIndex = 0;
            this.linkBeta.TabStop = true;
            this.linkBeta.Text = "Beta Distribution";
            this.linkBeta.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkBeta.VisitedLinkColor = System.Drawing.Color.Blue;
            this.linkBeta.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkBeta_LinkClicked);
            // 
            // linkPERT
            // 
            this.linkPERT.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.linkPERT.AutoSize = true;
            this.linkPERT.Location = new System.Drawing.Point(5, 5);
            this.linkPERT.Name = "linkPERT";
            this.linkPERT.Size = new System.Drawing.Size(91, 13);
            this.linkPERT.TabIndex = 0;
            this.linkPERT.TabStop = true;
            this.linkPERT.Text = "PERT Distribution";
            this.linkPERT.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkPERT.VisitedLinkColor = System.Drawing.Color.Blue;
            this.linkPERT.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkPERT_LinkClicked);
            // 
            // linkNormal
            // 
            this.linkNormal.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.linkNormal.AutoSize = true;
            this.linkNormal.Location = new System.Drawing.Point(5, 5);
            this.linkNormal.Name = "linkNormal";
            this.linkNormal.Size = new System.Drawing.Size(95, 13);
            this.linkNormal.TabIndex = 0;
            this.linkNormal.TabStop = true;
            this.linkNormal.Text = "Normal Distribution";
            this.linkNormal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkNormal.VisitedLinkColor = System.Drawing.Color.Blue;
            this.linkNormal.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkNormal_LinkClicked);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.panelNormalArguments);
            this.panel1.Controls.Add(this.panelUniformArguments);
            this.panel1.Controls.Add(this.panelBetaArguments);
            this.panel1.Controls.Add(this.panelTriangularArguments);
            this.panel1.Controls.Add(this.panelPERTArguments);
            this.panel1.Controls.Add(this.buttonCancel);
            this.panel1.Controls.Add(this.buttonOK);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.panel6);
            this.panel1.Controls.Add(this.panel5);
            this.panel1.Controls.Add(this.panel4);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.tbFormula);
            this.panel1.Controls.Add(this.chart);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.reTarget);
            this.panel1.Location = new System.Drawing.Point(2, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(789, 467);
            this.panel1.TabIndex = 0;
            // 
            // panelUniformArguments
            // 
            this.panelUniformArguments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.panelUniformArguments.AutoScroll = true;
            this.panelUniformArguments.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelUniformArguments.Controls.Add(this.lUniformMax);
            this.panelUniformArguments.Controls.Add(this.lUniformMin);
            this.panelUniformArguments.Controls.Add(this.label10);
            this.panelUniformArguments.Controls.Add(this.label11);
            this.panelUniformArguments.Controls.Add(this.reUniformMax);
            this.panelUniformArguments.Controls.Add(this.reUniformMin);
            this.panelUniformArguments.Location = new System.Drawing.Point(3, 223);
            this.panelUniformArguments.Name = "panelUniformArguments";
            this.panelUniformArguments.Size = new System.Drawing.Size(243, 237);
            this.panelUniformArguments.TabIndex = 27;
            // 
            // lUniformMax
            // 
            this.lUniformMax.AutoSize = true;
            this.lUniformMax.Location = new System.Drawing.Point(175, 87);
            this.lUniformMax.Name = "lUniformMax";
            this.lUniformMax.Size = new System.Drawing.Size(22, 13);
            this.lUniformMax.TabIndex = 21;
            this.lUniformMax.Text = "= 1";
            // 
            // lUniformMin
            // 
            this.lUniformMin.AutoSize = true;
            this.lUniformMin.Location = new System.Drawing.Point(175, 34);
            this.lUniformMin.Name = "lUniformMin";
            this.lUniformMin.Size = new System.Drawing.Size(22, 13);
            this.lUniformMin.TabIndex = 20;
            this.lUniformMin.Text = "= 0";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(10, 64);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(51, 13);
            this.label10.TabIndex = 15;
            this.label10.Text = "Maximum";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(10, 13);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(48, 13);
            this.label11.TabIndex = 14;
            this.label11.Text = "Minimum";
            // 
            // reUniformMax
            // 
            this.reUniformMax.AbsoluteAddressing = false;
            this.reUniformMax.Address = "";
            this.reUniformMax.App = null;
            this.reUniformMax.BackColor = System.Drawing.Color.White;
            this.reUniformMax.Location = new System.Drawing.Point(8, 64);
            this.reUniformMax.MinimizeText = null;
            this.reUniformMax.Name = "reUniformMax";
            this.reUniformMax.Size = new System.Drawing.Size(161, 59);
            this.reUniformMax.TabIndex = 1;
            // 
            // reUniformMin
            // 
            this.reUniformMin.AbsoluteAddressing = false;
            this.reUniformMin.Address = "";
            this.reUniformMin.App = null;
            this.reUniformMin.BackColor = System.Drawing.Color.White;
            this.reUniformMin.Location = new System.Drawing.Point(8, 13);
            this.reUniformMin.MinimizeText = null;
            this.reUniformMin.Name = "reUniformMin";
            this.reUniformMin.Size = new System.Drawing.Size(161, 59);
            this.reUniformMin.TabIndex = 0;
            // 
            // panelBetaArguments
            // 
            this.panelBetaArguments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.panelBetaArguments.AutoScroll = true;
            this.panelBetaArguments.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelBetaArguments.Controls.Add(this.lBetaV);
            this.panelBetaArguments.Controls.Add(this.lBetaW);
            this.panelBetaArguments.Controls.Add(this.label16);
            this.panelBetaArguments.Controls.Add(this.label20);
            this.panelBetaArguments.Controls.Add(this.reBetaV);
            this.panelBetaArguments.Controls.Add(this.reBetaW);
            this.panelBetaArguments.Location = new System.Drawing.Point(3, 223);
            this.panelBetaArguments.Name = "panelBetaArguments";
            this.panelBetaArguments.Size = new System.Drawing.Size(243, 237);
            this.panelBetaArguments.TabIndex = 26;
            // 
            // lBetaV
            // 
            this.lBetaV.AutoSize = true;
            this.lBetaV.Location = new System.Drawing.Point(175, 87);
            this.lBetaV.Name = "lBetaV";
            this.lBetaV.Size = new System.Drawing.Size(22, 13);
            this.lBetaV.TabIndex = 21;
            this.lBetaV.Text = "= 2";
            // 
            // lBetaW
            // 
            this.lBetaW.AutoSize = true;
            this.lBetaW.Location = new System.Drawing.Point(175, 34);
            this.lBetaW.Name = "lBetaW";
            this.lBetaW.Size = new System.Drawing.Size(22, 13);
            this.lBetaW.TabIndex = 20;
            this.lBetaW.Text = "= 2";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(10, 64);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(63, 13);
            this.label16.TabIndex = 15;
            this.label16.Text = "Shape 2 (V)";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(10, 13);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(67, 13);
            this.label20.TabIndex = 14;
            this.label20.Text = "Shape 1 (W)";
            // 
            // reBetaV
            // 
            this.reBetaV.AbsoluteAddressing = false;
            this.reBetaV.Address = "";
            this.reBetaV.App = null;
            this.reBetaV.BackColor = System.Drawing.Color.White;
            this.reBetaV.Location = new System.Drawing.Point(8, 64);
            this.reBetaV.MinimizeText = null;
            this.reBetaV.Name = "reBetaV";
            this.reBetaV.Size = new System.Drawing.Size(161, 59);
            this.reBetaV.TabIndex = 1;
            // 
            // reBetaW
            // 
            this.reBetaW.AbsoluteAddressing = false;
            this.reBetaW.Address = "";
            this.reBetaW.App = null;
            this.reBetaW.BackColor = System.Drawing.Color.White;
            this.reBetaW.Location = new System.Drawing.Point(8, 13);
            this.reBetaW.MinimizeText = null;
            this.reBetaW.Name = "reBetaW";
            this.reBetaW.Size = new System.Drawing.Size(161, 59);
            this.reBetaW.TabIndex = 0;
            // 
            // panelTriangularArguments
            // 
            this.panelTriangularArguments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.panelTriangularArguments.AutoScroll = true;
            this.panelTriangularArguments.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelTriangularArguments.Controls.Add(this.lTriangularMax);
            this.panelTriangularArguments.Controls.Add(this.lTriangularML);
            this.panelTriangularArguments.Controls.Add(this.lTriangularMin);
            this.panelTriangularArguments.Controls.Add(this.label17);
            this.panelTriangularArguments.Controls.Add(this.reTriangularMax);
            this.panelTriangularArguments.Controls.Add(this.label18);
            this.panelTriangularArguments.Controls.Add(this.label19);
            this.panelTriangularArguments.Controls.Add(this.reTriangularML);
            this.panelTriangularArguments.Controls.Add(this.reTriangularMin);
            this.panelTriangularArguments.Location = new System.Drawing.Point(3, 223);
            this.panelTriangularArguments.Name = "panelTriangularArguments";
            this.panelTriangularArguments.Size = new System.Drawing.Size(243, 237);
            this.panelTriangularArguments.TabIndex = 25;
            // 
            // lTriangularMax
            // 
            this.lTriangularMax.AutoSize = true;
            this.lTriangularMax.Location = new System.Drawing.Point(175, 137);
            this.lTriangularMax.Name = "lTriangularMax";
            this.lTriangularMax.Size = new System.Drawing.Size(22, 13);
            this.lTriangularMax.TabIndex = 22;
            this.lTriangularMax.Text = "= 1";
            // 
            // lTriangularML
            // 
            this.lTriangularML.AutoSize = true;
            this.lTriangularML.Location = new System.Drawing.Point(175, 87);
            this.lTriangularML.Name = "lTriangularML";
            this.lTriangularML.Size = new System.Drawing.Size(22, 13);
            this.lTriangularML.TabIndex = 21;
            this.lTriangularML.Text = "= 0";
            // 
            // lTriangularMin
            // 
            this.lTriangularMin.AutoSize = true;
            this.lTriangularMin.Location = new System.Drawing.Point(175, 34);
            this.lTriangularMin.Name = "lTriangularMin";
            this.lTriangularMin.Size = new System.Drawing.Size(25, 13);
            this.lTriangularMin.TabIndex = 20;
            this.lTriangularMin.Text = "= -1";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(10, 115);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(51, 13);
            this.label17.TabIndex = 18;
            this.label17.Text = "Maximum";
            // 
            // reTriangularMax
            // 
            this.reTriangularMax.AbsoluteAddressing = false;
            this.reTriangularMax.Address = "";
            this.reTriangularMax.App = null;
            this.reTriangularMax.BackColor = System.Drawing.Color.White;
            this.reTriangularMax.Location = new System.Drawing.Point(8, 115);
            this.reTriangularMax.MinimizeText = null;
            this.reTriangularMax.Name = "reTriangularMax";
            this.reTriangularMax.Size = new System.Drawing.Size(161, 59);
            this.reTriangularMax.TabIndex = 2;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(10, 64);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(60, 13);
            this.label18.TabIndex = 15;
            this.label18.Text = "Most Likely";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(10, 13);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(48, 13);
            this.label19.TabIndex = 14;
            this.label19.Text = "Minimum";
            // 
            // reTriangularML
            // 
            this.reTriangularML.AbsoluteAddressing = false;
            this.reTriangularML.Address = "";
            this.reTriangularML.App = null;
            this.reTriangularML.BackColor = System.Drawing.Color.White;
            this.reTriangularML.Location = new System.Drawing.Point(8, 64);
            this.reTriangularML.MinimizeText = null;
            this.reTriangularML.Name = "reTriangularML";
            this.reTriangularML.Size = new System.Drawing.Size(161, 59);
            this.reTriangularML.TabIndex = 1;
            // 
            // reTriangularMin
            // 
            this.reTriangularMin.AbsoluteAddressing = false;
            this.reTriangularMin.Address = "";
            this.reTriangularMin.App = null;
            this.reTriangularMin.BackColor = System.Drawing.Color.White;
            this.reTriangularMin.Location = new System.Drawing.Point(8, 13);
            this.reTriangularMin.MinimizeText = null;
            this.reTriangularMin.Name = "reTriangularMin";
            this.reTriangularMin.Size = new System.Drawing.Size(161, 59);
            this.reTriangularMin.TabIndex = 0;
            // 
            // panelPERTArguments
            // 
            this.panelPERTArguments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.panelPERTArguments.AutoScroll = true;
            this.panelPERTArguments.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelPERTArguments.Controls.Add(this.lPERTLambda);
            this.panelPERTArguments.Controls.Add(this.lPERTMax);
            this.panelPERTArguments.Controls.Add(this.lPERTML);
            this.panelPERTArguments.Controls.Add(this.lPERTMin);
            this.panelPERTArguments.Controls.Add(this.label12);
            this.panelPERTArguments.Controls.Add(this.label13);
            this.panelPERTArguments.Controls.Add(this.rePERTLambda);
            this.panelPERTArguments.Controls.Add(this.rePERTMax);
            this.panelPERTArguments.Controls.Add(this.label14);
            this.panelPERTArguments.Controls.Add(this.label15);
            this.panelPERTArguments.Controls.Add(this.rePERTML);
            this.panelPERTArguments.Controls.Add(this.rePERTMin);
            this.panelPERTArguments.Location = new System.Drawing.Point(3, 223);
            this.panelPERTArguments.Name = "panelPERTArguments";
            this.panelPERTArguments.Size = new System.Drawing.Size(243, 237);
            this.panelPERTArguments.TabIndex = 24;
            // 
            // lPERTLambda
            // 
            this.lPERTLambda.AutoSize = true;
            this.lPERTLambda.Location = new System.Drawing.Point(175, 215);
            this.lPERTLambda.Name = "lPERTLambda";
            this.lPERTLambda.Size = new System.Drawing.Size(22, 13);
            this.lPERTLambda.TabIndex = 23;
            this.lPERTLambda.Text = "= 4";
            // 
            // lPERTMax
            // 
            this.lPERTMax.AutoSize = true;
            this.lPERTMax.Location = new System.Drawing.Point(175, 137);
            this.lPERTMax.Name = "lPERTMax";
            this.lPERTMax.Size = new System.Drawing.Size(22, 13);
            this.lPERTMax.TabIndex = 22;
            this.lPERTMax.Text = "= 1";
            // 
            // lPERTML
            // 
            this.lPERTML.AutoSize = true;
            this.lPERTML.Location = new System.Drawing.Point(175, 87);
            this.lPERTML.Name = "lPERTML";
            this.lPERTML.Size = new System.Drawing.Size(22, 13);
            this.lPERTML.TabIndex = 21;
            this.lPERTML.Text = "= 0";
            // 
            // lPERTMin
            // 
            this.lPERTMin.AutoSize = true;
            this.lPERTMin.Location = new System.Drawing.Point(175, 34);
            this.lPERTMin.Name = "lPERTMin";
            this.lPERTMin.Size = new System.Drawing.Size(25, 13);
            this.lPERTMin.TabIndex = 20;
            this.lPERTMin.Text = "= -1";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(10, 191);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(93, 13);
            this.label12.TabIndex = 19;
            this.label12.Text = "Lambda (Optional)";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(10, 115);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(51, 13);
            this.label13.TabIndex = 18;
            this.label13.Text = "Maximum";
            // 
            // rePERTLambda
            // 
            this.rePERTLambda.AbsoluteAddressing = false;
            this.rePERTLambda.Address = "";
            this.rePERTLambda.App = null;
            this.rePERTLambda.BackColor = System.Drawing.Color.White;
            this.rePERTLambda.Location = new System.Drawing.Point(8, 191);
            this.rePERTLambda.MinimizeText = null;
            this.rePERTLambda.Name = "rePERTLambda";
            this.rePERTLambda.Size = new System.Drawing.Size(161, 59);
            this.rePERTLambda.TabIndex = 3;
            // 
            // rePERTMax
            // 
            this.rePERTMax.AbsoluteAddressing = false;
            this.rePERTMax.Address = "";
            this.rePERTMax.App = null;
            this.rePERTMax.BackColor = System.Drawing.Color.White;
            this.rePERTMax.Location = new System.Drawing.Point(8, 115);
            this.rePERTMax.MinimizeText = null;
            this.rePERTMax.Name = "rePERTMax";
            this.rePERTMax.Size = new System.Drawing.Size(161, 59);
            this.rePERTMax.TabIndex = 2;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(10, 64);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(60, 13);
            this.label14.TabIndex = 15;
            this.label14.Text = "Most Likely";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(10, 13);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(48, 13);
            this.label15.TabIndex = 14;
            this.label15.Text = "Minimum";
            // 
            // rePERTML
            // 
            this.rePERTML.AbsoluteAddressing = false;
            this.rePERTML.Address = "";
            this.rePERTML.App = null;
            this.rePERTML.BackColor = System.Drawing.Color.White;
            this.rePERTML.Location = new System.Drawing.Point(8, 64);
            this.rePERTML.MinimizeText = null;
            this.rePERTML.Name = "rePERTML";
            this.rePERTML.Size = new System.Drawing.Size(161, 59);
            this.rePERTML.TabIndex = 1;
            // 
            // rePERTMin
            // 
            this.rePERTMin.AbsoluteAddressing = false;
            this.rePERTMin.Address = "";
            this.rePERTMin.App = null;
            this.rePERTMin.BackColor = System.Drawing.Color.White;
            this.rePERTMin.Location = new System.Drawing.Point(8, 13);
            this.rePERTMin.MinimizeText = null;
            this.rePERTMin.Name = "rePERTMin";
            this.rePERTMin.Size = new System.Drawing.Size(161, 59);
            this.rePERTMin.TabIndex = 0;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCancel.Location = new System.Drawing.Point(518, 425);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 9;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonOK.Location = new System.Drawing.Point(428, 425);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 8;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // panelNormalArguments
            // 
            this.panelNormalArguments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.panelNormalArguments.AutoScroll = true;
            this.panelNormalArguments.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelNormalArguments.Controls.Add(this.lNormalMax);
            this.panelNormalArguments.Controls.Add(this.lNormalMin);
            this.panelNormalArguments.Controls.Add(this.lNormalSD);
            this.panelNormalArguments.Controls.Add(this.lNormalMean);
            this.panelNormalArguments.Controls.Add(this.label6);
            this.panelNormalArguments.Controls.Add(this.label7);
            this.panelNormalArguments.Controls.Add(this.reNormalMax);
            this.panelNormalArguments.Controls.Add(this.reNormalMin);
            this.panelNormalArguments.Controls.Add(this.label5);
            this.panelNormalArguments.Controls.Add(this.label4);
            this.panelNormalArguments.Controls.Add(this.reNormalSD);
            this.panelNormalArguments.Controls.Add(this.reNormalMean);
            this.panelNormalArguments.Location = new System.Drawing.Point(3, 223);
            this.panelNormalArguments.Name = "panelNormalArguments";
            this.panelNormalArguments.Size = new System.Drawing.Size(243, 237);
            this.panelNormalArguments.TabIndex = 6;
            // 
            // lNormalMax
            // 
            this.lNormalMax.AutoSize = true;
            this.lNormalMax.Location = new System.Drawing.Point(175, 215);
            this.lNormalMax.Name = "lNormalMax";
            this.lNormalMax.Size = new System.Drawing.Size(13, 13);
            this.lNormalMax.TabIndex = 23;
            this.lNormalMax.Text = "=";
            // 
            // lNormalMin
            // 
            this.lNormalMin.AutoSize = true;
            this.lNormalMin.Location = new System.Drawing.Point(175, 162);
            this.lNormalMin.Name = "lNormalMin";
            this.lNormalMin.Size = new System.Drawing.Size(13, 13);
            this.lNormalMin.TabIndex = 22;
            this.lNormalMin.Text = "=";
            // 
            // lNormalSD
            // 
            this.lNormalSD.AutoSize = true;
            this.lNormalSD.Location = new System.Drawing.Point(175, 87);
            this.lNormalSD.Name = "lNormalSD";
            this.lNormalSD.Size = new System.Drawing.Size(22, 13);
            this.lNormalSD.TabIndex = 21;
            this.lNormalSD.Text = "= 1";
            // 
            // lNormalMean
            // 
            this.lNormalMean.AutoSize = true;
            this.lNormalMean.Location = new System.Drawing.Point(175, 34);
            this.lNormalMean.Name = "lNormalMean";
            this.lNormalMean.Size = new System.Drawing.Size(22, 13);
            this.lNormalMean.TabIndex = 20;
            this.lNormalMean.Text = "= 0";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(10, 191);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(99, 13);
            this.label6.TabIndex = 19;
            this.label6.Text = "Maximum (Optional)";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(10, 140);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(96, 13);
            this.label7.TabIndex = 18;
            this.label7.Text = "Minimum (Optional)";
            // 
            // reNormalMax
            // 
            this.reNormalMax.AbsoluteAddressing = false;
            this.reNormalMax.Address = "";
            this.reNormalMax.App = null;
            this.reNormalMax.BackColor = System.Drawing.Color.White;
            this.reNormalMax.Location = new System.Drawing.Point(8, 191);
            this.reNormalMax.MinimizeText = null;
            this.reNormalMax.Name = "reNormalMax";
            this.reNormalMax.Size = new System.Drawing.Size(161, 59);
            this.reNormalMax.TabIndex = 3;
            // 
            // reNormalMin
            // 
            this.reNormalMin.AbsoluteAddressing = false;
            this.reNormalMin.Address = "";
            this.reNormalMin.App = null;
            this.reNormalMin.BackColor = System.Drawing.Color.White;
            this.reNormalMin.Location = new System.Drawing.Point(8, 140);
            this.reNormalMin.MinimizeText = null;
            this.reNormalMin.Name = "reNormalMin";
            this.reNormalMin.Size = new System.Drawing.Size(161, 59);
            this.reNormalMin.TabIndex = 2;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(10, 64);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(98, 13);
            this.label5.TabIndex = 15;
            this.label5.Text = "Standard Deviation";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(10, 13);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(34, 13);
            this.label4.TabIndex = 14;
            this.label4.Text = "Mean";
            // 
            // reNormalSD
            // 
            this.reNormalSD.AbsoluteAddressing = false;
            this.reNormalSD.Address = "";
            this.reNormalSD.App = null;
            this.reNormalSD.BackColor = System.Drawing.Color.White;
            this.reNormalSD.Location = new System.Drawing.Point(8, 64);
            this.reNormalSD.MinimizeText = null;
            this.reNormalSD.Name = "reNormalSD";
            this.reNormalSD.Size = new System.Drawing.Size(161, 59);
            this.reNormalSD.TabIndex = 1;
            // 
            // reNormalMean
            // 
            this.reNormalMean.AbsoluteAddressing = false;
            this.reNormalMean.Address = "";
            this.reNormalMean.App = null;
            this.reNormalMean.BackColor = System.Drawing.Color.White;
            this.reNormalMean.Location = new System.Drawing.Point(8, 13);
            this.reNormalMean.MinimizeText = null;
            this.reNormalMean.Name = "reNormalMean";
            this.reNormalMean.Size = new System.Drawing.Size(161, 59);
            this.reNormalMean.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 156);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "Target Cell:";
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.linkUniform);
            this.panel6.Location = new System.Drawing.Point(3, 118);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(200, 25);
            this.panel6.TabIndex = 4;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.linkTriangular);
            this.panel5.Location = new System.Drawing.Point(3, 90);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(200, 25);
            this.panel5.TabIndex = 3;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.linkNormal);
            this.panel4.Location = new System.Drawing.Point(3, 62);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(200, 25);
            this.panel4.TabIndex = 2;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.linkPERT);
            this.panel3.Location = new System.Drawing.Point(3, 34);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(200, 25);
            this.panel3.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(252, 390);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Formula:";
            // 
            // tbFormula
            // 
            this.tbFormula.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbFormula.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(222)))), ((int)(((byte)(222)))), ((int)(((byte)(255)))));
            this.tbFormula.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbFormula.Location = new System.Drawing.Point(305, 388);
            this.tbFormula.Name = "tbFormula";
            this.tbFormula.ReadOnly = true;
            this.tbFormula.Size = new System.Drawing.Size(477, 20);
            this.tbFormula.TabIndex = 7;
            // 
            // chart
            // 
            this.chart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chart.ChartProperties = "0|530|373|-13408598|1077110442|-11513776|Tahoma, 11px";
            this.chart.chartType = SelleVel.ChartType.None;
            this.chart.EmbedOptionEnabled = true;
            this.chart.EmbedOptionVisible = false;
            this.chart.EmptyMessage = "Missing or invalid data";
            this.chart.Flags = 0;
            this.chart.Location = new System.Drawing.Point(252, 6);
            this.chart.Name = "chart";
            this.chart.Size = new System.Drawing.Size(530, 373);
            this.chart.TabIndex = 1;
            this.chart.Text = "rampChartCtl1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.linkBeta);
            this.panel2.Location = new System.Drawing.Point(3, 6);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(200, 25);
            this.panel2.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 207);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(104, 13);
            this.label3.TabIndex = 13;
            this.label3.Text = "Function Arguments:";
            // 
            // reTarget
            // 
            this.reTarget.AbsoluteAddressing = false;
            this.reTarget.Address = "";
            this.reTarget.App = null;
            this.reTarget.BackColor = System.Drawing.Color.White;
            this.reTarget.Location = new System.Drawing.Point(6, 156);
            this.reTarget.MinimizeText = null;
            this.reTarget.Name = "reTarget";
            this.reTarget.Size = new System.Drawing.Size(216, 59);
            this.reTarget.TabIndex = 5;
            // 
            // InsertDistribution
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(792, 473);
            this.Controls.Add(this.panel1);
            this.MinimumSize = new System.Drawing.Size(630, 380);
            this.Name = "InsertDistribution";
            this.Text = "RiskAMP: Insert Random Distribution";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panelUniformArguments.ResumeLayout(false);
            this.panelUniformArguments.PerformLayout();
            this.panelBetaArguments.ResumeLayout(false);
            this.panelBetaArguments.PerformLayout();
            this.panelTriangularArguments.ResumeLayout(false);
            this.panelTriangularArguments.PerformLayout();
            this.panelPERTArguments.ResumeLayout(false);
            this.panelPERTArguments.PerformLayout();
            this.panelNormalArguments.ResumeLayout(false);
            this.panelNormalArguments.PerformLayout();
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

        /// <summary>
        /// Designer container that Dispose releases.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private LinkLabel linkUniform;
        private LinkLabel linkTriangular;
        private LinkLabel linkBeta;
        private LinkLabel linkPERT;
        private LinkLabel linkNormal;
        /// <summary>
        /// Preview chart; the UpdateFormula methods draw into it and its property string is saved
        /// between uses.
        /// </summary>
        private RAMPChartCtl chart;
        private Panel panel1;
        private Label label1;
        /// <summary>
        /// Read-only box holding the formula that OK inserts; it is always rebuilt in code.
        /// </summary>
        private TextBox tbFormula;
        private Panel panel2;
        private Panel panel6;
        private Panel panel5;
        private Panel panel4;
        private Panel panel3;
        private Label label2;
        /// <summary>
        /// Target-cell picker. Its handler reports changes to UpdateInsertRange and retargets every
        /// argument control.
        /// </summary>
        private ExcelExtensions.RefEdit reTarget;
        private Panel panelNormalArguments;
        private ExcelExtensions.RefEdit reNormalSD;
        private ExcelExtensions.RefEdit reNormalMean;
        private Button buttonCancel;
        private Button buttonOK;
        private Label label3;
        private Label lNormalMean;
        private Label label6;
        private Label label7;
        private ExcelExtensions.RefEdit reNormalMax;
        private ExcelExtensions.RefEdit reNormalMin;
        private Label label5;
        private Label label4;
        private Label lNormalMax;
        private Label lNormalMin;
        private Label lNormalSD;
        private Panel panelPERTArguments;
        private Label lPERTLambda;
        private Label lPERTMax;
        private Label lPERTML;
        private Label lPERTMin;
        private Label label12;
        private Label label13;
        private ExcelExtensions.RefEdit rePERTLambda;
        private ExcelExtensions.RefEdit rePERTMax;
        private Label label14;
        private Label label15;
        private ExcelExtensions.RefEdit rePERTML;
        private ExcelExtensions.RefEdit rePERTMin;
        private Panel panelBetaArguments;
        private Label lBetaV;
        private Label lBetaW;
        private Label label16;
        private Label label20;
        private ExcelExtensions.RefEdit reBetaV;
        private ExcelExtensions.RefEdit reBetaW;
        private Panel panelTriangularArguments;
        private Label lTriangularMax;
        private Label lTriangularML;
        private Label lTriangularMin;
        private Label label17;
        private ExcelExtensions.RefEdit reTriangularMax;
        private Label label18;
        private Label label19;
        private ExcelExtensions.RefEdit reTriangularML;
        private ExcelExtensions.RefEdit reTriangularMin;
        private Panel panelUniformArguments;
        private Label lUniformMax;
        private Label lUniformMin;
        private Label label10;
        private Label label11;
        private ExcelExtensions.RefEdit reUniformMax;
        private ExcelExtensions.RefEdit reUniformMin;
    }
}
