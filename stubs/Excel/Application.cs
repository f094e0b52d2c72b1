// Stand-in for Excel's object model: the Application with its workbook of sheets, the worksheet functions and
// macros that loaded add-ins register, recalculation, selection, command bars and the COM add-in list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Excel
{
    using Office = Microsoft.Office.Core;

    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }

    public delegate void AppEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);

    public interface _Application
    {
        [IndexerName("Range")]
        Range this[object Cell1, [Optional] object Cell2] { get; }
        object ActiveSheet { get; }
        Window ActiveWindow { get; }
        object Selection { get; }
        Sheets Sheets { get; }
        Sheets Worksheets { get; }
        string DecimalSeparator { get; }
        bool EnableEvents { get; set; }
        bool ScreenUpdating { get; set; }
        string Version { get; set; }
        int Hwnd { get; set; }
        Office.CommandBars CommandBars { get; }
        Office.COMAddIns COMAddIns { get; }
        object Evaluate(object Name);
        object Run([Optional] object Macro,
            [Optional] object Arg1, [Optional] object Arg2, [Optional] object Arg3, [Optional] object Arg4, [Optional] object Arg5,
            [Optional] object Arg6, [Optional] object Arg7, [Optional] object Arg8, [Optional] object Arg9, [Optional] object Arg10,
            [Optional] object Arg11, [Optional] object Arg12, [Optional] object Arg13, [Optional] object Arg14, [Optional] object Arg15,
            [Optional] object Arg16, [Optional] object Arg17, [Optional] object Arg18, [Optional] object Arg19, [Optional] object Arg20,
            [Optional] object Arg21, [Optional] object Arg22, [Optional] object Arg23, [Optional] object Arg24, [Optional] object Arg25,
            [Optional] object Arg26, [Optional] object Arg27, [Optional] object Arg28, [Optional] object Arg29, [Optional] object Arg30);
        void SendKeys(object Keys, [Optional] object Wait);
        void Calculate();
        bool RegisterXLL(string Filename);
        void OnUndo(string Text, string Procedure);
        void OnRepeat(string Text, string Procedure);
    }

    public interface Application : _Application
    {
        event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
    }

    public interface Sheets : IEnumerable
    {
        object this[object Index] { get; }
        int Count { get; }
    }

    public interface Window
    {
        int PointsToScreenPixelsX(int Points);
        int PointsToScreenPixelsY(int Points);
    }

    public class ApplicationClass : Application, _Application
    {
        internal readonly List<WorksheetClass> sheets = new List<WorksheetClass>();
        internal readonly Dictionary<string, Func<object[], object>> functions = new Dictionary<string, Func<object[], object>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Func<object[], object>> macros = new Dictionary<string, Func<object[], object>>(StringComparer.OrdinalIgnoreCase);
        internal WorksheetClass active;
        internal int lastShapeId;
        private int gen;
        private readonly SheetsClass sheetList;
        private readonly WindowClass window;

        public ApplicationClass()
        {
            sheetList = new SheetsClass(sheets);
            window = new WindowClass(this);
            EnableEvents = ScreenUpdating = true;
            // Version starts as "16.0" whichever Excel is imitated, and setting it just replaces
            // the text; real Excel reports its own installed version and does not let it be set.
            Version = "16.0";
            CommandBars = new Office.CommandBarsClass();
            COMAddIns = new Office.COMAddInsClass();
        }

        public event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;

        /// <summary>Stand-in only: appends a sheet; the first one becomes the active sheet.</summary>
        public Worksheet AddSheet(string name)
        {
            WorksheetClass s = new WorksheetClass(this, name);
            sheets.Add(s);
            if (active == null) active = s;
            return s;
        }

        /// <summary>Stand-in only: a worksheet function that formulas can call (case-insensitive name).</summary>
        public void RegisterFunction(string name, Func<object[], object> fn) { functions[name] = fn; }

        /// <summary>Stand-in only: a macro that Run calls (case-insensitive name).</summary>
        public void RegisterMacro(string name, Func<object[], object> fn) { macros[name] = fn; }

        /// <summary>Loads an add-in library and runs each public static xlAutoOpen(ApplicationClass) it has.</summary>
        public bool RegisterXLL(string Filename)
        {
            bool ran = false;
            // Unlike Excel, which loads a native XLL and calls its exported xlAutoOpen, this loads
            // a .NET assembly and invokes every public static xlAutoOpen(ApplicationClass)
            // returning void on its exported types, then recalculates. A file with no such method
            // gives false without error, and a file that cannot be loaded throws rather than
            // returning false as Excel does.
            foreach (Type t in Assembly.LoadFrom(Filename).GetExportedTypes())
            {
                MethodInfo m = t.GetMethod("xlAutoOpen", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(ApplicationClass) }, null);
                if (m == null || m.ReturnType != typeof(void)) continue;
                m.Invoke(null, new object[] { this });
                ran = true;
            }
            if (ran) Recalc();
            return ran;
        }

        [IndexerName("Range")]
        public Range this[object Cell1, [Optional] object Cell2]
        {
            get
            {
                RangeClass a = ToRange(Cell1), b = Cell2 is Missing ? a : ToRange(Cell2);
                if (a.Sheet != b.Sheet) throw XlErr.Fail();
                return new RangeClass(a.Sheet, Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2));
            }
        }

        RangeClass ToRange(object cell)
        {
            RangeClass r = cell as RangeClass ?? Formulas.ParseRange(cell as string, active);
            if (r == null) throw XlErr.Fail();
            return r;
        }

        public object ActiveSheet { get { return active; } }
        public Window ActiveWindow { get { return window; } }
        public object Selection { get { return active == null ? null : active.selection; } }
        public Sheets Sheets { get { return sheetList; } }
        public Sheets Worksheets { get { return sheetList; } }
        /// <summary>
        /// Always "." here; Excel gives the separator from its options or from the system's
        /// regional settings, which may be a comma.
        /// </summary>
        public string DecimalSeparator { get { return "."; } }
        public bool EnableEvents { get; set; }
        /// <summary>
        /// Setting ScreenUpdating only stores the flag here; in Excel, false stops the screen from
        /// redrawing until it is set back to true.
        /// </summary>
        public bool ScreenUpdating { get; set; }
        public string Version { get; set; }
        public int Hwnd { get; set; }
        public Office.CommandBars CommandBars { get; private set; }
        public Office.COMAddIns COMAddIns { get; private set; }

        /// <summary>Stand-in only: what OnUndo and OnRepeat last registered.</summary>
        public string UndoText, UndoProcedure, RepeatText, RepeatProcedure;

        public void OnUndo(string Text, string Procedure) { UndoText = Text; UndoProcedure = Procedure; }
        public void OnRepeat(string Text, string Procedure) { RepeatText = Text; RepeatProcedure = Procedure; }

        /// <summary>There is nothing here to send keys to.</summary>
        public void SendKeys(object Keys, [Optional] object Wait) { }

        /// <summary>A reference gives its Range; a number or an expression its value; anything else an error code.</summary>
        public object Evaluate(object Name)
        {
            string text = Convert.ToString(Name);
            if (text.StartsWith("=")) text = text.Substring(1);
            RangeClass r = Formulas.ParseRange(text, active);
            if (r != null) return r;
            try { return Formulas.Compile(text, active)(); }
            catch (FormatException) { return XlErr.VALUE; }
        }

        public object Run([Optional] object Macro,
            [Optional] object Arg1, [Optional] object Arg2, [Optional] object Arg3, [Optional] object Arg4, [Optional] object Arg5,
            [Optional] object Arg6, [Optional] object Arg7, [Optional] object Arg8, [Optional] object Arg9, [Optional] object Arg10,
            [Optional] object Arg11, [Optional] object Arg12, [Optional] object Arg13, [Optional] object Arg14, [Optional] object Arg15,
            [Optional] object Arg16, [Optional] object Arg17, [Optional] object Arg18, [Optional] object Arg19, [Optional] object Arg20,
            [Optional] object Arg21, [Optional] object Arg22, [Optional] object Arg23, [Optional] object Arg24, [Optional] object Arg25,
            [Optional] object Arg26, [Optional] object Arg27, [Optional] object Arg28, [Optional] object Arg29, [Optional] object Arg30)
        {
            Func<object[], object> fn;
            if (!(Macro is string) || !macros.TryGetValue((string)Macro, out fn))
                throw new COMException("Cannot run the macro '" + Macro + "'. The macro may not be available in this workbook.", unchecked((int)0x800A03EC));
            object[] args = { Arg1, Arg2, Arg3, Arg4, Arg5, Arg6, Arg7, Arg8, Arg9, Arg10,
                Arg11, Arg12, Arg13, Arg14, Arg15, Arg16, Arg17, Arg18, Arg19, Arg20,
                Arg21, Arg22, Arg23, Arg24, Arg25, Arg26, Arg27, Arg28, Arg29, Arg30 };
            return fn(Array.FindAll(args, a => !(a is Missing)));
        }

        public void Calculate() { Recalc(); }

        /// <summary>Calculates every formula cell of every sheet once, each after the cells it refers to.</summary>
        internal void Recalc()
        {
            gen++;
            foreach (WorksheetClass s in sheets)
                foreach (Cell cell in s.cells.Values)
                    Calc(cell);
        }

        internal object Calc(Cell cell)
        {
            if (cell.Fn == null || cell.Gen == gen) return cell.Value;
            if (cell.Busy) return 0.0; // a circular reference
            cell.Busy = true;
            try { cell.Value = cell.Fn(); }
            finally { cell.Busy = false; }
            cell.Gen = gen;
            return cell.Value;
        }

        internal WorksheetClass FindSheet(string name)
        {
            return sheets.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal void Activate(WorksheetClass s)
        {
            if (active == s) return;
            active = s;
            if (s.selection is Range) RaiseSelectionChange(s, (Range)s.selection);
        }

        internal void RaiseSelectionChange(WorksheetClass s, Range target)
        {
            if (EnableEvents && SheetSelectionChange != null) SheetSelectionChange(s, target);
        }
    }

    class SheetsClass : Sheets
    {
        private readonly List<WorksheetClass> sheets;
        internal SheetsClass(List<WorksheetClass> sheets) { this.sheets = sheets; }

        public object this[object Index] { get { return Office.Lookup.Find(sheets, Index, s => s.Name); } }
        public int Count { get { return sheets.Count; } }
        public IEnumerator GetEnumerator() { return sheets.ToArray().GetEnumerator(); }
    }

    /// <summary>Excel's window: points to screen pixels at 96 dpi from the main window (Hwnd) when it is a control of this process.</summary>
    class WindowClass : Window
    {
        private readonly ApplicationClass app;
        internal WindowClass(ApplicationClass app) { this.app = app; }

        Point Origin()
        {
            Control c = Control.FromHandle(new IntPtr(app.Hwnd));
            return c == null ? Point.Empty : c.PointToScreen(Point.Empty);
        }

        /// <summary>
        /// Zoom plays no part here: 72 points always give 96 pixels past the origin. Excel's result
        /// follows the window's zoom and the screen.
        /// </summary>
        public int PointsToScreenPixelsX(int Points) { return Origin().X + (int)Math.Round(Points * 96.0 / 72.0); }
        public int PointsToScreenPixelsY(int Points) { return Origin().Y + (int)Math.Round(Points * 96.0 / 72.0); }
    }
}
