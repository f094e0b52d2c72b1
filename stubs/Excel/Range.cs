// Stand-in for Excel's object model: worksheets and ranges over an in-memory workbook.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Worksheet
    {
        string Name { get; set; }
        Shapes Shapes { get; }
        void Select([Optional] object Replace);
        void Activate();
        void Paste([Optional] object Destination, [Optional] object Link);
    }

    public interface Worksheet : _Worksheet
    {
        /// <summary>Stand-in only: the cells that hold something, row by row.</summary>
        IEnumerable<Range> UsedCells();
    }

    public interface Range
    {
        [IndexerName("Address")]
        string this[[Optional] object RowAbsolute, [Optional] object ColumnAbsolute, [Optional] object ReferenceStyle, [Optional] object External, [Optional] object RelativeTo] { get; }
        object Formula { get; set; }
        object NumberFormat { get; set; }
        object Value2 { get; set; }
        object Select();
        Worksheet Worksheet { get; }
        Range Rows { get; }
        Range Columns { get; }
        int Count { get; }
    }

    /// <summary>One cell: a constant or a formula with its last value, and its number format.</summary>
    class Cell
    {
        public string Formula;
        public Func<object> Fn;
        public object Value;
        public string NumberFormat = "General";
        public int Gen;
        public bool Busy;
    }

    class WorksheetClass : Worksheet
    {
        internal readonly ApplicationClass App;
        internal readonly SortedDictionary<long, Cell> cells = new SortedDictionary<long, Cell>();
        internal readonly ShapesClass shapes;
        internal RangeClass lastRange;
        internal object selection;

        internal WorksheetClass(ApplicationClass app, string name)
        {
            App = app;
            Name = name;
            shapes = new ShapesClass(this);
            selection = lastRange = new RangeClass(this, 1, 1, 1, 1);
        }

        /// <summary>
        /// Any string is accepted as a name here, while Excel rejects a sheet name that is empty,
        /// longer than 31 characters, holds any of : \ / ? * [ ] or repeats another sheet's name.
        /// </summary>
        public string Name { get; set; }
        public Shapes Shapes { get { return shapes; } }
        public void Select([Optional] object Replace) { App.Activate(this); }
        public void Activate() { App.Activate(this); }
        /// <summary>
        /// Destination and Link are ignored: the picture always lands at the sheet's last selected
        /// cell. Excel's Paste with a Destination range pastes there instead.
        /// </summary>
        public void Paste([Optional] object Destination, [Optional] object Link) { shapes.Paste(); }

        public IEnumerable<Range> UsedCells()
        {
            return cells.Where(kv => kv.Value.Formula != null || kv.Value.Value != null)
                        .Select(kv => (Range)new RangeClass(this, (int)(kv.Key >> 15), (int)(kv.Key & 0x7FFF))).ToList();
        }

        internal Cell GetCell(int r, int c, bool create)
        {
            Cell cell;
            long key = ((long)r << 15) | (long)c;
            if (!cells.TryGetValue(key, out cell) && create) cells[key] = cell = new Cell();
            return cell;
        }

        /// <summary>A cell's value for a formula that refers to it, calculated first when it is a formula.</summary>
        internal object CalcValue(int r, int c)
        {
            Cell cell = GetCell(r, c, false);
            return cell == null ? null : App.Calc(cell);
        }
    }

    class RangeClass : Range
    {
        internal readonly WorksheetClass Sheet;
        internal readonly int R1, C1, R2, C2;
        private int kind; // what Count counts: 0 cells, 1 rows, 2 columns

        internal RangeClass(WorksheetClass sheet, int r, int c) : this(sheet, r, c, r, c) { }

        internal RangeClass(WorksheetClass sheet, int r1, int c1, int r2, int c2)
        {
            Sheet = sheet;
            R1 = Math.Min(r1, r2); R2 = Math.Max(r1, r2);
            C1 = Math.Min(c1, c2); C2 = Math.Max(c1, c2);
        }

        bool Single { get { return R1 == R2 && C1 == C2; } }

        [IndexerName("Address")]
        public string this[[Optional] object RowAbsolute, [Optional] object ColumnAbsolute, [Optional] object ReferenceStyle, [Optional] object External, [Optional] object RelativeTo]
        {
            get
            {
                // ReferenceStyle, External and RelativeTo are ignored, so the address is always
                // local and in A1 style. Excel gives R1C1 style or a workbook and sheet prefix
                // when they ask for it.
                string rowAbs = RowAbsolute is Missing || Convert.ToBoolean(RowAbsolute, CultureInfo.InvariantCulture) ? "$" : "";
                string colAbs = ColumnAbsolute is Missing || Convert.ToBoolean(ColumnAbsolute, CultureInfo.InvariantCulture) ? "$" : "";
                string a = colAbs + Formulas.ColName(C1) + rowAbs + R1;
                return Single ? a : a + ":" + colAbs + Formulas.ColName(C2) + rowAbs + R2;
            }
        }

        public object Formula
        {
            get { return Get(cell => cell == null ? "" : cell.Formula ?? Text(cell.Value)); }
            set { Set(value); }
        }

        public object Value2
        {
            get { return Get(cell => cell == null ? null : cell.Value); }
            set { Set(value); }
        }

        public object NumberFormat
        {
            get
            {
                object f = Get(cell => cell == null ? "General" : cell.NumberFormat);
                if (Single) return f;
                object[] all = ((Array)f).Cast<object>().Distinct().ToArray();
                return all.Length == 1 ? all[0] : null;
            }
            set
            {
                for (int r = R1; r <= R2; r++)
                    for (int c = C1; c <= C2; c++) Sheet.GetCell(r, c, true).NumberFormat = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        public object Select()
        {
            // As in Excel, a range is selected only on the active sheet.
            if (Sheet.App.active != Sheet) throw XlErr.Fail();
            Sheet.selection = Sheet.lastRange = this;
            Sheet.App.RaiseSelectionChange(Sheet, this);
            return true;
        }

        public Worksheet Worksheet { get { return Sheet; } }
        public Range Rows { get { return new RangeClass(Sheet, R1, C1, R2, C2) { kind = 1 }; } }
        public Range Columns { get { return new RangeClass(Sheet, R1, C1, R2, C2) { kind = 2 }; } }
        public int Count { get { return kind == 1 ? R2 - R1 + 1 : kind == 2 ? C2 - C1 + 1 : (R2 - R1 + 1) * (C2 - C1 + 1); } }

        static string Text(object v)
        {
            if (v == null) return "";
            if (v is bool) return (bool)v ? "TRUE" : "FALSE";
            if (v is double) return ((double)v).ToString("G15", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        /// <summary>One cell's item, or a 2-D array with lower bounds 1 for several cells.</summary>
        object Get(Func<Cell, object> item)
        {
            if (Single) return item(Sheet.GetCell(R1, C1, false));
            Array a = Array.CreateInstance(typeof(object), new int[] { R2 - R1 + 1, C2 - C1 + 1 }, new int[] { 1, 1 });
            for (int r = R1; r <= R2; r++)
                for (int c = C1; c <= C2; c++) a.SetValue(item(Sheet.GetCell(r, c, false)), r - R1 + 1, c - C1 + 1);
            return a;
        }

        /// <summary>Fills the cells from one value or a 2-D array, then recalculates the workbook.</summary>
        void Set(object value)
        {
            Array a = value as Array;
            for (int r = R1; r <= R2; r++)
                for (int c = C1; c <= C2; c++)
                {
                    // A 1-D array is written whole into every cell here, whereas Excel spreads it
                    // along the row. Cells beyond a smaller 2-D array keep their old contents,
                    // whereas Excel fills them with #N/A.
                    if (a == null || a.Rank != 2) SetCell(r, c, value);
                    else if (r - R1 < a.GetLength(0) && c - C1 < a.GetLength(1))
                        SetCell(r, c, a.GetValue(a.GetLowerBound(0) + r - R1, a.GetLowerBound(1) + c - C1));
                }
            Sheet.App.Recalc();
        }

        void SetCell(int r, int c, object v)
        {
            string s = v as string;
            double d;
            Func<object> fn = null;
            if (s != null && s.StartsWith("=") && s.Length > 1)
            {
                try { fn = Formulas.Compile(s.Substring(1), Sheet); }
                catch (FormatException) { throw XlErr.Fail(); }
                v = null;
            }
            else if (s == "") v = null;
            else if (s != null && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) v = d;
            else if (s != null && (s.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || s.Equals("FALSE", StringComparison.OrdinalIgnoreCase))) v = s.Length == 4;
            else if (v != null && !(v is string) && !(v is bool)) v = Convert.ToDouble(v, CultureInfo.InvariantCulture);
            Cell cell = Sheet.GetCell(r, c, true);
            cell.Formula = fn == null ? null : s;
            cell.Fn = fn;
            cell.Gen = 0;
            cell.Value = v;
        }
    }
}
