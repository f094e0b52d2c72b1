/*
 * Edits a chart's look in a modal dialog that can preview changes. The caller sets three colours,
 * three opacities, the font and ScaleFont, then shows the dialog. The Load handler copies all but
 * ScaleFont into the m_old fields, so only values set before the first show are what Revert
 * restores. Apply and Revert raise ApplyChanges with a RAMPChartPropertiesEventArgs, and its
 * Revert flag tells the subscriber which look to draw. OK and Cancel raise nothing and end the
 * dialog only through their DialogResult, leaving the caller to read the values back. Colour and
 * opacity are kept apart: the spin boxes hold the opacity, and each colour's own alpha is stored
 * but never shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelleVel
{
    /// <summary>
    /// Tells the ApplyChanges handler whether to preview the dialog's values or go back to the
    /// chart's look from before the dialog opened.
    /// </summary>
    public class RAMPChartPropertiesEventArgs : EventArgs
    {
        /// <summary>
        /// Set only in the constructor, so the args are read-only once raised.
        /// </summary>
        private bool m_fRevert;

        /// <summary>
        /// revert is true when Revert was pressed and false when Apply was pressed.
        /// </summary>
        public RAMPChartPropertiesEventArgs(bool revert)
        {
            m_fRevert = revert;
        }

        public bool Revert
        {
            get { return m_fRevert; }
        }
    }

    /// <summary>
    /// The Chart Properties dialog: line, fill and text colours with their opacities, the text
    /// font and font scaling. RAMPChartCtl.RunProperties shows it modally and reads the values
    /// back on OK; Apply and Revert let the chart preview them through ApplyChanges.
    /// </summary>
    public class RAMPChartProperties : System.Windows.Forms.Form
    {
        #region Delegates
        /// <summary>
        /// The sender is the dialog itself, so when Revert is false a handler can read the dialog's
        /// current values from it.
        /// </summary>
        public delegate void ApplyHandler(object sender, RAMPChartPropertiesEventArgs e);
        #endregion

        #region Events
        /// <summary>
        /// Raised only by Apply and Revert. With no subscriber, those two buttons change the dialog
        /// but not the chart.
        /// </summary>
        public event ApplyHandler ApplyChanges;
        #endregion

        #region Private Members
        /// <summary>
        /// Stored as given, alpha included; only the swatch drops the alpha.
        /// </summary>
        private Color m_lineColor;
        private Color m_fillColor;
        private Color m_textColor;
        private Font m_font;

        // The values the dialog opened with, which Revert puts back.
        private Color m_oldLineColor;
        private Color m_oldFillColor;
        private Color m_oldTextColor;
        private int m_oldLineAlpha;
        private int m_oldFillAlpha;
        private int m_oldTextAlpha;
        private Font m_oldFont;
        #endregion
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lLine;
        private System.Windows.Forms.Label lFill;
        private System.Windows.Forms.Label lText;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button bLineColor;
        private System.Windows.Forms.Button bFillColor;
        private System.Windows.Forms.Button bTextColor;
        private System.Windows.Forms.NumericUpDown nudLineAlpha;
        private System.Windows.Forms.NumericUpDown nudFillAlpha;
        private System.Windows.Forms.NumericUpDown nudTextAlpha;
        private System.Windows.Forms.Label lFont;
        private System.Windows.Forms.Button bFont;
        private System.Windows.Forms.CheckBox cbScaleFont;
        private System.Windows.Forms.Button bOK;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Button bApply;
        private System.Windows.Forms.Button bRevert;
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.FontDialog fontDialog1;

        #region Public Properties
        #region Property - LineColor
        public Color LineColor
        {
            get { return m_lineColor; }
            set
            {
                m_lineColor = value;
                // The swatch is painted fully opaque: a red with alpha 128 shows as solid red,
                // while LineColor still returns alpha 128. FillColor and TextColor paint their
                // swatches the same way.
                bLineColor.BackColor = Color.FromArgb(255, value);
            }
        }
        #endregion
        #region Property - FillColor
        public Color FillColor
        {
            get { return m_fillColor; }
            set
            {
                m_fillColor = value;
                bFillColor.BackColor = Color.FromArgb(255, value);
            }
        }
        #endregion
        #region Property - TextColor
        public Color TextColor
        {
            get { return m_textColor; }
            set
            {
                m_textColor = value;
                bTextColor.BackColor = Color.FromArgb(255, value);
            }
        }
        #endregion
        #region Property - LineAlpha
        public int LineAlpha
        {
            get { return (int)nudLineAlpha.Value; }
            // The spin box accepts 0 to 255; NumericUpDown throws ArgumentOutOfRangeException for
            // a value outside that range.
            set { nudLineAlpha.Value = value; }
        }
        #endregion
        #region Property - FillAlpha
        public int FillAlpha
        {
            get { return (int)nudFillAlpha.Value; }
            set { nudFillAlpha.Value = value; }
        }
        #endregion
        #region Property - TextAlpha
        public int TextAlpha
        {
            get { return (int)nudTextAlpha.Value; }
            set { nudTextAlpha.Value = value; }
        }
        #endregion
        #region Property - TextFont
        public Font TextFont
        {
            get { return m_font; }
            set
            {
                m_font = value;
                // The label shows the font as text from the Font type converter, giving its name
                // and size.
                lFont.Text = TypeDescriptor.GetConverter(typeof(Font)).ConvertToString(value);
            }
        }
        #endregion
        #region Property - ScaleFont
        public bool ScaleFont
        {
            get { return cbScaleFont.Checked; }
            set { cbScaleFont.Checked = value; }
        }
        #endregion
        #endregion

        #region Constructor
        public RAMPChartProperties()
        {
            InitializeComponent();

            // Load runs on the first show, after the caller has set the values, which is when the
            // snapshot for Revert has to be taken.
            Load += new EventHandler(RAMPChartProperties_Load);
        }
        #endregion

        #region Events
        #region RAMPChartProperties_Load
        /// <summary>
        /// The caller has set the properties by now; they are kept for Revert.
        /// </summary>
        private void RAMPChartProperties_Load(object sender, EventArgs e)
        {
            m_oldLineColor = LineColor;
            m_oldFillColor = FillColor;
            m_oldTextColor = TextColor;
            m_oldLineAlpha = LineAlpha;
            m_oldFillAlpha = FillAlpha;
            m_oldTextAlpha = TextAlpha;
            // Keeps the Font reference itself, so Revert puts back that same object.
            m_oldFont = TextFont;
        }
        #endregion
        #region OnApplyChanges
        private void OnApplyChanges(bool revert)
        {
            if (ApplyChanges != null)
            {
                // Each raise gets its own args object carrying the mode.
                ApplyChanges(this, new RAMPChartPropertiesEventArgs(revert));
            }
        }
        #endregion
        #region PickColor
        /// <summary>
        /// The colour dialog opens on the current colour; Cancel keeps it.
        /// </summary>
        private Color PickColor(Color color)
        {
            colorDialog1.Color = color;
            // Passing this as owner keeps the colour dialog in front of the properties dialog.
            if (colorDialog1.ShowDialog(this) == DialogResult.OK)
            {
                return colorDialog1.Color;
            }
            return color;
        }
        #endregion
        #region bLineColor_Click
        private void bLineColor_Click(object sender, EventArgs e)
        {
            LineColor = PickColor(LineColor);
        }
        #endregion
        #region bFillColor_Click
        private void bFillColor_Click(object sender, EventArgs e)
        {
            FillColor = PickColor(FillColor);
        }
        #endregion
        #region bTextColor_Click
        private void bTextColor_Click(object sender, EventArgs e)
        {
            TextColor = PickColor(TextColor);
        }
        #endregion
        #region bFont_Click
        private void bFont_Click(object sender, EventArgs e)
        {
            // The font dialog opens on the current font; Cancel keeps it.
            fontDialog1.Font = TextFont;
            if (fontDialog1.ShowDialog(this) == DialogResult.OK)
            {
                TextFont = fontDialog1.Font;
            }
        }
        #endregion
        #region bApply_Click
        private void bApply_Click(object sender, EventArgs e)
        {
            // Previews only: the values stay in the dialog. Cancel raises no ApplyChanges, so
            // undoing a preview after Cancel is left to the caller.
            OnApplyChanges(false);
        }
        #endregion
        #region bRevert_Click
        /// <summary>
        /// The dialog's values go back to those it opened with, and the chart goes back to its
        /// own look from before.
        /// </summary>
        private void bRevert_Click(object sender, EventArgs e)
        {
            // The values are reset before the event is raised, so a handler that reads the dialog
            // sees the opening values. ScaleFont is not among them and keeps whatever the user
            // set.
            LineColor = m_oldLineColor;
            FillColor = m_oldFillColor;
            TextColor = m_oldTextColor;
            LineAlpha = m_oldLineAlpha;
            FillAlpha = m_oldFillAlpha;
            TextAlpha = m_oldTextAlpha;
            TextFont = m_oldFont;
            // True asks the subscriber for the chart's look from before the dialog opened, not for
            // the dialog's values.
            OnApplyChanges(true);
        }
        #endregion
        #endregion

        #region Designer Generated Code
        /// <summary>
        /// Stays null; InitializeComponent creates the colour and font dialogs without adding them
        /// to it.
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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lLine = new System.Windows.Forms.Label();
            this.lFill = new System.Windows.Forms.Label();
            this.lText = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.bLineColor = new System.Windows.Forms.Button();
            this.bFillColor = new System.Windows.Forms.Button();
            this.bTextColor = new System.Windows.Forms.Button();
            this.nudLineAlpha = new System.Windows.Forms.NumericUpDown();
            this.nudFillAlpha = new System.Windows.Forms.NumericUpDown();
            this.nudTextAlpha = new System.Windows.Forms.NumericUpDown();
            this.lFont = new System.Windows.Forms.Label();
            this.bFont = new System.Windows.Forms.Button();
            this.cbScaleFont = new System.Windows.Forms.CheckBox();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.bApply = new System.Windows.Forms.Button();
            this.bRevert = new System.Windows.Forms.Button();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.fontDialog1 = new System.Windows.Forms.FontDialog();
            ((System.ComponentModel.ISupportInitialize)(this.nudLineAlpha)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudFillAlpha)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextAlpha)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(90, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Colour";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(170, 12);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Opacity (0-255)";
            // 
            // lLine
            // 
            this.lLine.AutoSize = true;
            this.lLine.Location = new System.Drawing.Point(12, 36);
            this.lLine.Name = "lLine";
            this.lLine.Size = new System.Drawing.Size(27, 13);
            this.lLine.TabIndex = 2;
            this.lLine.Text = "Line";
            // 
            // bLineColor
            // 
            this.bLineColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bLineColor.Location = new System.Drawing.Point(90, 31);
            this.bLineColor.Name = "bLineColor";
            this.bLineColor.Size = new System.Drawing.Size(60, 23);
            this.bLineColor.TabIndex = 3;
            this.bLineColor.UseVisualStyleBackColor = false;
            this.bLineColor.Click += new System.EventHandler(this.bLineColor_Click);
            // 
            // nudLineAlpha
            // 
            this.nudLineAlpha.Location = new System.Drawing.Point(170, 33);
            this.nudLineAlpha.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.nudLineAlpha.Name = "nudLineAlpha";
            this.nudLineAlpha.Size = new System.Drawing.Size(60, 20);
            this.nudLineAlpha.TabIndex = 4;
            // 
            // lFill
            // 
            this.lFill.AutoSize = true;
            this.lFill.Location = new System.Drawing.Point(12, 66);
            this.lFill.Name = "lFill";
            this.lFill.Size = new System.Drawing.Size(19, 13);
            this.lFill.TabIndex = 5;
            this.lFill.Text = "Fill";
            // 
            // bFillColor
            // 
            this.bFillColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bFillColor.Location = new System.Drawing.Point(90, 61);
            this.bFillColor.Name = "bFillColor";
            this.bFillColor.Size = new System.Drawing.Size(60, 23);
            this.bFillColor.TabIndex = 6;
            this.bFillColor.UseVisualStyleBackColor = false;
            this.bFillColor.Click += new System.EventHandler(this.bFillColor_Click);
            // 
            // nudFillAlpha
            // 
            this.nudFillAlpha.Location = new System.Drawing.Point(170, 63);
            this.nudFillAlpha.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.nudFillAlpha.Name = "nudFillAlpha";
            this.nudFillAlpha.Size = new System.Drawing.Size(60, 20);
            this.nudFillAlpha.TabIndex = 7;
            // 
            // lText
            // 
            this.lText.AutoSize = true;
            this.lText.Location = new System.Drawing.Point(12, 96);
            this.lText.Name = "lText";
            this.lText.Size = new System.Drawing.Size(28, 13);
            this.lText.TabIndex = 8;
            this.lText.Text = "Text";
            // 
            // bTextColor
            // 
            this.bTextColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bTextColor.Location = new System.Drawing.Point(90, 91);
            this.bTextColor.Name = "bTextColor";
            this.bTextColor.Size = new System.Drawing.Size(60, 23);
            this.bTextColor.TabIndex = 9;
            this.bTextColor.UseVisualStyleBackColor = false;
            this.bTextColor.Click += new System.EventHandler(this.bTextColor_Click);
            // 
            // nudTextAlpha
            // 
            this.nudTextAlpha.Location = new System.Drawing.Point(170, 93);
            this.nudTextAlpha.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.nudTextAlpha.Name = "nudTextAlpha";
            this.nudTextAlpha.Size = new System.Drawing.Size(60, 20);
            this.nudTextAlpha.TabIndex = 10;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 133);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(28, 13);
            this.label3.TabIndex = 11;
            this.label3.Text = "Font";
            // 
            // lFont
            // 
            this.lFont.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lFont.Location = new System.Drawing.Point(90, 128);
            this.lFont.Name = "lFont";
            this.lFont.Size = new System.Drawing.Size(140, 23);
            this.lFont.TabIndex = 12;
            this.lFont.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // bFont
            // 
            this.bFont.Location = new System.Drawing.Point(236, 128);
            this.bFont.Name = "bFont";
            this.bFont.Size = new System.Drawing.Size(68, 23);
            this.bFont.TabIndex = 13;
            this.bFont.Text = "Font...";
            this.bFont.UseVisualStyleBackColor = true;
            this.bFont.Click += new System.EventHandler(this.bFont_Click);
            // 
            // cbScaleFont
            // 
            this.cbScaleFont.AutoSize = true;
            this.cbScaleFont.Location = new System.Drawing.Point(15, 163);
            this.cbScaleFont.Name = "cbScaleFont";
            this.cbScaleFont.Size = new System.Drawing.Size(196, 17);
            this.cbScaleFont.TabIndex = 14;
            this.cbScaleFont.Text = "Scale the font with the chart's size";
            this.cbScaleFont.UseVisualStyleBackColor = true;
            // 
            // bOK
            // 
            this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOK.Location = new System.Drawing.Point(12, 200);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(68, 23);
            this.bOK.TabIndex = 15;
            this.bOK.Text = "OK";
            this.bOK.UseVisualStyleBackColor = true;
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(86, 200);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(68, 23);
            this.bCancel.TabIndex = 16;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // bApply
            // 
            this.bApply.Location = new System.Drawing.Point(160, 200);
            this.bApply.Name = "bApply";
            this.bApply.Size = new System.Drawing.Size(68, 23);
            this.bApply.TabIndex = 17;
            this.bApply.Text = "Apply";
            this.bApply.UseVisualStyleBackColor = true;
            this.bApply.Click += new System.EventHandler(this.bApply_Click);
            // 
            // bRevert
            // 
            this.bRevert.Location = new System.Drawing.Point(236, 200);
            this.bRevert.Name = "bRevert";
            this.bRevert.Size = new System.Drawing.Size(68, 23);
            this.bRevert.TabIndex = 18;
            this.bRevert.Text = "Revert";
            this.bRevert.UseVisualStyleBackColor = true;
            this.bRevert.Click += new System.EventHandler(this.bRevert_Click);
            // 
            // RAMPChartProperties
            // 
            this.AcceptButton = this.bOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(316, 235);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lLine);
            this.Controls.Add(this.bLineColor);
            this.Controls.Add(this.nudLineAlpha);
            this.Controls.Add(this.lFill);
            this.Controls.Add(this.bFillColor);
            this.Controls.Add(this.nudFillAlpha);
            this.Controls.Add(this.lText);
            this.Controls.Add(this.bTextColor);
            this.Controls.Add(this.nudTextAlpha);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lFont);
            this.Controls.Add(this.bFont);
            this.Controls.Add(this.cbScaleFont);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bApply);
            this.Controls.Add(this.bRevert);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RAMPChartProperties";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Chart Properties";
            ((System.ComponentModel.ISupportInitialize)(this.nudLineAlpha)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudFillAlpha)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextAlpha)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
