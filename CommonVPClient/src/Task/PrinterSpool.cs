namespace Obrefen.Cloud.CommonVPClient.Task
{
    using System;
    using System.Runtime.InteropServices;
    using Obrefen.Cloud.VirtualPrint.Install;

    /// <summary>
    /// The print spooler call of the printer installation that the installer's WinSpool (compiled in
    /// from the custom actions, which adds and configures the ports) lacks: adding the printer.
    /// Returns 0 on success, otherwise a Win32 status code.
    /// </summary>
    internal static class PrinterSpool
    {
        internal const int ERROR_ALREADY_EXISTS = 183;
        internal const int ERROR_PRINTER_ALREADY_EXISTS = 1802;

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr AddPrinter(string pName, uint Level, ref WinSpool.PRINTER_INFO_2 pPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// Adds a local printer on the port with the driver (level 2).
        /// </summary>
        internal static int AddPrinter(string printerName, string portName, string driverName)
        {
            WinSpool.PRINTER_INFO_2 info = new WinSpool.PRINTER_INFO_2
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
