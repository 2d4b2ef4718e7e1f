namespace Obrefen.Cloud.CommonVPClient.Task
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The print spooler calls of the printer installation (winspool.drv). Methods return 0 on
    /// success, otherwise a Win32 or port monitor status code.
    /// </summary>
    internal static class WinSpool
    {
        internal const int ERROR_ALREADY_EXISTS = 183;
        internal const int ERROR_PRINTER_ALREADY_EXISTS = 1802;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private class PRINTER_DEFAULTS
        {
            public string pDatatype;
            public IntPtr pDevMode;
            public int DesiredAccess;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct PRINTER_INFO_2
        {
            public string pServerName;
            public string pPrinterName;
            public string pShareName;
            public string pPortName;
            public string pDriverName;
            public string pComment;
            public string pLocation;
            public IntPtr pDevMode;
            public string pSepFile;
            public string pPrintProcessor;
            public string pDatatype;
            public string pParameters;
            public IntPtr pSecurityDescriptor;
            public uint Attributes;
            public uint Priority;
            public uint DefaultPriority;
            public uint StartTime;
            public uint UntilTime;
            public uint Status;
            public uint cJobs;
            public uint AveragePPM;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int OpenPrinter(string pPrinterName, ref IntPtr phPrinter, PRINTER_DEFAULTS pDefault);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool XcvData(IntPtr hXcv, string pszDataName, IntPtr InputData, uint cbInputData, IntPtr OutputData, uint cbOutputData, out uint cbOutputNeeded, out uint dwStatus);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr AddPrinter(string pName, uint Level, ref PRINTER_INFO_2 pPrinter);

        /// <summary>
        /// Sends a command and its text (as a null-terminated UTF-16 string) to a port monitor's
        /// Xcv interface, e.g. "AddPort" with "XMPC_1", or "ConfigureCloudPort" with "port:ip,pdl".
        /// </summary>
        internal static int SendToMonitor(string monitorName, string command, string data)
        {
            IntPtr hXcv = IntPtr.Zero;
            IntPtr pData = IntPtr.Zero;
            try
            {
                // Administer access on ",XcvMonitor <name>" opens the monitor, not a printer.
                if (OpenPrinter(",XcvMonitor " + monitorName, ref hXcv, new PRINTER_DEFAULTS { DesiredAccess = 1 }) == 0)
                {
                    return Marshal.GetLastWin32Error();
                }
                data += "\0";
                pData = Marshal.AllocHGlobal(data.Length * 2);
                Marshal.Copy(data.ToCharArray(), 0, pData, data.Length);
                uint needed, status;
                return XcvData(hXcv, command, pData, (uint)(data.Length * 2), IntPtr.Zero, 0, out needed, out status) ? (int)status : Marshal.GetLastWin32Error();
            }
            finally
            {
                if (hXcv != IntPtr.Zero)
                    ClosePrinter(hXcv);
                if (pData != IntPtr.Zero)
                    Marshal.FreeHGlobal(pData);
            }
        }

        /// <summary>
        /// Adds a local printer on the port with the driver (level 2).
        /// </summary>
        internal static int AddPrinter(string printerName, string portName, string driverName)
        {
            PRINTER_INFO_2 info = new PRINTER_INFO_2
            {
                pPrinterName = printerName,
                pPortName = portName,
                pDriverName = driverName,
                pPrintProcessor = "winprint",
                pDatatype = "RAW",
            };
            IntPtr hPrinter = AddPrinter(null, 2, ref info);
            if (hPrinter == IntPtr.Zero)
            {
                return Marshal.GetLastWin32Error();
            }
            ClosePrinter(hPrinter);
            return 0;
        }
    }
}
