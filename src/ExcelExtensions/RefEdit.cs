using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Msxl = Microsoft.Office.Interop.Excel;

namespace ExcelExtensions {
    /// <summary>
    /// A cell-reference box, as Excel's RefEdit: the user types a reference or, while the box has
    /// the focus, selects cells in Excel and their address is written into it. The text box sits
    /// 18 pixels below the top, so a dialog can lay its caption label over the top edge.
    /// </summary>
    public class RefEdit : System.Windows.Forms.UserControl {

        #region Delegates
        public delegate void AddressChangedHandler(object source, string address);
        #endregion

        #region Events
        /// <summary>Raised when the user edits the text and whenever code sets Address.</summary>
        public event AddressChangedHandler AddressChanged;
        #endregion

        #region Private Members
        private Msxl.Application m_app = null;
        private Msxl.Worksheet m_controllingSheet = null;
        private bool m_fAbsoluteAddressing = false;
        private string m_minimizeText = null;
        // True while the text box has the focus; only then does Excel's selection fill it.
        private bool m_fActive = false;
        // True while Address is set from code, which raises AddressChanged itself.
        private bool m_fLockTextEvent = false;
        private Msxl.AppEvents_SheetSelectionChangeEventHandler m_selectionHandler;
        #endregion
        private System.Windows.Forms.TextBox tbAddress;

        #region Constructor
        public RefEdit() {
            m_selectionHandler = new Msxl.AppEvents_SheetSelectionChangeEventHandler(App_SheetSelectionChange);

            InitializeComponent();
        }
        #endregion

        #region Public Properties
        #region Property - AbsoluteAddressing
        /// <summary>Whether an address taken from Excel's selection gets $ signs.</summary>
        public bool AbsoluteAddressing {
            get { return m_fAbsoluteAddressing; }
            set { m_fAbsoluteAddressing = value; }
        }
        #endregion
        #region Property - Address
        public string Address {
            get { return tbAddress.Text; }
            set {
                m_fLockTextEvent = true;
                tbAddress.Text = value;
                m_fLockTextEvent = false;
                // Raised even when the text is unchanged: callers rely on it to take up the
                // address again.
                OnAddressChanged();
            }
        }
        #endregion
        #region Property - App
        /// <summary>
        /// The Excel application. Setting it moves the selection-change handler from the old
        /// application to the new one.
        /// </summary>
        public Msxl.Application App {
            get { return m_app; }
            set {
                if (m_app != null) {
                    m_app.SheetSelectionChange -= m_selectionHandler;
                }
                m_app = value;
                if (m_app != null) {
                    m_app.SheetSelectionChange += m_selectionHandler;
                }
            }
        }
        #endregion
        #region Property - MinimizeText
        public string MinimizeText {
            get { return m_minimizeText; }
            set { m_minimizeText = value; }
        }
        #endregion
        #region Property - ControllingSheet
        /// <summary>The worksheet that an address without a sheet name refers to, or null.</summary>
        public Msxl.Worksheet ControllingSheet {
            get { return m_controllingSheet; }
            set { m_controllingSheet = value; }
        }
        #endregion
        #region Property - SheetName
        /// <summary>
        /// The sheet name that the address gives (without quotes), or else the controlling sheet's
        /// name; null when there is neither.
        /// </summary>
        public string SheetName {
            get {
                int i = Address.LastIndexOf('!');
                if (i >= 0) {
                    string name = Address.Substring(0, i).Trim();
                    if (name.Length > 1 && name.StartsWith("'") && name.EndsWith("'")) {
                        name = name.Substring(1, name.Length - 2).Replace("''", "'");
                    }
                    return name;
                }
                return (m_controllingSheet == null) ? null : m_controllingSheet.Name;
            }
        }
        #endregion
        #region Property - QualifiedAddress
        /// <summary>
        /// The address; one without a sheet name gets the quoted name of its sheet, or else of the
        /// active sheet, which keeps names with spaces valid. Example: "B4" on sheet "Model 1"
        /// gives "'Model 1'!B4".
        /// </summary>
        public string QualifiedAddress {
            get {
                if (Address.IndexOf('!') >= 0) {
                    return Address;
                }
                Msxl.Worksheet sheet = (Worksheet != null) ? Worksheet : (Msxl.Worksheet)m_app.ActiveSheet;
                return string.Format("'{0}'!{1}", sheet.Name, Address);
            }
        }
        #endregion
        #region Property - Worksheet
        /// <summary>
        /// The sheet that the address names, the controlling sheet for an address without a sheet
        /// name, or null when no such sheet exists.
        /// </summary>
        public Msxl.Worksheet Worksheet {
            get {
                if (Address.IndexOf('!') < 0) {
                    return m_controllingSheet;
                }
                string name = SheetName;
                foreach (object o in m_app.Sheets) {
                    Msxl.Worksheet sheet = o as Msxl.Worksheet;
                    if (sheet != null && string.Equals(sheet.Name, name, StringComparison.OrdinalIgnoreCase)) {
                        return sheet;
                    }
                }
                return null;
            }
        }
        #endregion
        #region Property - TargetRange
        /// <summary>
        /// The range that the address names, through Excel. An address without a sheet name is
        /// taken on the controlling sheet (on Excel's active sheet when there is none). Text that
        /// names no range makes Excel throw, or gives null.
        /// </summary>
        public Msxl.Range TargetRange {
            get {
                string address = Address;
                if (address.IndexOf('!') < 0 && m_controllingSheet != null) {
                    address = QualifiedName(m_controllingSheet.Name) + "!" + address;
                }
                return ExcelUtility.ApplicationInvoke<Msxl.Range>(m_app, "Range", address);
            }
        }
        #endregion
        #endregion

