// Stand-in for Excel the program: builds a workbook from a text file, loads the engine as Excel
// registers an XLL and the add-in as Excel loads a COM add-in (by its ProgId), and runs a user's
// actions given as typed commands (see README, "The host program").
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Extensibility;

using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;

namespace ExcelHost
{
    public class Host
    {
        public const string AddInProgId = "SelleVel.Connect";
        private const int WM_RBUTTONDOWN = 0x204;
        private const int WM_RBUTTONUP = 0x205;

        // The operating system's part in stubs/user32: hands a mouse message to the installed hook
        [DllImport("user32.dll")]
        static extern int DeliverMouseMessage(int wMsg, int x, int y, int hwnd, int wHitTestCode, int dwExtraInfo);

        public Excel.ApplicationClass App { get; private set; }
        /// <summary>Excel's main window: App.Hwnd, the owner of the add-in's dialogs.</summary>
        public Form Window { get; private set; }
        /// <summary>The add-in's COMAddIns entry; its Object is the add-in's automation object.</summary>
        public Office.COMAddIn AddIn { get; private set; }
        private IDTExtensibility2 m_connect;
        private bool m_popupShown;

        /// <summary>Opens a workbook given as text (format: README); version, when given, is the Excel version the add-in loads into.</summary>
        public static Host FromText(string workbookText, string version = null)
        {
            return new Host(workbookText, version);
        }

        // As Excel starts: its window, then the engine and the add-in; the workbook opens after
        private Host(string workbookText, string version)
        {
            Window = new Form();
            Window.Text = "Excel";
            Window.Size = new Size(800, 600);
            App = new Excel.ApplicationClass();
            // Version and Hwnd are read-only in Excel's Application object. Here the host sets
            // them, so the add-in sees the chosen version and this form as Excel's main window.
            if (version != null)
                App.Version = version;
            App.Hwnd = Window.Handle.ToInt32();
            App.CommandBars.PopupShown += ShowPopup;

            string folder = Path.GetDirectoryName(typeof(Host).Assembly.Location);
            App.RegisterXLL(Path.Combine(folder, "Engine.dll"));

            m_connect = (IDTExtensibility2)Activator.CreateInstance(FindProgId(folder, AddInProgId));
            // Excel's COMAddIns collection offers no Add method. The entry is made through the
            // stub's class, standing for the one Excel creates when it loads the add-in.
            AddIn = ((Office.COMAddInsClass)App.COMAddIns).Add(AddInProgId);
            Array custom = new object[0];
            m_connect.OnConnection(App, ext_ConnectMode.ext_cm_Startup, AddIn, ref custom);
            AddIn.Connect = true;
            m_connect.OnStartupComplete(ref custom);
            Open(workbookText);
        }

        private void Open(string workbookText)
        {
            string sheet = null;
            foreach (string raw in workbookText.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("["))
                    App.AddSheet(sheet = line.Substring(1, line.Length - 2));
                else
                    Set("'" + sheet + "'!" + line);
            }
        }

