/*
 * Connects an Excel session to a simulation add-in: it builds a worksheet menu and an Active Chart
 * popup, runs the add-in's macros through Application.Run, and keeps picture-based charts on
 * worksheets in step with simulation data. Each chart is a picture whose name starts with
 * DEFAULT_CHART_NAME and whose alternative text holds, line by line, the chart type, one or two
 * cell references and chart options. A redraw renders through the ChartManager's control, copies
 * the image to the clipboard, deletes the old picture and pastes a new one with the same name,
 * place, size and z-order. A Windows Forms timer polls the active sheet and redraws resized
 * charts, while a thread-local mouse hook spots right-clicks on charts and sets flags that later
 * ticks act on to show the popup. Startup must run after Application is set and before other use,
 * and Shutdown reverses it.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Reflection;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using ExcelExtensions;

namespace SelleVel
{
    public class RiskAMPTools
    {
        /// <summary>
        /// Tag of the first simulation menu button. Startup gives button i the Parameter text of
        /// this value plus i, and Menu2003ClickHandler parses it back, so the caption order in
        /// Startup and the case order in the handler must stay aligned.
        /// </summary>
        private const int BASE_PARAMETER_ID = 14128;
        /// <summary>
        /// Windows hook type for mouse hooks, passed to SetWindowsHookEx in Startup.
        /// </summary>
        public const int WH_MOUSE = 7;
        /// <summary>
        /// Appended to every alternative text written by PasteActiveChart. Its leading blank line
        /// keeps it after the option lines, so splitting on line feeds still yields type,
        /// references and options first. It also guarantees more than two split entries even when
        /// no options are given.
        /// </summary>
        private const string ALT_TEXT_DEFAULT_MESSAGE = "\r\n\r\nThis is an Active Chart managed by the RiskAMP Add-in. Please don't change this text, or the chart may not work as expected.";

        // Chart list is kept at 1 second so it doesn't slow down on big spreadsheets
        private const int DEFAULT_TIMER_INTERVAL = 1000;
        // Shorter interval used to speed responses when a RiskAMP chart object is clicked on
        private const int SHORT_TIMER_INTERVAL = 100;

        // Number format flag for percentage values in the quick view
        private const int FLAG_PERCENTAGE = 128;

        // Store hook handle for uninstalling
        private static int hHook = 0;
        /// <summary>
        /// Excel application that the host sets before Startup; every COM call in the class goes
        /// through it.
        /// </summary>
        private Excel.Application m_app;
        /// <summary>
        /// Windows Forms timer, so Tick runs on the thread that created it, from that thread's
        /// message loop. The hook procedures shorten its Interval to get a quick tick after a
        /// right-click, and the tick branches set it back.
        /// </summary>
        private System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Serializes chart redraws between the tick, the simulation commands, UpdateReference and
        /// Shutdown. A Mutex is owned per thread and counts nested waits, so every WaitOne needs
        /// its own ReleaseMutex on the same thread.
        /// </summary>
        private Mutex m_mutChartLock = new Mutex(false);

        /// <summary>
        /// Screen point at the start of the hook data; sequential layout keeps the field order that
        /// Marshal.PtrToStructure maps from the native structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class POINT
        {
            public int x;
            public int y;
        }

        // Mouse hook structure
        [StructLayout(LayoutKind.Sequential)]
        public class MouseHookStruct
        {
            public POINT pt;
            public int hwnd;
            public int wHitTestCode;
            /// <summary>
            /// Fields are read from the hook's lParam in declaration order. Of these, dwExtraInfo
            /// is the one the hook procedures use: it is cached and replayed in synthesized
            /// mouse-up events.
            /// </summary>
            public int dwExtraInfo;
        }

        /// <summary>
        /// Captured when the type is initialized, from whichever thread first touches it.
        /// </summary>
        public static CultureInfo cultureOriginal = Thread.CurrentThread.CurrentCulture;
        /// <summary>
        /// Decimal separator of that culture; InsertFormula compares it with Excel's own separator
        /// to decide whether formula text needs rewriting.
        /// </summary>
        public static string cultureDecimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;

        // Hook procedure delegate 
        public delegate int HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Held in a field so the delegate stays referenced for as long as the unmanaged hook can
        /// call it; a collected delegate would leave Windows calling into freed code.
        /// </summary>
        private HookProc MouseHookProcedure;

        // unmanaged hook procedure setup
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);

        // unmanaged hook procedure uninstall
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern bool UnhookWindowsHookEx(int idHook);

        // unmanaged hook procedure next hook function
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int CallNextHookEx(int idHook, int nCode, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Excel major version parsed in Startup; values below 12 select MouseHookProc2003, others
        /// MouseHookProc2007.
        /// </summary>
        private double dAppVersion;
        private bool m_fRibbonVisible = true;

        /// <summary>
        /// Worksheet points per screen pixel, replaced in Startup by the chart control's value.
        /// Conversions use pixels = (int)(points / this): a 300-point wide shape at 0.75 becomes
        /// 400 pixels.
        /// </summary>
        private double dPointsPerPixel = 0.75;
        /// <summary>
        /// Shape ID to width and height of every chart found on the active sheet by the last
        /// RefreshActiveCharts pass. It is rebuilt on each pass, and only charts whose ID is
        /// present with a different size get redrawn.
        /// </summary>
        private Dictionary<int, FloatSize> m_chartList = new Dictionary<int, FloatSize>();


        // Send message functions for simulating a real click in Excel
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern int PostMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

        // Mouse event simulation functions
        [DllImport("user32.dll")]
        static extern void mouse_event(UInt32 dwFlags, UInt32 dx, UInt32 dy, UInt32 dwData,
           UIntPtr dwExtraInfo);

        //Fields
        //In Excel 2003, unable to simulate a selection change when clicking a chart, resulting
        //in too many clicks being needed before a RiskAMP chart could be right-clicked.
        //This variable is set when a click on a chart is detected, and the timer is set to
        //refresh quickly.  Chart is then set to the edit state.
        private bool g_editCurrentFlag = false;
        //Instead of a selection change, a mouse up is simulated when a chart is clicked.
        //The existing unique key is cached from dwExtraInfo and reused after the release.
        //Flags checked on next timer event.
        private bool g_checkCurrentFlag = false;
        /// <summary>
        /// Set by MouseHookProc2003 when it swallows a right-button release over a chart; the next
        /// tick handles it before any other flag.
        /// </summary>
        private bool g_normalizeCurrentFlag = false;

        /// <summary>
        /// Results of CheckXLL. Loaded means the version macro ran without throwing; enabled and
        /// registered are derived from the version string it returned.
        /// </summary>
        private bool m_fXLLLoaded = false;
        private bool m_fXLLEnabled = false;
        private bool m_fXLLRegistered = false;
        /// <summary>
        /// Extra-info value of the last hooked mouse event, replayed in synthesized mouse-up events
        /// so they carry the same value as the real click.
        /// </summary>
        private int dwCachedInfo = 0;

        // Revert the last Make Pos Def
        private string lastPasteAddress = null;
        /// <summary>
        /// Sheet and address where MakePosDef last wrote an adjusted matrix, and the formulas it
        /// overwrote. ToolsUndo swaps oldMatrix with the range's current formulas each time, so
        /// these three fields serve both undo and redo.
        /// </summary>
        private string lastPasteSheet = null;
        private object oldMatrix = null;
        enum UndoAction
        {
            NONE, UNDO, REDO
        };
        /// <summary>
        /// NONE until MakePosDef replaces a matrix; ToolsUndo then alternates it between UNDO and
        /// REDO.
        /// </summary>
        private UndoAction undoAction = UndoAction.NONE;

        /// <summary>
        /// Passed for optional COM parameters that are left out.
        /// </summary>
        private static object missing = Type.Missing;

        public Excel.Application Application
        {
            get { return m_app; }
            set { m_app = value; }
        }

        /// <summary>
        /// Publishes this instance globally. The static hook procedures reach the flags, timer and
        /// cached info only through Globals.ToolsInstance, so the most recently constructed
        /// instance is the one they drive.
        /// </summary>
        public RiskAMPTools()
        {
            Globals.ToolsInstance = this;
        }

        public bool IsRibbonVisible
        {
            get { return m_fRibbonVisible; }
            set { m_fRibbonVisible = value; }
        }

        /// <summary>
        /// CheckXLL runs only while the add-in is not yet known to be loaded, so reads keep
        /// retrying the version macro until a call succeeds and return the cached flags from then
        /// on.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (!m_fXLLLoaded)
                {
                    CheckXLL();
                }

                return m_fXLLEnabled;
            }
        }

        /// <summary>
        /// Same lazy check as IsEnabled; true only when the version string carried a registered
        /// marker.
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                if (!m_fXLLLoaded)
                {
                    CheckXLL();
                }

                return m_fXLLRegistered;
            }
        }

        /// <summary>
        /// Stays false, retrying the version macro on every read, for as long as that macro call
        /// throws.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                if (!m_fXLLLoaded)
                {
                    CheckXLL();
                }

                return m_fXLLLoaded;
            }
        }

        /// <summary>
        /// Last string returned by the version macro; null until one arrives, and kept even when a
        /// later check fails.
        /// </summary>
        private string m_strRiskAMPVersion;
        public string XLLVersion
        {
            get
            {
                return m_strRiskAMPVersion;
            }
        }

        /// <summary>
        /// Resets all three flags before probing, so a failing call leaves everything false. A call
        /// that returns at all marks the add-in loaded; only a string result enables it. A string
        /// ending in X disables it again, one ending in R or containing the specific text tested
        /// below marks it registered, and any other string leaves it enabled but unregistered.
        /// </summary>
        private void CheckXLL()
        {
            m_fXLLLoaded = false;
            m_fXLLEnabled = false;
            m_fXLLRegistered = false;

            object retval = null;
            try
            {
                retval = RunMacro("RiskAMP_Version");
                m_fXLLLoaded = true;
            }
            catch { }

            if (retval != null && retval.GetType().Equals(typeof(string)))
            {
                m_fXLLEnabled = true;
                m_strRiskAMPVersion = (string)retval;

                if (retval.ToString().EndsWith("X"))
                {
                    m_fXLLEnabled = false;
                    return;
                }
                else if (retval.ToString().EndsWith("R") || retval.ToString().Contains("3.00b"))
                {
                    m_fXLLRegistered = true;
                }
            }
        }

        /// <summary>
        /// Maps a menu button back to its command through the number stored in its Parameter. A
        /// Parameter that does not parse leaves id at 0, which matches no case, so the click does
        /// nothing.
        /// </summary>
        private void Menu2003ClickHandler(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            int id = 0;
            try
            {
                id = int.Parse(Ctrl.Parameter);
            }
            catch { }
            switch (id)
            {
                case BASE_PARAMETER_ID:
                    // LockChartUpdates(true) must always be paired with LockChartUpdates(false),
                    // so the unlock runs even when the macro or the redraw throws.
                    LockChartUpdates(true);
                    try
                    {
                        // Chart reference cells are registered before the run so the simulation
                        // stores their values; UpdateActiveCharts then redraws every chart on
                        // every worksheet from the new data.
                        GetActiveChartRefs();
                        RunMacro("RunSimulation");
                        UpdateActiveCharts();
                    }
                    finally { LockChartUpdates(false); }
                    break;
                case BASE_PARAMETER_ID + 1:
                    LockChartUpdates(true);
                    try
                    {
                        GetActiveChartRefs();
                        RunMacro("RunSimulationAgain");
                        UpdateActiveCharts();
                    }
                    finally { LockChartUpdates(false); }
                    break;
                case BASE_PARAMETER_ID + 2:
                    LockChartUpdates(true);
                    try
                    {
                        GetActiveChartRefs();
                        RunMacro("RePlaySimulation");
                        UpdateActiveCharts();
                    }
                    finally { LockChartUpdates(false); }
                    break;
                case BASE_PARAMETER_ID + 3:
                    // From here on, commands only run a macro and leave the charts and the chart
                    // lock untouched.
                    RunMacro("RiskAMPChartWizard");
                    break;
                case BASE_PARAMETER_ID + 4:
                    RunMacro("RiskAMP_LockSimFunctionsMenu");
                    break;
                case BASE_PARAMETER_ID + 5:
                    RunMacro("RiskAMP_UnlockSimFunctionsMenu");
                    break;
                case BASE_PARAMETER_ID + 6:
                    RunMacro("RiskAMP_AdvancedProps");
                    break;
                case BASE_PARAMETER_ID + 7:
                    RunMacro("RiskAMP_OpenHelp");
                    break;
                case BASE_PARAMETER_ID + 8:
                    RunMacro("RiskAMP_AboutRiskAMP");
                    break;
                case BASE_PARAMETER_ID + 9:
                    RunMacro("RiskAMP_Register");
                    break;
            }
        }

        /// <summary>
        /// Menu objects built in Startup; the fields keep the controls and their Click
        /// subscriptions referenced after Startup returns.
        /// </summary>
        private Office.CommandBarControl m_menu2003 = null;
        private Office.CommandBarButton[] m_menu2003Buttons = null;
        private Office.CommandBarPopup m_menu = null;
        private Office.CommandBarButton m_menuInsertDistribution = null;
        private Office.CommandBarButton m_menuQuickView = null;
        private Office.CommandBarButton m_menuCorrelation = null;

        /// <summary>
        /// Popup that the tick shows after a right-click on a chart; its buttons act on whatever is
        /// selected when they are clicked.
        /// </summary>
        private Office.CommandBar m_activeChartsMenu = null;
        private Office.CommandBarButton m_acmCut = null;
        private Office.CommandBarButton m_acmCopy = null;
        private Office.CommandBarButton m_acmEdit = null;
        private Office.CommandBarButton m_acmClose = null;
        private Office.CommandBarPopup m_acmBringForwardMenu = null;
        private Office.CommandBarPopup m_acmSendBackwardMenu = null;
        private Office.CommandBarButton m_acmBringForward = null;
        private Office.CommandBarButton m_acmSendBackward = null;
        private Office.CommandBarButton m_acmBringToFront = null;
        private Office.CommandBarButton m_acmSendToBack = null;

        /// <summary>
        /// Acts only when the selection is a picture. The picture is mapped to its Shape by name on
        /// the active sheet because ZOrder is a Shape method; any other selection is ignored. The
        /// three handlers below follow the same path with a different z-order command.
        /// </summary>
        private void m_acmSendToBack_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            object retval = ExcelUtility.ApplicationInvoke<object>(Application, "Selection");

            Excel.Picture pic = retval as Excel.Picture;
            if (pic != null)
            {
                object picName = ExcelUtility.PictureInvoke<object>(pic, "Name");
                Excel.Shape shape = ((Excel.Worksheet)Application.ActiveSheet).Shapes.Item(picName);
                if (shape != null) shape.ZOrder(Office.MsoZOrderCmd.msoSendToBack);
            }
        }
        /// <summary>
        /// Moves the selected picture one step down in the stacking order.
        /// </summary>
        private void m_acmSendBackward_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            object retval = ExcelUtility.ApplicationInvoke<object>(Application, "Selection");

            Excel.Picture pic = retval as Excel.Picture;
            if (pic != null)
            {
                object picName = ExcelUtility.PictureInvoke<object>(pic, "Name");
                Excel.Shape shape = ((Excel.Worksheet)Application.ActiveSheet).Shapes.Item(picName);
                if (shape != null) shape.ZOrder(Office.MsoZOrderCmd.msoSendBackward);
            }
        }
        /// <summary>
        /// Puts the selected picture above every other shape.
        /// </summary>
        private void m_acmBringToFront_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            object retval = ExcelUtility.ApplicationInvoke<object>(Application, "Selection");

            Excel.Picture pic = retval as Excel.Picture;
            if (pic != null)
            {
                object picName = ExcelUtility.PictureInvoke<object>(pic, "Name");
                Excel.Shape shape = ((Excel.Worksheet)Application.ActiveSheet).Shapes.Item(picName);
                if (shape != null) shape.ZOrder(Office.MsoZOrderCmd.msoBringToFront);
            }
        }
        /// <summary>
        /// Moves the selected picture one step up in the stacking order.
        /// </summary>
        private void m_acmBringForward_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            object retval = ExcelUtility.ApplicationInvoke<object>(Application, "Selection");

            Excel.Picture pic = retval as Excel.Picture;
            if (pic != null)
            {
                object picName = ExcelUtility.PictureInvoke<object>(pic, "Name");
                Excel.Shape shape = ((Excel.Worksheet)Application.ActiveSheet).Shapes.Item(picName);
                if (shape != null) shape.ZOrder(Office.MsoZOrderCmd.msoBringForward);
            }
        }

        /// <summary>
        /// Deletes the selection when it is a picture; no chart-name check is made here, the popup
        /// is what limits it to charts.
        /// </summary>
        private void m_acmDelete_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            object retval = ExcelUtility.ApplicationInvoke<object>(Application, "Selection");

            Excel.Picture pic = retval as Excel.Picture;
            if (pic != null)
            {
                pic.Delete();
            }
        }
        /// <summary>
        /// Opens the chart properties dialog through EditActiveChart, which replaces the picture
        /// only when the dialog is accepted.
        /// </summary>
        private void m_acmEdit_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            EditActiveChart();
        }
        /// <summary>
        /// The counterpart of Shutdown, called once Application is set: creates the chart manager,
        /// takes Excel's window as the dialogs' owner, builds the menus and the Active Chart popup,
        /// starts the timer and installs the mouse hook for this Excel version.
        /// </summary>
        public void Startup()
        {
            // The chart manager comes first because its chart control supplies the
            // points-per-pixel factor that every later size conversion uses.
            m_chartManager = new ChartManager();
            dPointsPerPixel = m_chartManager.Chart.GetPointsPerPixel();

            // Wrapping Excel's main window handle lets the forms be shown with Excel as owner, so
            // they stay above it.
            m_wndExcel = new NativeWindow();
            m_wndExcel.AssignHandle(new IntPtr(Application.Hwnd));

            // Invariant culture keeps parsing of the version text independent of the user's
            // decimal separator; under a comma locale a period-separated version would otherwise
            // fail to parse.
            dAppVersion = double.Parse(Application.Version, CultureInfo.InvariantCulture);

            // Menu on the worksheet menu bar, one button per command of Menu2003ClickHandler
            m_menu2003 = Application.CommandBars["Worksheet Menu Bar"].Controls.Add(Office.MsoControlType.msoControlPopup, missing, missing, missing, true);
            m_menu2003.Caption = "Simulation";
            Office.CommandBarControls menuControls = ((Office.CommandBarPopup)m_menu2003).Controls;

            // The last Controls.Add argument marks each control temporary, so Excel drops it when
            // the session ends instead of keeping it in the saved command bar layout.
            m_menu = (Office.CommandBarPopup)menuControls.Add(Office.MsoControlType.msoControlPopup, missing, missing, missing, true);
            m_menu.Caption = "Tools";
            m_menuInsertDistribution = AddButton(m_menu.Controls, "Insert Random Distribution", m_menuInsertDistribution_Click);
            m_menuQuickView = AddButton(m_menu.Controls, "Quick View", m_menuQuickView_Click);
            m_menuCorrelation = AddButton(m_menu.Controls, "Correlation", m_menuCorrelation_Click);

            // Index i becomes Parameter BASE_PARAMETER_ID + i, so Chart Wizard at index 3 maps to
            // the wizard case of Menu2003ClickHandler; inserting or reordering a caption shifts
            // every later command.
            string[] captions = { "Run Simulation", "Run Simulation Again", "Replay Simulation", "Chart Wizard",
                "Lock Simulation Functions", "Unlock Simulation Functions", "Advanced Properties", "Help", "About", "Register" };
            m_menu2003Buttons = new Office.CommandBarButton[captions.Length];
            for (int i = 0; i < captions.Length; i++)
            {
                m_menu2003Buttons[i] = AddButton(menuControls, captions[i], Menu2003ClickHandler);
                m_menu2003Buttons[i].Parameter = (BASE_PARAMETER_ID + i).ToString();
            }

            // Popup shown by the timer after a right-click on an Active Chart
            m_activeChartsMenu = Application.CommandBars.Add("Active Chart", Office.MsoBarPosition.msoBarPopup, missing, true);
            // Edit opens the properties dialog; Delete removes the picture without redrawing
            // anything.
            m_acmEdit = AddButton(m_activeChartsMenu.Controls, "Edit", m_acmEdit_Click);
            AddButton(m_activeChartsMenu.Controls, "Delete", m_acmDelete_Click);

            m_acmBringForwardMenu = (Office.CommandBarPopup)m_activeChartsMenu.Controls.Add(Office.MsoControlType.msoControlPopup, missing, missing, missing, true);
            m_acmBringForwardMenu.Caption = "Bring Forward";
            m_acmBringToFront = AddButton(m_acmBringForwardMenu.Controls, "Bring to Front", m_acmBringToFront_Click);
            m_acmBringForward = AddButton(m_acmBringForwardMenu.Controls, "Bring Forward", m_acmBringForward_Click);

            m_acmSendBackwardMenu = (Office.CommandBarPopup)m_activeChartsMenu.Controls.Add(Office.MsoControlType.msoControlPopup, missing, missing, missing, true);
            m_acmSendBackwardMenu.Caption = "Send Backward";
            m_acmSendToBack = AddButton(m_acmSendBackwardMenu.Controls, "Send to Back", m_acmSendToBack_Click);
            m_acmSendBackward = AddButton(m_acmSendBackwardMenu.Controls, "Send Backward", m_acmSendBackward_Click);

            // The first tick comes one second after Startup; the hook procedures shorten Interval
            // only until a tick branch resets it.
            m_timer.Interval = DEFAULT_TIMER_INTERVAL;
            m_timer.Tick += new System.EventHandler(this.m_timer_Tick);
            m_timer.Start();

            // The 2007 procedure serves every later version too
            if (dAppVersion < 12)
            {
                MouseHookProcedure = new HookProc(RiskAMPTools.MouseHookProc2003);
            }
            else
            {
                MouseHookProcedure = new HookProc(RiskAMPTools.MouseHookProc2007);
            }
            // A thread hook with no module handle, limited to the current thread, so it sees mouse
            // messages for Excel windows owned by this thread. The handle goes into static hHook
            // because the static hook procedures need it for CallNextHookEx, and Shutdown needs it
            // to unhook.
            hHook = SetWindowsHookEx(WH_MOUSE, MouseHookProcedure, IntPtr.Zero, AppDomain.GetCurrentThreadId());
        }
        /// <summary>
        /// Adds a temporary button to the given collection, sets its caption and subscribes the
        /// handler; returning the button lets callers keep it or set its Parameter.
        /// </summary>
        private Office.CommandBarButton AddButton(Office.CommandBarControls controls, string caption, Office._CommandBarButtonEvents_ClickEventHandler click)
        {
            Office.CommandBarButton button = (Office.CommandBarButton)controls.Add(Office.MsoControlType.msoControlButton, missing, missing, missing, true);
            button.Caption = caption;
            button.Click += click;
            return button;
        }
        /// <summary>
        /// Reverses Startup. The first Stop prevents another tick, and waiting on the chart lock
        /// lets a redraw holding it finish before the timer and chart manager are disposed. Each
        /// form gets Cleanup before Dispose, Excel's window handle is released without destroying
        /// the window, and the hook is removed last.
        /// </summary>
        public void Shutdown()
        {
            // Stop the timer
            m_timer.Stop();
            m_mutChartLock.WaitOne();

            m_timer.Stop();
            m_timer.Tick -= new System.EventHandler(this.m_timer_Tick);
            m_timer.Dispose();
            m_timer = null;

            if (m_chartManager != null)
            {
                m_chartManager.Dispose();
                m_chartManager = null;
            }
            if (m_newInsertForm != null)
            {
                m_newInsertForm.Cleanup();
                m_newInsertForm.Dispose();
                m_newInsertForm = null;
            }
            if (m_correlationView != null)
            {
                m_correlationView.Cleanup();
                m_correlationView.Dispose();
                m_correlationView = null;
            }
            if (m_quickView != null)
            {
                m_quickView.Cleanup();
                m_quickView.Dispose();
                m_quickView = null;
            }
            if (m_urd != null)
            {
                m_urd.Cleanup();
                m_urd.Dispose();
                m_urd = null;
            }
            if (m_wndExcel != null)
            {
                m_wndExcel.ReleaseHandle();
                m_wndExcel = null;
            }
            if (hHook != 0)
            {
                UnhookWindowsHookEx(hHook);
            }
        }

        private Button button1;

        /// <summary>
        /// Besides answering, this arms the popup: a selected chart sets the edit flag and the
        /// short interval, so a tick about 100 ms later handles it. A selection that is not a
        /// picture, or a picture whose name lacks the chart prefix, returns false with no side
        /// effect. The prefix test uses StartsWith, so numbered chart names also match.
        /// </summary>
        public bool IsRAMPChartSelected(IntPtr wParam, IntPtr lParam)
        {
            object retval = ExcelUtility.ApplicationInvoke<object>(Application, "Selection");

            Excel.Picture pic = retval as Excel.Picture;
            if (pic != null)
            {
                string pictureName = null;
                retval = ExcelUtility.PictureInvoke<object>(pic, "Name");
                if (retval != null)
                {
                    pictureName = retval.ToString();
                    if (pictureName.StartsWith(RiskAMPTools.DEFAULT_CHART_NAME))
                    {
                        g_editCurrentFlag = true;
                        m_timer.Interval = RiskAMPTools.SHORT_TIMER_INTERVAL;
                        return true;
                    }
                }
            }

            return false;
        }

        // Callback function when a 2003 mouse button is released (handles shape Normalize when in-cell is still selected)
        public void Normalize2003Click(int dwExtraInfo)
        {
            // Sends a mouse up (flag 4) with the cached dwExtraInfo.
            mouse_event(4, 0, 0, 0, new UIntPtr((uint)dwExtraInfo));
            // Force the cell back into an edit state
            Application.SendKeys("{ESC}", true);
        }

        /// <summary>
        /// Runs for each mouse message on this thread. Negative codes go straight to the next hook,
        /// as the hook contract requires. A right-button press only arms the check step and caches
        /// the extra info; a right-button release over a selected chart arms the normalize step and
        /// returns 1, so Excel never receives that release. Everything else passes on unchanged.
        /// </summary>
        public static int MouseHookProc2003(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // lParam is unpacked before the code is checked; only its extra-info field is used
            // below.
            MouseHookStruct MyMouseHookStruct = (MouseHookStruct)Marshal.PtrToStructure(lParam, typeof(MouseHookStruct));
            if (nCode < 0)
            {
                return CallNextHookEx(hHook, nCode, wParam, lParam);
            }
            else
            {
                // Right mouse button down event
                if ((int)wParam == 0x204)
                {
                    Globals.ToolsInstance.g_checkCurrentFlag = true;
                    Globals.ToolsInstance.m_timer.Interval = RiskAMPTools.SHORT_TIMER_INTERVAL;
                    // Cached so the tick's synthesized mouse-up carries the same extra info as
                    // this press.
                    Globals.ToolsInstance.dwCachedInfo = MyMouseHookStruct.dwExtraInfo;
                    return CallNextHookEx(hHook, nCode, wParam, lParam);
                }
                // Right mouse button up event
                else if ((int)wParam == 0x205)
                {
                    if (Globals.ToolsInstance.IsRAMPChartSelected(wParam, lParam))
                    {
                        Globals.ToolsInstance.g_normalizeCurrentFlag = true;
                        Globals.ToolsInstance.m_timer.Interval = RiskAMPTools.SHORT_TIMER_INTERVAL;
                        Globals.ToolsInstance.dwCachedInfo = MyMouseHookStruct.dwExtraInfo;
                        // Eat the mouse up
                        return 1;
                    }
                }
            }

            return CallNextHookEx(hHook, nCode, wParam, lParam);
        }

        /// <summary>
        /// Handles only the right-button release. When a chart is selected it synthesizes a
        /// mouse-up at once, swallows the real release, and leaves showing the popup to the tick
        /// through the edit flag that IsRAMPChartSelected set.
        /// </summary>
        public static int MouseHookProc2007(int nCode, IntPtr wParam, IntPtr lParam)
        {
            MouseHookStruct MyMouseHookStruct = (MouseHookStruct)Marshal.PtrToStructure(lParam, typeof(MouseHookStruct));
            if (nCode < 0)
            {
                return CallNextHookEx(hHook, nCode, wParam, lParam);
            }
            else
            {
                if ((int)wParam == 0x205)
                {
                    if (Globals.ToolsInstance.IsRAMPChartSelected(wParam, lParam))
                    {
                        // Simulate mouse up to clear mouse down for Ribbon formatting
                        mouse_event(4, 0, 0, 0, new UIntPtr((uint)MyMouseHookStruct.dwExtraInfo));
                        return 1;
                    }
                }
            }

            return CallNextHookEx(hHook, nCode, wParam, lParam);
        }

        /// <summary>
        /// Thin wrapper around the chart mutex. Callers put the work between lock and unlock in
        /// try/finally so an exception cannot leave it held; unlocking from a thread that does not
        /// own the mutex throws.
        /// </summary>
        public void LockChartUpdates(bool fLock)
        {
            if (fLock)
            {
                m_mutChartLock.WaitOne();
            }
            else
            {
                m_mutChartLock.ReleaseMutex();
            }
        }

        // Event Handler for m_timer's .Tick event

        private void m_timer_Tick(object sender, EventArgs e)
        {
            // Stopped for the whole handler so a slow redraw, a synthesized event or a popup
            // running its own message loop cannot start a nested tick; it restarts at the end with
            // whatever Interval the chosen branch left.
            m_timer.Stop();

            // One branch runs per tick, in the priority order normalize, check, edit, refresh.
            // After a right-click on a chart under MouseHookProc2003, both the check and normalize
            // flags are set: the first tick normalizes and sets edit, the next runs the check
            // step, which restores the one-second interval, and the tick after that shows the
            // popup.
            if (g_normalizeCurrentFlag)
            {
                // Reset flags
                g_normalizeCurrentFlag = false;
                // Setting edit here makes a later tick show the popup after the synthesized
                // release and escape key have been processed.
                g_editCurrentFlag = true;
                // Finish the click whose mouse up the hook swallowed, with the cached extra info,
                // and send the escape key to ensure target cell is in edit mode
                Normalize2003Click(dwCachedInfo);
            }
            else if (g_checkCurrentFlag)
            {
                // Reset flags
                g_checkCurrentFlag = false;
                m_timer.Interval = RiskAMPTools.DEFAULT_TIMER_INTERVAL;
                // A mouse-up is synthesized only when the selection is still a chart picture, so a
                // right-click on cells gets no extra event.
                object retval = ExcelUtility.ApplicationInvoke<object>(Application, "Selection");
                Excel.Picture pic = retval as Excel.Picture;
                if (pic != null)
                {
                    retval = ExcelUtility.PictureInvoke<object>(pic, "Name");
                    if (retval != null)
                    {
                        if (retval.ToString().StartsWith(RiskAMPTools.DEFAULT_CHART_NAME))
                        {
                            // Simulate mouse up to clear mouse down
                            mouse_event(4, 0, 0, 0, new UIntPtr((uint)dwCachedInfo));
                        }
                    }
                }
            }
            else if (g_editCurrentFlag)
            {
                // Both popup coordinates are left out, so the popup opens at the mouse position.
                m_timer.Interval = RiskAMPTools.DEFAULT_TIMER_INTERVAL;
                m_activeChartsMenu.ShowPopup(missing, missing);
                g_editCurrentFlag = false;
            }
            else
            {
                // The regular path: redraw resized charts on the active sheet while holding the
                // chart lock that the simulation commands also take.
                m_mutChartLock.WaitOne();
                RefreshActiveCharts();
                m_mutChartLock.ReleaseMutex();
            }

            // Restart the timer
            m_timer.Start();
        }

        /// <summary>
        /// Tools submenu handlers; each opens or refreshes its form.
        /// </summary>
        private void m_menuCorrelation_Click(Microsoft.Office.Core._CommandBarButton Ctrl, ref bool CancelDefault)
        {
            Correlation();
        }

        private void m_menuQuickView_Click(Microsoft.Office.Core._CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.QuickView();
        }

        private void m_menuInsertDistribution_Click(Microsoft.Office.Core._CommandBarButton Ctrl, ref bool CancelDefault)
        {
            InsertRandomDistribution2();
        }

        /// <summary>
        /// Returns the number an address or expression evaluates to, as current-culture text, or
        /// the default as text. Evaluate handles references, names and expressions alike; a range
        /// result contributes its Value2. If evaluation or conversion throws, the address text
        /// itself goes on to validation. Examples: a cell holding 5 gives "5", "1+2" gives "3", and
        /// text that is not numeric ends as the default.
        /// </summary>
        public string resolveReferenceOrValueDouble2(string address, object defaultValue)
        {
            string retval = string.Format("{0}", defaultValue);
            bool fValidate = true;

            try
            {
                // If the line below fails, it's not a range but we don't need to do anything special with it - just use the address provided
                object rngVal = Application.Evaluate(address);
                double val = 0;
                System.Type rt = rngVal.GetType();
                if (rt.Equals(typeof(double)))
                    val = (double)rngVal;
                else if (rt.Equals(typeof(Int32)))
                    val = System.Convert.ToDouble(rngVal);
                else if (rt.Equals(typeof(string)))
                    val = System.Convert.ToDouble(rngVal);
                else
                    val = System.Convert.ToDouble(((Excel.Range)rngVal).Value2);
                retval = val.ToString();
            }
            catch (System.Exception) // Self generated
            {
                retval = address;	// Not a reference so a value or, most likely, an expression (containing a reference or values)
            }

            // Validate float values, except for formulas which might not be resolvable here but could be at run time
            if (fValidate)
            {
                try
                {
                    double v = System.Convert.ToDouble(retval);
                    // Int32.MinValue and anything below the fixed cut-off are replaced with the
                    // default: -5 passes, -3e9 does not. Conversion here uses the same current
                    // culture as the ToString above, so a value formatted there parses back.
                    if (v == Int32.MinValue || v < -2.14682e+09)
                        retval = string.Format("{0}", defaultValue);
                }
                catch (System.Exception) // Self generated
                {
                    retval = string.Format("{0}", defaultValue);
                }
            }

            return retval;
        }

        /// <summary>
        /// Resolves only through Application.Range, unlike the Evaluate-based variant. A resolvable
        /// address yields its Value2 as text; an address Range rejects is kept as literal text. The
        /// result must parse as a double or the default is returned, so an empty cell (null Value2,
        /// whose ToString throws and is ignored) and a multi-cell range (whose array ToString gives
        /// a type name) both end as the default.
        /// </summary>
        public string resolveReferenceOrValueDouble(string address, object defaultValue)
        {
            string retval = string.Format("{0}", defaultValue);

            // Default check to validate resolved range values
            Excel.Range rng = null;
            bool fValidate = true;

            try
            {
                rng = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", address);
            }
            catch (System.Exception) // Self generated
            {
                retval = string.Format("{0}", address);	// Not a reference so a value or, most likely, an expression (containing a reference or values)
                rng = null;
            }

            if (rng != null)
            {
                try
                {
                    retval = rng.Value2.ToString();
                }
                catch { }
            }

            if (fValidate)
            {
                try
                {
                    System.Convert.ToDouble(retval);
                }
                catch (System.Exception) // Self generated
                {
                    retval = string.Format("{0}", defaultValue);
                }
            }

            return retval;
        }

        // Callback to update the insert range
        public void UpdateInsertRange(string range)
        {
            try
            {
                // Unresolvable text keeps the previous insert range rather than clearing it.
                Excel.Range newRange = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", range);
                if (newRange != null)
                    m_insertRange = newRange;
            }
            catch (System.Exception) // Self generated
            {
            }
        }

        /// <summary>
        /// Rewrites the alternative text of the shape with the given ID, searching the shapes of
        /// every worksheet, then redraws all charts. Replace is a plain text substitution, so every
        /// occurrence of originalRef in that text changes. A COM exception ends the search, but the
        /// redraw and the unlock still run.
        /// </summary>
        public void UpdateReference(int shapeID, string originalRef, string newRef)
        {
            int count = 0;

            LockChartUpdates(true);
            try
            {
                foreach (object obj in Application.Sheets)
                {
                    Excel.Worksheet sheet = obj as Excel.Worksheet;
                    if (sheet != null)
                    {
                        foreach (Excel.Shape chart in sheet.Shapes)
                        {
                            count++;
                            if (chart.ID == shapeID)
                            {
                                if (chart.AlternativeText != null)
                                {
                                    string alt = chart.AlternativeText;
                                    alt = alt.Replace(originalRef, newRef);
                                    chart.AlternativeText = alt;
                                }
                            }
                        }
                    }
                }

            }
            catch (System.Exception) //Actually system
            {
                // Skip the chart if we hit this - we need to properly wrap the COM calls with the Utility functions
            }
            // The redraw runs under the lock taken above, and the finally releases it even if the
            // redraw throws.
            try { UpdateActiveCharts(); }
            finally { LockChartUpdates(false); }
        }

        // Callback to insert the desired equation as a formula
        public void InsertFormula(string formula)
        {
            // Does nothing until InsertRandomDistribution2 or UpdateInsertRange has captured a
            // target range.
            if (m_insertRange != null)
            {
                // When the thread culture uses a comma but Excel uses a period, "=F(1,5;2)"
                // becomes "=F(1.5;2)" and then "=F(1.5,2)". Commas must become periods before
                // semicolons become commas, or the new commas would turn into periods as well.
                if (cultureDecimalSeparator.Equals(",") && Application.DecimalSeparator.Equals("."))
                {
                    formula = formula.Replace(',', '.');
                    formula = formula.Replace(';', ',');
                }
                // Range.Formula takes Excel's English formula syntax, which is why separators are
                // normalized above before the text is written.
                ExcelUtility.RangeInvoke<object>(m_insertRange, "Formula", true, formula);
                // The range's own sheet is selected first because a range can be selected only on
                // the active sheet.
                Excel._Worksheet sheet = m_insertRange.Worksheet as Excel._Worksheet;
                if (sheet != null)
                {
                    ExcelUtility._SheetInvoke<object>(sheet, "Select");
                }

                ExcelUtility.RangeInvoke<object>(m_insertRange, "Select");
            }
        }

        /// <summary>
        /// Refreshes the quick-view form from the cell it names. The resolved range is cached by
        /// address and sheet name and resolved again only when either changes. Values, mean and
        /// standard deviation come from add-in macros; the form then gets a table and histogram, or
        /// a message saying why there is no data. The form's DrawQuickView runs at the end on every
        /// path, including after an error, with null data when none loaded.
        /// </summary>
        public void UpdateQuickView()
        {
            object retval;
            double[] data = null;

            try
            {
                if (m_quickViewAddr == null || !m_quickViewAddr.Equals(m_quickView.Address) || m_quickViewSheetName == null || !m_quickViewSheetName.Equals(m_quickView.SheetName))
                {
                    m_quickViewAddr = m_quickView.Address;
                    m_quickViewSheetName = m_quickView.SheetName;
                    m_rngQuickView = null;
                    try
                    {
                        // A failed lookup leaves the cached range null, which selects the prompt
                        // below; the address is still cached, so the same text is not looked up
                        // again until it changes.
                        m_rngQuickView = m_quickView.TargetRange;
                    }
                    catch (System.Exception) { }
                }

                if (m_rngQuickView != null)
                {
                    // Flags are reloaded from the form each call, then the percentage bit follows
                    // the cell's number format: with form flags 3, a "0.0%" format gives 131 and a
                    // "0.00" format gives 3.
                    m_iQuickViewFlags = m_quickView.Flags;
                    // Doesn't need a null/empty check because ConnectRange() checks it is has references
                    string fmt = "";
                    object o = ExcelUtility.RangeInvoke<object>(m_rngQuickView, "NumberFormat");
                    if (o != null)
                    {
                        fmt = o.ToString();
                        if (fmt.IndexOf('%') >= 0)
                        {
                            m_iQuickViewFlags |= FLAG_PERCENTAGE;
                        }
                        else
                        {
                            m_iQuickViewFlags = m_iQuickViewFlags & ~FLAG_PERCENTAGE;
                        }
                    }

                    // The loop below reads the result as 1-based rows of a single column, hence
                    // GetValue(i + 1, 1); a result that is not an array means no values were
                    // stored for the cell.
                    retval = Application.Run("SimulationValuesArray", m_rngQuickView, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing,
                                                missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
                    if (retval.GetType().IsArray)
                    {
                        try
                        {
                            System.Array array = (System.Array)retval;
                            data = new double[array.Length];

                            double min = 0, max = 0;
                            double val;
                            for (int i = 0; i < array.Length; i++)
                            {
                                val = data[i] = Convert.ToDouble(array.GetValue(i + 1, 1));

                                // Minimum and maximum start from the first value, so an
                                // all-negative series such as -3, -1, -2 gives -3 and -1.
                                if (i == 0 || val < min) min = val;
                                if (i == 0 || val > max) max = val;
                            }

                            double mean, std;
                            mean = std = 0;
                            retval = Application.Run("SimulationMean", m_rngQuickView, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing,
                                                    missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
                            // Mean and standard deviation stay 0 when the macro returns anything
                            // but a double.
                            if (retval.GetType().Equals(typeof(double)))
                                mean = (double)retval;

                            retval = Application.Run("SimulationStandardDeviation", m_rngQuickView, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing,
                                                    missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
                            if (retval.GetType().Equals(typeof(double)))
                                std = (double)retval;

                            m_quickView.Message = "This chart shows data from the last simulation.  Click the link above to run another simulation and update the chart.\n\n";
                            m_quickView.ShowTableData(m_quickView.Address, mean, std, min, max, data.Length, fmt);
                        }
                        catch
                        {
                            // Any conversion or macro failure in the block lands here; data is
                            // cleared so the histogram is drawn empty.
                            data = null;
                            m_quickView.Message = "This cell has invalid data.  It may contain an error.  Please check the cell formula and try again.\n\nIf you have corrected the error, click the link above to run a simulation and collect data.";
                            m_quickView.HideTableData();
                        }
                    }
                    else
                    {
                        m_quickView.Message = "There is no data available for this cell (because it is not used as a reference cell in the spreadsheet, or because you have not run a simulation).  \n\nClick the link above to run a simulation and collect temporary data.";
                        m_quickView.HideTableData();
                    }
                }
                else
                {
                    m_quickView.Message = "Select a cell to draw a histogram.";
                    m_quickView.HideTableData();
                }

            }
            catch (System.Exception ex) // Self generated Exception
            {
                MessageBox.Show(String.Format("{0}\r\n\r\n{1}", ex.Message, ex.StackTrace), "e14.4");
            }

            m_quickView.DrawQuickView(data, m_iQuickViewFlags);
        }

        /// <summary>
        /// Strips a prefix naming the given sheet, plain or quoted, so chart labels show just the
        /// cell part: on sheet Data, "Data!A1" and "'Data'!A1" both become "A1", while "Other!A1"
        /// stays as it is. The offsets skip the name plus one character for "!" or three for the
        /// quotes and "!".
        /// </summary>
        private void TranslateLocalName(ref string address, Excel.Worksheet sheet)
        {
            int iNameLength = sheet.Name.Length;
            if (address.StartsWith(sheet.Name + "!"))
                address = address.Substring(iNameLength + 1);
            else if (address.StartsWith("'" + sheet.Name + "'!"))
                address = address.Substring(iNameLength + 3);
        }

        /// <summary>
        /// Opens the properties dialog over the selected chart and, if it is accepted, replaces the
        /// chart's picture with a freshly rendered one. The selection must be a picture whose name
        /// starts with the chart prefix; anything else returns at once. An unresolvable reference
        /// opens the update-reference dialog instead of the properties. The chart control's
        /// empty-chart message is swapped for the call and restored in finally on every exit.
        /// </summary>
        public void EditActiveChart()
        {
            object retval = ExcelUtility.ApplicationInvoke<object>(Application, "Selection");
            Excel.Picture pic = retval as Excel.Picture;
            if (pic == null)
            {
                return;
            }

            // Tracks whether screen updating was switched off, so the catch turns it back on only
            // in that case.
            bool fScreenUpdate = false;

            string pictureName = null;
            retval = ExcelUtility.PictureInvoke<object>(pic, "Name");
            if (retval == null)
            {
                return;
            }

            pictureName = retval.ToString();
            if (!pictureName.StartsWith(RiskAMPTools.DEFAULT_CHART_NAME))
            {
                return;
            }

            Excel.Window wndActive = Application.ActiveWindow;

            string sEmptyMessage = m_chartManager.Chart.EmptyMessage;
            // Only the second assignment takes effect. The saved message is restored at the end,
            // on normal, early and exception exits.
            m_chartManager.Chart.EmptyMessage = "Missing or invalid data\nHave you run a simulation?";
            m_chartManager.Chart.EmptyMessage = "Missing or invalid data\nRun a simulation to collect data";

            try
            {
                // Find the RiskAMP Chart image

                Excel.Shape rampChart = null;
                // Check the picture name to get the reference
                // The Shape is looked up by name because Selection gives a Picture, and the alt
                // text, ID and z-order are read from the Shape.
                foreach (Excel.Shape s in ((Excel.Worksheet)Application.ActiveSheet).Shapes)
                {
                    if (s.Name.Equals(pictureName))
                    {
                        rampChart = s;
                        break;
                    }
                }

                // It's a chart so process the alternative text data
                if (rampChart != null && rampChart.AlternativeText != null && rampChart.Name != null && rampChart.Name.StartsWith(RiskAMPTools.DEFAULT_CHART_NAME))
                {
                    // Position and size in points, plus the z-order position, are saved before
                    // deletion because the replacement is pasted as a new shape that has none of
                    // them.
                    float[] OldRect = new float[4];

                    Excel.Worksheet sheet = (Excel.Worksheet)Application.ActiveSheet;
                    string name = rampChart.Name;
                    string alt = rampChart.AlternativeText;
                    OldRect[0] = rampChart.Left;
                    OldRect[1] = rampChart.Top;
                    OldRect[2] = rampChart.Width;
                    OldRect[3] = rampChart.Height;
                    int iZ = rampChart.ZOrderPosition;
                    // Example: "QuickView\r\nSheet1!A1\r\nopts\r\n\r\n..." splits on line feeds
                    // into "QuickView\r", "Sheet1!A1\r", "opts\r", "\r" and the fixed message,
                    // which is why type and references are trimmed before use.
                    string[] options = rampChart.AlternativeText.Split('\n');

                    //options[0] - QuickView or Correlation
                    //options[1] - range for QuickView or range 1 for Correlation
                    //options[2] - range 2 for Correlation or chart options for QuickView
                    //options[3] - chart options for Correlation
                    if (options.Length > 2)
                    {
                        options[0] = options[0].Trim();
                        bool fUsingDialog = false;

                        // Lower-casing first means "QuickView" and "quickview" both match.
                        if (options[0].ToLower().Equals("quickview"))
                        {
                            options[1] = options[1].Trim();
                            Excel.Range rng1 = null;
                            try
                            {
                                rng1 = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", options[1]);
                            }
                            catch
                            {
                                // The stored reference no longer resolves, so the user is asked
                                // for a replacement; returning here still restores the empty
                                // message in finally.
                                UpdateReference(rampChart.ID, options[1]);
                                return;
                            }

                            if (fUsingDialog == false)
                            {
                                // The range was resolved from the full address above; only the
                                // label drawn on the chart loses the local sheet prefix.
                                TranslateLocalName(ref options[1], sheet);
                                DrawQuickView(m_chartManager.Chart, OldRect[2], OldRect[3], options[1], rng1, options[2]);
                                // The dialog is the chart's pixel size plus 4 and is placed 3
                                // pixels up and left of the converted corner: a 300 by 150 point
                                // chart at 0.75 points per pixel gives a 404 by 204 dialog.
                                m_chartManager.Width = (int)(OldRect[2] / dPointsPerPixel) + 4;
                                m_chartManager.Height = (int)(OldRect[3] / dPointsPerPixel) + 4;
                                // RunProperties returns true when the user accepts; only then is
                                // the picture replaced.
                                if (m_chartManager.RunProperties(Application, wndActive.PointsToScreenPixelsY((int)(OldRect[1] / dPointsPerPixel)) - 3, wndActive.PointsToScreenPixelsX((int)(OldRect[0] / dPointsPerPixel)) - 3) == true)
                                {
                                    m_chartManager.Chart.CopyImageToClipboard();
                                    string strNewAlt = m_chartManager.Chart.ChartProperties;
                                    // The old options text is swapped for the dialog's new
                                    // options, leaving type and references in place.
                                    alt = alt.Replace(options[2], strNewAlt);
                                    fScreenUpdate = true;

                                    // pause screen updating
                                    ExcelUtility.ApplicationInvoke<object>(Application, "ScreenUpdating", true, false);

                                    // The old picture goes first; PasteShape then finds the new
                                    // one as the only shape whose ID was absent before the paste.
                                    rampChart.Delete();

                                    rampChart = PasteShape((Excel.Worksheet)Application.ActiveSheet);
                                    if (rampChart != null)
                                    {
                                        rampChart.Name = name;
                                        rampChart.AlternativeText = alt; // Put the updated information back 
                                        rampChart.Left = OldRect[0];
                                        rampChart.Top = OldRect[1];
                                        rampChart.Width = OldRect[2];
                                        rampChart.Height = OldRect[3];
                                        // A pasted shape lands on top, so it is sent backward
                                        // until its position equals the saved one: with five
                                        // shapes and a saved position of 2, three steps are taken.
                                        // The second loop covers a saved position above the
                                        // current one.
                                        while (rampChart.ZOrderPosition > iZ)
                                        {
                                            rampChart.ZOrder(Microsoft.Office.Core.MsoZOrderCmd.msoSendBackward);
                                        }
                                        while (rampChart.ZOrderPosition < iZ)
                                        {
                                            rampChart.ZOrder(Microsoft.Office.Core.MsoZOrderCmd.msoBringForward);
                                        }
                                    }
                                }
                            }

                            // Restart screen updating
                            ExcelUtility.ApplicationInvoke<object>(Application, "ScreenUpdating", true, true);

                            fScreenUpdate = false;
                            m_chartManager.Hide();
                        }
                        else if (options.Length > 2 && options[0].ToLower().Equals("correlation"))
                        {
                            options[1] = options[1].Trim();
                            options[2] = options[2].Trim();
                            Excel.Range rng1;
                            Excel.Range rng2;
                            rng1 = rng2 = null;

                            try
                            {
                                rng1 = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", options[1]);
                            }
                            catch
                            {
                                UpdateReference(rampChart.ID, options[1]);
                                return;
                            }

                            try
                            {
                                rng2 = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", options[2]);
                            }
                            catch
                            {
                                UpdateReference(rampChart.ID, options[2]);
                                return;
                            }

                            if (fUsingDialog == false)
                            {
                                // Both labels lose the local sheet prefix while the ranges keep
                                // their full resolution.
                                TranslateLocalName(ref options[1], sheet);
                                TranslateLocalName(ref options[2], sheet);
                                DrawCorrelation(m_chartManager.Chart, OldRect[2], OldRect[3], options[1], options[2], rng1, rng2, options[3]);
                                m_chartManager.Width = (int)(OldRect[2] / dPointsPerPixel) + 4;
                                m_chartManager.Height = (int)(OldRect[3] / dPointsPerPixel) + 4;
                                if (m_chartManager.RunProperties(Application, wndActive.PointsToScreenPixelsY((int)(OldRect[1] / dPointsPerPixel)) - 3, wndActive.PointsToScreenPixelsX((int)(OldRect[0] / dPointsPerPixel)) - 3) == true)
                                {
                                    m_chartManager.Chart.CopyImageToClipboard();
                                    string strNewAlt = m_chartManager.Chart.ChartProperties;
                                    alt = alt.Replace(options[3], strNewAlt);
                                    fScreenUpdate = true;

                                    // pause screen updating
                                    ExcelUtility.ApplicationInvoke<object>(Application, "ScreenUpdating", true, false);

                                    rampChart.Delete();

                                    rampChart = PasteShape((Excel.Worksheet)Application.ActiveSheet);
                                    if (rampChart != null)
                                    {
                                        rampChart.Name = name;
                                        rampChart.AlternativeText = alt; // Put the updated information back 
                                        rampChart.Left = OldRect[0];
                                        rampChart.Top = OldRect[1];
                                        rampChart.Width = OldRect[2];
                                        rampChart.Height = OldRect[3];
                                        while (rampChart.ZOrderPosition > iZ)
                                        {
                                            rampChart.ZOrder(Microsoft.Office.Core.MsoZOrderCmd.msoSendBackward);
                                        }
                                        while (rampChart.ZOrderPosition < iZ)
                                        {
                                            rampChart.ZOrder(Microsoft.Office.Core.MsoZOrderCmd.msoBringForward);
                                        }
                                    }
                                }
                            }

                            // Restart screen updating
                            ExcelUtility.ApplicationInvoke<object>(Application, "ScreenUpdating", true, true);

                            fScreenUpdate = false;
                            m_chartManager.Hide();
                        }
                    }
                }

            }
            catch (System.Exception) // Actually system
            {
                // Screen updating is off only if the failure came after the pause; it is turned
                // back on before finally restores the empty message.
                if (fScreenUpdate)
                {
                    try
                    {
                        // Restart screen updating
                        ExcelUtility.ApplicationInvoke<object>(Application, "ScreenUpdating", true, true);
                    }
                    catch { }
                    fScreenUpdate = false;
                }
            }
            finally
            {
                m_chartManager.Chart.EmptyMessage = sEmptyMessage;
            }
        }

        // Called by update check timer, also uses the chart manager
        private void RefreshActiveCharts()
        {
            // Called from the tick. Redraws charts on the active sheet whose size changed since
            // the previous pass; a chart ID missing from m_chartList is only recorded, so a chart
            // is not redrawn on the pass that first sees it. Screen updating is switched off just
            // before the first deletion and restored to its original state at the end.
            int i;

            bool fOriginalScreenUpdate = true;
            object o;

            // Refresh all active charts on the active worksheet

            try
            {
                // If reading the current state fails, the original is taken to be on.
                o = ExcelUtility.ApplicationInvoke<object>(Application, "ScreenUpdating");
                fOriginalScreenUpdate = System.Convert.ToBoolean(o);
            }
            catch (System.Exception ex) // Actually system
            {
                MessageBox.Show(ex.Message, "E1x");
            }

            bool fScreenUpdate = false;
            List<Excel.Shape> charts = new List<Excel.Shape>();
            Dictionary<int, FloatSize> newChartList = new Dictionary<int, FloatSize>();

            try
            {
                Excel.Worksheet oldSheet = (Excel.Worksheet)Application.ActiveSheet;
                foreach (Excel.Shape s in oldSheet.Shapes)
                {
                    string n = s.Name.ToString();
                    if (n != null && n.StartsWith(RiskAMPTools.DEFAULT_CHART_NAME))
                    {
                        int id = s.ID;
                        charts.Add(s);
                    }
                }

                // Iterate in the natural order so the Z order is maintained.
                for (i = 0; i < charts.Count; i++)
                {
                    Excel.Shape chart = charts[i];
                    FloatSize size = new FloatSize(chart.Width, chart.Height);
                    // Refresh ID count detects new charts and the chart list includes the width/height
                    // Only refresh an image when the handle is recreated or it's size/height is changed
                    if (m_chartList.ContainsKey(chart.ID) && !m_chartList[chart.ID].Equals(size) && chart.AlternativeText != null)
                    {
                        float[] OldRect = new float[4];
                        string name = chart.Name;
                        string alt = chart.AlternativeText;
                        OldRect[0] = chart.Left;
                        OldRect[1] = chart.Top;
                        OldRect[2] = chart.Width;
                        OldRect[3] = chart.Height;
                        int iZ = chart.ZOrderPosition;

                        string[] options = alt.Split('\n');
                        //options[0] - QuickView or Correlation
                        //options[1] - range for QuickView or range 1 for Correlation
                        //options[2] - range 2 for Correlation or chart options for QuickView
                        //options[3] - chart options for Correlation
                        if (options.Length > 2)
                        {
                            options[0] = options[0].Trim();
                            if (options[0].ToLower().Equals("quickview"))
                            {
                                options[1] = options[1].Trim();
                                Excel.Range rng1 = null;
                                try
                                {
                                    // An unresolvable reference leaves rng1 null, and
                                    // DrawQuickView then draws an empty chart naming the address.
                                    rng1 = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", options[1]);
                                }
                                catch (System.Exception) // Self generated
                                {
                                }
                                TranslateLocalName(ref options[1], oldSheet);
                                DrawQuickView(m_chartManager.Chart, OldRect[2], OldRect[3], options[1], rng1, options[2]);

                                m_chartManager.Chart.CopyImageToClipboard();

                                // Turned off once per pass, right before the first deletion, so
                                // passes that redraw nothing never touch screen updating.
                                if (!fScreenUpdate)
                                {
                                    ExcelUtility.ApplicationInvoke<object>(Application, "ScreenUpdating", true, false);
                                    fScreenUpdate = true;
                                }
                                chart.Delete();

                                chart = PasteShape((Excel.Worksheet)Application.ActiveSheet);
                                if (chart != null)
                                {
                                    chart.Name = name;
                                    chart.AlternativeText = alt;
                                    chart.Left = OldRect[0];
                                    chart.Top = OldRect[1];
                                    // Width and height are snapped down to whole pixels: 361
                                    // points at 0.75 is 481 pixels, stored as 360.75 points.
                                    chart.Width = (float)((int)(OldRect[2] / dPointsPerPixel) * dPointsPerPixel);
                                    chart.Height = (float)((int)(OldRect[3] / dPointsPerPixel) * dPointsPerPixel);
                                    while (chart.ZOrderPosition > iZ) // Chart list maintained in natural order
                                    {
                                        chart.ZOrder(Microsoft.Office.Core.MsoZOrderCmd.msoSendBackward);
                                    }
                                    while (chart.ZOrderPosition < iZ)
                                    {
                                        chart.ZOrder(Microsoft.Office.Core.MsoZOrderCmd.msoBringForward);
                                    }
                                }
                            }
                            else if (options.Length > 2 && options[0].ToLower().Equals("correlation"))
                            {
                                options[1] = options[1].Trim();
                                options[2] = options[2].Trim();
                                Excel.Range rng1 = null, rng2 = null;
                                // A failure on either reference leaves that range null, and
                                // DrawCorrelation then draws an empty chart.
                                try
                                {
                                    rng1 = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", options[1]);
                                    rng2 = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", options[2]);
                                }
                                catch { }

                                TranslateLocalName(ref options[1], oldSheet);
                                TranslateLocalName(ref options[2], oldSheet);
                                DrawCorrelation(m_chartManager.Chart, OldRect[2], OldRect[3], options[1], options[2], rng1, rng2, options[3]);

                                m_chartManager.Chart.CopyImageToClipboard();

                                if (!fScreenUpdate)
                                {
                                    ExcelUtility.ApplicationInvoke<object>(Application, "ScreenUpdating", true, false);
                                    fScreenUpdate = true;
                                }
                                chart.Delete();

                                chart = PasteShape((Excel.Worksheet)Application.ActiveSheet);
                                if (chart != null)
                                {
                                    chart.Name = name;
                                    chart.AlternativeText = alt;
                                    chart.Left = OldRect[0];
                                    chart.Top = OldRect[1];
                                    chart.Width = OldRect[2];
                                    chart.Height = OldRect[3];
                                    while (chart.ZOrderPosition > iZ)
                                    {
                                        chart.ZOrder(Microsoft.Office.Core.MsoZOrderCmd.msoSendBackward);
                                    }
                                    while (chart.ZOrderPosition < iZ)
                                    {
                                        chart.ZOrder(Microsoft.Office.Core.MsoZOrderCmd.msoBringForward);
                                    }
                                }
                            }
                        }
                    }
                    // When a picture was replaced, the ID recorded is the replacement's, paired
                    // with the size measured before the redraw.
                    newChartList.Add(chart.ID, size);
                }
            }
            catch (System.Exception)	// Actually system
            {
                // Skip the chart if we hit this - we need to properly wrap the COM calls with the Utility functions
            }
            // Replaced even after a failure, so the list always reflects the last pass.
            m_chartList = newChartList;

            if (fScreenUpdate)
            {
                // Restored only if this pass paused it.
                ExcelUtility.ApplicationInvoke<object>(Application, "ScreenUpdating", true, fOriginalScreenUpdate);
            }
        }

        /// <summary>
        /// Variant of RefreshActiveCharts that reads and sets ScreenUpdating directly and lets
        /// reference lookup failures reach the outer catch. For quick-view charts it pastes the new
        /// picture before deleting the old one and copies the old shape's autoshape type,
        /// black-and-white mode and OnAction; correlation charts are replaced as in
        /// RefreshActiveCharts.
        /// </summary>
        private void RefreshActiveCharts_TEST()
        {
            int i;

            bool fOriginalScreenUpdate = Application.ScreenUpdating;

            // Refresh all active charts on the active worksheet

            bool fScreenUpdate = false;
            List<Excel.Shape> charts = new List<Excel.Shape>();
            Dictionary<int, FloatSize> newChartList = new Dictionary<int, FloatSize>();

            try
            {
                Excel.Worksheet oldSheet = (Excel.Worksheet)Application.ActiveSheet;
                foreach (Excel.Shape s in oldSheet.Shapes)
                {
                    string n = s.Name.ToString();
                    if (n != null && n.StartsWith(RiskAMPTools.DEFAULT_CHART_NAME))
                    {
                        int id = s.ID;
                        charts.Add(s);
                    }
                }

                // Iterate in the natural order so the Z order is maintained.
                for (i = 0; i < charts.Count; i++)
                {
                    Excel.Shape chart = charts[i];
                    FloatSize size = new FloatSize(chart.Width, chart.Height);
                    // Refresh ID count detects new charts and the chart list includes the width/height
                    // Only refresh an image when the handle is recreated or it's size/height is changed
                    if (m_chartList.ContainsKey(chart.ID) && !m_chartList[chart.ID].Equals(size) && chart.AlternativeText != null)
                    {
                        float[] OldRect = new float[4];
                        string name = chart.Name;
                        string alt = chart.AlternativeText;
                        OldRect[0] = chart.Left;
                        OldRect[1] = chart.Top;
                        OldRect[2] = chart.Width;
                        OldRect[3] = chart.Height;
                        int iZ = chart.ZOrderPosition;

                        string[] options = alt.Split('\n');
                        //options[0] - QuickView or Correlation
                        //options[1] - range for QuickView or range 1 for Correlation
                        //options[2] - range 2 for Correlation or chart options for QuickView
                        //options[3] - chart options for Correlation
                        if (options.Length > 2)
                        {
                            options[0] = options[0].Trim();
                            if (options[0].ToLower().Equals("quickview"))
                            {
                                options[1] = options[1].Trim();
                                Excel.Range rng1 = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", options[1]);
                                TranslateLocalName(ref options[1], oldSheet);
                                DrawQuickView(m_chartManager.Chart, OldRect[2], OldRect[3], options[1], rng1, options[2]);

                                m_chartManager.Chart.CopyImageToClipboard();

                                if (!fScreenUpdate)
                                {
                                    Application.ScreenUpdating = false;
                                    fScreenUpdate = true;
                                }


                                // Pasting before deletion means the old shape's ID is in
                                // PasteShape's pre-paste list, so only the new picture is
                                // returned.
                                Excel.Shape picture = PasteShape((Excel.Worksheet)Application.ActiveSheet);
                                if (picture != null)
                                {
                                    picture.Name = name;
                                    picture.AlternativeText = alt;
                                    picture.Left = OldRect[0];
                                    picture.Top = OldRect[1];
                                    picture.Width = OldRect[2];
                                    picture.Height = OldRect[3];
                                    while (picture.ZOrderPosition > iZ) // Chart list maintained in natural order
                                    {
                                        picture.ZOrder(Microsoft.Office.Core.MsoZOrderCmd.msoSendBackward);
                                    }
                                    while (picture.ZOrderPosition < iZ)
                                    {
                                        picture.ZOrder(Microsoft.Office.Core.MsoZOrderCmd.msoBringForward);
                                    }

                                    // Attributes copied from the old shape while it still exists,
                                    // just before it is deleted.
                                    picture.AutoShapeType = chart.AutoShapeType;
                                    picture.BlackWhiteMode = chart.BlackWhiteMode;
                                    picture.OnAction = chart.OnAction;

                                    chart.Delete();
                                }
                            }
                            else if (options.Length > 2 && options[0].ToLower().Equals("correlation"))
                            {
                                options[1] = options[1].Trim();
                                options[2] = options[2].Trim();
                                Excel.Range rng1 = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", options[1]);
                                Excel.Range rng2 = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", options[2]);
                                TranslateLocalName(ref options[1], oldSheet);
                                TranslateLocalName(ref options[2], oldSheet);
                                DrawCorrelation(m_chartManager.Chart, OldRect[2], OldRect[3], options[1], options[2], rng1, rng2, options[3]);

                                m_chartManager.Chart.CopyImageToClipboard();

                                if (!fScreenUpdate)
                                {
                                    Application.ScreenUpdating = false;
                                    fScreenUpdate = true;
                                }

                                chart.Delete();

                                chart = PasteShape((Excel.Worksheet)Application.ActiveSheet);
                                if (chart != null)
                                {
                                    chart.Name = name;
                                    chart.AlternativeText = alt;
                                    chart.Left = OldRect[0];
                                    chart.Top = OldRect[1];
                                    chart.Width = OldRect[2];
                                    chart.Height = OldRect[3];
                                    while (chart.ZOrderPosition > iZ)
                                    {
                                        chart.ZOrder(Microsoft.Office.Core.MsoZOrderCmd.msoSendBackward);
                                    }
                                    while (chart.ZOrderPosition < iZ)
                                    {
                                        chart.ZOrder(Microsoft.Office.Core.MsoZOrderCmd.msoBringForward);
                                    }
                                }
                            }
                        }
                    }
                    newChartList.Add(chart.ID, size);
                }
            }
            catch
            {
                // Skip the chart if we hit this - we need to properly wrap the COM calls with the Utility functions
            }
            m_chartList = newChartList;

            if (fScreenUpdate)
            {
                Application.ScreenUpdating = fOriginalScreenUpdate;
            }
        }

        // Used to get the chart references before and after running a simulation to ensure all valid values are imported
        public void GetActiveChartRefs()
        {
            // Collects the cells behind every chart on every worksheet, one for a quick view and
            // two for a correlation, and registers each with the add-in's reference-cell macro so
            // a following simulation stores their values. References that do not resolve are
            // skipped.
            List<Excel.Range> tempReferences = new System.Collections.Generic.List<Excel.Range>();

            foreach (object o in Application.Sheets)
            {
                Excel.Worksheet sheet = o as Excel.Worksheet;
                if (sheet != null)
                {
                    foreach (Excel.Shape s in sheet.Shapes)
                    {
                        if (s.Name != null && s.AlternativeText != null && s.Name.StartsWith(RiskAMPTools.DEFAULT_CHART_NAME))
                        {
                            string alt = s.AlternativeText;
                            string[] options = alt.Split('\n');

                            //options[0] - QuickView or Correlation
                            //options[1] - range for QuickView or range 1 for Correlation
                            //options[2] - range 2 for Correlation or chart options for QuickView
                            //options[3] - chart options for Correlation
                            if (options.Length > 2)
                            {
                                options[0] = options[0].Trim();
                                if (options[0].ToLower().Equals("quickview"))
                                {
                                    try
                                    {
                                        Excel.Range rng1 = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", options[1].Trim());
                                        tempReferences.Add(rng1);
                                    }
                                    catch { }
                                }
                                else if (options[0].ToLower().Equals("correlation"))
                                {
                                    try
                                    {
                                        Excel.Range rng1 = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", options[1].Trim());
                                        tempReferences.Add(rng1);
                                    }
                                    catch { }

                                    try
                                    {
                                        Excel.Range rng2 = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", options[2].Trim());
                                        tempReferences.Add(rng2);
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                }
            }

            // Registration comes after the whole walk, one macro call per collected range.
            foreach (Excel.Range r in tempReferences)
            {
                RunMacro("RiskAMP_AddReferenceCell", r);
            }
        }

        public void UpdateActiveCharts()
        {
            // Redraws every chart on every worksheet regardless of size, and is called after
            // simulations and reference updates. Each worksheet is activated in turn, its
            // selection recorded and restored, and the original selection and sheet restored at
            // the end. Events are off meanwhile so the activations and selections do not reach
            // workbook event handlers, and screen updating is paused when it was on.
            bool fScreenUpdating = true;

            int i;
            bool sheetAC = false;
            bool origAC = false;

            // Refresh all active charts across all worksheets

            // Save our current state
            object origSelection = ExcelUtility.ApplicationInvoke<object>(Application, "Selection");
            object origScreenUpdating = ExcelUtility.ApplicationInvoke<object>(Application, "ScreenUpdating");
            // A null result leaves fScreenUpdating true.
            if (origScreenUpdating != null) fScreenUpdating = (bool)origScreenUpdating;
            bool origEvents = Application.EnableEvents;
            Application.EnableEvents = false;
            if (fScreenUpdating) ExcelUtility.ApplicationInvoke<object>(Application, "ScreenUpdating", true, false);

            try
            {
                Excel.Worksheet origSheet = (Excel.Worksheet)Application.ActiveSheet;

                List<Excel.Shape> charts = new List<Excel.Shape>();

                foreach (object o in Application.Sheets)
                {
                    Excel.Worksheet workSheet = o as Excel.Worksheet;
                    if (workSheet != null)
                    {
                        // Selection is read from the active sheet, so each sheet is activated
                        // before its selection is recorded.
                        ExcelUtility._SheetInvoke<object>(workSheet, "Activate");
                        object origSheetRange = ExcelUtility.ApplicationInvoke<object>(Application, "Selection");
                        foreach (Excel.Shape s in workSheet.Shapes)
                        {
                            if (s.Name != null && s.Name.StartsWith(RiskAMPTools.DEFAULT_CHART_NAME))
                            {
                                charts.Add(s);
                            }
                        }

                        // Iterate in the natural order so the Z order is maintained.
                        for (i = 0; i < charts.Count; i++)
                        {
                            Excel.Shape chart = charts[i];
                            if (chart.AlternativeText != null)
                            {
                                float[] OldRect = new float[4];
                                string name = chart.Name;
                                string alt = chart.AlternativeText;
                                OldRect[0] = chart.Left;
                                OldRect[1] = chart.Top;
                                OldRect[2] = chart.Width;
                                OldRect[3] = chart.Height;
                                int iZ = chart.ZOrderPosition;

                                string[] options = alt.Split('\n');
                                //options[0] - QuickView or Correlation
                                //options[1] - range for QuickView or range 1 for Correlation
                                //options[2] - range 2 for Correlation or chart options for QuickView
                                //options[3] - chart options for Correlation
                                if (options.Length > 2)
                                {
                                    options[0] = options[0].Trim();
                                    if (options[0].ToLower().Equals("quickview"))
                                    {
                                        options[1] = options[1].Trim();
                                        Excel.Range rng1 = null;
                                        try
                                        {
                                            rng1 = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", options[1]);
                                        }
                                        catch { }
                                        TranslateLocalName(ref options[1], workSheet);
                                        DrawQuickView(m_chartManager.Chart, OldRect[2], OldRect[3], options[1], rng1, options[2]);

                                        m_chartManager.Chart.CopyImageToClipboard();
                                        chart.Delete();

                                        chart = PasteShape(workSheet);
                                        if (chart != null)
                                        {
                                            chart.Name = name;
                                            chart.AlternativeText = alt;
                                            chart.Left = OldRect[0];
                                            chart.Top = OldRect[1];
                                            chart.Width = OldRect[2];
                                            chart.Height = OldRect[3];
                                            while (chart.ZOrderPosition > iZ) // Chart list maintained in natural order
                                            {
                                                chart.ZOrder(Microsoft.Office.Core.MsoZOrderCmd.msoSendBackward);
                                            }
                                            while (chart.ZOrderPosition < iZ)
                                            {
                                                chart.ZOrder(Microsoft.Office.Core.MsoZOrderCmd.msoBringForward);
                                            }
                                        }
                                    }
                                    else if (options.Length > 2 && options[0].ToLower().Equals("correlation"))
                                    {
                                        options[1] = options[1].Trim();
                                        options[2] = options[2].Trim();
                                        Excel.Range rng1 = null, rng2 = null;
                                        try
                                        {
                                            rng1 = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", options[1]);
                                            rng2 = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", options[2]);
                                        }
                                        catch { }

                                        TranslateLocalName(ref options[1], workSheet);
                                        TranslateLocalName(ref options[2], workSheet);
                                        DrawCorrelation(m_chartManager.Chart, OldRect[2], OldRect[3], options[1], options[2], rng1, rng2, options[3]);

                                        m_chartManager.Chart.CopyImageToClipboard();

                                        // If the correlation chart being replaced is this sheet's
                                        // selected object, or the selection at the start, the
                                        // saved selection is cleared and then pointed at the
                                        // replacement so it can be restored.
                                        sheetAC = false;
                                        if (origSheetRange == (object)chart) { sheetAC = true; origSheetRange = null; }
                                        if (origSelection == (object)chart) { origAC = true; origSelection = null; }

                                        chart.Delete();

                                        chart = PasteShape(workSheet);
                                        if (chart != null)
                                        {
                                            chart.Name = name;
                                            chart.AlternativeText = alt;
                                            chart.Left = OldRect[0];
                                            chart.Top = OldRect[1];
                                            chart.Width = OldRect[2];
                                            chart.Height = OldRect[3];
                                            while (chart.ZOrderPosition > iZ)
                                            {
                                                chart.ZOrder(Microsoft.Office.Core.MsoZOrderCmd.msoSendBackward);
                                            }
                                            while (chart.ZOrderPosition < iZ)
                                            {
                                                chart.ZOrder(Microsoft.Office.Core.MsoZOrderCmd.msoBringForward);
                                            }
                                            if (sheetAC) { origSheetRange = chart; sheetAC = false; }
                                            if (origAC) { origSelection = chart; origAC = false; }
                                        }
                                    }
                                }
                            }
                        }
                        // Cleared per sheet so the next sheet's pass sees only its own charts.
                        charts.Clear();

                        try
                        {
                            // A saved selection that is not a range fails the cast, and the empty
                            // catch leaves that sheet's selection as the redraw left it.
                            ExcelUtility.RangeInvoke<object>((Excel.Range)origSheetRange, "Select");
                        }
                        catch { }
                    }
                }

                try
                {
                    ExcelUtility.RangeInvoke<object>((Excel.Range)origSelection, "Select");
                }
                catch { }
                // Reactivating the original sheet last returns the user to where they started.
                ExcelUtility._SheetInvoke<object>(origSheet, "Activate");
            }
            finally
            {
                // Restore our state
                if (fScreenUpdating) ExcelUtility.ApplicationInvoke<object>(Application, "ScreenUpdating", true, fScreenUpdating);

                // Restart Events if they were running before.
                if (origEvents)
                    Application.EnableEvents = origEvents;
            }
        }

        public Excel.Shape PasteShape(Excel.Worksheet sheet)
        {
            // Pastes the clipboard into the sheet and returns the pasted shape, found as the first
            // shape whose ID was not present before the paste, or null if none is new. The
            // aspect-ratio lock is cleared so callers can set Width and Height independently.
            List<int> idList = new List<int>();
            Excel.Shapes shapes = sheet.Shapes;

            foreach (Excel.Shape s in shapes)
            {
                idList.Add(s.ID);
            }
            ExcelUtility._SheetInvoke<object>(sheet, "Paste");
            shapes = sheet.Shapes;
            foreach (Excel.Shape s in shapes)
            {
                if (!idList.Contains(s.ID))
                {
                    s.LockAspectRatio = Office.MsoTriState.msoFalse;
                    return s;
                }
            }

            return null;
        }


        public void PasteActiveChart(string type, string cellRef1, string cellRef2, string args)
        {
            // Pastes the clipboard image as a new chart on the active sheet and tags it with a
            // unique name and the alternative text that redraws parse. With cellRef2 null the text
            // holds type and one reference, otherwise type and two; args, when given, follow on
            // their own line, then the fixed message.
            Excel.Worksheet mySheet = null;
            Excel.Shapes shapeList = null;

            string chartName = null;
            string chartAltText = null;

            chartName = DEFAULT_CHART_NAME;
            if (cellRef2 == null)
                chartAltText = string.Format("{0}\r\n{1}", type, cellRef1);
            else
                chartAltText = string.Format("{0}\r\n{1}\r\n{2}", type, cellRef1, cellRef2);

            if (args != null)
                chartAltText += string.Format("\r\n{0}", args);

            chartAltText += ALT_TEXT_DEFAULT_MESSAGE;

            List<string> currentChartList = new List<string>();
            // Create a new chart on the current active sheet, but first 
            // create a text property we can use to hold options etc.
            mySheet = (Excel.Worksheet)Application.ActiveSheet;

            try
            {
                shapeList = mySheet.Shapes;
                // Get the list of the chart names, so we don't put 
                // the new chart on top of the old one
                foreach (Excel.Shape cht in shapeList)
                    currentChartList.Add(cht.Name);
                // Check to see if there already is a chart with the 
                // chart name, find a new unique name
                if (currentChartList.Contains(chartName) == true)
                {
                    int iCount = 1;
                    string newChartName;
                    while (true)
                    {
                        newChartName = string.Format("{0} {1}", chartName, iCount);
                        iCount++;
                        if (currentChartList.Contains(newChartName) == false)
                            break;
                    }

                    chartName = newChartName;
                }

                ExcelUtility._SheetInvoke<object>(mySheet, "Paste");
                shapeList = mySheet.Shapes;
                // The new shape is told apart by name here, as the first whose name was absent
                // before pasting, whereas PasteShape compares IDs.
                foreach (Excel.Shape cht in shapeList)
                {
                    if (currentChartList.Contains(cht.Name) == false)
                    {
                        cht.Name = chartName;
                        cht.AlternativeText = chartAltText;
                        break;
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show(string.Format("Error: {0}", ex.Message)); }
        }

        // Used to update the live chart
        public bool DrawQuickView(RAMPChartCtl chart, double width, double height, string addr1, Excel.Range rng1, string args)
        {
            // Renders a quick-view chart into the given control at the shape's pixel size and
            // returns true only when simulation values were read. A null range draws an empty
            // chart whose message names the address; a range with no stored values draws the quick
            // view with an empty series. Example: a 240 by 180 point shape at 0.75 points per
            // pixel is drawn at 320 by 240 pixels.
            bool flag = false;

            object retVal;
            double[] actualData = new double[0];

            if (rng1 != null)
            {
                retVal = Application.Run("SimulationValuesArray", rng1, missing, missing, missing, missing, missing,
                                            missing, missing, missing, missing, missing, missing,
                                            missing, missing, missing, missing, missing, missing,
                                            missing, missing, missing, missing, missing, missing,
                                            missing, missing, missing, missing, missing);
                if (retVal.GetType().IsArray)
                {
                    System.Array array = (System.Array)retVal;
                    actualData = new double[array.Length];

                    // Rows are read 1-based from a single column, as in UpdateQuickView.
                    for (int i = 0; i < array.Length; i++)
                        actualData[i] = Convert.ToDouble(array.GetValue(i + 1, 1));

                    flag = true;
                }

                chart.Width = (int)(width / dPointsPerPixel);
                chart.Height = (int)(height / dPointsPerPixel);
                chart.ChartProperties = args;
                chart.DrawQuickView(actualData, addr1, chart.Flags);
            }
            else
            {
                chart.EmptyMessage = "Missing or invalid reference";
                if (addr1 != null && !addr1.Trim().Equals(""))
                    chart.EmptyMessage += ": " + addr1.Trim();
                chart.Width = (int)(width / dPointsPerPixel);
                chart.Height = (int)(height / dPointsPerPixel);
                chart.ChartProperties = args;
                chart.DrawEmptyChart();
            }

            return flag;
        }

        // Used to update the live chart
        public bool DrawCorrelation(RAMPChartCtl chart, double width, double height, string addr1, string addr2, Excel.Range rng1, Excel.Range rng2, string args)
        {
            // Two-series counterpart of DrawQuickView. Both ranges must resolve; the second series
            // is read only if the first returned an array, and true requires both arrays. An
            // unresolvable reference draws an empty chart whose message does not name the address.
            bool flag = false;
            object retVal;
            double[] actualData1 = new double[0];
            double[] actualData2 = new double[0];

            if (rng1 != null && rng2 != null)
            {
                retVal = Application.Run("SimulationValuesArray", rng1, missing, missing, missing, missing, missing,
                                            missing, missing, missing, missing, missing, missing,
                                            missing, missing, missing, missing, missing, missing,
                                            missing, missing, missing, missing, missing, missing,
                                            missing, missing, missing, missing, missing);
                if (retVal.GetType().IsArray)
                {
                    System.Array array = (System.Array)retVal;
                    actualData1 = new double[array.Length];

                    for (int i = 0; i < array.Length; i++)
                        actualData1[i] = Convert.ToDouble(array.GetValue(i + 1, 1));

                    retVal = Application.Run("SimulationValuesArray", rng2, missing, missing, missing, missing, missing,
                                                missing, missing, missing, missing, missing, missing,
                                                missing, missing, missing, missing, missing, missing,
                                                missing, missing, missing, missing, missing, missing,
                                                missing, missing, missing, missing, missing);
                    if (retVal.GetType().IsArray)
                    {
                        array = (System.Array)retVal;
                        actualData2 = new double[array.Length];

                        for (int i = 0; i < array.Length; i++)
                            actualData2[i] = Convert.ToDouble(array.GetValue(i + 1, 1));

                        flag = true;
                    }
                }

                chart.Width = (int)(width / dPointsPerPixel);
                chart.Height = (int)(height / dPointsPerPixel);
                chart.ChartProperties = args;
                chart.DrawCorrelation(actualData1, actualData2, addr1, addr2);
            }
            else
            {
                chart.EmptyMessage = "Missing or invalid reference";
                chart.Width = (int)(width / dPointsPerPixel);
                chart.Height = (int)(height / dPointsPerPixel);
                chart.ChartProperties = args;
                chart.DrawEmptyChart();
            }

            return flag;
        }

        public void UpdateCorrelationView()
        {
            // Refreshes the correlation form from its two addresses, caching each resolved range
            // by address and sheet exactly as UpdateQuickView does. Both series come from the
            // values macro; the form gets both arrays when they load, or a message explaining the
            // missing or invalid data.
            object retVal;
            double[] dataSeries1 = null;
            double[] dataSeries2 = null;

            if (m_correlationAddr1 == null || !m_correlationAddr1.Equals(m_correlationView.Address1) || m_correlationSheet1 == null || !m_correlationSheet1.Equals(m_correlationView.SheetName1))
            {
                m_correlationAddr1 = m_correlationView.Address1;
                m_correlationSheet1 = m_correlationView.SheetName1;
                m_rngCorrelationView1 = null;
                try
                {
                    m_rngCorrelationView1 = m_correlationView.TargetRange1;
                }
                catch (System.Exception) { }
            }

            if (m_correlationAddr2 == null || !m_correlationAddr2.Equals(m_correlationView.Address2) || m_correlationSheet2 == null || !m_correlationSheet2.Equals(m_correlationView.SheetName2))
            {
                m_correlationAddr2 = m_correlationView.Address2;
                m_correlationSheet2 = m_correlationView.SheetName2;
                m_rngCorrelationView2 = null;
                try
                {
                    m_rngCorrelationView2 = m_correlationView.TargetRange2;
                }
                catch (System.Exception) { }
            }

            if (m_rngCorrelationView1 != null && m_rngCorrelationView2 != null)
            {
                bool fShowCorrelationChart = false;
                bool fShowCorrelationChartInvalid = false;

                retVal = Application.Run("SimulationValuesArray", m_rngCorrelationView1, missing, missing, missing, missing, missing,
                                            missing, missing, missing, missing, missing, missing,
                                            missing, missing, missing, missing, missing, missing,
                                            missing, missing, missing, missing, missing, missing,
                                            missing, missing, missing, missing, missing);
                if (retVal.GetType().IsArray)
                {
                    try
                    {
                        System.Array array = (System.Array)retVal;
                        dataSeries1 = new double[array.Length];
                        for (int i = 0; i < array.Length; i++)
                            dataSeries1[i] = Convert.ToDouble(array.GetValue(i + 1, 1));
                        retVal = Application.Run("SimulationValuesArray", m_rngCorrelationView2, missing, missing, missing, missing, missing,
                                                    missing, missing, missing, missing, missing, missing,
                                                    missing, missing, missing, missing, missing, missing,
                                                    missing, missing, missing, missing, missing, missing,
                                                    missing, missing, missing, missing, missing);
                        if (retVal.GetType().IsArray)
                        {
                            array = (System.Array)retVal;
                            dataSeries2 = new double[array.Length];
                            for (int i = 0; i < array.Length; i++)
                                dataSeries2[i] = Convert.ToDouble(array.GetValue(i + 1, 1));

                            fShowCorrelationChart = true;

                            m_correlationView.Message = "This chart shows data from the last simulation.  Click the link above to run another simulation and update the chart.\n\n";
                        }
                    }
                    catch
                    {
                        fShowCorrelationChartInvalid = true;
                        fShowCorrelationChart = false;
                    }
                }

                // Invalid data clears both series, while a second result that is not an array
                // leaves the first series loaded alongside the no-data message.
                if (fShowCorrelationChartInvalid)
                {
                    dataSeries1 = null;
                    dataSeries2 = null;

                    m_correlationView.Message = "One or both cells have invalid data.  They may contain errors.  Please check the cells and try again.\n\nIf you have corrected the error, click the link above to run a simulation and collect data.";
                }
                else if (!fShowCorrelationChart)
                {
                    m_correlationView.Message = "There is no data available for one or both cells (because they are not used as a reference cell in the spreadsheet, or because you have not run a simulation).  \n\nClick the link above to run a simulation and collect temporary data.";
                }
            }
            else
            {
                m_correlationView.Message = "Select two cells to view correlation data.";
            }

            m_correlationView.DrawCorrelation(dataSeries1, dataSeries2);
        }

        /// <summary>
        /// Created on first use and kept for later calls until Shutdown disposes it.
        /// </summary>
        private UpdateReferenceDialog m_urd = null;
        public delegate void StartURD();
        public StartURD dStartURD;

        /// <summary>
        /// Shows the update-reference dialog for a chart whose reference no longer resolves. The
        /// first show passes Excel's window as owner, later shows reuse the existing form, and the
        /// dialog's start delegate then receives the shape ID and the failed reference. Any failure
        /// is reported in a message box.
        /// </summary>
        public void UpdateReference(int shapeID, string originalReference)
        {
            try
            {
                bool fFirstRun = false;
                if (m_urd == null)
                {
                    m_urd = new UpdateReferenceDialog(Application);
                    fFirstRun = true;
                }
                if (fFirstRun)
                {
                    m_urd.Show(m_wndExcel);
                }
                else
                {
                    m_urd.Show();
                }

                m_urd.delegateStartURD(shapeID, originalReference);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        public void QuickView()
        {
            // Same lazy create-and-show pattern: the form is shown owned by Excel on first use and
            // simply shown again afterwards, then its start delegate fills it.
            bool fFirstRun = false;

            if (m_quickView == null)
            {
                m_quickView = new QuickView(Application);
                fFirstRun = true;
            }

            if (fFirstRun)
            {
                m_quickView.Show(m_wndExcel);
            }
            else
            {
                m_quickView.Show();
            }

            m_quickView.delegateStartQuickViewDialog();
        }

        public void StartQuickViewChart()
        {
            // Points the quick view at the current selection and refreshes it. The address is
            // relative and in A1 style, so a selected $B$3 gives "B3"; a selection that is not a
            // range gives an empty address.
            object retval = ExcelUtility.ApplicationInvoke<object>(Application, "Selection");
            if (retval != null)
            {
                try
                {
                    Excel.Range rng = retval as Excel.Range;
                    if (rng == null)
                    {
                        m_quickView.Address = "";
                    }
                    else
                    {
                        m_quickView.Address = ExcelUtility.RangeInvoke<string>(rng, "Address", new object[] { false, false, Excel.XlReferenceStyle.xlA1 });
                    }
                }
                catch (Exception ex) { MessageBox.Show(string.Format("{0}\r\n\r\n{1}", ex.Message, ex.StackTrace), "Exception [16]"); }
            }

            UpdateQuickView();
        }

        public void Correlation()
        {
            // The first address is filled from the selection only while it is empty, so reopening
            // the form keeps an earlier choice.
            bool fFirstRun = false;

            if (m_correlationView == null)
            {
                m_correlationView = new CorrelationView(Application);
                fFirstRun = true;
            }

            if (m_correlationView.Address1 == null || m_correlationView.Address1.Equals(""))
            {
                object retval = ExcelUtility.ApplicationInvoke<object>(Application, "Selection");
                if (retval != null)
                {
                    try
                    {
                        Excel.Range rng1 = retval as Excel.Range;
                        m_correlationView.Address1 = ExcelUtility.RangeInvoke<string>(rng1, "Address", new object[] { false, false, Excel.XlReferenceStyle.xlA1 });
                    }
                    catch { }
                }
            }

            if (fFirstRun)
            {
                m_correlationView.Show(m_wndExcel);
            }
            else
            {
                m_correlationView.Show();
            }

            UpdateCorrelationView();
        }

        public void InsertRandomDistribution2()
        {
            // Captures the selection as the insert target, opens the distribution form and hands
            // it the target's relative A1 address and current formula. A selection that is not a
            // range fails the cast and shows an error box, leaving the target null so
            // InsertFormula does nothing.
            string range = "";
            string eq = null;
            bool firstRunNewInsert = false;
            m_insertRange = null;

            if (m_newInsertForm == null)
            {
                m_newInsertForm = new InsertDistribution(Application);
                firstRunNewInsert = true;
            }
            object retVal = ExcelUtility.ApplicationInvoke<object>(Application, "Selection");
            if (retVal != null)
            {
                try
                {
                    m_insertRange = (Excel.Range)retVal;
                    range = ExcelUtility.RangeInvoke<string>(m_insertRange, "Address", new object[] { false, false, Excel.XlReferenceStyle.xlA1 });
                    object f = ExcelUtility.RangeInvoke<object>(m_insertRange, "Formula");
                    if (f != null)
                        eq = f.ToString();
                }
                catch (Exception ex) { MessageBox.Show(ex.Message, "E2x"); }
            }

            if (firstRunNewInsert)
            {
                m_newInsertForm.Show(m_wndExcel);
            }
            else
            {
                m_newInsertForm.Show();
            }



            object[] o = { range, eq };
            // Control.Invoke runs the form's startup delegate on the form's own thread and waits
            // for it to finish.
            m_newInsertForm.Invoke(m_newInsertForm.delegateStartup, o);
        }

        /// <summary>
        /// Toggles the last matrix replacement. Each call writes the saved formulas into the saved
        /// range and keeps the formulas it overwrote, so undo and redo are the same swap. After an
        /// undo, Excel's Repeat item is set to redo; after a redo, the Undo item is set again and
        /// Repeat cleared. Nothing happens before MakePosDef has made a replacement.
        /// </summary>
        public void ToolsUndo()
        {
            if (undoAction == UndoAction.NONE)
                return;

            try
            {
                object newRef = null;
                if (lastPasteAddress != null && oldMatrix != null && lastPasteSheet != null)
                {
                    // The sheet is found by name and activated because the saved address carries
                    // no sheet and is resolved through Application.Range against the active sheet.
                    object sheet = Application.Worksheets[lastPasteSheet];
                    if (sheet != null)
                    {
                        Excel.Worksheet s = sheet as Excel.Worksheet;
                        if (s != null) ExcelUtility._SheetInvoke<object>(s, "Activate");
                        Excel.Range rng = ExcelUtility.ApplicationInvoke<Excel.Range>(Application, "Range", lastPasteAddress);
                        newRef = ExcelUtility.RangeInvoke<object>(rng, "Formula");
                        ExcelUtility.RangeInvoke<object>(rng, "Formula", true, oldMatrix);
                        ExcelUtility.RangeInvoke<object>(rng, "Select");
                    }
                    oldMatrix = newRef;

                    if (undoAction == UndoAction.UNDO)
                    {
                        undoAction = UndoAction.REDO;
                        ExcelUtility.ApplicationInvoke<object>(Application, "OnRepeat", "Redo matrix replacement", "RiskAMP_ToolsUndo");
                    }
                    else
                    {
                        undoAction = UndoAction.UNDO;
                        ExcelUtility.ApplicationInvoke<object>(Application, "OnUndo", "Undo matrix replacement", "RiskAMP_ToolsUndo");
                        ExcelUtility.ApplicationInvoke<object>(Application, "OnRepeat", "", "");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("{0}\r\n\r\n{1}", ex.Message, ex.StackTrace), "E19.2");
            }
        }

        /// <summary>
        /// Checks the selected correlation matrix with the add-in and, when it is not positive
        /// definite, offers the adjusted matrix the add-in proposes. The selection must be square,
        /// at least 2 by 2, and its numeric cells must not sum to zero. Accepting saves the old
        /// formulas, address and sheet for ToolsUndo, writes the new values and sets Excel's Undo
        /// item.
        /// </summary>
        public void MakePosDef()
        {
            object retval;
            object rngValue;

            retval = ExcelUtility.ApplicationInvoke<object>(Application, "Selection");

            Excel.Range selectedRng = retval as Excel.Range;

            if (selectedRng == null)
            {
                return;
            }

            retval = null;

            if (selectedRng.Rows.Count != selectedRng.Columns.Count || selectedRng.Rows.Count < 2)
            {
                MessageBox.Show("Please select a symmetrical correlation matrix (the same number of rows and columns)", "Invalid Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            double sum = 0;
            rngValue = ExcelUtility.RangeInvoke<object>(selectedRng, "Value2");
            // The loops use the array's own bounds. Blank cells come back null and text is not a
            // double, so only numeric cells add to the sum: a 2 by 2 identity sums to 2 and
            // passes, an all-blank selection sums to 0 and is rejected.
            if (rngValue.GetType().IsArray)
            {
                // Call the PD function
                System.Array array = (System.Array)rngValue;
                for (int i = array.GetLowerBound(0); i <= array.GetUpperBound(0); i++)
                {
                    for (int j = array.GetLowerBound(1); j <= array.GetUpperBound(1); j++)
                    {
                        retval = array.GetValue(i, j);
                        if (retval != null && retval.GetType().Equals(typeof(double)))
                            sum += (double)retval;
                    }
                }
            }

            if (sum == 0)
            {
                MessageBox.Show("Please select a correlation matrix that contains some non-zero values", "Invalid Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Check if PD, and offer to adjust
            retval = RunMacro("RiskAMP_MatrixIsPositiveDefinite", selectedRng);
            bool fIsPosDef = false;
            // The macro result is parsed as text, and bool.Parse ignores case; anything that does
            // not parse counts as not positive definite.
            try
            {
                fIsPosDef = bool.Parse(retval.ToString());
            }
            catch { }

            if (fIsPosDef)
            {
                MessageBox.Show("Matrix is positive-definite", "Matrix Check", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show("Matrix is NOT positive-definite", "Matrix Check", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // OK, PD false, so run adjust
                retval = RunMacro("RiskAMP_MatrixMakePositiveDefinite", selectedRng);
                if (retval.GetType().IsArray)
                {
                    Array original = (Array)ExcelUtility.RangeInvoke<object>(selectedRng, "Value2");
                    Array fixedVer = (Array)retval;
                    // Calculate the total error in the solution before replacement
                    double totalError = 0;
                    double value = 0;
                    int originalUBound0 = original.GetUpperBound(0);
                    int originalUBound1 = original.GetUpperBound(1);
                    int originalLBound0 = original.GetLowerBound(0);
                    int originalLBound1 = original.GetLowerBound(1);

                    int fixUBound0 = fixedVer.GetUpperBound(0);
                    int fixUBound1 = fixedVer.GetUpperBound(1);
                    int fixLBound0 = fixedVer.GetLowerBound(0);
                    int fixLBound1 = fixedVer.GetLowerBound(1);

                    // Size comes from the original's row count, and each index is offset by that
                    // array's own lower bounds, so arrays with different bases still line up cell
                    // for cell.
                    int matrixSize = original.GetUpperBound(0) - original.GetLowerBound(0) + 1;

                    {
                        double tmpAdj, tmpOld;
                        for (int i = 0; i < matrixSize; i++)
                        {
                            for (int j = 0; j < matrixSize; j++)
                            {
                                tmpAdj = tmpOld = 0;
                                try
                                {
                                    tmpAdj = double.Parse(fixedVer.GetValue(i + fixLBound0, j + fixLBound1).ToString());
                                    tmpOld = double.Parse(original.GetValue(i + originalLBound0, j + originalLBound1).ToString());
                                }
                                catch { tmpAdj = tmpOld = 0; }

                                value = tmpAdj - tmpOld;
                                totalError += value * value;
                            }
                        }
                    }

                    // Only Yes replaces the matrix; No and Cancel both leave it unchanged.
                    if (DialogResult.Yes == MessageBox.Show(String.Format("A solution was found.  Aggregate error is {0:0.0000%}.\n\nDo you want to replace your matrix with the adjusted matrix?",
                                                    totalError), "Matrix Check", MessageBoxButtons.YesNoCancel))
                    {
                        // Formulas rather than values are saved, so undo brings back any formulas
                        // the matrix held. The address is absolute A1 with no sheet, hence the
                        // separate sheet name.
                        oldMatrix = ExcelUtility.RangeInvoke<object>(selectedRng, "Formula");
                        lastPasteAddress = ExcelUtility.RangeInvoke<string>(selectedRng, "Address",
                                                            missing, missing, Excel.XlReferenceStyle.xlA1);
                        lastPasteSheet = selectedRng.Worksheet.Name;
                        ExcelUtility.RangeInvoke<object>(selectedRng, "Value2", true, fixedVer);
                        ExcelUtility.RangeInvoke<object>(selectedRng, "Select");
                        ExcelUtility.ApplicationInvoke<object>(Application, "OnUndo", "Undo matrix replacement", "RiskAMP_ToolsUndo");
                        ExcelUtility.ApplicationInvoke<object>(Application, "OnRepeat", "", "");
                        undoAction = UndoAction.UNDO;
                    }
                }
                else
                {
                    MessageBox.Show("A suitable correction could not be found", "Matrix Check", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        // Run a Excel Macro using Excel Parameters
        public object RunMacro(string macro)
        {
            // Runs a macro by name through Application.Run. The overloads pass up to three
            // arguments and fill the rest with Type.Missing; results and exceptions go straight
            // back to the caller.
            return RunMacro(macro, Type.Missing, Type.Missing, Type.Missing);
        }

        // Run Macro with 1 Parameter
        public object RunMacro(string macro, Object arg1)
        {
            return RunMacro(macro, arg1, Type.Missing, Type.Missing);
        }

        // Run Macro with 2 Parameters
        public object RunMacro(string macro, Object arg1, Object arg2)
        {
            return RunMacro(macro, arg1, arg2, Type.Missing);
        }

        // Run Macro with 3 Parameters
        public object RunMacro(string macro, Object arg1, Object arg2, Object arg3)
        {
            // Application.Run takes positional optional arguments after the macro name, so every
            // one not supplied is given as Type.Missing.
            return Application.Run(macro, arg1, arg2, arg3,
                                        Type.Missing, Type.Missing,
                                        Type.Missing, Type.Missing,
                                        Type.Missing, Type.Missing,
                                        Type.Missing, Type.Missing,
                                        Type.Missing, Type.Missing,
                                        Type.Missing, Type.Missing,
                                        Type.Missing, Type.Missing,
                                        Type.Missing, Type.Missing,
                                        Type.Missing, Type.Missing,
                                        Type.Missing, Type.Missing,
                                        Type.Missing, Type.Missing,
                                        Type.Missing, Type.Missing);
        }

        // Controls used everywhere
        private const string DEFAULT_CHART_NAME = "RiskAMP Chart";
        /// <summary>
        /// Forms are created on first use, reused while open, and cleaned up and disposed in
        /// Shutdown.
        /// </summary>
        private InsertDistribution m_newInsertForm = null;
        /// <summary>
        /// Target cell for InsertFormula; cleared at the start of InsertRandomDistribution2 and set
        /// from the selection or by UpdateInsertRange.
        /// </summary>
        private Excel.Range m_insertRange;

        private CorrelationView m_correlationView = null;
        private QuickView m_quickView = null;

        // Controls for the Chart Manager, used because we're not supposed to call from one thread to another
        private ChartManager m_chartManager = null;

        // Variables for the Chart Manager

        // Correlation variables
        private string m_correlationAddr1 = null, m_correlationAddr2 = null;
        /// <summary>
        /// Last address and sheet resolved for each correlation series, compared with the form's
        /// current values to decide whether to resolve again.
        /// </summary>
        private string m_correlationSheet1 = null, m_correlationSheet2 = null;

        // QuickView variables
        private Excel.Range m_rngCorrelationView1, m_rngCorrelationView2;
        /// <summary>
        /// Same caching pair for the quick view, with the resolved range below.
        /// </summary>
        private string m_quickViewAddr = null, m_quickViewSheetName = null;
        private Excel.Range m_rngQuickView;
        /// <summary>
        /// Flags last passed to the quick view's DrawQuickView, including the percentage bit.
        /// </summary>
        private int m_iQuickViewFlags = 0;

        // Excel main windows handle - used to show the dialog box as on top of Excel
        private NativeWindow m_wndExcel = null;
    }
}
