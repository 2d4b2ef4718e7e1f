/*
 * Manages the JobSubmission tool as a program started at logon. Install writes an HKLM Run value
 * pointing at INSTALLDIR\JobSubmission\JobSubmission.exe, and LaunchJobSubmissionApp starts that
 * file once using the session's INSTALLDIR. Uninstall kills every running copy and then deletes
 * the Run value. The two constants tie these together: one names the Run value, the other the
 * executable, and the process name to kill is derived from it. StopRunningInstance throws when
 * copies survive, and because uninstall calls it first, the Run value is then left in place.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using Obrefen.Installer.Platform.InfoLogging;

namespace Obrefen.Cloud.VirtualPrint.Install
{
    public class JobSubmissionApp : LoggingClass
    {
        /// <summary>
        /// Name of the value under the Run key; install and uninstall must use the same name, or
        /// uninstall leaves the entry behind.
        /// </summary>
        const string runRegistryKeyValue = "XMPCJobMonitor";
        const string JobSubmissionFileName = "JobSubmission.exe";

      
        public static void InstallJobSubmissionApp(String INSTALLDIR)
        {
            logger.OutputHeader("InstallJobSubmissionApp");

            // Example: INSTALLDIR C:\Apps gives C:\Apps\JobSubmission\JobSubmission.exe.
            string installedFileName = Path.Combine(INSTALLDIR, Path.Combine("JobSubmission", JobSubmissionFileName));
            logger.Output(string.Format("installedFileName: {0}", installedFileName));


            // HKLM Run starts the tool at logon for every user; writing it needs admin rights, and
            // CreateSubKey also opens the key if it already exists. The path is quoted, as the
            // install folder may hold spaces.
            using (RegistryKey runKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
            {
                runKey.SetValue(runRegistryKeyValue, "\"" + installedFileName + "\"", RegistryValueKind.String);
            }

            logger.OutputImportant("InstallJobSubmissionApp success");
        }

        /// <summary>
        /// Uninstall the JobSubmission app from system
        /// </summary>
        public static void UninstallJobSubmissionApp()
        {
            logger.OutputHeader("UninstallJobSubmissionApp");

            StopRunningInstance();

            using (RegistryKey runKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
            {
                // Passing false makes a missing value a no-op, so a second uninstall does not
                // throw.
                runKey.DeleteValue(runRegistryKeyValue, false);
            }

            logger.OutputImportant("UninstallJobSubmissionApp success");
        }

       
        

        /// <summary>
        /// Stop the JobSubmission app if it is running
        /// </summary>
        public static void StopRunningInstance()
        {
            logger.Output("Stop the JobSubmission app");

            var processName = Path.GetFileNameWithoutExtension(JobSubmissionFileName);

            // Matches by file name without extension, JobSubmission, across all sessions on the
            // machine; Kill only requests termination, so the exit is checked below.
            var processes = Process.GetProcessesByName(processName);
            foreach (var process in processes)
            {
                process.Kill();
            }

            {
                // Polls up to four times with a 10-second sleep each, so it waits about 40 seconds
                // at most, and stops as soon as no matching process is found.
                int retryLimit = 4;
                processes = Process.GetProcessesByName(processName);
                while (processes.Length > 0 && retryLimit > 0)
                {
                    retryLimit--;
                    System.Threading.Thread.Sleep(new TimeSpan(0, 0, 0, 10));
                    processes = Process.GetProcessesByName(processName);
                }

                // One last check after the loop; any copy still running becomes an
                // ApplicationException for the caller.
                processes = Process.GetProcessesByName(processName);
                if (processes.Length > 0)
                {
                    throw new ApplicationException("Unable to shutdown job submission application.");
                }
            }
        }

        public static void LaunchJobSubmissionApp()
        {
            // INSTALLDIR is read from the current session properties rather than passed in; the
            // using disposes the Process handle at once and does not wait for the tool.
            string installedFileName = Path.Combine(PlatformCore.Session.GetSessionProperty("INSTALLDIR"), Path.Combine("JobSubmission", JobSubmissionFileName));

            using (System.Diagnostics.Process.Start(installedFileName))
            {
            }
        }

       
    }
}
