/*
 * Custom action entry points run during the installer's execute sequence. Each one logs a header
 * through the inherited logger and returns an ActionResult. InstallExecuteSeq does the
 * first-install work in a fixed order from CustomActionData: port monitor, JobSubmission Run
 * entry, event log, then a JSON file from the account id. InstallExecuteUndo and
 * PostUninstallFinalize tear down, skipping some steps when the uninstall is part of an upgrade,
 * and PostInstallFinalize records session properties in the product registry and starts the
 * installed tool. InstallExecuteSeq is the only method here that returns Failure itself; the
 * others swallow exceptions and return Success, except SilentExecuteValidations, which passes its
 * helper's result straight through.
 */
using System;
using static RENTETIA.CustomActionHelper;
using Microsoft.Deployment.WindowsInstaller;
using Obrefen.Installer.Platform.InfoLogging;
using Obrefen.Installer.Platform.Core;
using Obrefen.Installer.Platform.Core.FileTypes;
using Obrefen.Installer.Platform.Core.Internationalization;
using System.Windows.Forms;
using System.Diagnostics;

namespace CustomActionDll
{
    public class ExecuteSequence : LoggingClass, IExecuteSequence
    {
        public ActionResult InstallExecuteSeq(Session session)
        {
            logger.OutputHeader("[InstallExecuteSeq]");
            try
            {
                 // Maintenance mode means the product is already installed (repair, change or
                 // removal), so the install work runs only on a first install; in maintenance this
                 // method does nothing and returns Success.
                 if (!session.GetMode(InstallRunMode.Maintenance))
                {
                    PlatformCore.DeferredSession.DumpSessionProperties();
                    // The values come from CustomActionData, the string the installer hands to a
                    // deferred action; ACCOUNTID and INSTALLDIR are used again below, while
                    // UPGRADEINSTALL is only logged.
                    logger.OutputImportant("ACCOUNTID: " + session.CustomActionData["ACCOUNTID"]);
                    logger.OutputImportant("UPGRADEINSTALL: " + session.CustomActionData["UPGRADEINSTALL"]);
                    logger.OutputImportant("INSTALLDIR: " + session.CustomActionData["INSTALLDIR"]);

                    // If any of these four steps throws, the ones after it are skipped and the
                    // catch below does not undo the ones already done.
                    Obrefen.Cloud.VirtualPrint.Install.PortMonitor.InstallPortMonitor();
                    Obrefen.Cloud.VirtualPrint.Install.JobSubmissionApp.InstallJobSubmissionApp(session.CustomActionData["INSTALLDIR"]);
                    
                    MicroActions.CreateEventLog();
                    MicroActions.CreateJsonFile(session.CustomActionData["ACCOUNTID"]);
                    
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the action with Failure, which makes Windows Installer abort
                // the installation and roll back; the message shown is a localized format string
                // filled with PRODUCTNAME from the bootstrapper state, with a fixed code appended.
                logger.OutputError("[InstallExecuteSeq]exception: " + ex.Message);
                PlatformCore.Session.SendMsiError(string.Format(Product.GetStringFromEnum("SDE_INSTALLATION_FAILED_WILL"), CustomActionDll.Bootstrapper.BootstrapperState.bssession["PRODUCTNAME"]) + "52768");
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }

        /// <summary>
        /// Each removal step has its own try/catch, so one failure is only logged and the next
        /// still runs; the method returns Success even if every step fails, so it never stops the
        /// uninstall or rollback.
        /// </summary>
        public ActionResult InstallExecuteUndo(Session session)
        {
            logger.OutputHeader("[InstallExecuteUndo]");
            try
            {
                PlatformCore.Session.LogSessionModes();

                logger.Output("Uninstalling for upgrade? " + Uninstall.ForUpgrade(true).ToString());

                try
                {
                    Obrefen.Cloud.VirtualPrint.Install.PortMonitor.UninstallPortMonitor();

                }
                catch (Exception ex)
                {
                    logger.OutputError("[UninstallPortMonitor]exception: " + ex.Message);
                }

                try
                {
                    // If StopRunningInstance cannot end the tool it throws before the Run entry is
                    // deleted, so the entry remains and the error is only logged here.
                    Obrefen.Cloud.VirtualPrint.Install.JobSubmissionApp.UninstallJobSubmissionApp();

                }
                catch (Exception ex)
                {
                    logger.OutputError("[UninstallPortMonitor-1]exception: " + ex.Message);
                }

                // The event log is deleted only on a full removal; when the removal is part of an
                // upgrade it is left in place.
                if (!Uninstall.ForUpgrade(true))
                {
                    MicroActions.DeleteEventLog();
                }

                logger.Output("[InstallExecuteUndo]success");
            }
            catch (Exception ex)
            {
                logger.Output("[InstallExecuteUndo]exception: " + ex.Message);
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// If either registry write throws, the launch step is skipped, but the outer catch still
        /// ends in Success.
        /// </summary>
        public ActionResult PostInstallFinalize(Session session)
        {
            logger.OutputHeader("[PostInstallFinalize]");
            try
            {
                // Store needed values into registry
                PlatformCore.Product.WriteValueToProductRegistry("ShortName", PlatformCore.Session.GetSessionProperty("SHORTNAME"));
                PlatformCore.Product.WriteValueToProductRegistry("INSTALLDIR", PlatformCore.Session.GetSessionProperty("INSTALLDIR"));

                try
                {
                    // SILENT_INSTALL is only logged; the tool is started whether or not the
                    // install is silent.
                    String silentInstall = PlatformCore.Session.GetSessionProperty("SILENT_INSTALL").ToLower();
                    logger.OutputImportant("SilentInstall" + silentInstall);
                    // Gives the same path JobSubmissionApp registers: INSTALLDIR C:\Apps yields
                    // C:\Apps\JobSubmission\JobSubmission.exe.
                    String FilePath = System.IO.Path.Combine(PlatformCore.Session.GetSessionProperty("INSTALLDIR"),"JobSubmission\\JobSubmission.exe");
                    logger.Output("Path to JobSubmission exe: " + FilePath);

                    if (System.IO.File.Exists(FilePath))
                    {
                        logger.Output("JobSubmission.exe exists, run it");
                        // Started with no arguments and without waiting; the returned Process
                        // object is not kept.
                        System.Diagnostics.Process.Start(FilePath, "");
                    }
                    else
                    {
                        logger.Output("JobSubmission.exe doesnt not exist");
                    }
                    
                }
                catch (Exception ex)
                {
                    // A failed launch is only logged and does not change the result or skip the
                    // success message.
                    logger.OutputError("[PostInstallFinalize]exception - 1: " + ex.Message);
                }

                logger.Output("[PostInstallFinalize]success");
            }
            catch (Exception ex)
            {
                logger.Output("[PostInstallFinalize]exception : " + ex.Message);
            }

            return ActionResult.Success;
        }

        public ActionResult PostUninstallFinalize(Session session)
        {
            logger.OutputHeader("[PostUninstallFinalize]");
            try
            {
                // On a plain uninstall, reads the ShortName and INSTALLDIR values that
                // PostInstallFinalize wrote, passing true; the returned values are not used here,
                // and an upgrade uninstall skips both calls.
                if (!PlatformCore.UninstallForUpgrade.UninstallingForUpgrade(true))
                {
                    PlatformCore.Product.ReadValueFromProductRegistry("ShortName", true);
                    PlatformCore.Product.ReadValueFromProductRegistry("INSTALLDIR", true);
                }

                logger.Output("[PostUninstallFinalize]success");
            }
            catch (Exception ex)
            {
                logger.Output("[PostUninstallFinalize]exception: " + ex.Message);
            }

            return ActionResult.Success;
        }

        public ActionResult SilentExecuteValidations(Session session)
        {
            logger.OutputHeader("[SilentExecuteValidations]");
            // No try/catch here, so an exception from RunSilentValidations leaves this method, and
            // otherwise its ActionResult is returned unchanged.
            return MicroActions.RunSilentValidations();
        }

        /// <summary>
        /// Only logs a header and a success line, so it always returns Success; ExecuteInitialize
        /// below behaves the same way.
        /// </summary>
        public ActionResult ExecuteBegin(Session session)
        {
            logger.OutputHeader("[ExecuteBegin]");
            try
            {
                logger.Output("[ExecuteBegin]success");
            }
            catch (Exception ex)
            {
                logger.Output("[ExecuteBegin]exception: " + ex.Message);
            }
            return ActionResult.Success;
        }

        public ActionResult ExecuteInitialize(Session session)
        {
            logger.OutputHeader("[ExecuteInitialize]");
            try
            {
                logger.Output("[ExecuteInitialize]success");
            }
            catch (Exception ex)
            {
                logger.Output("[ExecuteInitialize]exception: " + ex.Message);
            }
            return ActionResult.Success;
        }
    }
}
