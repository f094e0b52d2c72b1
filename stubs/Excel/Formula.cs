// Stand-in for Excel's object model: cell references and the formula calculator (numbers, references,
// + - * / ^, unary minus, parentheses and calls of the worksheet functions an add-in registered).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>Excel's error values as they come through COM: Int32 codes.</summary>
    static class XlErr
    {
        public const int DIV0 = -2146826281, VALUE = -2146826273, REF = -2146826265, NAME = -2146826259, NUM = -2146826252, NA = -2146826246;

        public static COMException Fail() { return new COMException("Exception from HRESULT: 0x800A03EC", unchecked((int)0x800A03EC)); }
    }

    static class Formulas
    {
        const string SheetPart = @"(?:'((?:[^']|'')+)'|([A-Za-z_][\w.]*))!";
        const string CellPart = @"\$?([A-Za-z]{1,3})\$?(\d+)";
        const string RefPart = "(?:" + SheetPart + ")?" + CellPart + "(?::" + CellPart + ")?";
        static readonly Regex RefText = new Regex("^" + RefPart + "$");
        static readonly Regex RefHere = new Regex(@"\G" + RefPart + @"(?![\w.(!$])");
        static readonly Regex NumberHere = new Regex(@"\G(?:\d+\.?\d*|\.\d+)(?:[eE][+-]?\d+)?");
        static readonly Regex NameHere = new Regex(@"\G[A-Za-z_\\][\w.]*");

        public static string ColName(int c)
        {
            string s = "";
            for (; c > 0; c = (c - 1) / 26) s = (char)('A' + (c - 1) % 26) + s;
            return s;
        }

        static int ColNumber(string letters)
        {
            int c = 0;
            foreach (char ch in letters.ToUpperInvariant()) c = c * 26 + (ch - 'A' + 1);
            return c;
        }

        /// <summary>The area a reference match names; null when out of the sheet's bounds. sheet is null for an unknown sheet.</summary>
        static bool Area(Match m, WorksheetClass home, out WorksheetClass sheet, out int[] a)
        {
            sheet = home;
            if (m.Groups[1].Success) sheet = home.App.FindSheet(m.Groups[1].Value.Replace("''", "'"));
            else if (m.Groups[2].Success) sheet = home.App.FindSheet(m.Groups[2].Value);
            int g = m.Groups[5].Success ? 5 : 3;
            a = new int[] { ColNumber(m.Groups[3].Value), ColNumber(m.Groups[g].Value), 0, 0 };
            long r1, r2;
            if (!long.TryParse(m.Groups[4].Value, out r1) || !long.TryParse(m.Groups[g + 1].Value, out r2)) return false;
            a[2] = (int)Math.Min(r1, int.MaxValue); a[3] = (int)Math.Min(r2, int.MaxValue);
            return a[0] <= 16384 && a[1] <= 16384 && a[2] >= 1 && a[3] >= 1 && a[2] <= 1048576 && a[3] <= 1048576;
        }

        /// <summary>The Range a reference text names (B2, $B$2, A1:C3, Sheet1!B2, 'My Sheet'!$A$1:$B$2), or null.</summary>
        public static RangeClass ParseRange(string text, WorksheetClass home)
        {
            Match m = RefText.Match(text ?? "");
            WorksheetClass sheet; int[] a;
            if (home == null || !m.Success || !Area(m, home, out sheet, out a) || sheet == null) return null;
            return new RangeClass(sheet, a[2], a[0], a[3], a[1]);
        }

        /// <summary>A single cell's value; a larger area gives #VALUE!.</summary>
        public static object Deref(object v)
        {
            RangeClass r = v as RangeClass;
            if (r == null) return v;
            if (r.R1 != r.R2 || r.C1 != r.C2) return XlErr.VALUE;
            return r.Sheet.CalcValue(r.R1, r.C1);
        }

        /// <summary>A value as a number for arithmetic, or an error code.</summary>
        static object Num(object v)
        {
            v = Deref(v);
            double d;
            if (v == null) return 0.0;
            if (v is bool) return (bool)v ? 1.0 : 0.0;
            // Text turns into a number by the invariant culture, so "1.5" gives 1.5 and "1,5"
            // gives #VALUE!, whereas Excel reads text by the user's regional settings.
            if (v is string) return double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (object)d : XlErr.VALUE;
            return v;
        }

        /// <summary>A result as a cell keeps it: double, string, bool, an error code or null.</summary>
        public static object Result(object v)
        {
            if (v == null || v is int || v is bool || v is string) return v;
            double d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
            return double.IsNaN(d) || double.IsInfinity(d) ? (object)XlErr.NUM : d;
        }

        /// <summary>Compiles a formula's text (without its "=") on its sheet; FormatException when it does not parse.</summary>
        public static Func<object> Compile(string text, WorksheetClass sheet)
        {
            Parser p = new Parser { s = text, sheet = sheet };
            Func<object> root = p.Expr();
            p.Skip();
            if (p.p < text.Length) throw new FormatException("Formula: unexpected '" + text.Substring(p.p) + "'");
            return () => Deref(root()) ?? 0.0;
        }

        class Parser
        {
            public string s;
            public int p;
            public WorksheetClass sheet;

            public void Skip() { while (p < s.Length && char.IsWhiteSpace(s[p])) p++; }
            char Peek() { Skip(); return p < s.Length ? s[p] : '\0'; }

            static Func<object> Op(Func<object> l, Func<object> r, Func<double, double, object> op)
            {
                return () =>
                {
                    object x = Num(l()), y = Num(r());
                    if (!(x is double)) return x;
                    if (!(y is double)) return y;
                    return Result(op((double)x, (double)y));
                };
            }

            public Func<object> Expr()
            {
                Func<object> a = Term();
                for (char c = Peek(); c == '+' || c == '-'; c = Peek())
                {
                    p++;
                    a = c == '+' ? Op(a, Term(), (x, y) => x + y) : Op(a, Term(), (x, y) => x - y);
                }
                return a;
            }

            Func<object> Term()
            {
                Func<object> a = Power();
                for (char c = Peek(); c == '*' || c == '/'; c = Peek())
                {
                    p++;
                    a = c == '*' ? Op(a, Power(), (x, y) => x * y) : Op(a, Power(), (x, y) => y == 0 ? (object)XlErr.DIV0 : x / y);
                }
                return a;
            }

            Func<object> Power()
            {
                Func<object> a = Unary();
                while (Peek() == '^')
                {
                    p++;
                    a = Op(a, Unary(), (x, y) => x == 0 && y == 0 ? (object)XlErr.NUM : Math.Pow(x, y));
                }
                return a;
            }

            Func<object> Unary()
            {
                char c = Peek();
                if (c == '+') { p++; return Unary(); }
                if (c != '-') return Primary();
                p++;
                Func<object> u = Unary();
                return () => { object v = Num(u()); return v is double ? (object)(-(double)v) : v; };
            }

            /// <summary>
            /// Only parentheses, numbers, references and function calls are read. String literals
            /// and the &amp; and comparison operators make Compile throw FormatException. TRUE,
            /// FALSE and any name not followed by '(' give #NAME?, where Excel reads logical values
            /// and defined names.
            /// </summary>
            Func<object> Primary()
            {
                Skip();
                if (Peek() == '(')
                {
                    p++;
                    Func<object> e = Expr();
                    if (Peek() != ')') throw new FormatException("Formula: ')' expected");
                    p++;
                    return e;
                }
                Match m = NumberHere.Match(s, p);
                if (m.Success)
                {
                    p += m.Length;
                    object d = double.Parse(m.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
                    return () => d;
                }
                m = RefHere.Match(s, p);
                WorksheetClass rs; int[] a;
                if (m.Success && Area(m, sheet, out rs, out a))
                {
                    p += m.Length;
                    if (rs == null) return () => XlErr.REF;
                    return () => new RangeClass(rs, a[2], a[0], a[3], a[1]);
                }
                m = NameHere.Match(s, p);
                if (!m.Success) throw new FormatException("Formula: unexpected '" + s.Substring(p) + "'");
                p += m.Length;
                if (p < s.Length && s[p] == '(')
                {
                    p++;
                    return Call(m.Value);
                }
                return () => XlErr.NAME;
            }

            Func<object> Call(string name)
            {
                List<Func<object>> args = new List<Func<object>>();
                if (Peek() == ')') p++;
                else
                {
                    for (;;)
                    {
                        char c = Peek();
                        args.Add(c == ',' || c == ')' ? null : Expr());
                        c = Peek();
                        p++;
                        if (c == ')') break;
                        if (c != ',') throw new FormatException("Formula: ',' or ')' expected in " + name);
                    }
                }
                ApplicationClass app = sheet.App;
                return () =>
                {
                    Func<object[], object> fn;
                    if (!app.functions.TryGetValue(name, out fn)) return XlErr.NAME;
                    object[] values = new object[args.Count];
                    // Each argument is reduced to one value before the call, so a registered
                    // function never receives a multi-cell area (A1:A3 arrives as #VALUE!),
                    // whereas Excel can hand a function the whole range.
                    for (int i = 0; i < values.Length; i++) values[i] = args[i] == null ? null : Deref(args[i]());
                    return Result(fn(values));
                };
            }
        }
    }
}