        // As COM finds a class by its ProgId: the type that carries it, among the assemblies here
        private static Type FindProgId(string folder, string progId)
        {
            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                foreach (Type type in Assembly.LoadFrom(file).GetExportedTypes())
                {
                    ProgIdAttribute attr = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
                    if (attr != null && attr.Value == progId)
                        return type;
                }
            }
            throw new COMException("Class not registered: " + progId);
        }

        /// <summary>Disconnects the add-in as Excel does when it closes, and closes the window.</summary>
        public void Quit()
        {
            Array custom = new object[0];
            m_connect.OnBeginShutdown(ref custom);
            m_connect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            AddIn.Connect = false;
            Console.WriteLine("add-in disconnected");
            Window.Close();
        }

        /// <summary>Runs one command (list: README) and returns what it printed.</summary>
        public string Execute(string line)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Run(line.Trim());
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private void Run(string line)
        {
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            Excel.Worksheet sheet = (Excel.Worksheet)App.ActiveSheet;
            switch (command.ToLowerInvariant())
            {
                case "cells":
                    foreach (Excel.Range cell in (arg == "" ? sheet : (Excel.Worksheet)App.Worksheets[arg]).UsedCells())
                        PrintCell(cell);
                    break;
                case "set":
                    PrintCell(Set(arg));
                    break;
                case "format":
                    space = arg.IndexOf(' ');
                    Excel.Range range = App[arg.Substring(0, space), Type.Missing];
                    range.NumberFormat = arg.Substring(space + 1).Trim();
                    PrintCell(range);
                    break;
                case "sheet":
                    ((Excel._Worksheet)App.Worksheets[arg]).Activate();
                    Console.WriteLine("active sheet " + arg);
                    break;
                case "rename":
                    sheet.Name = arg;
                    Console.WriteLine("sheet renamed " + sheet.Name);
                    break;
                case "select":
                    Select(sheet, arg);
                    break;
                case "menu":
                    Press(arg);
                    break;
                case "rightclick":
                    RightClick();
                    break;
                case "shapes":
                    foreach (Excel.Shape shape in sheet.Shapes)
                        Console.WriteLine("{0}\tID {1}\tleft {2} top {3} width {4} height {5}\tz {6}\t{7}", shape.Name, shape.ID,
                            shape.Left, shape.Top, shape.Width, shape.Height, shape.ZOrderPosition,
                            ("" + shape.AlternativeText).Replace("\r", "\\r").Replace("\n", "\\n"));
                    break;
                case "resize":
                    string[] words = arg.Split(' ');
                    Excel.Shape resized = sheet.Shapes.Item(string.Join(" ", words, 0, words.Length - 2));
                    resized.Width = float.Parse(words[words.Length - 2]);
                    resized.Height = float.Parse(words[words.Length - 1]);
                    Console.WriteLine("{0}: width {1} height {2}", resized.Name, resized.Width, resized.Height);
                    break;
                case "undo":
                    RunRegistered(App.UndoText, App.UndoProcedure);
                    break;
                case "repeat":
                    RunRegistered(App.RepeatText, App.RepeatProcedure);
                    break;
                case "call":
                    object obj = AddIn.Object;
                    Print(obj.GetType().InvokeMember(arg, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, obj, null));
                    break;
                case "run":
                    Print(App.Run(arg));
                    break;
                case "quit":
                    Quit();
                    break;
                default:
                    Console.WriteLine("unknown command: " + command);
                    break;
            }
        }

        // "<cell> <content>[; <number format>]": content as typed into a cell (number, text or =formula)
        private Excel.Range Set(string text)
        {
            int space = text.IndexOf(' ');
            int semi = text.IndexOf(';');
            Excel.Range cell = App[text.Substring(0, space), Type.Missing];
            cell.Formula = (semi < 0 ? text.Substring(space + 1) : text.Substring(space + 1, semi - space - 1)).Trim();
            if (semi >= 0)
                cell.NumberFormat = text.Substring(semi + 1).Trim();
            return cell;
        }

        private void Select(Excel.Worksheet sheet, string name)
        {
            foreach (Excel.Shape shape in sheet.Shapes)
            {
                if (shape.Name == name)
                {
                    shape.Select(Type.Missing);
                    Console.WriteLine("selected shape " + name);
                    return;
                }
            }
            Excel.Range range = App[name, Type.Missing];
            range.Select();
            Console.WriteLine("selected " + Address(range));
        }

        // Presses the button with that caption in any bar or popup; no caption lists the menu bar
        private void Press(string caption)
        {
            if (caption == "")
            {
                ShowPopup(App.CommandBars["Worksheet Menu Bar"]);
                return;
            }
            foreach (Office.CommandBar bar in App.CommandBars)
            {
                Office.CommandBarButton button = Find(bar.Controls, caption);
                if (button != null)
                {
                    Console.WriteLine("pressed {0} > {1}", bar.Name, caption);
                    button.Execute();
                    return;
                }
            }
            Console.WriteLine("no button " + caption);
        }

        private static Office.CommandBarButton Find(Office.CommandBarControls controls, string caption)
        {
            foreach (Office.CommandBarControl control in controls)
            {
                Office.CommandBarPopup popup = control as Office.CommandBarPopup;
                Office.CommandBarButton found = popup != null ? Find(popup.Controls, caption) : control as Office.CommandBarButton;
                if (found != null && (popup != null || string.Equals(control.Caption.Replace("&", ""), caption, StringComparison.OrdinalIgnoreCase)))
                    return found;
            }
            return null;
        }

        private void ShowPopup(Office.CommandBar bar)
        {
            m_popupShown = true;
            Console.WriteLine("[" + bar.Name + "]");
            PrintControls(bar.Controls, "  ");
        }

        private static void PrintControls(Office.CommandBarControls controls, string indent)
        {
            foreach (Office.CommandBarControl control in controls)
            {
                Office.CommandBarPopup popup = control as Office.CommandBarPopup;
                Console.WriteLine(indent + control.Caption + (popup != null ? " >" : ""));
                if (popup != null)
                    PrintControls(popup.Controls, indent + "  ");
            }
        }

        // Right button down then up at the mouse position, through the hook the add-in installed.
        // When the hook takes the click, the add-in's timer opens its popup a tick later: wait for it.
        private void RightClick()
        {
            Point pt = Control.MousePosition;
            m_popupShown = false;
            int down = DeliverMouseMessage(WM_RBUTTONDOWN, pt.X, pt.Y, App.Hwnd, 1, 0);
            int up = DeliverMouseMessage(WM_RBUTTONUP, pt.X, pt.Y, App.Hwnd, 1, 0);
            Console.WriteLine("hook answered {0} to right button down, {1} to up", down, up);
            DateTime end = DateTime.Now.AddSeconds(3);
            while (up != 0 && !m_popupShown && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private void RunRegistered(string text, string procedure)
        {
            if (string.IsNullOrEmpty(procedure))
            {
                Console.WriteLine("nothing registered");
                return;
            }
            Console.WriteLine("{0}: running {1}", text, procedure);
            Print(App.Run(procedure));
        }

        private static void PrintCell(Excel.Range cell)
        {
            Console.WriteLine("{0}\t{1}\t{2}\t{3}", Address(cell), cell.Formula, Show(cell.Value2), cell.NumberFormat);
        }

        private static void Print(object value)
        {
            if (value != null)
                Console.WriteLine(Show(value));
        }

        private static string Address(Excel.Range range)
        {
            return range.Worksheet.Name + "!" + range[false, false];
        }

        private static string Show(object value)
        {
            Array array = value as Array;
            if (array != null)
            {
                string text = "";
                for (int i = array.GetLowerBound(0); i <= array.GetUpperBound(0); i++)
                {
                    for (int j = array.GetLowerBound(1); j <= array.GetUpperBound(1); j++)
                        text += (j > array.GetLowerBound(1) ? ", " : "") + Show(array.GetValue(i, j));
                    text += i < array.GetUpperBound(0) ? "; " : "";
                }
                return text;
            }
            if (value is int)
            {
                switch ((int)value)
                {
                    case -2146826246: return "#N/A";
                    case -2146826273: return "#VALUE!";
                    case -2146826265: return "#REF!";
                    case -2146826259: return "#NAME?";
                    case -2146826252: return "#NUM!";
                    case -2146826281: return "#DIV/0!";
                }
            }
            if (value is bool)
                return (bool)value ? "TRUE" : "FALSE";
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
