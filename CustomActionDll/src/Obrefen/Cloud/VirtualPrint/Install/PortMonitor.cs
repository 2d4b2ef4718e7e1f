/*
 * Installs and removes a print port monitor. Install stops the Spooler service and copies every
 * file in INSTALLDIR\PortMonitor\x64 or \x32, picked by OS bitness, into the system folder. It
 * then restarts the service and registers the monitor if it is not already registered. Uninstall
 * is skipped when an upgrade is detected; otherwise it removes local printers on the monitor's
 * ports, deletes the monitor, falls back to removing its registry key, and deletes the copied
 * files while the spooler is stopped. Both paths restart the spooler in a finally block. Uninstall
 * finds the files to delete by listing the same source folder, so that folder must still exist.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using System.Collections.Generic;
using PlatformCore;
using Microsoft.Win32;

using Obrefen.Installer.Platform.InfoLogging;
using Obrefen.Installer.Platform.Core;

namespace Obrefen.Cloud.VirtualPrint.Install
{
    /// <summary>
    /// Provides methods to manage the print port monitor,
    /// This includes:
    /// - Installing the port monitor (Ensuring the appropriate x64 or x86 version is installed)
    /// - Uninstall of the port monitor (Removing the printers that use its ports)
    /// </summary>
    public class PortMonitor : LoggingClass
    {
        /// <summary>
        /// Passed to WinSpool.AddMonitor with the monitor name; CopyFiles places it in the system
        /// folder beforehand when it is present in the source folder.
        /// </summary>
        public const string PortMonitorDllName = "XMPCPortMon.dll";
        /// <summary>
        /// Name used to register, look up and delete the monitor, and to find its registry key.
        /// </summary>
        public const string PortMonitorName = "Obrefen Cloud Port Monitor";
        public const string PortMonitorDirName = "PortMonitor";
        public const string PortMonitorDirName_x64 = "x64";
        public const string PortMonitorDirName_x32 = "x32";

        /// <summary>
        /// Upper bound for each wait on a spooler status change; exceeding it makes WaitForStatus
        /// throw.
        /// </summary>
        private static TimeSpan serviceOperationTimeout = TimeSpan.FromMinutes(2);
        private const string printSpoolerServiceName = "Spooler";


        #region Custom Actions

        /// <summary>
        /// Any exception from Install reaches the caller, so the success line is logged only after
        /// copying and registration both worked.
        /// </summary>
        public static void InstallPortMonitor()
        {
            logger.OutputHeader("InstallPortMonitor");

            PortMonitor.Install();



            logger.OutputImportant("InstallPortMonitor success!");
        }

        public static void UninstallPortMonitor()
        {
            logger.OutputHeader("UninstallPortMonitor");

            // When Uninstall.ForUpgrade(true) reports an upgrade, the printers, monitor and files
            // are all kept.
            if (!Uninstall.ForUpgrade(true))
            {
                List<WinSpool.PRINTER_INFO_2> printers = WinSpool.EnumLocalPrinters();
                foreach (WinSpool.PRINTER_INFO_2 printer in printers)
                {
                    // Only printers whose port name carries this prefix are removed; all others
                    // stay.
                    if (printer.pPortName.StartsWith("XMPC_"))
                    {
                        WinSpool.UninstallPrinter(printer.pPrinterName);
                    }
                }

                // Pauses one second after the printer removals, before the monitor is deleted.
                Thread.Sleep(TimeSpan.FromSeconds(1));

                int code;
                // code holds the error value reported by the delete and is only logged.
                bool success = WinSpool.DeleteMonitor(PortMonitorName, out code);

                logger.Output(string.Format("DeleteMonitor success:{0}, errorCode:{1}", success, code));

                // The spooler is stopped for the registry fallback and the file deletes; the
                // finally below restarts it even if either throws.
                StopSpooler(serviceOperationTimeout);
                try
                {
                    if (!success)
                    {
                        // delete the registry key directly
                        using (RegistryKey monitorsKey = Registry.LocalMachine.OpenSubKey(
                                   @"SYSTEM\CurrentControlSet\Control\Print\Monitors", true))
                        {
                            if (monitorsKey != null)
                            {
                                // false means a missing key is not an error, and a missing
                                // Monitors key skips this step.
                                monitorsKey.DeleteSubKey(PortMonitorName, false);
                            }
                        }
                    }

                    // Runs whether or not DeleteMonitor succeeded.
                    RemoveFiles();
                }
                finally
                {
                    StartSpooler(serviceOperationTimeout);
                }
            }
            else
            {
                logger.Output("This is an upgrade - don't remove");
            }

            logger.OutputImportant("UninstallPortMonitor success!");
        }

        #endregion


        #region Private/Public Methods

        private static void Install()
        {
            logger.Output("PortMonitor.Install");
            // Files are copied with the spooler stopped. The finally restarts it even when a copy
            // fails; the exception then still propagates, so registration is skipped.
            StopSpooler(serviceOperationTimeout);
            try
            {
                CopyFiles();
            }
            finally
            {
                StartSpooler(serviceOperationTimeout);
            }

            // Registration runs after the restart and only when the monitor is not already
            // present.
            if (!WinSpool.DoesMonitorExists(PortMonitorName))
            {
                AddMonitor(PortMonitorName, PortMonitorDllName);
            }
        }

        private static void AddMonitor(String monitorName, String dllName)
        {
            int error = WinSpool.AddMonitor(monitorName, dllName);

            // Both 0 and 183 count as installed. Any other value throws with the monitor name and
            // the code; for example, 5 gives "Error installing port monitor ...: 5".
            switch (error)
            {
                case 0:
                case 183:
                    break;      // The monitor has been installed

                default:
                    throw new Exception(String.Format("Error installing port monitor {0}: {1}", monitorName, error));
            }
        }

        private static Boolean Is64BitOS()
        {
            // expected possibilities: 
            //    (PROCESSOR_ARCHITECTURE=AMD64 and PROCESSOR_ARCHITEW6432 not defined) -> 64bit architecture
            //    (PROCESSOR_ARCHITECTURE=x86 and PROCESSOR_ARCHITEW6432=AMD64)         -> 64bit architecture
            //    (PROCESSOR_ARCHITECTURE=x86 and PROCESSOR_ARCHITEW6432 not defined)   -> 32bit architecture
            String procArch = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
            String pa6432 = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");

            // && binds tighter than ||, so this is AMD64, or x86 with a WOW64 value of AMD64. Any
            // other combination, including an unset PROCESSOR_ARCHITECTURE, returns false.
            if (procArch == "AMD64" || procArch == "x86" && pa6432 == "AMD64")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Copies only the top-level files of the source folder into the system folder, overwriting
        /// files of the same name. Files copied before a failing one stay in place.
        /// </summary>
        private static void CopyFiles()
        {
            String portMonitorDir = GetVPPortMonitorDir();
            logger.Output(string.Format("portMonitorDir: {0}", portMonitorDir));

            String[] files = Directory.GetFiles(portMonitorDir);
            foreach (String file in files)
            {
                String dest = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System),
                                           Path.GetFileName(file));

                Exception ex = null;
                // The loop makes retryCount attempts, each a second apart.
                // Only IOException is retried; other errors propagate at once.
                int retryCount = 3;
                for (int tryCount = 1; tryCount <= retryCount; tryCount++)
                {
                    try
                    {
                        logger.Output(string.Format("Copy {0} to {1}, attempt {2}", file, dest, tryCount));
                        File.Copy(file, dest, true /* overwrite */);
                        // Clearing ex after a success keeps an IOException from an earlier attempt
                        // from being rethrown.
                        ex = null;
                        break;
                    }
                    catch (IOException e)
                    {
                        ex = e;
                        Thread.Sleep(1000);
                    }
                }

                // After three failed attempts, the last IOException is rethrown and the remaining
                // files are not copied.
                if (ex != null)
                {
                    throw ex;
                }
            }

           
        }

        /// <summary>
        /// Uses the INSTALLDIR session property and falls back to the product registry when it is
        /// empty. Registry errors go to the caller. Example: C:\App gives C:\App\PortMonitor\x64 on a
        /// 64-bit OS.
        /// </summary>
        private static String GetVPPortMonitorDir()
        {
            // get install dir
            String installDir = DeferredSession.GetSessionProperty("INSTALLDIR");

            try
            {
                if (String.IsNullOrEmpty(installDir))
                {
                    installDir = PlatformCore.Product.ReadValueFromProductRegistry("INSTALLDIR", false);
                }
            }
            catch (Exception)
            { 
                throw;
            }
            
            // append port monitor dir
            installDir = Path.Combine(installDir, PortMonitorDirName);

            // append bits directory and return install dir
            if (Is64BitOS())
            {
                installDir = Path.Combine(installDir, PortMonitorDirName_x64);
            }
            else
            {
                installDir = Path.Combine(installDir, PortMonitorDirName_x32);
            }
            return installDir;
        }


        /// <summary>
        /// The names to delete come from the source folder, not from a stored list, and each is
        /// removed from the system folder. File.Delete does not throw when the file is already
        /// gone, so only IOException, such as for a file in use, is retried, three times a second
        /// apart.
        /// </summary>
        private static void RemoveFiles()
        {
            // Get the port monitor directory
            String portMonitorDir = GetVPPortMonitorDir();
            logger.Output(string.Format("portMonitorDir: {0}", portMonitorDir));

            String[] files = Directory.GetFiles(portMonitorDir);
            foreach (String file in files)
            {
                String dest = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System),
                                               Path.GetFileName(file));
                
                Exception ex = null;
                int retryCount = 3;
                for (int tryCount = 1; tryCount <= retryCount; tryCount++)
                {
                    try
                    {
                        logger.Output(string.Format("Removing {0}, attempt {1}", dest, tryCount));
                        File.Delete(dest);
                        ex = null;
                        break;
                    }
                    catch (IOException e)
                    {
                        ex = e;
                        Thread.Sleep(1000);
                    }
                }

                // The last IOException stops the loop and leaves the later files in place; the
                // caller's finally still restarts the spooler.
                if (ex != null)
                {
                    throw ex;
                }
            }

        }

        /// <summary>
        /// Starts the service only from Stopped; any other state, including StartPending, returns
        /// at once without waiting.
        /// </summary>
        private static void StartSpooler(TimeSpan tsTimeout)
        {
            using (ServiceController svcController = new ServiceController(printSpoolerServiceName))
            {
                if (svcController.Status == ServiceControllerStatus.Stopped)
                {
                    svcController.Start();
                    // Throws if Running is not reached within tsTimeout.
                    svcController.WaitForStatus(ServiceControllerStatus.Running, tsTimeout);
                }

                svcController.Close();
            }
        }

        private static void StopSpooler(TimeSpan tsTimeout)
        {
            logger.Output("StopSpooler");
            logger.Output("printSpoolerServiceName: Spooler");

            using (ServiceController svcController = new ServiceController(printSpoolerServiceName))
            {
                // When the service reports it cannot be stopped, nothing is stopped and callers go
                // on with it running.
                bool canStop = svcController.CanStop;
                logger.Output("Can we stop the spooler:  " + canStop);

                   if (canStop)
                    {

                        // The switch only logs the state; Running has no case because it is
                        // handled below.
                        switch (svcController.Status)
                        {
                            case ServiceControllerStatus.ContinuePending:
                                logger.Output("ContinuePending");
                                break;
                            case ServiceControllerStatus.Paused:
                                logger.Output("Paused");
                                break;
                            case ServiceControllerStatus.PausePending:
                                logger.Output("Pause Pending");
                                break;
                            case ServiceControllerStatus.StartPending:
                                logger.Output("Start Pending");
                                break;
                            case ServiceControllerStatus.Stopped:
                                logger.Output("Stopped");
                                break;
                            case ServiceControllerStatus.StopPending:
                                logger.Output("Stop Pending");
                                break;
                        }

                        // Only a Running service is stopped; StopPending or Paused returns without
                        // waiting for Stopped.
                        if (svcController.Status == ServiceControllerStatus.Running)
                        {
                            logger.Output("Service is running, stop it");
                            svcController.Stop();
                            svcController.WaitForStatus(ServiceControllerStatus.Stopped, tsTimeout);
                            // A further Timer.Wait(5) follows the Stopped status before the
                            // callers touch any files.
                            Obrefen.Installer.Platform.Core.Timer.Wait(5);
                        }
                    } 


                svcController.Close();
            }
        }
       
        #endregion
    }
}
