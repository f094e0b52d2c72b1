/*
 * Shows a chart of one worksheet cell's data next to a cell picker (reCell) and option check
 * boxes, and works together with Globals.ToolsInstance, which does the actual redraws. Each check
 * box sets or clears one bit in chart.Flags and then calls UpdateQuickView, which presumably calls
 * back into DrawQuickView and ShowTableData or HideTableData. Closing is cancelled and the form
 * hidden while QuickView_FormClosing is attached; Cleanup detaches it so that its own Close really
 * closes. Chart properties are loaded in the constructor and saved on every close, hide and
 * cleanup.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using ExcelExtensions;

namespace SelleVel
{
	public class QuickView : Form
	{
		#region Private Constants
		/// <summary>
		/// Keys passed to Settings. QVKEY_PROPERTIES holds the chart.ChartProperties string; the
		/// other three hold 1 or 0 for the Values, Border and Percentiles check boxes.
		/// </summary>
		private const string QVKEY_PROPERTIES = "QVProperties";
		private const string QVKEY_VALUES = "QVValues";
		private const string QVKEY_BORDER = "QVBorder";
		private const string QVKEY_PERCENTILES = "QVPct";
		#endregion

		#region Delegates
		public delegate void StartQuickViewDialog();
		#endregion

		#region Member Variables
		/// <summary>
		/// Set in the constructor to StartQuickViewDialogMethod, so invoking it reaches
		/// Globals.ToolsInstance.StartQuickViewChart.
		/// </summary>
		public StartQuickViewDialog delegateStartQuickViewDialog;
		/// <summary>
		/// True only while the Address setter writes reCell, so that reCell_AddressChanged skips
		/// the refresh a programmatic change would otherwise trigger.
		/// </summary>
		public bool m_fLockAddrEvent = false;
		#endregion

		#region Private Members
		private Excel.Application m_app = null;
		#endregion
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lMessage;
		private System.Windows.Forms.Button bOK;
		private RAMPChartCtl chart;
		private ExcelExtensions.RefEdit reCell;
		private System.Windows.Forms.CheckBox cbShowValues;
		private System.Windows.Forms.CheckBox cbDrawBorder;
		private System.Windows.Forms.CheckBox cbShowPercentiles;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TableLayoutPanel tableData;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lMean;
		private System.Windows.Forms.Label lSD;
		private System.Windows.Forms.Label lCell;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label lMin;
		private System.Windows.Forms.Label lMax;
		private System.Windows.Forms.CheckBox cbCumulative;
		private System.Windows.Forms.CheckBox cbHistogram;
		private System.Windows.Forms.LinkLabel linkEmbed;
		/// <summary>
		/// Set while the Values or Percentiles handler unchecks the other box, so the handler
		/// re-entered by that change returns without touching the flags or refreshing.
		/// </summary>
		private bool fUILock;


		#region Public Properties
		#region Property - Application
		public Excel.Application Application
		{
			get
			{
				return m_app;
			}
			set
			{
				m_app = value;
			}
		}
		#endregion
		#region Property - Address
		public string Address
		{
			get
			{
				return reCell.Address;
			}
			set
			{
				// Setting reCell.Address raises AddressChanged. The lock stops that event from
				// calling UpdateQuickView while the caller is still setting up.
				m_fLockAddrEvent = true;
				reCell.Address = value;
				m_fLockAddrEvent = false;
			}
		}
		#endregion
		#region Property - SheetName
		public string SheetName
		{
			get
			{
				return reCell.SheetName;
			}
		}
		#endregion
		#region Property - TargetRange
		public Excel.Range TargetRange
		{
			get
			{
				return reCell.TargetRange;
			}
		}
		#endregion
		#region Property - Message
		public string Message
		{
			get
			{
				return lMessage.Text;
			}
			set
			{
				lMessage.Text = value;
			}
		}
		#endregion
		#region Property - ShowValues
		public bool ShowValues
		{
			get
			{
				return cbShowValues.Checked;
			}
			set
			{
				cbShowValues.Checked = value;
			}
		}
		#endregion
		#region Property - ShowPercentiles
		public bool ShowPercentiles
		{
			get
			{
				return cbShowPercentiles.Checked;
			}
			set
			{
				cbShowPercentiles.Checked = value;
			}
		}
		#endregion
		#region Property - DrawBorders
		public bool DrawBorders
		{
			get
			{
				return cbDrawBorder.Checked;
			}
			set
			{
				cbDrawBorder.Checked = value;
			}
		}
		#endregion
		
		#region Property - Histogram
		public bool Histogram
		{
			get
			{
				return cbHistogram.Checked;
			}
			set
			{
				cbHistogram.Checked = value;
			}
		}
		#endregion

		#region Property - Curve
		public bool Curve
		{
			get
			{
				return false;
			}
			set
			{
				//	Not implemented yet
			}
		}
		#endregion

		#region Property - Cumulative
		public bool Cumulative
		{
			get
			{
				return cbCumulative.Checked;
			}
			set
			{
				cbCumulative.Checked = value;
			}
		}
		#endregion

		#region Property - Flags
		/// <summary>
		/// Read-only here. The bits are changed only through the check box handlers and the
		/// constructor.
		/// </summary>
		public int Flags
		{
			get
			{
				return chart.Flags;
			}
		}
		#endregion
		#endregion

		#region Cleanup
		/// <summary>
		/// The order matters: chart properties are saved first, while the chart is still intact,
		/// and the application reference and reCell are released before the form closes.
		/// </summary>
		public void Cleanup()
		{
			//	Save the state of the chart
			SaveChartProperties();

			m_app = null;
			reCell.Cleanup();
			reCell.Dispose();

			try
			{
				// Without this unhook, the Close below would be cancelled by QuickView_FormClosing
				// and the form would only be hidden.
				FormClosing -= new FormClosingEventHandler(QuickView_FormClosing);
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}

			Close();
		}
		#endregion

		#region SaveChartProperties
		public void SaveChartProperties()
		{
			Settings.SetString(QVKEY_PROPERTIES, chart.ChartProperties);
		}
		#endregion

		#region Constructor
		public QuickView(Excel.Application app)
		{
			m_app = app;

			InitializeComponent();

			CenterToParent();

			//	We do want a "Paste Embed" link
			chart.EmbedOptionVisible = true;
			//	But it doesn't make sense (yet) until we draw the chart
			chart.EmbedOptionEnabled = false;

			//	Load Chart properties  
			string strProps = null;
			// A false return means no stored value. strProps is reset to null so that the
			// designer's default ChartProperties stays in place.
			if (!Settings.GetString(QVKEY_PROPERTIES, ref strProps))
			{
				strProps = null;
			}

			delegateStartQuickViewDialog = new StartQuickViewDialog(StartQuickViewDialogMethod);

			// Only a non-blank stored string replaces the chart properties.
			if (strProps != null && !strProps.Trim().Equals(""))
			{
				chart.ChartProperties = strProps;
			}
			
			// When Flags is still 0 after the properties are loaded, the chart starts with
			// histogram, border and percentiles on.
			if (chart.Flags == 0)
			{
				//	Defaults to Histogram, Border and Percentiles
				chart.Flags = (int)(
					RAMPChartCtl.QuickViewFlags.FLAG_ADD_HISTOGRAM |
					RAMPChartCtl.QuickViewFlags.FLAG_ADD_BORDER |
					RAMPChartCtl.QuickViewFlags.FLAG_SHOW_PCT_ENABLED);
			}
			//	Turn on the histogram flag.
			chart.Flags |= (int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_HISTOGRAM;

			if ((chart.Flags & (
				(int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_HISTOGRAM |
				(int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_CUMULATIVE)) == 0)
			{
				//	Pick horizontal histogram as default if neither is set
				chart.Flags |= (int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_HISTOGRAM;
			}

			// Application returns the m_app assigned before InitializeComponent. The handlers
			// below are attached only now because the controls are created in InitializeComponent.
			reCell.App = Application;
			reCell.AddressChanged += new ExcelExtensions.RefEdit.AddressChangedHandler(reCell_AddressChanged);
			Load += new EventHandler(QuickView_Load);
			Disposed += new EventHandler(QuickView_Disposed);
			chart.EmbedClicked += new RAMPChartCtl.EmbedClickEventHandler(chart_EmbedClicked);

			// While this handler is attached, every close request is turned into a hide.
			FormClosing += new System.Windows.Forms.FormClosingEventHandler(QuickView_FormClosing);
		}
		#endregion

		#region StartQuickView()
		#region StartQuickViewDialogMethod
		private void StartQuickViewDialogMethod()
		{
			Globals.ToolsInstance.StartQuickViewChart();
		}
		#endregion
		#endregion

		#region Events
		#region chart_EmbedClicked
		private void chart_EmbedClicked(object sender, EventArgs e)
		{
			EmbedActiveChart();
		}
		#endregion
		#region EmbedActiveChart
		/// <summary>
		/// Copies the chart image, closes the form, and passes the cell's qualified address and the
		/// current chart properties to PasteActiveChart under the name "QuickView".
		/// </summary>
		private void EmbedActiveChart()
		{
			//	Insert chart (we already have the chart data, so why call the macro?)
			chart.CopyImageToClipboard();

			//	When we close the dialog, it removes our chart temp file, so
			//	we need to close the dialog before we let Excel have it.
			Close();

			//	Find the address, which could possibly fail
			string strSrc = reCell.QualifiedAddress;

			// Close above runs QuickView_FormClosing, which saves the options and chart properties
			// before the paste is requested.
			Globals.ToolsInstance.PasteActiveChart(
				"QuickView",
				strSrc,
				null,
				chart.ChartProperties);
		}
		#endregion

		#region QuickView_Disposed
		private void QuickView_Disposed(object sender, EventArgs e)
		{
			Application = null;
		}
		#endregion
		#region QuickView_Load
		/// <summary>
		/// Copies the flag bits into the check boxes. Any Checked value that changes raises its
		/// CheckedChanged handler, which writes the bits back and calls UpdateQuickView.
		/// </summary>
		private void QuickView_Load(object sender, EventArgs e)
		{
			DrawBorders = ((chart.Flags & (int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_BORDER) != 0);
			ShowPercentiles = ((chart.Flags & (int)RAMPChartCtl.QuickViewFlags.FLAG_SHOW_PCT_ENABLED) != 0);
			// Values and Percentiles exclude each other. If both bits are stored, Percentiles is
			// kept and Values is cleared.
			if (ShowPercentiles)
			{
				ShowValues = false;
			}
			else
			{
				ShowValues = ((chart.Flags & (int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_VALUES) != 0);
			}
			Histogram = ((chart.Flags & (int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_HISTOGRAM) != 0);
			Curve = ((chart.Flags & (int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_CURVE) != 0);
			Cumulative = ((chart.Flags & (int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_CUMULATIVE) != 0);
		}
		#endregion
		#endregion

		#region DrawQuickView
		/// <summary>
		/// A null array draws the empty chart and disables embedding. Otherwise the data is drawn
		/// for the current Address, and embedding becomes available.
		/// </summary>
		public void DrawQuickView(
			double[] d,
			int flags)
		{
			if (d == null)
			{
				chart.DrawEmptyChart();
				chart.EmbedOptionEnabled = false;
			}
			else
			{
				chart.DrawQuickView(d, Address, flags);
				chart.EmbedOptionEnabled = true;
			}

			// The embed link follows the chart's own embed option, so it is enabled only after
			// real data has been drawn.
			linkEmbed.Enabled = chart.EmbedOptionEnabled;

			this.Invalidate();
		}
		#endregion

		#region Events
		#region QuickView_FormClosing
		/// <summary>
		/// Cancels the close so the same instance can be shown again. It stores each option as 1 or
		/// 0 and then saves the chart properties.
		/// </summary>
		private void QuickView_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Don't let this guy go away.
			e.Cancel = true;
			Settings.SetInt(QVKEY_VALUES, ShowValues ? 1 : 0);
			Settings.SetInt(QVKEY_BORDER, DrawBorders ? 1 : 0);
			Settings.SetInt(QVKEY_PERCENTILES, ShowPercentiles ? 1 : 0);
			SaveChartProperties();
			this.Hide();
		}
		#endregion
		#region reCell_AddressChanged
		/// <summary>
		/// Ignores changes made through the Address setter; changes made by the user trigger a
		/// redraw.
		/// </summary>
		private void reCell_AddressChanged(object source, string address)
		{
			if (m_fLockAddrEvent)
			{
				return;
			}
			Globals.ToolsInstance.UpdateQuickView();
		}
		#endregion
		#region bOK_Click
		private void bOK_Click(object sender, EventArgs e)
		{
			Close();
		}
		#endregion
		#region HideTableData
		public void HideTableData()
		{
			tableData.Visible = false;
		}
		#endregion
		#region ShowTableData
		/// <summary>
		/// Chooses one shared number of decimal places for all four statistics, rounds them, and
		/// shows them in the table using a percent format when the cell's number format contains
		/// '%'.
		/// </summary>
		public void ShowTableData(
			string cell,
			double dMean,
			double dSD,
			double dMin,
			double dMax,
			int iCount,
			string cellFormat)
		{
			int iPlaces = 0;
			lCell.Text = cell;

			//	5% rule seems to be about right from looking at values
			//	in a test spreadsheet.  Formatting doesn't necessarily
			//	dictate accuracy, but it is a good indicator and gives
			//	you the value you need to choose a rounding amount.
			const double dPct = 0.05;
			
			// The same iPlaces carries through all four loops and only grows, so one shared
			// precision serves every statistic. Each loop stops once rounding moves the value by
			// at most 5% of itself. Example: dSD = 0.27 gives 0 (error 100%), then 0.3 (11%), then
			// 0.27 (0%), so iPlaces = 2. A zero value gives 0/0 = NaN, which fails the comparison,
			// so it never adds places. Math.Round takes at most 15 places, so the loops stop there.
			for (
				; 
				iPlaces < 15 && System.Math.Abs((System.Math.Round(dSD, iPlaces) - dSD) / dSD) > dPct; 
				iPlaces++)
			{
			}
			for (;
				iPlaces < 15 && System.Math.Abs((System.Math.Round(dMean, iPlaces) - dMean) / dMean) > dPct;
				iPlaces++)
			{
			}
			for (;
				iPlaces < 15 && System.Math.Abs((System.Math.Round(dMin, iPlaces) - dMin) / dMin) > dPct;
				iPlaces++)
			{
			}
			for (;
				iPlaces < 15 && System.Math.Abs((System.Math.Round(dMax, iPlaces) - dMax) / dMax) > dPct;
				iPlaces++)
			{
			}

			// One decimal place is raised to two. For example, if the loops stop at iPlaces = 1,
			// the values are shown as 12.30 rather than 12.3.
			if (iPlaces == 1)
			{
				iPlaces = 2;
			}
			// Rounds to the shared precision before formatting, so every label shows the same
			// number of places.
			dSD = System.Math.Round(dSD, iPlaces);
			dMean = System.Math.Round(dMean, iPlaces);
			dMin = System.Math.Round(dMin, iPlaces);
			dMax = System.Math.Round(dMax, iPlaces);

			// The '%' format specifier multiplies by 100. Dropping two places keeps the same
			// significant digits: with iPlaces = 3, 0.125 is shown as "12.5%".
			if (cellFormat.IndexOf('%') >= 0)
			{
				//	Values line up best if we back up 2 places for
				//	percentage values
				iPlaces -= 2;
				if (iPlaces < 0)
				{
					iPlaces = 0;
				}
			}

			// Builds a custom format such as "{0:0.00}" for iPlaces = 2, or "{0:0}" when iPlaces
			// is 0, and then appends '%' for percentage cells.
			string strFormat = "{0:0";
			if (iPlaces > 0)
			{
				strFormat += ".";

				for (int i = 0; i < iPlaces; i++)
				{
					strFormat += "0";
				}
			}
			if (cellFormat.IndexOf('%') >= 0)
			{
				strFormat += "%";
			}
			strFormat += "}";
			lMax.Text = string.Format(strFormat, dMax);
			lMin.Text = string.Format(strFormat, dMin);
			lMean.Text = string.Format(strFormat, dMean);
			lSD.Text = string.Format(strFormat, dSD);
			tableData.Visible = true;
		}
		#endregion

		#region linkLabel1_LinkClicked
		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			RunSimulation();
		}
		#endregion
		#region bRunSimulation_Click
		private void bRunSimulation_Click(object sender, EventArgs e)
		{
			RunSimulation();
		}
		#endregion
		#region RunSimulation
		/// <summary>
		/// This is called when they click on Run Simulation, or the RunSimulation button.
		/// 
		/// We need to find the correct cell clicked on, and we should check if it's
		/// already been marked.
		/// </summary>
		private void RunSimulation()
		{
			// Calls GetActiveChartRefs before the macros run. Any exception from either
			// Application.Run is swallowed, and the view is refreshed in every case.
			Globals.ToolsInstance.GetActiveChartRefs();

			//	Add-Reference-Cell
			try
			{
				//	Marks it, too
				Application.Run("RiskAMP_AddReferenceCell", TargetRange);

				//	If this fails, it doesn't need to be
				//	reported.
				Application.Run("RunSimulation");
			}
			catch (Exception)
			{
			}
			Globals.ToolsInstance.UpdateQuickView();
		}
		#endregion
		#region cbDrawBorder_CheckedChanged
		/// <summary>
		/// Keeps FLAG_ADD_BORDER in line with the check box, then redraws.
		/// </summary>
		private void cbDrawBorder_CheckedChanged(object sender, EventArgs e)
		{
			if (cbDrawBorder.Checked)
			{
				chart.Flags |= (int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_BORDER;
			}
			else
			{
				chart.Flags &= ~((int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_BORDER);
			}
			Globals.ToolsInstance.UpdateQuickView();
		}
		#endregion
		#region cbShowValues_CheckedChanged
		/// <summary>
		/// Unchecking Percentiles here re-enters cbShowPercentiles_CheckedChanged, which returns at
		/// once because of fUILock. Example: with Percentiles on, checking Values clears
		/// Percentiles, sets FLAG_ADD_VALUES, clears FLAG_SHOW_PCT_ENABLED and causes a single
		/// UpdateQuickView.
		/// </summary>
		private void cbShowValues_CheckedChanged(object sender, EventArgs e)
		{
			if (!fUILock)
			{
				fUILock = true;
				if (ShowPercentiles)
				{
					cbShowPercentiles.Checked = false;
				}
				fUILock = false;

				if (ShowValues)
				{
					chart.Flags |= (int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_VALUES;
				}
				else
				{
					chart.Flags &= ~((int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_VALUES);
				}
				if (ShowPercentiles)
				{
					chart.Flags |= (int)RAMPChartCtl.QuickViewFlags.FLAG_SHOW_PCT_ENABLED;
				}
				else
				{
					chart.Flags &= ~((int)RAMPChartCtl.QuickViewFlags.FLAG_SHOW_PCT_ENABLED);
				}
				Globals.ToolsInstance.UpdateQuickView();
			}
		}
		#endregion
		#region cbShowPercentiles_CheckedChanged
		/// <summary>
		/// Mirrors cbShowValues_CheckedChanged. Both bits are rewritten from the final check box
		/// states, so the flags always match what is shown.
		/// </summary>
		private void cbShowPercentiles_CheckedChanged(object sender, EventArgs e)
		{
			if (!fUILock)
			{
				fUILock = true;
				if (ShowValues)
				{
					cbShowValues.Checked = false;
				}
				fUILock = false;
				if (ShowValues)
				{
					chart.Flags |= (int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_VALUES;
				}
				else
				{
					chart.Flags &= ~((int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_VALUES);
				}
				if (ShowPercentiles)
				{
					chart.Flags |= (int)RAMPChartCtl.QuickViewFlags.FLAG_SHOW_PCT_ENABLED;
				}
				else
				{
					chart.Flags &= ~((int)RAMPChartCtl.QuickViewFlags.FLAG_SHOW_PCT_ENABLED);
				}
				Globals.ToolsInstance.UpdateQuickView();
			}
		}
		#endregion
		#region cbHistogram_CheckedChanged
		/// <summary>
		/// cbHistogram and cbCumulative are disabled in the designer, so their handlers run only
		/// when code sets Checked, as QuickView_Load does.
		/// </summary>
		private void cbHistogram_CheckedChanged(object sender, EventArgs e)
		{
			if (cbHistogram.Checked)
			{
				chart.Flags |= (int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_HISTOGRAM;
			}
			else
			{
				chart.Flags &= ~((int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_HISTOGRAM);
			}
			Globals.ToolsInstance.UpdateQuickView();
		}
		#endregion
		#region cbCumulative_CheckedChanged
		private void cbCumulative_CheckedChanged(object sender, EventArgs e)
		{
			if (cbCumulative.Checked)
			{
				chart.Flags |= (int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_CUMULATIVE;
			}
			else
			{
				chart.Flags &= ~((int)RAMPChartCtl.QuickViewFlags.FLAG_ADD_CUMULATIVE);
			}
			Globals.ToolsInstance.UpdateQuickView();
		}
		#endregion
		#region linkEmbed_LinkClicked
		/// <summary>
		/// Same path as the chart's own embed click.
		/// </summary>
		private void linkEmbed_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			EmbedActiveChart();
		}
		#endregion
		#endregion

        #region Designer Generated Code
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes only the designer's component container. reCell is disposed separately in
			// Cleanup.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.panel1 = new System.Windows.Forms.Panel();
			this.linkEmbed = new System.Windows.Forms.LinkLabel();
			this.cbCumulative = new System.Windows.Forms.CheckBox();
			this.cbHistogram = new System.Windows.Forms.CheckBox();
			this.tableData = new System.Windows.Forms.TableLayoutPanel();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lMean = new System.Windows.Forms.Label();
			this.lSD = new System.Windows.Forms.Label();
			this.lCell = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.lMin = new System.Windows.Forms.Label();
			this.lMax = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.cbShowPercentiles = new System.Windows.Forms.CheckBox();
			this.cbShowValues = new System.Windows.Forms.CheckBox();
			this.cbDrawBorder = new System.Windows.Forms.CheckBox();
			this.lMessage = new System.Windows.Forms.Label();
			this.bOK = new System.Windows.Forms.Button();
			this.chart = new SelleVel.RAMPChartCtl();
			this.reCell = new ExcelExtensions.RefEdit();
			this.panel1.SuspendLayout();
			this.tableData.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.linkEmbed);
			this.panel1.Controls.Add(this.cbCumulative);
			this.panel1.Controls.Add(this.cbHistogram);
			this.panel1.Controls.Add(this.tableData);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.linkLabel1);
			this.panel1.Controls.Add(this.cbShowPercentiles);
			this.panel1.Controls.Add(this.cbShowValues);
			this.panel1.Controls.Add(this.cbDrawBorder);
			this.panel1.Controls.Add(this.lMessage);
			this.panel1.Controls.Add(this.bOK);
			this.panel1.Controls.Add(this.chart);
			this.panel1.Controls.Add(this.reCell);
			this.panel1.Location = new System.Drawing.Point(2, 3);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(636, 434);
			this.panel1.TabIndex = 0;
			// 
			// linkEmbed
			// 
			this.linkEmbed.AutoSize = true;
			this.linkEmbed.Location = new System.Drawing.Point(205, 404);
			this.linkEmbed.Name = "linkEmbed";
			this.linkEmbed.Size = new System.Drawing.Size(274, 13);
			this.linkEmbed.TabIndex = 15;
			this.linkEmbed.TabStop = true;
			this.linkEmbed.Text = "Embed this graph as an Active Chart in your spreadsheet";
			this.linkEmbed.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkEmbed_LinkClicked);
			// 
			// cbCumulative
			// 
			this.cbCumulative.AutoSize = true;
			this.cbCumulative.Enabled = false;
			this.cbCumulative.Location = new System.Drawing.Point(107, 134);
			this.cbCumulative.Name = "cbCumulative";
			this.cbCumulative.Size = new System.Drawing.Size(78, 17);
			this.cbCumulative.TabIndex = 14;
			this.cbCumulative.Text = "Cumulative";
			this.cbCumulative.UseVisualStyleBackColor = true;
			this.cbCumulative.CheckedChanged += new System.EventHandler(this.cbCumulative_CheckedChanged);
			// 
			// cbHistogram
			// 
			this.cbHistogram.AutoSize = true;
			this.cbHistogram.Checked = true;
			this.cbHistogram.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbHistogram.Enabled = false;
			this.cbHistogram.Location = new System.Drawing.Point(107, 111);
			this.cbHistogram.Name = "cbHistogram";
			this.cbHistogram.Size = new System.Drawing.Size(73, 17);
			this.cbHistogram.TabIndex = 12;
			this.cbHistogram.Text = "Histogram";
			this.cbHistogram.UseVisualStyleBackColor = true;
			this.cbHistogram.CheckedChanged += new System.EventHandler(this.cbHistogram_CheckedChanged);
			// 
			// tableData
			// 
			this.tableData.ColumnCount = 2;
			this.tableData.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
			this.tableData.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 60F));
			this.tableData.Controls.Add(this.label2, 0, 0);
			this.tableData.Controls.Add(this.label3, 0, 1);
			this.tableData.Controls.Add(this.label4, 0, 2);
			this.tableData.Controls.Add(this.lMean, 1, 1);
			this.tableData.Controls.Add(this.lSD, 1, 2);
			this.tableData.Controls.Add(this.lCell, 1, 0);
			this.tableData.Controls.Add(this.label8, 0, 3);
			this.tableData.Controls.Add(this.label9, 0, 4);
			this.tableData.Controls.Add(this.lMin, 1, 3);
			this.tableData.Controls.Add(this.lMax, 1, 4);
			this.tableData.Location = new System.Drawing.Point(24, 273);
			this.tableData.Name = "tableData";
			this.tableData.RowCount = 5;
			this.tableData.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableData.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableData.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableData.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableData.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableData.Size = new System.Drawing.Size(140, 110);
			this.tableData.TabIndex = 11;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(3, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(24, 13);
			this.label2.TabIndex = 0;
			this.label2.Text = "Cell";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(3, 20);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(34, 13);
			this.label3.TabIndex = 1;
			this.label3.Text = "Mean";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(3, 40);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(49, 13);
			this.label4.TabIndex = 2;
			this.label4.Text = "Std.Dev.";
			// 
			// lMean
			// 
			this.lMean.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lMean.AutoSize = true;
			this.lMean.Location = new System.Drawing.Point(102, 20);
			this.lMean.Name = "lMean";
			this.lMean.Size = new System.Drawing.Size(35, 13);
			this.lMean.TabIndex = 4;
			this.lMean.Text = "label6";
			// 
			// lSD
			// 
			this.lSD.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lSD.AutoSize = true;
			this.lSD.Location = new System.Drawing.Point(102, 40);
			this.lSD.Name = "lSD";
			this.lSD.Size = new System.Drawing.Size(35, 13);
			this.lSD.TabIndex = 5;
			this.lSD.Text = "label7";
			// 
			// lCell
			// 
			this.lCell.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lCell.AutoSize = true;
			this.lCell.Location = new System.Drawing.Point(102, 0);
			this.lCell.Name = "lCell";
			this.lCell.Size = new System.Drawing.Size(35, 13);
			this.lCell.TabIndex = 3;
			this.lCell.Text = "label5";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(3, 60);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(24, 13);
			this.label8.TabIndex = 6;
			this.label8.Text = "Min";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(3, 80);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(27, 13);
			this.label9.TabIndex = 7;
			this.label9.Text = "Max";
			// 
			// lMin
			// 
			this.lMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lMin.AutoSize = true;
			this.lMin.Location = new System.Drawing.Point(96, 60);
			this.lMin.Name = "lMin";
			this.lMin.Size = new System.Drawing.Size(41, 13);
			this.lMin.TabIndex = 8;
			this.lMin.Text = "label10";
			// 
			// lMax
			// 
			this.lMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lMax.AutoSize = true;
			this.lMax.Location = new System.Drawing.Point(96, 80);
			this.lMax.Name = "lMax";
			this.lMax.Size = new System.Drawing.Size(41, 13);
			this.lMax.TabIndex = 9;
			this.lMax.Text = "label11";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(8, 85);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(46, 13);
			this.label1.TabIndex = 10;
			this.label1.Text = "Options:";
			// 
			// linkLabel1
			// 
			this.linkLabel1.AutoSize = true;
			this.linkLabel1.Location = new System.Drawing.Point(5, 186);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(78, 13);
			this.linkLabel1.TabIndex = 9;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "Run Simulation";
			this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// cbShowPercentiles
			// 
			this.cbShowPercentiles.AutoSize = true;
			this.cbShowPercentiles.Location = new System.Drawing.Point(14, 157);
			this.cbShowPercentiles.Name = "cbShowPercentiles";
			this.cbShowPercentiles.Size = new System.Drawing.Size(78, 17);
			this.cbShowPercentiles.TabIndex = 8;
			this.cbShowPercentiles.Text = "Percentiles";
			this.cbShowPercentiles.UseVisualStyleBackColor = true;
			this.cbShowPercentiles.CheckedChanged += new System.EventHandler(this.cbShowPercentiles_CheckedChanged);
			// 
			// cbShowValues
			// 
			this.cbShowValues.AutoSize = true;
			this.cbShowValues.Location = new System.Drawing.Point(14, 134);
			this.cbShowValues.Name = "cbShowValues";
			this.cbShowValues.Size = new System.Drawing.Size(58, 17);
			this.cbShowValues.TabIndex = 7;
			this.cbShowValues.Text = "Values";
			this.cbShowValues.UseVisualStyleBackColor = true;
			this.cbShowValues.CheckedChanged += new System.EventHandler(this.cbShowValues_CheckedChanged);
			// 
			// cbDrawBorder
			// 
			this.cbDrawBorder.AutoSize = true;
			this.cbDrawBorder.Location = new System.Drawing.Point(14, 111);
			this.cbDrawBorder.Name = "cbDrawBorder";
			this.cbDrawBorder.Size = new System.Drawing.Size(57, 17);
			this.cbDrawBorder.TabIndex = 6;
			this.cbDrawBorder.Text = "Border";
			this.cbDrawBorder.UseVisualStyleBackColor = true;
			this.cbDrawBorder.CheckedChanged += new System.EventHandler(this.cbDrawBorder_CheckedChanged);
			// 
			// lMessage
			// 
			this.lMessage.Location = new System.Drawing.Point(5, 211);
			this.lMessage.Name = "lMessage";
			this.lMessage.Size = new System.Drawing.Size(183, 172);
			this.lMessage.TabIndex = 5;
			this.lMessage.Text = "This chart shows data from the last simulation.  Click the link above to run anot" +
				"her simulation and update the chart.";
			// 
			// bOK
			// 
			this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bOK.Location = new System.Drawing.Point(62, 399);
			this.bOK.Name = "bOK";
			this.bOK.Size = new System.Drawing.Size(75, 23);
			this.bOK.TabIndex = 3;
			this.bOK.Text = "Close";
			this.bOK.UseVisualStyleBackColor = true;
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			// 
			// chart
			// 
			this.chart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.chart.ChartProperties = "0|415|390|-13408598|1077110442|-11513776|Tahoma, 11px";
			this.chart.chartType = SelleVel.ChartType.None;
			this.chart.EmbedOptionEnabled = true;
			this.chart.EmbedOptionVisible = false;
			this.chart.EmptyMessage = null;
			this.chart.Flags = 0;
			this.chart.Location = new System.Drawing.Point(208, 7);
			this.chart.Name = "chart";
			this.chart.Size = new System.Drawing.Size(415, 390);
			this.chart.TabIndex = 2;
			this.chart.Text = "rampChartCtl1";
			// 
			// reCell
			// 
			this.reCell.AbsoluteAddressing = false;
			this.reCell.Address = "";
			this.reCell.App = null;
			this.reCell.BackColor = System.Drawing.Color.White;
			this.reCell.Location = new System.Drawing.Point(3, 7);
			this.reCell.MinimizeText = null;
			this.reCell.Name = "reCell";
			this.reCell.Size = new System.Drawing.Size(185, 75);
			this.reCell.TabIndex = 0;
			// 
			// QuickView
			// 
			this.AcceptButton = this.bOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.bOK;
			this.ClientSize = new System.Drawing.Size(639, 439);
			this.Controls.Add(this.panel1);
			this.Name = "QuickView";
			this.Text = "RiskAMP: Quick View";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.tableData.ResumeLayout(false);
			this.tableData.PerformLayout();
			this.ResumeLayout(false);

		}
        #endregion
	}
}
