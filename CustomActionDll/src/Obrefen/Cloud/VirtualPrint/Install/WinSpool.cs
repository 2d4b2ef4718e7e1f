/*
 * Wraps the Windows spooler (winspool.drv) and DIFx APIs so installer code can add and configure
 * ports through a port monitor, register, list and delete monitors, list local printers and
 * installed drivers, delete a printer, and look up a driver package path. Port operations open the
 * monitor's Xcv interface with OpenPrinter, send a null-terminated UTF-16 string through XcvData,
 * and close the handle in a finally block. The enumeration methods share a two-call pattern: a
 * size query, an unmanaged allocation of the reported size, a second call, then a walk over the
 * returned array with IncrementPtr. Some methods report failures as Win32 error codes and others
 * throw Win32Exception.
 */
using System; 
using System.Collections.Generic;
using System.Text; 
using System.Runtime.InteropServices;
using System.ComponentModel; 

namespace Obrefen.Cloud.VirtualPrint.Install
{
    /// <summary>
    /// Only static helpers and no shared state, so each method opens and releases its own handles
    /// and buffers.
    /// </summary>
    public class WinSpool
    {
        // Win32 API and some helper routines
        // http://msdn.microsoft.com/en-us/library/windows/desktop/dd183311(v=vs.85).aspx
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool XcvData(IntPtr hXcv, string pszDataName, IntPtr InputData, uint cbInputData, IntPtr OutputData, uint cbOutputData, out uint cbOutputNeeded, out uint dwStatus);

        /// <summary>
        /// Declared as a class rather than a struct so the marshaller passes a pointer to it, which
        /// is what OpenPrinter's default-settings parameter takes; field order must stay as in the
        /// native struct because the layout is sequential.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private class PRINTER_DEFAULTS
        {
            public String pDatatype;
            public IntPtr pDevMode;
            /// <summary>
            /// Access mask requested when the handle is opened; callers here set administer access
            /// for monitor handles and the all-access mask for deleting a printer.
            /// </summary>
            public int DesiredAccess;
        }
        /// <summary>
        /// Returns nonzero on success; on failure the callers read Marshal.GetLastWin32Error, which
        /// SetLastError = true makes available.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int OpenPrinter(string pPrinterName, ref IntPtr phPrinter, PRINTER_DEFAULTS pDefault);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// Win32 error for a buffer that is too small; each size query in this class checks for it
        /// before allocating.
        /// </summary>
        internal const int ERROR_INSUFFICIENT_BUFFER = 122;

        /* http://msdn.microsoft.com/library/en-us/print/printing_16tq.asp */
        /*
        typedef struct _MONITOR_INFO_2 {  // mi2
          LPTSTR   pName;
          LPTSTR   pEnvironment;
          LPTSTR   pDLLName;
        }
        */
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct MONITOR_INFO_2
        {
            /// <summary>
            /// The three strings are marshaled as pointers to native strings, so their order here
            /// is the native layout.
            /// </summary>
            public string pName;
            public string pEnvironment;
            public string pDLLName;
        }

