/*
 * Creates the process-wide HTML logger and registers it as the default for Logging. In a custom
 * action it resolves the log path from session properties; in the bootstrapper it is given the
 * path. Later calls merge bootstrapper or MSI log files into that logger and delete the source
 * files. defaultLogger is shared state, so the load methods need one of the setup calls to have
 * run first.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using Obrefen.Installer.Platform.Core;
using Obrefen.Installer.Platform.Core.Bootstrapper;
using Obrefen.Installer.Platform.InfoLogging;
using Obrefen.Installer.Platform.InfoLogging.LogFileLoaders;
using System.IO;

namespace CustomActionDll
{
    public static class ProductLogging
    {
        /// <summary>
        /// Replaced on every setup call; stays null until one runs.
        /// </summary>
        public static HTMLLogger defaultLogger = null;

        public static void SetCALogging(Session session)
        {
            try
            {
                String log = null;
                try
                    {
                        log = session["LOG"];

                    }
                    catch (Exception )
                    {
                        log = null;
                    }
                
                // The path lookup order is the immediate session LOG, then the deferred session
                // LOG, then a new file in the platform log folder named from SHORTNAME and
                // ProductVersion.
                if (String.IsNullOrEmpty(log))
                {
                    try
                    {
                        log = PlatformCore.DeferredSession.GetSessionProperty("LOG");

                    }
                    catch (Exception )
                    {
                        log = null;
                    }
                }
                
                if (String.IsNullOrEmpty(log))
                {
                    try
                    {
                        log = PlatformCore.Support.GetTalriraLogFolder() + String.Format("Obrefen_{0}_{1}.html", session["SHORTNAME"], session["ProductVersion"]);
                        // Writing the built path back to LOG lets later calls in this session
                        // reuse the same file.
                        session["LOG"] = log;
                    }
                    catch (Exception)
                    {
                        log = null;
                    }

                }





                // Runs even when every lookup failed and log is null.
                defaultLogger = new HTMLLogger(log);


                Logging.SetDefaultLogger(defaultLogger);

                try
                {
                    // With a bootstrapper that shows UI, the flag is set first, so no start header
                    // is written here.
                    if (session["BOOTSTRAPPER"] == "TRUE" && session["SHOWUI"] == "TRUE")
                    {
                        session["LOGSTARTED"] = "yes";
                    }

                    // LOGSTARTED keeps the start header to one per session; UNINSTALLING equal to
                    // YES picks the uninstall header.
                    if (session["LOGSTARTED"] != "yes")
                    {
                        session["LOGSTARTED"] = "yes";
                        if (session["UNINSTALLING"] == "YES")
                        {
                            defaultLogger.StartLog("Uninstall Log Start:");
                        }
                        else
                        {
                            defaultLogger.StartLog("Install Log Start:");
                        }

                    }
                }
                catch (Exception)
                {

                }
            }
            catch (Exception)
            {

            }
        }

        public static void SetBSLogging(string logFile)
        {
            try
            {
                defaultLogger = new HTMLLogger(logFile);
                // StartLog runs before the logger becomes the default, always with the install
                // header.
                defaultLogger.StartLog("Install Log Start:");
                Logging.SetDefaultLogger(defaultLogger);

            }
            catch (Exception)
            {

            }

        }

        public static void LoadBootstrapperLog(string bootstrapperLogFile)
        {
            // Throws if no setup call has set defaultLogger. The file is deleted only after a
            // successful load.
            defaultLogger.LoadLogFile(new RawEntryLogFileLoader(bootstrapperLogFile));
            File.Delete(bootstrapperLogFile);
        }

        public static void LoadMSILog(string msiLogFile)
        {
            // Works like LoadBootstrapperLog but parses the file as an MSI log.
            defaultLogger.LoadLogFile(new MSILogFileLoader(msiLogFile));
            File.Delete(msiLogFile);

        }
    }
}
