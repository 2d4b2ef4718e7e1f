/*
 * Starts the installer's dialog chain unless the SILENT_INSTALL session property is true, wiring
 * the caller's delegate to every screen's Next click and turning the chain result into an
 * ActionResult.
 */
using System;
using Obrefen.Installer.Platform.InfoLogging;
using Microsoft.Deployment.WindowsInstaller;
using PlatformCore.UIScreens;

namespace PlatformCore
{
    public class StandardActions:LoggingClass
    {
        /// <summary>
        /// Assuming your first install dialog is IInstallWelcome, This Method Starts your UI.
        /// </summary>
        /// <returns>ActionResult.Success if no early termination, ActionResult.UserExit if early termination</returns>
        public static ActionResult StartUISequence(btn_Click_delegate pvDelegate)
        {
            logger.OutputImportant("[StartUISequence]-Single Parameter");
            // The single-argument form always starts from a new welcome screen.
            return StartUISequence(pvDelegate, new IInstallWelcome());
        }
        public static ActionResult StartUISequence(btn_Click_delegate pvDelegate, InstallScreenBase StartForm)
        {
            try
            {
                logger.OutputImportant("[StartUISequence]-Dual Parameter");
                // Convert.ToBoolean accepts only "True"/"False" text in any case; other text such
                // as "1" throws and ends in Failure.
                if (!Convert.ToBoolean(Session.GetSessionProperty("SILENT_INSTALL")))
                {
                    logger.Output("[StartUISequence]-LaunchUISequence");
                    // OnNextClick is static, so the handler stays attached to all screens after
                    // this method returns.
                    InstallScreenBase.OnNextClick += new btn_Click_delegate(pvDelegate.Invoke);
                    // A completed chain gives Success; an early exit from the UI gives UserExit.
                    return UIDriver.StartUIChain(StartForm) ? ActionResult.Success : ActionResult.UserExit;
                }
                else
                {
                    logger.Output("[StartUISequence]-Silent mode.");
                    return ActionResult.Success;
                }
            }
            catch (Exception ex)
            {
                logger.OutputError("[LaunchUISequence]exception: " + ex.Message);
            }
            // Reached only through the exception path.
            return ActionResult.Failure;
        }
    }
}
