using System;

using Diagnostics = System.Diagnostics;
using LoggingClass = Obrefen.Installer.Platform.InfoLogging.LoggingClass;
using ILoggerExClass = Obrefen.Installer.Platform.InfoLogging.ILoggerExtension;

namespace CustomActionDll
{
    /// <summary>
    /// Logs the chosen install state and sequence. Run always returns true, so callers cannot use
    /// it to detect a failure.
    /// </summary>
    public class UpgradeUtility : LoggingClass
    {
        /// <summary>
        /// Available operations for a custom action if /tas argument with string InstallState is configured for XAction
        /// </summary>
        public enum InstallStates
        {
            /// <summary>
            /// The names are written to the log as they stand. Renaming a member changes the logged
            /// text.
            /// </summary>
            installnew,
            installupgrade,
            uninstallnonupgrade,
            uninstallupgrade
        }

        /// <summary>
        /// For a custom action, exectution in order of UI and execute sequence, Execute is the Sequence for Unistall, Upgrade, or Install
        /// </summary>
        public enum InstallSequence
        {
            /// <summary>
            /// Selects the UI or the execute pass of a custom action.
            /// </summary>
            ui,
            execute
        }

        /// <summary>
        /// Inspection and uninstall of previous installation for maintenane, upgrade, or new install in which there is no previous installation to uninstall
        /// </summary>
        /// <param name="installState">Outer loop of action for maintenane, upgrade, or new install in which there is no previous installation to uninstall</param>
        /// <param name="installSequence">Inner loop of action for call stack of UI or Execute routines.
        /// As an option,  in the call stack, Execute is the method that performs actual action result taskings</param>
        /// <returns>Boolean true if the upgrade utility action succeeded, otherwise false</returns>
        public static Boolean Run(InstallStates installState, InstallSequence installSequence)
        {
            logger.OutputHeader("Upgrade Utility", null, 3);
            logger.Output("Install State: " + installState, null, 3);
            logger.Output("Install Sequence: " + installSequence, null, 3);
            // Run does no work, so the caller always gets success.
            return true;
        }
    }
}
