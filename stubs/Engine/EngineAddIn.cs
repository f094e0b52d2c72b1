// Stand-in for the simulation engine (the native XLL that Excel loads beside the add-in): the worksheet
// functions and macros the add-in reaches through Application.Run, registered with the Excel stand-in.
// The numerics are MathNet.Numerics'.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Statistics;
using Excel = Microsoft.Office.Interop.Excel;

namespace Engine
{
    public static class EngineAddIn
    {
        public static int Trials = 1000;
        // An unregistered copy's version text: it ends neither in "R" nor in "X".
        public static string VersionText = "3.10";
        public static string AddInProgId = "SelleVel.Connect";

        const int xlErrNA = -2146826246;
        const int xlErrValue = -2146826273;
        const int xlErrNum = -2146826252;

        static Excel.ApplicationClass app;
        // The one random source every function draws from; each simulation reseeds it.
        static Random random = new Random();
        static int lastSeed;
        static bool locked;
        // Reference cells as "'Sheet'!$A$1", and the values the last simulation recorded for them.
        static readonly List<string> referenceCells = new List<string>();
        static Dictionary<string, object[]> results = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase);

        public static void xlAutoOpen(Excel.ApplicationClass application)
        {
            app = application;
            // A new Excel starts with no reference cells, no results and the functions unlocked
            referenceCells.Clear();
            locked = false;
            results = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase);

            app.RegisterFunction("NormalValue", Function(a => Value(new Normal(Arg(a, 0), Arg(a, 1), random))));
            app.RegisterFunction("TruncatedNormalValue", Function(TruncatedNormal));
            app.RegisterFunction("TriangularValue", Function(a => Value(new Triangular(Arg(a, 0), Arg(a, 2), Arg(a, 1), random))));
            app.RegisterFunction("PERTValue", Function(Pert));
            app.RegisterFunction("BetaValue", Function(a => Value(new Beta(Arg(a, 0), Arg(a, 1), random))));
            app.RegisterFunction("UniformValue", Function(a => Value(new ContinuousUniform(Arg(a, 0), Arg(a, 1), random))));

            app.RegisterMacro("RiskAMP_Version", a => VersionText);
            app.RegisterMacro("RiskAMP_Register", a =>
            {
                Console.WriteLine("RiskAMP_Register: registration refused; this copy stays unregistered.");
                return false;
            });
            app.RegisterMacro("RiskAMP_AddReferenceCell", a =>
            {
                foreach (string cell in Cells((Excel.Range)a[0]))
                    if (!referenceCells.Contains(cell, StringComparer.OrdinalIgnoreCase))
                        referenceCells.Add(cell);
                return true;
            });
            app.RegisterMacro("RunSimulation", a => Simulate(Guid.NewGuid().GetHashCode()));
            app.RegisterMacro("RunSimulationAgain", a => Simulate(random.Next()));
            app.RegisterMacro("RePlaySimulation", a => Simulate(lastSeed));
            app.RegisterMacro("SimulationValuesArray", a =>
            {
                object[] values;
                if (!results.TryGetValue(Key((Excel.Range)a[0]), out values))
                    return xlErrNA;
                Array array = Array.CreateInstance(typeof(object), new[] { values.Length, 1 }, new[] { 1, 1 });
                for (int i = 0; i < values.Length; i++)
                    array.SetValue(values[i], i + 1, 1);
                return array;
            });
            app.RegisterMacro("SimulationMean", a => Statistic(a, Statistics.Mean));
            app.RegisterMacro("SimulationStandardDeviation", a => Statistic(a, Statistics.StandardDeviation));
            app.RegisterMacro("RiskAMP_MatrixIsPositiveDefinite", a =>
            {
                try
                {
                    ReadMatrix(a[0]).Cholesky();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            });
            app.RegisterMacro("RiskAMP_MatrixMakePositiveDefinite", a => MakePositiveDefinite(a[0]));
            app.RegisterMacro("RiskAMP_ToolsUndo", a =>
            {
                object addIn = app.COMAddIns.Item(AddInProgId).Object;
                return addIn.GetType().InvokeMember("ToolsUndo", BindingFlags.InvokeMethod, null, addIn, null);
            });
            app.RegisterMacro("RiskAMP_LockSimFunctionsMenu", a => locked = true);
            app.RegisterMacro("RiskAMP_UnlockSimFunctionsMenu", a => locked = false);
            foreach (string name in new[] { "RiskAMPChartWizard", "RiskAMP_AdvancedProps", "RiskAMP_OpenHelp", "RiskAMP_AboutRiskAMP" })
            {
                string macro = name;
                app.RegisterMacro(macro, a =>
                {
                    Console.WriteLine(macro + ": the engine's own window is not part of the stand-in.");
                    return true;
                });
            }
        }

        // A worksheet function: a non-numeric argument gives #VALUE! (an error argument gives that error),
        // a parameter the distribution does not take gives #NUM!.
        static Func<object[], object> Function(Func<object[], double> body)
        {
            return args =>
            {
                try
                {
                    return body(args);
                }
                catch (COMException e)
                {
                    return e.ErrorCode;
                }
                catch (ArgumentException)
                {
                    return xlErrNum;
                }
            };
        }

        // Argument i as a number; a blank one gives `blank` when the argument may be left out.
        static double Arg(object[] args, int i, double? blank = null)
        {
            object o = i < args.Length ? args[i] : null;
            if (o is double)
                return (double)o;
            if (o == null && blank.HasValue)
                return blank.Value;
            throw new COMException("", o is int ? (int)o : xlErrValue);
        }

