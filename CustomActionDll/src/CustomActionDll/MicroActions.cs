/*
 * Holds static installer actions that each log a header, then act on the machine. They write an
 * account settings file under the common application data folder, create or delete a Windows event
 * source and log, and pre-check a silent install. The validation reads its inputs from the shared
 * BootstrapperState.bssession property bag, so that bag must be filled before it runs.
 * CreateJsonFile and RunSilentValidations catch and log exceptions, while the two event log
 * methods let them reach the caller.
 */
using System;
using System.Diagnostics;
using System.IO;

using Microsoft.Deployment.WindowsInstaller;
using Obrefen.Installer.Platform.InfoLogging;
using Obrefen.Installer.Platform.Core;
using Obrefen.Installer.Platform.Core.Bootstrapper;
using CustomActionDll.Bootstrapper;


namespace CustomActionDll
{
    public class MicroActions : LoggingClass
    {
        /// <summary>
        /// Used both as the event source name and as the log name, so the create and delete methods
        /// address the same entry.
        /// </summary>
        private const String EventLogSource = "ObrefenVirtualPrint";

        public MicroActions()
        {

        }

        public static void CreateJsonFile(string AccountID)
        {
            logger.OutputHeader("CreateJsonFile");

            try
            {
                // A null, empty or whitespace-only ID only logs a message and writes no file.
                if (string.IsNullOrEmpty(AccountID) || string.IsNullOrWhiteSpace(AccountID))
                {
                    logger.Output("No Account ID passed in");
                }
                else
                {
                    logger.Output("Processing AccountID: " + AccountID);

                    // Builds the folder path with a trailing separator under
                    // CommonApplicationData; CreateDirectory also creates any missing parent
                    // folders.
                    var configFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + @"Obrefen" + Path.DirectorySeparatorChar + "XMPC" + Path.DirectorySeparatorChar;
                    if (!Directory.Exists(configFolder))
                    {
                        Directory.CreateDirectory(configFolder);
                    }

                    var jSonFile = Path.Combine(configFolder, "xmpc.json");
                    // The braces are doubled for string.Format, so AccountID "A1" gives
                    // {"AccountId": "A1"}.
                    var contents = string.Format(@"{{""AccountId"": ""{0}""}}", AccountID);

                    logger.Output("jSonFile: " + jSonFile);
                    logger.Output("contents: " + contents);
                    // WriteAllText replaces any existing file of the same name.
                    File.WriteAllText(jSonFile, contents);

                    logger.Output("File created: " + jSonFile);
                }

            }
            catch (Exception ex)
            {
                // Only the message is logged and the caller sees normal completion, so a failed
                // write does not stop the install.
                logger.OutputError("[CreateJsonFile]exception: " + ex.Message);
            }

        }

        public static void CreateEventLog()
        {
            logger.OutputHeader("CreateEventLog");

            // Checks for the source, not the log, so a source already registered under any log
            // skips creation.
            if (!EventLog.SourceExists(EventLogSource))
            {
                logger.Output("The log does not already exist - create it!");
                EventLog.CreateEventSource(new EventSourceCreationData(EventLogSource, EventLogSource));
                logger.Output("[CreateEventLog] - Success");
                return;
            }
            logger.Output("The log already exists!");
        }

        public static void DeleteEventLog()
        {
            logger.OutputHeader("DeleteEventLog");

            // Unlike CreateEventLog, this checks the log by name and deletes the whole log, which
            // also removes the sources registered to it.
            if (EventLog.Exists(EventLogSource))
            {
                logger.Output("The log exists, delete it");
                EventLog.Delete(EventLogSource);
                logger.Output("[DeleteEventLog] - Success");
                return;
            }
            logger.Output("The log does not exist!");
        }

        public static ActionResult RunSilentValidations()
        {
            ActionResult retVal = ActionResult.Success;

            try
            {
                logger.Output("[RunSilentValidations]");
                logger.Output("OSConditions: " + BootstrapperState.bssession["OSCONDITIONS"]);
                logger.Output("UpgradeCode: " + BootstrapperState.bssession["UPGRADECODE"]);

                // Both checks always run, so a failure of the first still logs the result of the
                // second; either failure sets UserExit.
                if (!Parser.ParseOSCondition(BootstrapperState.bssession["OSCONDITIONS"]))
                {
                    logger.OutputError("Operating system is not supported, see readme for details");
                    retVal = ActionResult.UserExit;
                }
                else
                {
                    logger.Output("Operating system test passed");
                }

                // The session's UPGRADECODE is passed to MSI.IsProductInstalled, and a true result
                // blocks the silent install.
                if (MSI.IsProductInstalled(BootstrapperState.bssession["UPGRADECODE"]))
                {
                    logger.OutputError("Must remove previously existing versions of this product before silently installing");
                    retVal = ActionResult.UserExit;
                }
                else
                {
                    logger.Output("Product is not already installed");
                }
            }
            catch (Exception ex)
            {
                logger.Output("[RunSilentValidations]exception: " + ex.Message);

                if ((ex.InnerException != null) && (ex.InnerException.Message != null))
                {
                    logger.Output(ex.InnerException.Message);
                    logger.Output(ex.InnerException.StackTrace);
                }

                // Any exception returns Failure, which overrides a UserExit already set by the
                // checks.
                retVal = ActionResult.Failure;
            }

            logger.Output("[RunSilentValidations]: " + retVal.ToString());

            return retVal;
        }
    }

}
