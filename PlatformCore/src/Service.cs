/*
 * Controls Windows services through ServiceController and runs .NET installer assemblies through
 * AssemblyInstaller. StopService and StartService each open their own controller, issue a command,
 * wait for the wanted status and close the controller in a finally block, so no controller
 * outlives a call. They report the outcome as a bool and log their steps. Exceptions from the
 * command and wait calls are caught, and only StartService can be asked to throw instead.
 * InstallService runs one installer action chosen by name and rethrows any failure after logging
 * it.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Collections;
using System.IO;

using Obrefen.Installer.Platform.InfoLogging;

namespace PlatformCore
{
    public class Service : LoggingClass
    {
        /// <summary>
        /// Stop the Service and wait up to 45 seconds to 
        /// check if service status is "STOPPED"
        /// </summary>
        public static bool StopService(string serviceName)
        {
            LoggingClass.logger.Output("[StopService]");
            LoggingClass.logger.Output("serviceName: " + serviceName);

            // Declared outside the try so the finally block can reach it; it stays null if the
            // constructor throws.
            ServiceController service = null;
            try
            {
                service = new ServiceController(serviceName);
                //User may not have permission to stop the Service, hence the first try-catch block
                try
                {
                    LoggingClass.logger.Output("Stopping Service:" + serviceName);
                    service.Stop();
                }
                catch (Exception ex)
                {
                    LoggingClass.logger.OutputWarning("StopService[Initial Attempt to Stop]exception: " + ex.Message);
                }

                //Wait for maximum 45 seconds for the service to Stop
                LoggingClass.logger.Output("Launching WaitForStatus with 45 second timespan ");
                // WaitForStatus throws when 45 seconds pass without the Stopped status. That
                // exception is caught so the status check below still decides the result.
                try
                {
                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(45));
                }
                catch (Exception ex)
                {
                    LoggingClass.logger.OutputWarning("StopService[WaitForStatus]exception: " + ex.Message);
                }

                // Only Stopped counts as success; a service left in StopPending after the wait,
                // for example, returns false.
                if (service.Status == ServiceControllerStatus.Stopped)
                {
                    LoggingClass.logger.Output("StopService[System.ServiceProcess.ServiceControllerStatus.Stopped]");
                    return true;
                }
                else
                {
                    LoggingClass.logger.Output("Service is still running");
                    LoggingClass.logger.Output("Status: " + service.Status.ToString());
                }
                LoggingClass.logger.Output("StopService[false]");
                return false;

            }
            catch (Exception ex)
            {
                // Reached when a call outside the inner try blocks throws, for example reading
                // Status for a service name that does not exist. The method then returns false.
                LoggingClass.logger.OutputWarning("StopService[Main Exception]: " + ex.Message);
            }
            finally
            {
                if (service != null)
                    service.Close();
            }
            LoggingClass.logger.Output("StopService[false-1]");
            return false;
        }

        /// <summary>
        /// wait chooses whether to confirm the Running status. retries is how many extra
        /// stop-and-restart passes are allowed after the first wait, and timeOut is the number of
        /// seconds each wait may take.
        /// </summary>
        public static bool StartService(string serviceName, bool wait, int retries, bool throwExceptionOnFailure, int timeOut)
        {
            LoggingClass.logger.Output("[StartService]");
            LoggingClass.logger.Output("serviceName=" + serviceName);
            LoggingClass.logger.Output("wait=" + wait.ToString());
            LoggingClass.logger.Output("retries=" + retries.ToString());
            LoggingClass.logger.Output("throwExceptionOnFailure=" + throwExceptionOnFailure.ToString());
            LoggingClass.logger.Output("timeOut=" + timeOut.ToString());
            ServiceController service = null;

            try
            {
                service = new ServiceController(serviceName);
                try
                {
                    LoggingClass.logger.Output("Starting Service:" + serviceName);
                    if (service.Status == ServiceControllerStatus.Paused)
                        service.Continue();
                    else
                        service.Start();

                    // Without wait, success only means the command was issued, not that the
                    // service reached Running.
                    if (!wait)
                    {
                        LoggingClass.logger.Output("StartService[true-1]");
                        return true;
                    }
                }
                catch (Exception e)
                {
                    // Start throws when the service is already running, so an exception with a
                    // Running status counts as success. Any other status is treated as a failure.
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        LoggingClass.logger.Output("StartService[true-2]");
                        return true;
                    }
                    else
                    {
                        LoggingClass.logger.Output("Starting Service Exception:" + e.Message);
                        if (throwExceptionOnFailure)
                        {
                            // This throw is inside the outer try, so the outer catch catches it,
                            // logs it again and rethrows it wrapped in a new Exception with this
                            // one as its inner exception.
                            throw e;
                        }
                        LoggingClass.logger.Output("StartService[false-3]");
                        return false;
                    }
                }

                // ********************************************************************************************************************
                // -Wait for the service Status to become "RUNNING"
                // -If the service is "RUNNING", return, otherwise stop and start it again within the allowed 'No of [Total] Retries' 
                //  If still unable to start the service, raise Exception when requested
                // ********************************************************************************************************************
                for (int retrycount = 0; retrycount < retries + 1; retrycount++)
                {
                    // The loop runs retries + 1 passes. With retries = 2 and timeOut = 30 there
                    // are three passes; each waits up to 30 seconds for Running and, if that is
                    // not reached, up to 30 more for Stopped before restarting, about 180 seconds
                    // of waiting at most. A retries of -1 or less skips the loop and goes straight
                    // to failure.
                    LoggingClass.logger.Output("Waiting for the service to Run");
                    try
                    {
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(timeOut));
                    }
                    // this is sometimes not really an exception, but just the fact that we timed out
                    catch { }

                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        LoggingClass.logger.Output("StopService[true-4]");
                        return true;
                    }

                    LoggingClass.logger.Output("Service not running");
                    try
                    {
                        LoggingClass.logger.Output("Try Stopping It");
                        // Stop and the wait for Stopped may each fail without ending the pass, so
                        // a service that cannot be stopped still gets the Start call below.
                        service.Stop();
                    }
                    catch (Exception ex)
                    {
                        LoggingClass.logger.Output("Service Stop Exception:" + ex.Message);
                    }

                    try
                    {
                        // Wait for the service to stop
                        LoggingClass.logger.Output("Waiting for the service to Stop");
                        service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(timeOut));
                    }
                    catch { }

                    try
                    {
                        LoggingClass.logger.Output("Try restarting Service:" + serviceName);
                        service.Start();
                    }
                    catch (Exception e)
                    {
                        LoggingClass.logger.OutputWarning("StartService[Exception]:" + e.Message);
                    }

                }

                if (throwExceptionOnFailure)
                {
                    LoggingClass.logger.OutputError("StartService[User-Exception]");
                    // Like the throw in the first catch, this exception passes through the outer
                    // catch, so the caller receives it wrapped once more.
                    throw new Exception("StartService:Service Start Exception");
                }
                LoggingClass.logger.Output("StartService[false-5]");
                return false;

            }
            catch (Exception e)
            {
                // A missing service or a failure while retrying ends here and follows the same
                // throw-or-return-false rule; the thrown exception keeps the cause as its inner one.
                LoggingClass.logger.OutputWarning("StartService[Exception]:" + e.Message);
                if (throwExceptionOnFailure)
                {
                    LoggingClass.logger.OutputError("StartService[User-Exception]");
                    throw new Exception("StartService:Service Start Exception", e);
                }
                LoggingClass.logger.Output("StartService[false-6]");
                return false;
            }
            finally
            {
                if (service != null)
                    service.Close();
            }
        }

        /// <summary>
        /// PVFile is the assembly path handed to AssemblyInstaller, and PVType names the action,
        /// matched after lowercasing against install, rollback, commit and uninstall. The method
        /// either returns true or throws: an unknown action and any installer failure are logged
        /// and rethrown. A null PVType throws from PVType.ToString, before the try.
        /// </summary>
        public static bool InstallService(string PVFile, string PVType)
        {
            LoggingClass.logger.Output("[InstallService]");
            LoggingClass.logger.Output("PVFile:" + PVFile);
            LoggingClass.logger.Output("PVType: " + PVType.ToString());

            // Each call starts from a new, empty state dictionary, so state saved during an
            // install call is not passed to a later commit, rollback or uninstall call.
            IDictionary savedState = new Hashtable();

            try
            {
                string[] args = { " " };
                AssemblyInstaller installerObj = new AssemblyInstaller();
                installerObj.Path = PVFile;
                installerObj.CommandLine = args;
                installerObj.UseNewContext = true;
                savedState.Clear();

                switch (PVType.ToLower())
                {
                    case "install":
                        installerObj.Install(savedState);
                        break;
                    case "rollback":
                        installerObj.Rollback(savedState);
                        break;
                    case "commit":
                        installerObj.Commit(savedState);
                        break;
                    case "uninstall":
                        installerObj.Uninstall(savedState);
                        break;
                    default:
                        throw new Exception("Incorrect Installer PVType specified");
                }
                LoggingClass.logger.Output("InstallService[true]");
                return true;
            }
            catch (Exception e)
            {
                LoggingClass.logger.OutputError("InstallService[Exception]:" + e.Message);
                throw e;
            }
        }
    }

}