        // A fresh draw, or the expected value while the functions are locked.
        static double Value(IContinuousDistribution d)
        {
            return locked ? d.Mean : d.Sample();
        }

        // Inverse-CDF sampling between the bounds; a blank bound is no bound.
        static double TruncatedNormal(object[] a)
        {
            double mean = Arg(a, 0), sd = Arg(a, 1);
            double min = Arg(a, 2, double.NegativeInfinity), max = Arg(a, 3, double.PositiveInfinity);
            if (!(sd > 0) || !(min < max))
                throw new ArgumentException();
            double pMin = Normal.CDF(mean, sd, min), pMax = Normal.CDF(mean, sd, max);
            if (locked)
                return mean + sd * sd * (Normal.PDF(mean, sd, min) - Normal.PDF(mean, sd, max)) / (pMax - pMin);
            return Normal.InvCDF(mean, sd, pMin + (pMax - pMin) * random.NextDouble());
        }

        // A Beta scaled to min..max, with shapes from the most likely value and lambda (4 when left out).
        static double Pert(object[] a)
        {
            double min = Arg(a, 0), mostLikely = Arg(a, 1), max = Arg(a, 2), lambda = Arg(a, 3, 4);
            if (mostLikely < min || mostLikely > max)
                throw new ArgumentException();
            Beta beta = new Beta(1 + lambda * (mostLikely - min) / (max - min), 1 + lambda * (max - mostLikely) / (max - min), random);
            return min + (max - min) * Value(beta);
        }

        // Trials recalculations, recording every reference cell's value (an error stays its code),
        // then one more calculation.
        static object Simulate(int seed)
        {
            lastSeed = seed;
            random = new Random(seed);
            List<Excel.Range> cells = referenceCells.Select(c => app[c, Missing.Value]).ToList();
            List<object[]> values = cells.Select(c => new object[Trials]).ToList();
            for (int trial = 0; trial < Trials; trial++)
            {
                app.Calculate();
                for (int i = 0; i < cells.Count; i++)
                    values[i][trial] = cells[i].Value2;
            }
            app.Calculate();
            results = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < cells.Count; i++)
                results[referenceCells[i]] = values[i];
            return true;
        }

        static object Statistic(object[] a, Func<IEnumerable<double>, double> statistic)
        {
            object[] values;
            if (!results.TryGetValue(Key((Excel.Range)a[0]), out values))
                return xlErrNA;
            return statistic(values.OfType<double>());
        }

        static string Key(Excel.Range range)
        {
            return "'" + range.Worksheet.Name.Replace("'", "''") + "'!" + (string)range.GetType().InvokeMember("Address",
                BindingFlags.GetProperty, null, range, new object[] { Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value });
        }

        // The keys of every cell of a range such as 'Sheet1'!$A$1:$B$3.
        static IEnumerable<string> Cells(Excel.Range range)
        {
            string key = Key(range);
            string sheet = key.Substring(0, key.LastIndexOf('!') + 1);
            MatchCollection corners = Regex.Matches(key.Substring(sheet.Length), @"([A-Z]+)\$?(\d+)");
            Match first = corners[0], last = corners[corners.Count - 1];
            for (int row = int.Parse(first.Groups[2].Value); row <= int.Parse(last.Groups[2].Value); row++)
                for (int column = Column(first.Groups[1].Value); column <= Column(last.Groups[1].Value); column++)
                    yield return sheet + "$" + Letters(column) + "$" + row;
        }

        static int Column(string letters)
        {
            int n = 0;
            foreach (char c in letters)
                n = n * 26 + c - 'A' + 1;
            return n;
        }

        static string Letters(int column)
        {
            string s = "";
            for (; column > 0; column = (column - 1) / 26)
                s = (char)('A' + (column - 1) % 26) + s;
            return s;
        }

        // The range's cells as a matrix; a cell that is not a number throws InvalidCastException.
        static Matrix<double> ReadMatrix(object range)
        {
            Array cells = (Array)((Excel.Range)range).Value2;
            int r0 = cells.GetLowerBound(0), c0 = cells.GetLowerBound(1);
            return Matrix<double>.Build.Dense(cells.GetLength(0), cells.GetLength(1), (i, j) => cells.GetValue(r0 + i, c0 + j) is double d ? d : throw new InvalidCastException());
        }

        // Eigenvalues below a small floor are raised to it, the matrix rebuilt and rescaled to a unit diagonal.
        static object MakePositiveDefinite(object range)
        {
            try
            {
                Matrix<double> m = ReadMatrix(range);
                var evd = m.Evd(Symmetricity.Symmetric);
                Vector<double> eigenValues = Vector<double>.Build.Dense(m.RowCount, i => Math.Max(evd.EigenValues[i].Real, 1e-6));
                Matrix<double> rebuilt = evd.EigenVectors * Matrix<double>.Build.DiagonalOfDiagonalVector(eigenValues) * evd.EigenVectors.Transpose();
                Matrix<double> scale = Matrix<double>.Build.DiagonalOfDiagonalVector(rebuilt.Diagonal().Map(d => 1 / Math.Sqrt(d)));
                rebuilt = scale * rebuilt * scale;
                Array result = Array.CreateInstance(typeof(object), new[] { m.RowCount, m.ColumnCount }, new[] { 1, 1 });
                for (int i = 0; i < m.RowCount; i++)
                    for (int j = 0; j < m.ColumnCount; j++)
                        result.SetValue(rebuilt[i, j], i + 1, j + 1);
                return result;
            }
            catch (InvalidCastException)
            {
                return xlErrValue;
            }
            catch (ArgumentException)
            {
                return xlErrNum;
            }
        }
    }
}
