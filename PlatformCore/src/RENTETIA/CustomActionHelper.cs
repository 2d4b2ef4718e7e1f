/*
 * Static wrappers for Windows Installer custom actions: each runs some standard installer steps,
 * calls the matching method on a caller-supplied IUISequence or IExecuteSequence, and turns any
 * exception that escapes into ActionResult.Failure. State is shared through MSI session properties
 * and the product registry. RunPostInstallFinalize writes the SQL_SERVER, SQL_DB and SQL_DBTYPE
 * values that LaunchUI reads back on a later upgrade. ExecuteBegin copies the session into the
 * registry with DeferredSession.SessionToRegistry. RunPostInstallFinalize and
 * RunPostUninstallFinalize remove that copy again with ClearSessionRegistry.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Deployment.WindowsInstaller;
using System.Management;

using Obrefen.Installer.Platform;
using Obrefen.Installer.Platform.InfoLogging;

namespace RENTETIA
{
    /// <summary>
    /// Abstract base that only carries static members; callers use it through the static
    /// Run/Execute methods and pass in their own sequence implementation.
    /// </summary>
    public abstract class CustomActionHelper : LoggingClass
    {
        public delegate void Launch_Exe_Delegate(ProcessStartInfo psStartInfo);

        /// <summary>
        /// Product-specific hooks for the UI sequence; each is called by the static wrapper of the
        /// same purpose after the standard steps have passed.
        /// </summary>
        public interface IUISequence
        {
            ActionResult CheckLaunchConditions(Session session);
            ActionResult PreExecuteAction(Session session);
            ActionResult DetermineInstallationState(Session session);
            ActionResult LaunchUI(Session session);
            ActionResult InstallOtherProducts(Session session);
            ActionResult UninstallForUpgrade(Session session);
        }

        public interface IExecuteSequence
        {
            ActionResult InstallExecuteSeq(Session session);
            ActionResult InstallExecuteUndo(Session session);
            ActionResult PostInstallFinalize(Session session);
            ActionResult PostUninstallFinalize(Session session);
            ActionResult SilentExecuteValidations(Session session);
            ActionResult ExecuteBegin(Session session);
            ActionResult ExecuteInitialize(Session session);
        }

        #region Abstract Calss Implementation

        #region UI Interface Class Implementation
        private class UIInterfaceAction : LoggingClass
        {
            /// <summary>
            /// Only logs; it always returns Success, so in CheckInstallationState the product's
            /// DetermineInstallationState is always reached.
            /// </summary>
            public static ActionResult CheckUpgradeState()
            {
                logger.Output("[CheckUpgradeState]");
                //Check for legacy upgrade state here - currently none.
                logger.Output("Upgrading now being checked in Validation Dll");
                return ActionResult.Success;
            }

            /// <summary>
            /// The inner catch swallows a failed icon copy, so Success is returned even when the
            /// copy fails; the final Failure is reached only if the outer catch runs.
            /// </summary>
            public static ActionResult PreExecuteCheck()
            {
                try
                {
                    try
                    {
                        logger.Output("Copy icon file to temp directory");
                        // The third argument true overwrites an existing _Icon.ico in the temp
                        // folder, so a file left by an earlier run does not make the copy throw.
                        File.Copy(PlatformCore.Support.GetSupportFile("_Icon.ico", "en"), Path.Combine(Path.GetTempPath(), "_Icon.ico"), true);
                    }
                    catch (Exception ex) { logger.OutputError("[InternalPreExecuteActiosn] Copy icon error: " + ex.Message); }

                    return ActionResult.Success;
                }
                catch (Exception ex)
                {
                    logger.OutputError("[InternalPreExecuteActions]exception: " + ex.Message);
                }

                return ActionResult.Failure;
            }

            /// <summary>
            /// Takes no session parameter and sets the property through PlatformCore.Session
            /// instead; it catches its own errors, so callers' results never change because of it.
            /// </summary>
            public static void PopulateSessionIIS()
            {
                logger.Output("[GetIISInformation]");

                try
                {
                    //Get running websites and fill variable to be displayed in UI
                    string sRunningSites = PlatformCore.IIS.GetRunningSitesCSV();
                    // RUNNING_SITES is set only when at least one running site is reported;
                    // otherwise the property keeps whatever value it already had.
                    if (!String.IsNullOrEmpty(sRunningSites))
                    {
                        logger.Output("Populating RUNNING_SITES variable with: " + sRunningSites);
                        PlatformCore.Session.SetSessionProperty("RUNNING_SITES", sRunningSites);
                    }
                }
                catch (Exception ex)
                {
                    logger.OutputError("[GetIISInformation]exception: " + ex.Message);
                }
            }
        }
        #endregion

        private class ExecuteInternalAction
        {
        }

        #region External Actions Support

        /// <summary>
        /// Check the state of the install/upgrade
        /// </summary>
        public static ActionResult CheckInstallationState(Session session, IUISequence exec)
        {
            // The internal check runs first, and the product hook runs only when it returns
            // Success; exceptions are not logged here, only mapped to Failure.
            ActionResult actionResult = ActionResult.Success;

            try
            {
                //Always run the internal code first
                //Standardized UIInterface pre-execute actions
                actionResult = UIInterfaceAction.CheckUpgradeState();

                // Only process complex run scripts if the Internal action passes.
                if (actionResult == ActionResult.Success)
                {
                    //Execute the external code action
                    actionResult = exec.DetermineInstallationState(session);
                }
            }
            catch (Exception)
            {
                actionResult = ActionResult.Failure;
            }

            return actionResult;
        }

        /// <summary>
        /// Before running the UI, call External Action methods
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public static ActionResult LaunchUI(Session session, IUISequence exec)
        {
            // Restores previous values into the session before the product's UI runs, so the
            // dialogs can show them; exec.LaunchUI's result becomes the method's result.
            ActionResult actionResult = ActionResult.Success;

            try
            {
                #region Check for OLD installdir
                logger.Output("Check for old installdir");
                // The second argument is false here; the finalize-uninstall path reads the same
                // kinds of keys with true.
                string installDir = PlatformCore.Product.ReadValueFromProductRegistry("INSTALLDIR", false);
                logger.Output("tInstallDir = " + installDir);

                // Convert.ToBoolean returns false for null and accepts "true"/"false" in any case;
                // any other text throws, and here that lands in the outer catch and yields Failure
                // without ever calling exec.LaunchUI.
                bool isSilent = Convert.ToBoolean(session["SILENT_INSTALL"]);
                logger.Output("silent = " + isSilent.ToString());

                bool disablePreviousInstallDir = false;
                // Tested for empty first, so an unset DISABLE_PREVIOUS_INSTALLDIR counts as false
                // instead of throwing.
                if (!string.IsNullOrEmpty(session["DISABLE_PREVIOUS_INSTALLDIR"]))
                    disablePreviousInstallDir = Convert.ToBoolean(session["DISABLE_PREVIOUS_INSTALLDIR"]);
                logger.Output("disable_previous_installdir = " + disablePreviousInstallDir.ToString());

                bool overrideInstallDir = Convert.ToBoolean(session["OVERRIDE_INSTALLDIR"]);
                logger.Output("override_installdir = " + overrideInstallDir.ToString());

                bool upgradeInstall = Convert.ToBoolean(session["UPGRADEINSTALL"]);
                logger.Output("upgrade_install = " + upgradeInstall.ToString());

                // The old directory is reused only in an interactive upgrade with nothing
                // overriding it; for example, an INSTALLDIR read from the registry,
                // SILENT_INSTALL=false, UPGRADEINSTALL=true and the two override flags false
                // copies it into INSTALLDIR. Silent upgrades are handled by ExecuteInitialize.
                if (!string.IsNullOrEmpty(installDir) &&
                    !isSilent &&
                    upgradeInstall &&
                    !overrideInstallDir &&
                    !disablePreviousInstallDir)
                {
                    session["INSTALLDIR"] = installDir;
                }
                #endregion

                #region Check for old database connection info
                // Has its own try, so a registry or property error here is only logged and
                // exec.LaunchUI still runs.
                try
                {
                    if(Convert.ToBoolean(session["UPGRADEINSTALL"]))
                    {
                        logger.Output("Upgrade detected, check for previous databases");
                        string sqlServer = PlatformCore.Product.ReadValueFromProductRegistry("SQL_SERVER", false);
                        string dbName = PlatformCore.Product.ReadValueFromProductRegistry("SQL_DB", false);
                        string dbType = PlatformCore.Product.ReadValueFromProductRegistry("SQL_DBTYPE", false);

                        // A server and a database name are both needed; the type may be empty and
                        // is then copied as empty.
                        if (!string.IsNullOrEmpty(sqlServer) && !string.IsNullOrEmpty(dbName))
                        {
                            logger.Output("Found previous primary database server and database name");
                            logger.Output("Set GOTPREVDBVALS to true");
                            // GOTPREVDBVALS tells the session that earlier values exist, while
                            // USEPREVDBVALS decides whether they replace the current SQL_*
                            // properties.
                            session["GOTPREVDBVALS"] = "true";

                            #region Populate Install Session with Prev Vals
                            //Call user session to ask whether to reuse previous values:
                            if (Convert.ToBoolean(session["USEPREVDBVALS"]))
                            {
                                logger.Output("Resetting SQL_SERVER: " + sqlServer);
                                logger.Output("Setting SQL_DB: " + dbName);
                                logger.Output("Setting SQL_TYPE: " + dbType);
                                session["SQL_SERVER"] = sqlServer;
                                session["SQL_DB"] = dbName;
                                session["SQL_DBTYPE"] = dbType;
                            }
                            else
                            {
                                logger.Output("Not using previous primary database values");
                            }
                            #endregion
                        }

                        //do the same for secondary database if applicable
                        sqlServer = PlatformCore.Product.ReadValueFromProductRegistry("SQL_SERVER2", false);
                        dbName = PlatformCore.Product.ReadValueFromProductRegistry("SQL_DB2", false);
                        dbType = PlatformCore.Product.ReadValueFromProductRegistry("SQL_DBTYPE2", false);

                        if (!string.IsNullOrEmpty(sqlServer) && !string.IsNullOrEmpty(dbName))
                        {
                            logger.Output("Found previous secondary database server and database name");
                            logger.Output("Set GOTPREVDBVALS2 to true");
                            // Convert.ToString(true) gives "True", not the "true" set for the
                            // primary flag; Convert.ToBoolean accepts both.
                            session["GOTPREVDBVALS2"] = Convert.ToString(true);

                            #region Populate Install Session with Prev Vals
                            //Call user session to ask whether to reuse previous values:
                            if (Convert.ToBoolean(session["USEPREVDBVALS2"]))
                            {
                                logger.Output("Resetting SQL_SERVER2: " + sqlServer);
                                logger.Output("Setting SQL_DB2: " + dbName);
                                logger.Output("Setting SQL_TYPE2: " + dbType);
                                session["SQL_SERVER2"] = sqlServer;
                                session["SQL_DB2"] = dbName;
                                session["SQL_DBTYPE2"] = dbType;
                            }
                            else
                            {
                                logger.Output("Not using previous secondary database values");
                            }
                            #endregion
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.OutputError("Error gathering existing database information: " + ex.Message);
                }
                #endregion

                // The product's UI hook runs last, after INSTALLDIR and the database properties
                // have been adjusted.
                actionResult = exec.LaunchUI(session);
            }
            catch (Exception)
            {
                actionResult = ActionResult.Failure;
            }

            return actionResult;
        }

        /// <summary>
        /// Run if pre-requisites are met, call External Action methods
        /// </summary>
        /// <remarks>
        /// If the OS and software pre-requisites are met, the extended checks are complete and the invloved industry
        /// specific dlls can be invoked to run.
        /// </remarks>
        /// <param name="session"></param>
        /// <returns></returns>
        public static ActionResult RunCheckLaunchConditions(Session session, IUISequence exec)
        {
            ActionResult actionResult = ActionResult.Success;
            try
            {
                // Generic prerequisites come first; if they fail, the product check and the IIS
                // lookup are skipped.
                if (!PlatformCore.InstallerPrerequisites.CheckGenericPrereqs())
                {
                    return ActionResult.Failure;
                }

                actionResult = exec.CheckLaunchConditions(session);

                if (actionResult == ActionResult.Success)
                {
                    // Running sites are collected only after both checks pass, so RUNNING_SITES is
                    // filled only for an install that can go ahead.
                    UIInterfaceAction.PopulateSessionIIS();
                }
            }
            catch (Exception)
            {
                actionResult = ActionResult.Failure;
            }
            return actionResult;
        }

        /// <summary>
        /// Pre-execute actions
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public static ActionResult RunPreExecuteAction(Session session, IUISequence exec)
        {
            ActionResult actionResult;
            try
            {
                // The standard icon copy runs before the product's own pre-execute hook, which is
                // skipped unless it returns Success.
                actionResult = UIInterfaceAction.PreExecuteCheck();

                if (actionResult == ActionResult.Success)
                {
                    actionResult = exec.PreExecuteAction(session);
                }
            }
            catch (Exception)
            {
                actionResult = ActionResult.Failure;
            }
            return actionResult;
        }

        /// <summary>
        /// Pure pass-through that maps exceptions to Failure.
        /// </summary>
        public static ActionResult InstallOtherProducts(Session session, IUISequence exec)
        {
            try
            {
                return exec.InstallOtherProducts(session);
            }
            catch (Exception)
            {
                return ActionResult.Failure;
            }
        }

        public static ActionResult UninstallForUpgrade(Session session, IUISequence exec)
        {
            try
            {
                return exec.UninstallForUpgrade(session);
            }
            catch (Exception)
            {
                return ActionResult.Failure;
            }
        }
        #endregion

        #region Execute Methods
        public static ActionResult RunInstallExecuteSeq(Session session, IExecuteSequence exec)
        {
            // The default value is overwritten by the hook's result or by Failure in the catch.
            ActionResult actionResult = new ActionResult();

            try
            {
                //Execute the external code action
                actionResult = exec.InstallExecuteSeq(session);
            }
            catch (Exception)
            {
                actionResult = ActionResult.Failure;
            }

            return actionResult;
        }

        /// <summary>
        /// Rollback is best effort: the hook's result and any exception are ignored, and the method
        /// always reports Success.
        /// </summary>
        public static ActionResult RunInstallExecuteUndo(Session session, IExecuteSequence exec)
        {
            try
            {
                //Execute the external code action
                exec.InstallExecuteUndo(session);
            }
            catch (Exception)
            {
                //Ignore errors
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Runs the product's finalize hook first; only when it returns Success are database values
        /// written to the product registry and the stored session cleared.
        /// </summary>
        public static ActionResult RunPostInstallFinalize(Session session, IExecuteSequence exec)
        {
            ActionResult actionResult = ActionResult.Success;

            try
            {
                if (exec.PostInstallFinalize(session) == ActionResult.Success)
                {
                    #region Write to Registry
                    // Registry write errors are logged here but do not fail the action; the result
                    // comes only from ClearSessionRegistry.
                    try
                    {
                        #region Main db vals

                        logger.OutputImportant("Checking for main db values for product registry");
                        string mainDBVal = string.Empty;
                        mainDBVal = session["SQL_SERVER"];

                        bool sqlCE = false;
                        // If reading SQL_DBTYPE throws, sqlCE stays false and the non-SQLCE path
                        // is taken.
                        try { sqlCE = session["SQL_DBTYPE"] == "SQLCE"; }
                        catch { }

                        // Cases: server set and not SQLCE writes SQL_SERVER and SQL_DB; SQLCE
                        // clears both keys; no server and not SQLCE leaves them untouched.
                        if (!string.IsNullOrEmpty(mainDBVal) && !sqlCE)
                        {
                            PlatformCore.Product.WriteValueToProductRegistry("SQL_SERVER", mainDBVal);

                            #region Handle DB Value
                            mainDBVal = string.Empty;
                            try
                            {
                                mainDBVal = session["SQL_DB"];
                            }
                            catch { }
                            // If SQL_DB is empty, the name comes from the create-new-database
                            // choice, for example CREATE_NEWDB="True" gives NEWDB_NAME, and any
                            // other value gives SELECTED_DBNAME.
                            if (string.IsNullOrEmpty(mainDBVal))
                            {
                                logger.Output("SQL_DB not defined");
                                logger.Output("CREATE_NEWDB: " + session["CREATE_NEWDB"]);
                                // ToLower makes the test case-insensitive; it throws if
                                // CREATE_NEWDB is null, which the surrounding catch logs as
                                // MainDBError.
                                mainDBVal = (session["CREATE_NEWDB"].ToLower() == "true") ? session["NEWDB_NAME"] : session["SELECTED_DBNAME"];
                            }
                            logger.Output("SqlVals: " + mainDBVal);
                            PlatformCore.Product.WriteValueToProductRegistry("SQL_DB", mainDBVal);
                            #endregion
                        }
                        else if (sqlCE)
                        {
                            PlatformCore.Product.ClearValueFromProductRegistry("SQL_SERVER");
                            PlatformCore.Product.ClearValueFromProductRegistry("SQL_DB");
                        }

                        // The type is written for every database kind, SQLCE included, so later
                        // upgrades can read it back.
                        if (!string.IsNullOrEmpty(session["SQL_DBTYPE"]))
                            PlatformCore.Product.WriteValueToProductRegistry("SQL_DBTYPE", session["SQL_DBTYPE"]);
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        logger.OutputError("MainDBError: " + ex.Message);
                    }
                    #endregion

                    // The action's result depends on removing the session copy that ExecuteBegin
                    // stored.
                    actionResult = PlatformCore.DeferredSession.ClearSessionRegistry() ? ActionResult.Success : ActionResult.Failure;
                }
                else
                {
                    actionResult = ActionResult.Failure;
                }
            }
            catch (Exception)
            {
                actionResult = ActionResult.Failure;
            }
            return actionResult;
        }

        /// <summary>
        /// Each step has its own try so a failure in one does not skip the rest; the method always
        /// returns Success.
        /// </summary>
        public static ActionResult RunPostUninstallFinalize(Session session, IExecuteSequence exec)
        {
            try
            {
                exec.PostUninstallFinalize(session);
            }
            catch
            {
            }

            try
            {
                logger.OutputImportant("RunPostUninstallFinalize");
                // These reads pass true, unlike the reads in LaunchUI and ExecuteInitialize, and
                // their return values are not kept.
                PlatformCore.Product.ReadValueFromProductRegistry("SQL_SERVER", true);
                PlatformCore.Product.ReadValueFromProductRegistry("SQL_DB", true);
                PlatformCore.Product.ReadValueFromProductRegistry("SQL_DBTYPE", true);
                PlatformCore.Product.ReadValueFromProductRegistry("SQL_SERVER2", true);
                PlatformCore.Product.ReadValueFromProductRegistry("SQL_DB2", true);
                PlatformCore.Product.ReadValueFromProductRegistry("SQL_DBTYPE2", true);
            }
            catch { }

            try
            {
                // Clears the registry copy of the session, as RunPostInstallFinalize does after a
                // successful install.
                PlatformCore.DeferredSession.ClearSessionRegistry();
            }
            catch { }

            return ActionResult.Success;
        }

        /// <summary>
        /// Pass-through to the product's silent validation hook; exceptions become Failure.
        /// </summary>
        public static ActionResult SilentExecuteValidations(Session session, IExecuteSequence exec)
        {
            try
            {
                return exec.SilentExecuteValidations(session);
            }
            catch (Exception)
            {
                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Runs the same generic prerequisite check as RunCheckLaunchConditions before any execute
        /// work starts.
        /// </summary>
        public static ActionResult ExecuteBegin(Session session, IExecuteSequence exec)
        {
            ActionResult actionResult = ActionResult.Success;

            try
            {
                if (!PlatformCore.InstallerPrerequisites.CheckGenericPrereqs())
                {
                    return ActionResult.Failure;
                }

                if (exec.ExecuteBegin(session) == ActionResult.Success)
                {
                    // After the product hook succeeds, the session is stored with
                    // SessionToRegistry; the finalize methods later remove it with
                    // ClearSessionRegistry, so both steps must run in this order.
                    actionResult = PlatformCore.DeferredSession.SessionToRegistry() ? ActionResult.Success : ActionResult.Failure;
                }
                else
                {
                    actionResult = ActionResult.Failure;
                }
            }
            catch (Exception)
            {
                actionResult = ActionResult.Failure;
            }
            return actionResult;
        }

        /// <summary>
        /// Two standard steps run before the product's ExecuteInitialize hook; each has its own
        /// try, so a failure there is only logged and the hook still runs.
        /// </summary>
        public static ActionResult ExecuteInitialize(Session session, IExecuteSequence exec)
        {
            ActionResult actionResult = ActionResult.Success;

            try
            {
                //Standardized ExecuteInitiliaze actions

                #region Check for OLD installdir
                try
                {
                    logger.Output("Check for old installdir");
                    string installDir = PlatformCore.Product.ReadValueFromProductRegistry("INSTALLDIR", false);
                    logger.Output("tInstallDir = " + installDir);

                    bool isSilent = Convert.ToBoolean(session["SILENT_INSTALL"]);
                    logger.Output("silent = " + isSilent.ToString());

                    bool disablePreviousInstallDir = false;
                    if (!string.IsNullOrEmpty(session["DISABLE_PREVIOUS_INSTALLDIR"]))
                        disablePreviousInstallDir = Convert.ToBoolean(session["DISABLE_PREVIOUS_INSTALLDIR"]);
                    logger.Output("disable_previous_installdir = " + disablePreviousInstallDir.ToString());

                    bool overrideInstallDir = Convert.ToBoolean(session["OVERRIDE_INSTALLDIR"]);
                    logger.Output("override_installdir = " + overrideInstallDir.ToString());

                    bool upgradeInstall = Convert.ToBoolean(session["UPGRADEINSTALL"]);
                    logger.Output("upgrade_install = " + upgradeInstall.ToString());

                    // The reverse of the LaunchUI check: the old INSTALLDIR is restored only for a
                    // silent upgrade, since a silent install never reaches the UI path. & gives
                    // the same result as && for these booleans but evaluates every operand.
                    if (!string.IsNullOrEmpty(installDir) &
                        isSilent &
                        upgradeInstall &&
                        !overrideInstallDir &&
                        !disablePreviousInstallDir)
                    {
                        session["INSTALLDIR"] = installDir;
                    }
                }
                catch (Exception ex)
                { 
                    logger.OutputError(ex.Message);
                }
                #endregion

                #region Check for soft rebooting
                try
                {
                    logger.Output("Check for force reboot");

                    bool isSilent = Convert.ToBoolean(session["SILENT_INSTALL"]);
                    // The "mainproduct" key picks the parameter file, and its REBOOT_REQUIRED
                    // entry decides whether a reboot is forced.
                    PlatformCore.ParamFile paraFile = new PlatformCore.ParamFile(PlatformCore.Utilities.KeyParamFile("mainproduct"));

                    logger.Output("Param File: " + PlatformCore.Utilities.KeyParamFile("mainproduct"));
                    // Applies only to interactive installs; for example, SILENT_INSTALL=false and
                    // REBOOT_REQUIRED="true" set REBOOT to Force, while a missing entry reads as
                    // false if Read returns null.
                    if (!isSilent && Convert.ToBoolean(paraFile.Read("REBOOT_REQUIRED")))
                    {
                        logger.OutputImportant("Reboot is required! REBOOT=Force");
                        session["REBOOT"] = "Force";
                    }
                }
                catch (Exception ex)
                {
                    logger.OutputError(ex.Message);
                }
                #endregion

                // The product hook runs last, so it sees INSTALLDIR and REBOOT as set above, and
                // its result is the method's result.
                actionResult = exec.ExecuteInitialize(session);
            }
            catch (Exception)
            {
                actionResult = ActionResult.Failure;
            }

            return actionResult;
        }
        #endregion
        #endregion
    }
}
