/*
 * Wires two RefEdit boxes to Excel and turns their changes into refreshes. An edit or an Excel
 * selection in either box raises AddressChanged, and the handler asks
 * Globals.ToolsInstance.UpdateCorrelationView to refresh. The form reads no simulation data
 * itself: it draws only when DrawCorrelation is handed the two value arrays. The chart settings
 * live under one Settings key; the constructor loads them, and they are saved each time the form
 * hides and in Cleanup. Cleanup must be the last call, because it disposes both boxes and then
 * really closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using ExcelExtensions;

namespace SelleVel
{
	/// <summary>
	/// The Correlation dialog: Quick View's twin for two cells. It draws the simulated values of
	/// the two cells against each other and can embed the chart as an Active Chart. It is reused
	/// by hiding rather than closing.
	/// </summary>
	public class CorrelationView : Form
	{
		#region Private Constants
		/// <summary>
		/// The Settings key for the chart's properties string. The constructor reads it once and
		/// SaveChartProperties writes it.
		/// </summary>
		private const string CVKEY_PROPERTIES = "CVProperties";
		#endregion

		#region Member Variables
		/// <summary>
		/// Set around changes made from code, so that reCell_AddressChanged returns early. It is
		/// public, so code outside the form can set it as well.
		/// </summary>
		public bool m_fLockAddrEvent = false;
		#endregion

		#region Private Members
		/// <summary>
		/// The Excel application. Both boxes share it to track the selection, RunSimulation uses it
		/// to run macros by name, and Cleanup sets it to null.
		/// </summary>
		private Excel.Application m_app = null;
		#endregion
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lMessage;
		private System.Windows.Forms.Button bOK;
		private RAMPChartCtl chart;
		private ExcelExtensions.RefEdit reCell1;
		private ExcelExtensions.RefEdit reCell2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.LinkLabel linkEmbed;

		#region Public Properties
		#region Property - Address1
		public string Address1
		{
			get
			{
				return reCell1.Address;
			}
			set
			{
				// A change from code does not start an UpdateCorrelationView; the caller updates.
				m_fLockAddrEvent = true;
				// RefEdit raises AddressChanged inside this setter, even when the text is
				// unchanged, so the flag is already set when reCell_AddressChanged runs.
				reCell1.Address = value;
				m_fLockAddrEvent = false;
			}
		}
		#endregion
		#region Property - Address2
		public string Address2
		{
			get
			{
				return reCell2.Address;
			}
			set
			{
				m_fLockAddrEvent = true;
				reCell2.Address = value;
				m_fLockAddrEvent = false;
			}
		}
		#endregion
		#region Property - SheetName1
		public string SheetName1
		{
			get
			{
				return reCell1.SheetName;
			}
		}
		#endregion
		#region Property - SheetName2
		public string SheetName2
		{
			get
			{
				return reCell2.SheetName;
			}
		}
		#endregion
		#region Property - TargetRange1
		/// <summary>
		/// Resolved through Excel on every read. Text that names no range makes this throw or
		/// return null.
		/// </summary>
		public Excel.Range TargetRange1
		{
			get
			{
				return reCell1.TargetRange;
			}
		}
		#endregion
		#region Property - TargetRange2
		public Excel.Range TargetRange2
		{
			get
			{
				return reCell2.TargetRange;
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
		#endregion

		#region Cleanup
		/// <summary>
		/// This saves chart state, releases the Excel reference and both RefEdits, then closes the
		/// form for good.
		/// </summary>
		public void Cleanup()
		{
			// Saved first, because the FormClosing handler that would otherwise save is removed
			// below.
			SaveChartProperties();

			m_app = null;
			// A box's Cleanup takes it off Excel's SheetSelectionChange, so it runs before that
			// box is disposed.
			reCell1.Cleanup();
			reCell1.Dispose();
			reCell2.Cleanup();
			reCell2.Dispose();

			// Unhooked first so that Close really closes instead of hiding.
			FormClosing -= new FormClosingEventHandler(CorrelationView_FormClosing);

			Close();
		}
		#endregion

		#region SaveChartProperties
		public void SaveChartProperties()
		{
			Settings.SetString(CVKEY_PROPERTIES, chart.ChartProperties);
		}
		#endregion

		#region Constructor
		public CorrelationView(Excel.Application app)
		{
			m_app = app;

			InitializeComponent();

			CenterToParent();

			//	Embedding makes sense only once there is data to draw
			chart.EmbedOptionVisible = true;
			chart.EmbedOptionEnabled = false;

			//	Load Chart properties; a missing or blank value keeps the designer's
			string strProps = null;
			// A failed read counts as no value, whatever it left in strProps.
			if (!Settings.GetString(CVKEY_PROPERTIES, ref strProps))
			{
				strProps = null;
			}
			if (strProps != null && !strProps.Trim().Equals(""))
			{
				chart.ChartProperties = strProps;
			}

			// Both boxes listen to Excel, but a box writes the selection into itself only while
			// its own text box has the focus.
			reCell1.App = reCell2.App = m_app;
			reCell1.AddressChanged += new ExcelExtensions.RefEdit.AddressChangedHandler(reCell_AddressChanged);
			reCell2.AddressChanged += new ExcelExtensions.RefEdit.AddressChangedHandler(reCell_AddressChanged);
			// The chart's embed option and the embed link both lead to EmbedActiveChart.
			chart.EmbedClicked += new RAMPChartCtl.EmbedClickEventHandler(chart_EmbedClicked);

			FormClosing += new FormClosingEventHandler(CorrelationView_FormClosing);
		}
		#endregion

		#region DrawCorrelation
		/// <summary>
		/// Draws the two cells' values against each other, labelled with both addresses; a null for
		/// either array shows the empty chart instead. The link copies the chart's embed state, so
		/// both are enabled only after a real drawing.
		/// </summary>
		public void DrawCorrelation(double[] d1, double[] d2)
		{
			// Without data the chart is empty and there is nothing to embed.
			if (d1 == null || d2 == null)
			{
				chart.DrawEmptyChart();
				chart.EmbedOptionEnabled = false;
			}
			else
			{
				chart.DrawCorrelation(d1, d2, Address1, Address2);
				chart.EmbedOptionEnabled = true;
			}

			linkEmbed.Enabled = chart.EmbedOptionEnabled;

			this.Invalidate();
		}
		#endregion

		#region EmbedActiveChart
		private void EmbedActiveChart()
		{
			// The image is on the clipboard before the form hides and before PasteActiveChart is
			// called.
			chart.CopyImageToClipboard();

			// Through CorrelationView_FormClosing, this only hides the form and saves the chart
			// properties.
			Close();

			// Qualified addresses keep the sheet: "B4" on sheet "Model 1" is passed as "'Model
			// 1'!B4".
			Globals.ToolsInstance.PasteActiveChart(
				"Correlation",
				reCell1.QualifiedAddress,
				reCell2.QualifiedAddress,
				chart.ChartProperties);
		}
		#endregion

		#region RunSimulation
		/// <summary>
		/// Marks both cells as reference cells and runs a simulation, as QuickView.RunSimulation
		/// does. Failures are swallowed and the view is refreshed either way.
		/// </summary>
		private void RunSimulation()
		{
			Globals.ToolsInstance.GetActiveChartRefs();

			try
			{
				// TargetRange1 is read inside the try, so a box that names no range ends the
				// attempt before the simulation macro runs.
				m_app.Run("RiskAMP_AddReferenceCell", TargetRange1);
				m_app.Run("RiskAMP_AddReferenceCell", TargetRange2);

				m_app.Run("RunSimulation");
			}
			catch (Exception)
			{
			}
			Globals.ToolsInstance.UpdateCorrelationView();
		}
		#endregion

		#region Events
		#region chart_EmbedClicked
		private void chart_EmbedClicked(object sender, EventArgs e)
		{
			EmbedActiveChart();
		}
		#endregion
		#region CorrelationView_FormClosing
		private void CorrelationView_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Don't let this guy go away.
			e.Cancel = true;
			// Saved on every hide, so the settings are stored even when Cleanup is never called.
			SaveChartProperties();
			this.Hide();
		}
		#endregion
		#region reCell_AddressChanged
		private void reCell_AddressChanged(object source, string address)
		{
			if (m_fLockAddrEvent)
			{
				return;
			}
			// Both boxes share this handler, so an edit to either one refreshes the whole view.
			Globals.ToolsInstance.UpdateCorrelationView();
		}
		#endregion
		#region bOK_Click
		private void bOK_Click(object sender, EventArgs e)
		{
			// bOK is both AcceptButton and CancelButton, so Enter and Escape end up here too, and
			// the close becomes a hide.
			Close();
		}
		#endregion
		#region linkLabel1_LinkClicked
		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			RunSimulation();
		}
		#endregion
		#region linkEmbed_LinkClicked
		private void linkEmbed_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			EmbedActiveChart();
		}
		#endregion
		#endregion

		#region Designer Generated Code
		/// <summary>
		/// Stays null, since InitializeComponent adds nothing to it.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.linkEmbed = new System.Windows.Forms.LinkLabel();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.lMessage = new System.Windows.Forms.Label();
			this.bOK = new System.Windows.Forms.Button();
			this.chart = new SelleVel.RAMPChartCtl();
			this.reCell1 = new ExcelExtensions.RefEdit();
			this.reCell2 = new ExcelExtensions.RefEdit();
			this.panel1.SuspendLayout();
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
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.linkLabel1);
			this.panel1.Controls.Add(this.lMessage);
			this.panel1.Controls.Add(this.bOK);
			this.panel1.Controls.Add(this.chart);
			this.panel1.Controls.Add(this.reCell1);
			this.panel1.Controls.Add(this.reCell2);
			this.panel1.Location = new System.Drawing.Point(2, 3);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(636, 434);
			this.panel1.TabIndex = 0;
			// 
			// linkEmbed
			// 
			this.linkEmbed.AutoSize = true;
			this.linkEmbed.Enabled = false;
			this.linkEmbed.Location = new System.Drawing.Point(205, 404);
			this.linkEmbed.Name = "linkEmbed";
			this.linkEmbed.Size = new System.Drawing.Size(274, 13);
			this.linkEmbed.TabIndex = 6;
			this.linkEmbed.TabStop = true;
			this.linkEmbed.Text = "Embed this graph as an Active Chart in your spreadsheet";
			this.linkEmbed.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkEmbed_LinkClicked);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(5, 7);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(49, 13);
			this.label1.TabIndex = 7;
			this.label1.Text = "First cell";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(5, 57);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(67, 13);
			this.label2.TabIndex = 8;
			this.label2.Text = "Second cell";
			// 
			// linkLabel1
			// 
			this.linkLabel1.AutoSize = true;
			this.linkLabel1.Location = new System.Drawing.Point(5, 110);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(78, 13);
			this.linkLabel1.TabIndex = 2;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "Run Simulation";
			this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// lMessage
			// 
			this.lMessage.Location = new System.Drawing.Point(5, 135);
			this.lMessage.Name = "lMessage";
			this.lMessage.Size = new System.Drawing.Size(183, 248);
			this.lMessage.TabIndex = 3;
			this.lMessage.Text = "Select two cells to view correlation data.";
			// 
			// bOK
			// 
			this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bOK.Location = new System.Drawing.Point(62, 399);
			this.bOK.Name = "bOK";
			this.bOK.Size = new System.Drawing.Size(75, 23);
			this.bOK.TabIndex = 4;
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
			this.chart.TabIndex = 5;
			this.chart.Text = "rampChartCtl1";
			// 
			// reCell1
			// 
			this.reCell1.AbsoluteAddressing = false;
			this.reCell1.Address = "";
			this.reCell1.App = null;
			this.reCell1.BackColor = System.Drawing.Color.White;
			this.reCell1.Location = new System.Drawing.Point(3, 7);
			this.reCell1.MinimizeText = null;
			this.reCell1.Name = "reCell1";
			this.reCell1.Size = new System.Drawing.Size(185, 45);
			this.reCell1.TabIndex = 0;
			// 
			// reCell2
			// 
			this.reCell2.AbsoluteAddressing = false;
			this.reCell2.Address = "";
			this.reCell2.App = null;
			this.reCell2.BackColor = System.Drawing.Color.White;
			this.reCell2.Location = new System.Drawing.Point(3, 57);
			this.reCell2.MinimizeText = null;
			this.reCell2.Name = "reCell2";
			this.reCell2.Size = new System.Drawing.Size(185, 45);
			this.reCell2.TabIndex = 1;
			// 
			// CorrelationView
			// 
			this.AcceptButton = this.bOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.bOK;
			this.ClientSize = new System.Drawing.Size(639, 439);
			this.Controls.Add(this.panel1);
			this.Name = "CorrelationView";
			this.Text = "Correlation";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
