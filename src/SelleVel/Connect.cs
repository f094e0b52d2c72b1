using System;
using System.Runtime.InteropServices;
using Extensibility;

using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;

namespace SelleVel
{
    /// <summary>
    /// The class Excel loads as a COM add-in. Connecting creates the tools, hands them to Excel as
    /// the add-in's automation object (the engine and macros reach their public methods through
    /// it) and starts them; disconnecting shuts them down.
    /// </summary>
    [ComVisible(true)]
    [ProgId("SelleVel.Connect")]
    public class Connect : IDTExtensibility2
    {
        private RiskAMPTools m_tools = null;

        public Connect()
        {
        }

        public void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
        {
            m_tools = new RiskAMPTools();
            m_tools.Application = (Excel.Application)Application;
            ((Office.COMAddIn)AddInInst).Object = m_tools;
            m_tools.Startup();
        }

        public void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
            m_tools.Shutdown();
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnStartupComplete(ref Array custom)
        {
        }

        public void OnBeginShutdown(ref Array custom)
        {
        }
    }
}