        #region Cleanup
        /// <summary>Unhooks Excel's selection event and lets go of the application.</summary>
        public void Cleanup() {
            App = null;
        }
        #endregion

        #region QualifiedName
        /// <summary>
        /// A sheet name as a reference writes it: in single quotes (inner quotes doubled) unless it
        /// is a plain name that cannot be read as a cell. For example "Model 1" gives "'Model 1'".
        /// </summary>
        private static string QualifiedName(string name) {
            if (Regex.IsMatch(name, @"^[A-Za-z_][A-Za-z0-9_.]*$") && !Regex.IsMatch(name, @"^([A-Za-z]{1,3}[0-9]+|[Rr][0-9]*[Cc][0-9]*)$")) {
                return name;
            }
            return "'" + name.Replace("'", "''") + "'";
        }
        #endregion

        #region Events
        #region OnAddressChanged
        private void OnAddressChanged() {
            if (AddressChanged != null) {
                AddressChanged(this, Address);
            }
        }
        #endregion
        #region tbAddress_TextChanged
        private void tbAddress_TextChanged(object sender, EventArgs e) {
            if (!m_fLockTextEvent) {
                OnAddressChanged();
            }
        }
        #endregion
        #region tbAddress_Enter / tbAddress_Leave
        private void tbAddress_Enter(object sender, EventArgs e) {
            m_fActive = true;
        }

        private void tbAddress_Leave(object sender, EventArgs e) {
            m_fActive = false;
        }
        #endregion
        #region App_SheetSelectionChange
        /// <summary>
        /// While the box has the focus, Excel's new selection is written into it, with $ signs when
        /// AbsoluteAddressing is set and with its sheet name when that sheet is not the controlling
        /// sheet (always when there is no controlling sheet).
        /// </summary>
        private void App_SheetSelectionChange(object Sh, Msxl.Range Target) {
            if (!m_fActive) {
                return;
            }
            string address = ExcelUtility.RangeInvoke<string>(Target, "Address", false, m_fAbsoluteAddressing, m_fAbsoluteAddressing, Msxl.XlReferenceStyle.xlA1);
            string sheetName = Target.Worksheet.Name;
            if (m_controllingSheet == null || !string.Equals(m_controllingSheet.Name, sheetName, StringComparison.OrdinalIgnoreCase)) {
                address = QualifiedName(sheetName) + "!" + address;
            }
            Address = address;
        }
        #endregion
        #endregion

        #region Component Designer generated code
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used. The selection handler is unhooked, so a disposed box
        /// is no longer called by Excel.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                App = null;
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.tbAddress = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // tbAddress
            // 
            this.tbAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbAddress.Location = new System.Drawing.Point(0, 18);
            this.tbAddress.Name = "tbAddress";
            this.tbAddress.Size = new System.Drawing.Size(150, 20);
            this.tbAddress.TabIndex = 0;
            this.tbAddress.TextChanged += new System.EventHandler(this.tbAddress_TextChanged);
            this.tbAddress.Enter += new System.EventHandler(this.tbAddress_Enter);
            this.tbAddress.Leave += new System.EventHandler(this.tbAddress_Leave);
            // 
            // RefEdit
            // 
            this.Controls.Add(this.tbAddress);
            this.Name = "RefEdit";
            this.Size = new System.Drawing.Size(150, 40);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
