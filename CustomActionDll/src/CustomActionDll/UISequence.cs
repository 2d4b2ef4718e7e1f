using System;
using System.Linq;
using System.Windows.Forms;

using static RENTETIA.CustomActionHelper;

using InstallerPackgeSessionClass = Microsoft.Deployment.WindowsInstaller.Session;
using ILoggerClass = Obrefen.Installer.Platform.InfoLogging.ILogger;
using ILoggerExClass = Obrefen.Installer.Platform.InfoLogging.ILoggerExtension;
using UIScreenBaseClass = PlatformCore.UIScreens.InstallScreenBase;
using LogEntrySeverity = Obrefen.Installer.Platform.InfoLogging.LogEntrySeverity;
using StandardActionsClass = PlatformCore.StandardActions;
using LoggingClass = Obrefen.Installer.Platform.InfoLogging.LoggingClass;
using UpgradeUtilityClass = CustomActionDll.UpgradeUtility;
using UIDriverClass = PlatformCore.UIDriver;
using Microsoft.Deployment.WindowsInstaller;


namespace CustomActionDll
{
    /// <summary>
    /// Custom actions for the UI sequence. Each action logs a header first, so a failure that
    /// follows can be traced to the action that ran.
    /// </summary>
    public class UISequence : LoggingClass, IUISequence
    {
        /// <summary>
        /// Option to perform UI Sequence event operations
        /// </summary>
        /// <param name="session">Installer package session input</param>
        /// <returns>ActionResult using a Microsoft defined enumeration Success, Failure, or other</returns>
        public ActionResult DetermineInstallationState(Session session)
        {
            // This action always returns Success. A failure to read the properties is logged but
            // never blocks the install.
            logger.OutputHeader("DetermineInstallationState", null, 3);
            try
            {
                // Reading a property that was never set gives an empty value rather than an error.
                // An empty value here means the property is absent.
                logger.OutputImportant("IIS_MAJOR: " + session["IIS_MAJOR"], null, 3);
                logger.OutputImportant("IIS_MINOR: " + session["IIS_MINOR"], null, 3);
            }
            catch (Exception ex)
            {
                // The log tag differs from the method name, so search the log by this tag and not
                // by "DetermineInstallationState".
                logger.OutputError("[CheckForSamegrade]exception: " + ex.Message, null, 3);
            }
            return ActionResult.Success;
        }

        /// <summary>
        /// Option to perform UI Sequence event operations
        /// </summary>
        /// <param name="session">Installer package sesssion input</param>
        /// <returns>ActionResult using a Microsoft defined enumeration Success, Failure, or other</returns>
        public ActionResult CheckLaunchConditions(Session session)
        {
            logger.OutputHeader("CheckLaunchConditions", null, 3);
            try
            {
                // Failure is returned only when reading the property or logging it throws. An
                // empty WIX_UPGRADE_DETECTED still returns Success.
                logger.Output("WIX_UPGRADE_DETECTED: " + session["WIX_UPGRADE_DETECTED"], null, 3);
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                logger.OutputError("[CheckLaunchConditions]exception: " + ex.Message, null, 3);
            }
            return ActionResult.Failure;
        }

        /// <summary>
        /// Option to perform UI Sequence event operations
        /// </summary>
        /// <param name="session">Installer package session input</param>
        /// <returns>ActionResult using a Microsoft defined enumeration Success, Failure, or other</returns>
        public ActionResult PreExecuteAction(Session session)
        {
            logger.OutputHeader("PreExecuteAction", null, 3);
            try
            {
                // The body has no work that can throw, so this action always succeeds. The catch
                // only matters once steps are added above the return.
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                logger.OutputError("[PreExecuteAction]exception: " + ex.Message, null, 3);
            }
            return ActionResult.Failure;
        }

        /// <summary>
        /// Option to perform UI Sequence event operations
        /// </summary>
        /// <param name="session">Installer package session input</param>
        /// <returns>ActionResult using a Microsoft defined enumeration Success, Failure, or other</returns>
        public ActionResult InstallOtherProducts(Session session)
        {
            logger.OutputHeader("InstallOtherProducts", null, 3);
            try
            {
                // The action always returns Success. Any later step placed before this return
                // falls under the catch and turns an exception into Failure.
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                logger.OutputError("[InstallOtherProducts]exception: " + ex.Message, null, 3);
            }
            return ActionResult.Failure;
        }


        /// <summary>
        /// Option to perform UI Sequence event operations
        /// </summary>
        /// <param name="session">Installer package session input</param>
        /// <returns>ActionResult using a Microsoft defined enumeration Success, Failure, or other</returns>
        public ActionResult UninstallForUpgrade(Session session)
        {
            logger.OutputHeader("UninstallForUpgrade", null, 3);
            try
            {
                // The action always returns Success. Any work added before this return is covered
                // by the catch.
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                logger.OutputError("[UninstallForUpgrade]exception: " + ex.Message, null, 3);
            }
            return ActionResult.Failure;

        }


        /// <summary>
        /// Option to perform UI Sequence event operations
        /// </summary>
        /// <param name="session">Installer package sesssion input</param>
        /// <returns>ActionResult using a Microsoft defined enumeration Success, Failure, or other</returns>
        public ActionResult LaunchUI(Session session)
        {
            logger.OutputHeader("LaunchUI", null, 3);
            try
            {
                // The returned result is whatever the screen loop reports. OnNextClick decides
                // which screen follows the current one.
                return StandardActionsClass.StartUISequence(InstallScreenBase_OnNextClick);
            }
            catch (Exception ex)
            {
                logger.OutputError("[LaunchUI]exception: " + ex.Message, null, 3);
            }
            return ActionResult.Failure;

        }

        /// <summary>
        /// UI Sequence screen chains to hop to the next UId using this form as the current UI in the loop.
        /// </summary>
        /// <param name="sender">System default to the owner of the control event</param>
        /// <param name="e">Event arguments from operator user input</param>
        /// <param name="pvForm">Object of the master UI class for control chaining to other UI forms</param>
        /// <returns>Boolean true if the chain operation performed with valid forms, otherwise false</returns>
        private static bool InstallScreenBase_OnNextClick(object sender, EventArgs e, UIScreenBaseClass pvForm)
        {
            // UI workflow
            if (pvForm.GetType() == typeof(PlatformCore.UIScreens.IInstallWelcome))
            {
                // Welcome is followed by the licence screen. A true return tells the driver that
                // this handler moved to the next screen.
                var eula = (PlatformCore.UIScreens.IEula)UIDriverClass.GoToForm(typeof(PlatformCore.UIScreens.IEula));
                eula.BringToFront();
                return true;
            }
            if (pvForm.GetType() == typeof(PlatformCore.UIScreens.IEula))
            {
                // The licence screen is followed by the ready screen. Any other screen type
                // returns false, so the driver handles the step itself.
                var readytoinstall = (PlatformCore.UIScreens.IReadyToInstall)UIDriverClass.GoToForm(typeof(PlatformCore.UIScreens.IReadyToInstall));
                readytoinstall.BringToFront();
                return true;
            }
            return false;
        }

    }
}
