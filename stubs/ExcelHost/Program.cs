// Stand-in for Excel the program: `mono ExcelHost.exe <workbook file> [Excel version]` shows Excel's window and
// runs the commands read from standard input, one a line, on the window's thread.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace ExcelHost
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Host host = Host.FromText(File.ReadAllText(args[0]), args.Length > 1 ? args[1] : null);
            Thread reader = new Thread(() => ReadCommands(host));
            reader.IsBackground = true;
            host.Window.Shown += delegate { reader.Start(); };
            Application.Run(host.Window);
        }

        private static void ReadCommands(Host host)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line);
                host.Window.Invoke((MethodInvoker)delegate
                {
                    try
                    {
                        Console.Write(host.Execute(line));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
                    }
                });
                if (line.Trim() == "quit")
                    return;
            }
            host.Window.Invoke((MethodInvoker)host.Quit);
        }
    }
}