        /*
        typedef struct _PRINTER_INFO_2 {  // pri2
          LPTSTR   pServerName;
          LPTSTR   pPrinterName;
          LPTSTR   pShareName;
          LPTSTR   pPortName;
          LPTSTR   pDriverName;
          LPTSTR   pComment;
          LPTSTR   pLocation;
          LPDEVMODE pDevMode;
          LPTSTR   pSepFile;
          LPTSTR   pPrintProcessor;
          LPTSTR   pDatatype;
          LPTSTR   pParameters;
          PSECURITY_DESCRIPTOR pSecurityDescriptor;
          DWORD    Attributes;
          DWORD    Priority;
          DWORD    DefaultPriority;
          DWORD    StartTime;
          DWORD    UntilTime;
          DWORD    Status;
          DWORD    cJobs;
          DWORD    AveragePPM;
        } 
        */
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct PRINTER_INFO_2
        {
            /// <summary>
            /// Fields mirror the native struct above in order; the IntPtr members (devmode and
            /// security descriptor) are not followed, and they are only valid while the enumeration
            /// buffer exists, which EnumLocalPrinters frees before returning.
            /// </summary>
            public String pServerName;
            public String pPrinterName;
            public String pShareName;
            public String pPortName;
            public String pDriverName;
            public String pComment;
            public String pLocation;
            public IntPtr pDevMode;
            public String pSepFile;
            public String pPrintProcessor;
            public String pDatatype;
            public String pParameters;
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

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct DRIVER_INFO_8
        {
            /// <summary>
            /// Order and member sizes must match the native level-8 driver record, because
            /// EnumPrinterDrivers steps through the buffer by Marshal.SizeOf of this struct; one
            /// wrong size would misread every record after the first.
            /// </summary>
            public UInt32 cVersion;
            public String pName;
            public String pEnvironment;
            public String pDriverPath;
            public String pDataFile;
            public String pConfigFile;
            public String pHelpFile;
            public String pDependentFiles;
            public String pMonitorName;
            public String pDefaultDataType;
            /// <summary>
            /// Fields prefixed pszz hold lists separated by nulls; marshaling to String stops at
            /// the first null, so only the first entry comes through.
            /// </summary>
            public String pszzPreviousNames;
            /// <summary>
            /// FILETIME is two 32-bit halves, keeping the date at 8 bytes as in the native layout.
            /// </summary>
            public System.Runtime.InteropServices.ComTypes.FILETIME ftDriverDate;
            public Int64 dwDriverVersion;
            public String pszMfgName;
            public String pszOEMUrl;
            public String pszHardwareID;
            public String pszProvider;
            public String pszPrintProcessor;
            public String pszVendorSetup;
            public String pszzColorProfiles;
            public String pszInfPath;
            public UInt32 dwPrinterDriverAttributes;
            public String pszzCoreDriverDependencies;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftMinInboxDriverVerDate;
            public Int64 dwlMinInboxDriverVerVersion;
        }
        

        /// <summary>
        /// Flags lets values be combined with |; EnumLocalPrinters passes only PRINTER_ENUM_LOCAL.
        /// CONNECTIONS and FAVORITE share the value 0x4.
        /// </summary>
        [Flags]
        private enum PrinterEnumFlags
        {
            PRINTER_ENUM_DEFAULT = 0x00000001,
            PRINTER_ENUM_LOCAL = 0x00000002,
            PRINTER_ENUM_CONNECTIONS = 0x00000004,
            PRINTER_ENUM_FAVORITE = 0x00000004,
            PRINTER_ENUM_NAME = 0x00000008,
            PRINTER_ENUM_REMOTE = 0x00000010,
            PRINTER_ENUM_SHARED = 0x00000020,
            PRINTER_ENUM_NETWORK = 0x00000040,
            PRINTER_ENUM_EXPAND = 0x00004000,
            PRINTER_ENUM_CONTAINER = 0x00008000,
            /// <summary>
            /// The mask covers exactly the bits used by ICON1 through ICON8.
            /// </summary>
            PRINTER_ENUM_ICONMASK = 0x00ff0000,
            PRINTER_ENUM_ICON1 = 0x00010000,
            PRINTER_ENUM_ICON2 = 0x00020000,
            PRINTER_ENUM_ICON3 = 0x00040000,
            PRINTER_ENUM_ICON4 = 0x00080000,
            PRINTER_ENUM_ICON5 = 0x00100000,
            PRINTER_ENUM_ICON6 = 0x00200000,
            PRINTER_ENUM_ICON7 = 0x00400000,
            PRINTER_ENUM_ICON8 = 0x00800000,
            PRINTER_ENUM_HIDE = 0x01000000,

            /* Windows 7 */
            PRINTER_ENUM_CATEGORY_ALL = 0x02000000,
            PRINTER_ENUM_CATEGORY_3D = 0x04000000
        }


        /// <summary>
        /// The public AddMonitor below calls this overload with level 2; zero means failure.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int AddMonitor(string pName, uint Level, ref MONITOR_INFO_2 pMonitors);


        /// <summary>
        /// Zero means failure; the public DeleteMonitor below then reads the last error.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int DeleteMonitor(string pName, string pEnvironment, string pMonitorName);


        /// <summary>
        /// Called first with a null buffer to learn the size, then with a buffer; pcbNeeded reports
        /// bytes and pcReturned the number of records.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool EnumMonitors(string pName, uint level, IntPtr pMonitors, uint cbBuf, ref uint pcbNeeded, ref uint pcReturned);


        /// <summary>
        /// Takes a handle from OpenPrinter; UninstallPrinter opens it with the all-access mask
        /// before calling.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool DeletePrinter(IntPtr hPrinter);


        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool EnumPrinters(PrinterEnumFlags Flags, string Name, uint Level, IntPtr pPrinterEnum, uint cbBuf, ref uint pcbNeeded, ref uint pcReturned);

        /// <summary>
        /// Called by EnumPrinterDrivers with a null server and a null environment.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool EnumPrinterDrivers(string pName, string pEnvironment, UInt32 level, IntPtr pDriverInfo, uint cdBuf, ref uint pcbNeeded, ref uint pcRetruned);


        /// <summary>
        /// The code compares this function's return value directly with Win32 error codes instead
        /// of reading the last error.
        /// </summary>
        [DllImport("DIFxAPI.dll", CharSet= CharSet.Auto, SetLastError=true)]
        private static extern int DriverPackageGetPath(string DriverPackageInfPath, [Out] System.Text.StringBuilder pDestInfPath, out int pNumOfChars);


        /// <summary>
        /// Adds the port.
        /// </summary>
        /// <param name="portName">Name of the port.</param>
        /// <returns></returns>
        public static int AddPort(string portName, string monitorName = "Local Port")
        {
            // Every branch below overwrites this, so the initial value never reaches the caller;
            // an exception from the interop calls propagates after the finally block runs.
            int nErrorCode = -1;

            IntPtr hPrinter = IntPtr.Zero;
            IntPtr pPortName = IntPtr.Zero;

            try
            {
                PRINTER_DEFAULTS defaults = new PRINTER_DEFAULTS();
                defaults.pDatatype = null;
                defaults.pDevMode = IntPtr.Zero;
                defaults.DesiredAccess = 1; //SERVER_ACCESS_ADMINISTER;

                // A leading comma, XcvMonitor and the monitor name ask OpenPrinter for the
                // monitor's Xcv handle; the default gives ",XcvMonitor Local Port".
                string strPrinterName = String.Format(",XcvMonitor {0}", monitorName);

                if (OpenPrinter(strPrinterName, ref hPrinter, defaults) != 0)
                {
                    // XcvData receives a raw byte count, so the terminator must sit inside the
                    // copied characters; the check avoids adding a second one.
                    if (!portName.EndsWith("\0"))
                    {
                        portName = portName + "\0";
                    }

                    // Two bytes per UTF-16 char, terminator included: "P1" becomes "P1\0", 3
                    // chars, 6 bytes.
                    uint nNeeded = (uint)(portName.Length * 2);
                    pPortName = Marshal.AllocHGlobal((int)nNeeded);
                    // Copies chars rather than bytes, so the count is portName.Length and the
                    // buffer ends exactly at the terminator.
                    Marshal.Copy(portName.ToCharArray(), 0, pPortName, portName.Length);

                    uint nNeeded2, nStatus;

                    // No output buffer is given, so nNeeded2 goes unused; when XcvData itself
                    // succeeds, nStatus holds the monitor's result for the AddPort command and
                    // becomes the return value.
                    if (XcvData(hPrinter, "AddPort", pPortName, nNeeded, IntPtr.Zero, 0, out nNeeded2, out nStatus))
                    {
                        nErrorCode = (int)nStatus;
                    }
                    else
                    {
                        // The call itself failed, so the last Win32 error is returned instead of a
                        // monitor status.
                        nErrorCode = Marshal.GetLastWin32Error();
                    }
                }
                else
                {
                    nErrorCode = Marshal.GetLastWin32Error();
                }
            }
            finally
            {
                // Runs on success and on exception; the handle and the buffer are checked
                // separately because either may still be unset.
                if (hPrinter != IntPtr.Zero)
                    ClosePrinter(hPrinter);

                if (pPortName != IntPtr.Zero)
                    Marshal.FreeHGlobal(pPortName);
            }

            return nErrorCode;
        }

        public static int ConfigureCloudPort(string portName, string monitorName, string ipAddr, string pdl)
        {
            int nErrorCode = -1;

            IntPtr hPrinter = IntPtr.Zero;
            IntPtr pData = IntPtr.Zero;

            try
            {
                PRINTER_DEFAULTS defaults = new PRINTER_DEFAULTS();
                defaults.pDatatype = null;
                defaults.pDevMode = IntPtr.Zero;
                defaults.DesiredAccess = 1; //SERVER_ACCESS_ADMINISTER;

                string strPrinterName = String.Format(",XcvMonitor {0}", monitorName);

                if (OpenPrinter(strPrinterName, ref hPrinter, defaults) != 0)
                {
                    // Packs the settings into one string: portName "P1", ipAddr "H" and pdl "D"
                    // give "P1:H,D", sent as 7 chars or 14 bytes once the terminator is added.
                    string strData = String.Format("{0}:{1},{2}", portName, ipAddr, pdl);
                    if (!strData.EndsWith("\0"))
                    {
                        strData = strData + "\0";
                    }

                    UInt32 nNeeded = (uint) (strData.Length * 2);
                    pData = Marshal.AllocHGlobal((int)nNeeded);
                    Marshal.Copy(strData.ToCharArray(), 0, pData, strData.Length);
                    UInt32 nNeeded2, nStatus;

                    // The command name is passed to the opened monitor, not handled by the
                    // spooler; as in AddPort, nStatus carries the monitor's reply when XcvData
                    // itself succeeds.
                    if (XcvData(hPrinter, "ConfigureCloudPort", pData, nNeeded, IntPtr.Zero, 0, out nNeeded2, out nStatus))
                    {
                        nErrorCode = (int)nStatus;
                    }
                    else
                    {
                        nErrorCode = Marshal.GetLastWin32Error();
                    }
                }
                else
                {
                    nErrorCode = Marshal.GetLastWin32Error();
                }
            }
            finally
            {
                if (hPrinter != IntPtr.Zero)
                    ClosePrinter(hPrinter);

                if (pData != IntPtr.Zero)
                    Marshal.FreeHGlobal(pData);
            }

            return nErrorCode;
        }

        public static int AddMonitor(string monitorName, string monitorDllName)
        {
            // Zero means success; a failure that leaves the last error at zero is reported as -1,
            // so callers never read it as success.
            int nStatus = 0;
            MONITOR_INFO_2 mi2 = new MONITOR_INFO_2() { pDLLName = monitorDllName, pEnvironment = null, pName = monitorName };
            // Resolves to the private extern overload, since (null, int, ref MONITOR_INFO_2)
            // matches it and not this method; the null server name targets the local machine.
            int rc = AddMonitor(null, 2, ref mi2);
            if (rc == 0)
            {
                nStatus = Marshal.GetLastWin32Error();
                if (nStatus == 0)
                    nStatus = -1;
            }

            return nStatus;
        }

        public static List<MONITOR_INFO_2> GetMonitors()
        {
            List<MONITOR_INFO_2> retList = new List<MONITOR_INFO_2>();
            uint cbBuf = 0;
            uint pcReturned = 0; 
            // The normal path fails here and sets cbBuf to the required bytes; a success on this
            // zero-size query is treated as unexpected and thrown.
            if (EnumMonitors(null, 2, IntPtr.Zero, 0, ref cbBuf, ref pcReturned))
            {
                throw new Exception("EnumMonitors should fail!");
            }

            int nError = Marshal.GetLastWin32Error();
            // Any other error skips allocation and is thrown as a Win32Exception below.
            if (nError == ERROR_INSUFFICIENT_BUFFER)
            {
                IntPtr pBuffer = Marshal.AllocHGlobal((int)cbBuf);

                try
                {
                    // cbBuf goes in both as the buffer size and as the by-ref needed count; the
                    // size is read before the call can update it.
                    if (EnumMonitors(null, 2, pBuffer, cbBuf, ref cbBuf, ref pcReturned))
                    {
                        IntPtr pData = pBuffer;
                        Type type = typeof(MONITOR_INFO_2);
                        // Records lie back to back, so stepping by the marshaled size of one
                        // record reaches the next: with pcReturned 3 the reads start at offsets 0,
                        // size and 2*size.
                        int size = Marshal.SizeOf(type);
                        for (int i = 0; i < pcReturned; i++)
                        {
                            // PtrToStructure copies the native strings into managed strings, so
                            // the returned list stays usable after finally frees the buffer.
                            retList.Add((MONITOR_INFO_2)Marshal.PtrToStructure(pData, type));
                            pData = IncrementPtr(pData, size);
                        }

                        return retList;
                    }
                    nError = Marshal.GetLastWin32Error();
                }
                finally
                {
                    if (IntPtr.Zero != pBuffer)
                        Marshal.FreeHGlobal(pBuffer);
                }
            }

            // Also reached when the second call fails. The last error is read before the buffer is
            // freed.
            throw new Win32Exception(nError);
        }

        /// <summary>
        /// This method is Win64/Win32 compatible.
        /// </summary>
        /// <param name="pPtr"></param>
        /// <param name="increment"></param>
        /// <returns></returns>
        private static IntPtr IncrementPtr(IntPtr pPtr, int increment)
        {
            // Picks the arithmetic width from IntPtr.Size so it matches the process: 8 uses Int64,
            // otherwise Int32. For example, address 4096 plus 24 gives 4120 with either width.
            IntPtr retPtr = IntPtr.Zero;
            if (IntPtr.Size == 8) // 64 bit address
            {
                Int64 ptrAddr = pPtr.ToInt64();
                ptrAddr = ptrAddr + increment;
                retPtr = new IntPtr(ptrAddr);
            }
            else
            {
                Int32 ptrAddr = pPtr.ToInt32();
                ptrAddr = ptrAddr + increment;
                retPtr = new IntPtr(ptrAddr);
            }
            return retPtr;
        }

        public static List<DRIVER_INFO_8> EnumPrinterDrivers()
        {
            // Level 8 selects DRIVER_INFO_8 records, matching the struct used to read them.
            UInt32 level = 8;
            uint cdBuf = 0;
            uint pcReturned = 0;

            // Unlike GetMonitors, a success on the size query is taken to mean no drivers and
            // yields an empty list.
            if (EnumPrinterDrivers(null, null, level, IntPtr.Zero, 0, ref cdBuf, ref pcReturned))
            {
                return new List<DRIVER_INFO_8>();
            }

            int nError = Marshal.GetLastWin32Error();
            if (nError == ERROR_INSUFFICIENT_BUFFER)
            {
                IntPtr pPtr = Marshal.AllocHGlobal((int)cdBuf);

                try
                {
                    if (EnumPrinterDrivers(null, null, level, pPtr, cdBuf, ref cdBuf, ref pcReturned))
                    {
                        List<DRIVER_INFO_8> retList = new List<DRIVER_INFO_8>();
                        IntPtr cPtr = pPtr;
                        Type type = typeof(DRIVER_INFO_8);
                        int size = Marshal.SizeOf(type);

                        for (int i = 0; i < pcReturned; i++)
                        {
                            retList.Add((DRIVER_INFO_8)Marshal.PtrToStructure(cPtr, type));
                            cPtr = IncrementPtr(cPtr, size);
                        }

                        return retList;
                    }
                    // Reached when the sized call still fails; the error is captured before
                    // finally frees the buffer and is thrown below.
                    nError = Marshal.GetLastWin32Error();
                }
                finally
                {
                    if (IntPtr.Zero != pPtr)
                        Marshal.FreeHGlobal(pPtr);
                }
            }

            throw new Win32Exception(nError);
        }

        public static List<PRINTER_INFO_2> EnumLocalPrinters()
        {
            // Only locally installed printers are listed.
            PrinterEnumFlags locallyInstalledPrintersFlags = PrinterEnumFlags.PRINTER_ENUM_LOCAL;
            UInt32 level = 2; // PRINTER_INFO_2
            uint cbBuf = 0;
            uint pcReturned = 0;

            // A success on the size query returns an empty list, as in EnumPrinterDrivers.
            if (EnumPrinters(locallyInstalledPrintersFlags, null, level, IntPtr.Zero, 0, ref cbBuf, ref pcReturned))
            {
                return new List<PRINTER_INFO_2>();
            }

            int nError = Marshal.GetLastWin32Error();
            if (nError == ERROR_INSUFFICIENT_BUFFER)
            {
                IntPtr pPtr = Marshal.AllocHGlobal((int)cbBuf);

                try
                {
                    if (EnumPrinters(locallyInstalledPrintersFlags, null, level, pPtr, cbBuf, ref cbBuf, ref pcReturned))
                    {
                        List<PRINTER_INFO_2> retList = new List<PRINTER_INFO_2>();
                        IntPtr cPtr = pPtr;
                        Type type = typeof(PRINTER_INFO_2);
                        int size = Marshal.SizeOf(type);
                        for (int i = 0; i < pcReturned; i++)
                        {
                            retList.Add((PRINTER_INFO_2)Marshal.PtrToStructure(cPtr, type));
                            cPtr = IncrementPtr(cPtr, size);
                        }

                        return retList;
                    }
                    // Reached when the sized call still fails; the error is captured before
                    // finally frees the buffer and is thrown below.
                    nError = Marshal.GetLastWin32Error();
                }
                finally
                {
                    if (IntPtr.Zero != pPtr)
                        Marshal.FreeHGlobal(pPtr);
                }
            }

            throw new Win32Exception(nError);
        }
        /// <summary>
        /// Enumerates all monitors on each call and compares names with ==, an exact,
        /// case-sensitive match; an enumeration error surfaces as the Win32Exception from
        /// GetMonitors.
        /// </summary>
        public static bool DoesMonitorExists(string monitorName)
        {
            List<MONITOR_INFO_2> monitors = GetMonitors();
            return monitors.Exists(m => m.pName == monitorName);
        }

        public static string GetDriverPackagePath(string infFilePath)
        {
            try
            {
                int bufCount = 0;
                // The first call, with a null StringBuilder, only asks for the length in bufCount;
                // any result other than ERROR_INSUFFICIENT_BUFFER ends in null.
                int res = DriverPackageGetPath(infFilePath, null, out bufCount);
                if (res == ERROR_INSUFFICIENT_BUFFER)
                {
                    // Two chars of capacity beyond the reported count leave room for the
                    // terminator.
                    System.Text.StringBuilder sb = new StringBuilder(bufCount + 2);
                    res = DriverPackageGetPath(infFilePath, sb, out bufCount);
                    if (res == 0)
                    {
                        return sb.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }
            // Null covers every failure: unexpected return codes from either call and any
            // exception, including a DllNotFoundException when DIFxAPI.dll cannot be loaded, which
            // the empty catch swallows.
            return null;
        }

        public static void UninstallPrinter(string printerName)
        {
            IntPtr hPrinter = IntPtr.Zero;
            // Opened with the all-access mask named in the comment, because the same handle is
            // then passed to DeletePrinter.
            PRINTER_DEFAULTS Default = new PRINTER_DEFAULTS()
                                            {
                                                DesiredAccess = 0xf000c,//PRINTER_ALL_ACCESS,
                                                pDatatype = null,
                                                pDevMode = IntPtr.Zero,
                                            };

            try
            {
                // Failures throw Win32Exception here rather than returning a code as AddPort and
                // ConfigureCloudPort do.
                if (OpenPrinter(printerName, ref hPrinter, Default) == 0)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                if (!DeletePrinter(hPrinter))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                // Closed whether the deletion succeeded or threw.
                if (IntPtr.Zero != hPrinter)
                {
                    ClosePrinter(hPrinter);
                }
            }
        }

        public static bool DeleteMonitor(string name, out int errorCode)
        {
            // On failure the result is false and errorCode holds the last Win32 error; on success
            // the result is true and errorCode stays 0.
            errorCode = 0;
            // Calls the three-string extern overload with a null server and a null environment;
            // this public method takes (string, out int), so it cannot resolve to itself.
            if (DeleteMonitor(null, null, name) == 0)
            {
                errorCode= Marshal.GetLastWin32Error();
                return false;
            }
            return true;
        }
    }
}
