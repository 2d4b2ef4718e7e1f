/*
 * Windows Installer custom action entry points, each marked [CustomAction] and given the MSI
 * Session. Nearly every action first calls CustomActionInit, then registers the session with
 * PlatformCore, then hands the work to a CustomActionHelper method or a PlatformCore.UIDriver
 * screen. UI-phase steps receive a fresh UISequence and execute-phase steps a fresh
 * ExecuteSequence. Two actions also copy the bootstrapper's PRODUCTNAME into the MSI ProductName
 * property. StopJobSubmissionApp only stops the job submission app and ignores any failure.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using Obrefen.Cloud.VirtualPrint.Install;
using RENTETIA;

namespace CustomActionDll
{
    public class CustomActions
    {
        #region Custom actions
        /// <summary>
        /// Runs at the start of every action in this class. Logging is set up first so that the
        /// later steps can write to the custom action log. WXIDefinitions.Run is called again on
        /// each action, not once per process.
        /// </summary>
        public static void CustomActionInit(Session session)
        {
            ProductLogging.SetCALogging(session);
            ProductInternationlization.SetCAInternationlization(session);
            CoreInternationalization.SetNewCoreCulture(session);
            WXIDefinitions.Run();
        }

        [CustomAction]
        public static ActionResult LaunchSuccess(Session session)
        {
            CustomActionInit(session);
            PlatformCore.Session.SetSession(session);
            // The three Launch actions show a final screen through PlatformCore.UIDriver and
            // return Success whatever the screen does. An exception from init or from the driver
            // is not caught here and reaches Windows Installer.
            PlatformCore.UIDriver.LaunchInstallSuccess();
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult LaunchSetupInterrupted(Session session)
        {
            CustomActionInit(session);
            PlatformCore.Session.SetSession(session);
            PlatformCore.UIDriver.LaunchSetupInterrupted();
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult LaunchSetupError(Session session)
        {
            CustomActionInit(session);
            PlatformCore.Session.SetSession(session);
            PlatformCore.UIDriver.LaunchSetupError();
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult LaunchUI(Session session)
        {
            CustomActionInit(session);
            PlatformCore.Session.SetSession(session);

            // The helper's ActionResult goes straight back to Windows Installer, so it decides
            // whether the install carries on.
            return CustomActionHelper.LaunchUI(session, new UISequence());
        }

        [CustomAction]
        public static ActionResult CheckInstallationState(Session session)
        {
            CustomActionInit(session);

            // Reading bssession touches BootstrapperState, whose static constructor runs
            // WXIDefinitions.Run before the first access. If PRODUCTNAME was never stored, the
            // indexer throws KeyNotFoundException and this action fails rather than setting an
            // empty name.
            session["ProductName"] = CustomActionDll.Bootstrapper.BootstrapperState.bssession["PRODUCTNAME"];

            PlatformCore.Session.SetSession(session);

            return CustomActionHelper.CheckInstallationState(session, new UISequence());
        }

        [CustomAction]
        public static ActionResult CheckLaunchConditions(Session session)
        {
            CustomActionInit(session);
            PlatformCore.Session.SetSession(session);
            return CustomActionHelper.RunCheckLaunchConditions(session, new UISequence());
        }

        /// <summary>
        /// PreExecuteAction
        /// </summary>
        [CustomAction]
        public static ActionResult PreExecuteAction(Session session)
        {
            CustomActionInit(session);
            PlatformCore.Session.SetSession(session);
            return CustomActionHelper.RunPreExecuteAction(session, new UISequence());
        }

        /// <summary>
        /// InstallOtherProducts
        /// </summary>
        [CustomAction]
        public static ActionResult InstallOtherProducts(Session session)
        {
            CustomActionInit(session);
            PlatformCore.Session.SetSession(session);
            return CustomActionHelper.InstallOtherProducts(session, new UISequence());
        }

        /// <summary>
        /// UninstallForUpgrade
        /// </summary>
        [CustomAction]
        public static ActionResult UninstallForUpgrade(Session session)
        {
            CustomActionInit(session);
            PlatformCore.Session.SetSession(session);
            return CustomActionHelper.UninstallForUpgrade(session, new UISequence());
        }

        /// <summary>
        /// InstallExecuteSeq
        /// </summary>
        [CustomAction()]
        public static ActionResult InstallExecuteSeq(Session session)
        {
            CustomActionInit(session);
            PlatformCore.Session.SetSession(session);
            // From here on the helpers receive an ExecuteSequence instead of a UISequence,
            // matching the execute-phase actions.
            return CustomActionHelper.RunInstallExecuteSeq(session, new ExecuteSequence());
        }

        /// <summary>
        /// InstallExecuteUndo
        /// </summary>
        [CustomAction]
        public static ActionResult InstallExecuteUndo(Session session)
        {
            CustomActionInit(session);
            PlatformCore.Session.SetSession(session);
            return CustomActionHelper.RunInstallExecuteUndo(session, new ExecuteSequence());
        }

        /// <summary>
        /// PostInstallFinalize
        /// </summary>
        [CustomAction]
        public static ActionResult PostInstallFinalize(Session session)
        {
            CustomActionInit(session);
            PlatformCore.Session.SetSession(session);
            return CustomActionHelper.RunPostInstallFinalize(session, new ExecuteSequence());
        }

        /// <summary>
        /// PostUninstallFinalize
        /// </summary>
        [CustomAction]
        public static ActionResult PostUninstallFinalize(Session session)
        {
            CustomActionInit(session);
            PlatformCore.Session.SetSession(session);
            return CustomActionHelper.RunPostUninstallFinalize(session, new ExecuteSequence());
        }

        /// <summary>
        /// SilentExecuteValidations
        /// </summary>
        [CustomAction]
        public static ActionResult SilentExecuteValidations(Session session)
        {
            CustomActionInit(session);
            PlatformCore.Session.SetSession(session);
            return CustomActionHelper.SilentExecuteValidations(session, new ExecuteSequence());
        }

        /// <summary>
        /// ExecuteBegin
        /// </summary>
        [CustomAction]
        public static ActionResult ExecuteBegin(Session session)
        {
            CustomActionInit(session);
            // Copies PRODUCTNAME into ProductName the same way as CheckInstallationState, and
            // throws the same KeyNotFoundException when the key is absent.
            session["ProductName"] = CustomActionDll.Bootstrapper.BootstrapperState.bssession["PRODUCTNAME"];
            PlatformCore.Session.SetSession(session);
            return CustomActionHelper.ExecuteBegin(session, new ExecuteSequence());
        }

        /// <summary>
        /// ExecuteInitialize
        /// </summary>
        [CustomAction]
        public static ActionResult ExecuteInitialize(Session session)
        {
            CustomActionInit(session);
            PlatformCore.Session.SetSession(session);
            return CustomActionHelper.ExecuteInitialize(session, new ExecuteSequence());
        }

        [CustomAction]
        public static ActionResult StopJobSubmissionApp(Session session)
        {
            CustomActionInit(session);

            // Any exception from stopping the app is swallowed, so a failed stop still yields
            // Success. Unlike the other actions, this one does not register the session with
            // PlatformCore.
            try
            {
                JobSubmissionApp.StopRunningInstance();
            }
            catch (Exception)
            {

            }

            return ActionResult.Success;
        }
        #endregion
    }
}
