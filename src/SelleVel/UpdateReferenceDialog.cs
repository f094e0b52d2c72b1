/*
 * Collects a replacement cell reference for one chart shape and hands it back to RiskAMPTools. A
 * caller starts each use through delegateStartURD, which runs StartURDMethod to store the shape ID
 * and old reference, show the old reference and clear the RefEdit. OK sends the stored pair and
 * the new qualified address to Globals.ToolsInstance.UpdateReference. OK, Cancel, Escape and the
 * title-bar close all end in FormClosing, which hides the form instead. Only Cleanup unhooks that
 * handler, so the form is truly closed only after Cleanup.
 */
using System;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace SelleVel
{
    /// <summary>
    /// Asks for a new cell reference when an Active Chart's reference no longer names a range.
    /// OK rewrites the reference in the chart's alternative text through
    /// RiskAMPTools.UpdateReference. The form is reused by hiding rather than closing.
    /// </summary>
    public class UpdateReferenceDialog : Form
    {
        #region Delegates
        /// <summary>
        /// Signature for starting the dialog on one shape; delegateStartURD wraps StartURDMethod so
        /// callers can pass or invoke it as a delegate.
        /// </summary>
        public delegate void StartURD(int shapeID, string originalReference);
        #endregion

        #region Member Variables
        public StartURD delegateStartURD;
        #endregion

        #region Private Members
        /// <summary>
        /// Set by StartURDMethod and read by bOK_Click. If OK is pressed before any start, shape ID
        /// 0 and a null reference are sent.
        /// </summary>
        private int m_shapeID = 0;
        private string m_originalReference = null;
        #endregion
        private System.Windows.Forms.Label lMessage;
        private System.Windows.Forms.Label lOriginal;
        private System.Windows.Forms.Label label1;
        private ExcelExtensions.RefEdit reNew;
        private System.Windows.Forms.Button bOK;
        private System.Windows.Forms.Button bCancel;

        #region Constructor
        public UpdateReferenceDialog(Excel.Application app)
        {
            InitializeComponent();

            CenterToParent();

            delegateStartURD = new StartURD(StartURDMethod);

            // The designer leaves App null, so the RefEdit is given the Excel application here.
            reNew.App = app;

            FormClosing += new FormClosingEventHandler(UpdateReferenceDialog_FormClosing);
        }
        #endregion

        #region Cleanup
        /// <summary>
        /// Lets go of Excel and closes the form for good; FormClosing is unhooked first so that
        /// Close does not just hide it.
        /// </summary>
        public void Cleanup()
        {
            reNew.Cleanup();

            // A new delegate over the same method compares equal, so this removes the handler
            // added in the constructor. The Close below then really closes the form.
            FormClosing -= new FormClosingEventHandler(UpdateReferenceDialog_FormClosing);

            Close();
        }
        #endregion

        #region StartURDMethod
        /// <summary>
        /// Shows the reference that failed and clears the box for the new one, which has the
        /// focus so that a selection in Excel fills it.
        /// </summary>
        private void StartURDMethod(int shapeID, string originalReference)
        {
            m_shapeID = shapeID;
            m_originalReference = originalReference;
            lOriginal.Text = originalReference;
            // Clears the previous use's address so it cannot be sent again for a different shape.
            reNew.Address = "";
            reNew.Focus();
        }
        #endregion

        #region Events
        #region UpdateReferenceDialog_FormClosing
        private void UpdateReferenceDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling the close keeps the form and its RefEdit alive for the next
            // StartURDMethod call.
            e.Cancel = true;
            Hide();
        }
        #endregion
        #region bOK_Click
        /// <summary>
        /// A reference without a sheet name gets a sheet name, as an embedded chart's references
        /// do (RefEdit.QualifiedAddress).
        /// </summary>
        private void bOK_Click(object sender, EventArgs e)
        {
            // Sends the stored shape ID and old reference together with the new address.
            Globals.ToolsInstance.UpdateReference(m_shapeID, m_originalReference, reNew.QualifiedAddress);
            // FormClosing turns this into a hide.
            Close();
        }
        #endregion
        #region bCancel_Click
        private void bCancel_Click(object sender, EventArgs e)
        {
            Close();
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
            this.lMessage = new System.Windows.Forms.Label();
            this.lOriginal = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.reNew = new ExcelExtensions.RefEdit();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lMessage
            // 
            this.lMessage.Location = new System.Drawing.Point(12, 9);
            this.lMessage.Name = "lMessage";
            this.lMessage.Size = new System.Drawing.Size(316, 30);
            this.lMessage.TabIndex = 0;
            this.lMessage.Text = "The cell reference of this Active Chart no longer names a range. Enter or select a new reference for:";
            // 
            // lOriginal
            // 
            this.lOriginal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lOriginal.Location = new System.Drawing.Point(12, 42);
            this.lOriginal.Name = "lOriginal";
            this.lOriginal.Size = new System.Drawing.Size(316, 20);
            this.lOriginal.TabIndex = 1;
            this.lOriginal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 72);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "New reference";
            // 
            // reNew
            // 
            this.reNew.AbsoluteAddressing = false;
            this.reNew.Address = "";
            this.reNew.App = null;
            this.reNew.Location = new System.Drawing.Point(12, 72);
            this.reNew.MinimizeText = null;
            this.reNew.Name = "reNew";
            this.reNew.Size = new System.Drawing.Size(316, 45);
            this.reNew.TabIndex = 3;
            // 
            // bOK
            // 
            this.bOK.Location = new System.Drawing.Point(172, 130);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(75, 23);
            this.bOK.TabIndex = 4;
            this.bOK.Text = "OK";
            this.bOK.UseVisualStyleBackColor = true;
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // bCancel
            // 
            this.bCancel.Location = new System.Drawing.Point(253, 130);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 5;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // UpdateReferenceDialog
            // 
            this.AcceptButton = this.bOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(340, 165);
            this.Controls.Add(this.lMessage);
            this.Controls.Add(this.lOriginal);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.reNew);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateReferenceDialog";
            this.ShowInTaskbar = false;
            this.Text = "Update Chart Reference";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
