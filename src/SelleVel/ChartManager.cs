using System;
using System.Drawing;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace SelleVel
{
    /// <summary>
    /// A borderless window holding the chart on which every Active Chart is drawn before it is
    /// copied to the clipboard. It is shown only while an Active Chart is edited, over its
    /// picture; the chart keeps the size its callers give it, 2 pixels in from each edge.
    /// </summary>
    public class ChartManager : Form
    {
        private RAMPChartCtl chart;

        #region Public Properties
        #region Property - Chart
        public RAMPChartCtl Chart
        {
            get { return chart; }
        }
        #endregion
        #endregion

        #region Constructor
        public ChartManager()
        {
            InitializeComponent();

            FormClosing += new FormClosingEventHandler(ChartManager_FormClosing);
        }
        #endregion

        #region RunProperties
        /// <summary>
        /// Shows the window at the given screen position, over the picture being edited, and runs
        /// the chart's properties dialog. True when the user pressed OK.
        /// </summary>
        public bool RunProperties(Excel.Application app, int top, int left)
        {
            Location = new Point(left, top);
            Show();
            return chart.RunProperties();
        }
        #endregion

        #region Events
        #region ChartManager_FormClosing
        private void ChartManager_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The chart is drawn on between edits too, so the window only hides.
            e.Cancel = true;
            Hide();
        }
        #endregion
        #endregion

        #region Designer Generated Code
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
            this.chart = new SelleVel.RAMPChartCtl();
            this.SuspendLayout();
            // 
            // chart
            // 
            this.chart.chartType = SelleVel.ChartType.None;
            this.chart.EmbedOptionEnabled = false;
            this.chart.EmbedOptionVisible = false;
            this.chart.Flags = 0;
            this.chart.Location = new System.Drawing.Point(2, 2);
            this.chart.Name = "chart";
            this.chart.Size = new System.Drawing.Size(400, 300);
            this.chart.TabIndex = 0;
            // 
            // ChartManager
            // 
            this.BackColor = System.Drawing.Color.DimGray;
            this.ClientSize = new System.Drawing.Size(404, 304);
            this.Controls.Add(this.chart);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ChartManager";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Active Chart";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
