/*
 * Validates an installer's choice of SQL Server and target database, turning each failed check
 * into a logged error (silent install) or a dialog, and returning false. The four-argument
 * TestServerSelection stores the CLR requirement, supported-version list and domain rule, then
 * hands off to the one-argument overload, which connects, interrogates the server and checks
 * sysadmin rights, CLR, version and domain in that order. TestDatabaseSelection validates a new
 * database name or confirms an upgrade against the same server. DialogError and MessageBox are the
 * two exits: the first always yields false, the second yields the user's Yes/No answer.
 */
using System;
using Obrefen.Installer.Platform.InfoLogging;
using System.Windows.Forms;
using System.Drawing;
using Obrefen.Installer.Platform.Core.UI;

namespace PlatformCore
{
    public class SQLTests:SQLServer
    {
        /// <summary>
        /// Set only by the four-argument TestServerSelection; if the one-argument overload is
        /// called on its own, this stays false and the CLR check never fails.
        /// </summary>
        private bool IsDotNetRequired;
        /// <summary>
        /// Also false unless the four-argument overload set it, in which case a server outside this
        /// machine's domain is rejected.
        /// </summary>
        private bool AllowAlternateDomain;

        /// <summary>
        /// The base is built without credentials and only the server name is stored.
        /// </summary>
        public SQLTests(string SqlServer): base()
        {
            Server = SqlServer;
        }
        /// <summary>
        /// Server name and credentials go straight to the base constructor.
        /// </summary>
        public SQLTests(string SqlServer, string userName, string password)
            : base(SqlServer, userName, password)
        {
        }
        
        public bool TestServerSelection(bool isDotNetRequired, string mainVersionSupport, bool allowAlternateDomain, bool SilentInstall)
        {
            LoggingClass.logger.Output("[TestServerSelection]");
            LoggingClass.logger.Output("isDotNetRequired: " + isDotNetRequired.ToString());
            LoggingClass.logger.Output("mainVersionSupport: " + mainVersionSupport);
            LoggingClass.logger.Output("allowAlternateDomain: " + allowAlternateDomain.ToString());
            LoggingClass.logger.Output("SilentInstall: " + SilentInstall.ToString());

            IsDotNetRequired = isDotNetRequired;
            SQLMainVersionSupport = mainVersionSupport;
            AllowAlternateDomain = allowAlternateDomain;
            // The one-argument overload reads the fields set just above, so they must be assigned
            // before this call.
            return TestServerSelection(SilentInstall);
        }

        public bool TestDatabaseSelection(string DatabaseName, bool pvUserChooseUpgrade, bool pvFixed, bool SilentInstall, SelectedDatabase.UpgradeType upgradeResult, bool showUpgradeWarning = true)
        {
            try
            {
                LoggingClass.logger.Output("this.IsUserSA=" + IsUserSA.ToString());
                // Connection failure is reported with the same message that TestServerSelection
                // uses for an unreachable server.
                if (!CreateConnection()) return DialogError("SDE_DATABASE_SERVER_DOES", SilentInstall);
                
                if (IsUserAnSA())
                {
                    LoggingClass.logger.Output("pvUserChooseUpgrade=" + pvUserChooseUpgrade.ToString());
                    if (pvUserChooseUpgrade == false)
                    {
                        // A new database needs a name; an upgrade skips all name checks because it
                        // targets an existing database.
                        if (DatabaseName.Length == 0)
                        {
                            return DialogError("SDE_DATABASE_NAME_CANNOT",SilentInstall);
                        }
                        LoggingClass.logger.Output("DatabaseName=" + DatabaseName);
                        // The pattern matches any run of 64 word characters or any single non-word
                        // character, so "Sales_2020" passes while "My-DB", "my db" or a
                        // 64-character name is rejected.
                        if (Helpers.RegExpMatch(DatabaseName, @"\w{64}|\W"))
                        {
                            return DialogError("SDE_DATABASE_NAME_SHOULD1", SilentInstall);
                        }
                        else
                        {
                            LoggingClass.logger.Output("Passed Database name validation");
                        }
                        //If the database name exist
                        if (GetAllDatabases().Contains(DatabaseName.ToLower()))
                        {
                            // For a name that already exists, an editable name is simply refused,
                            // while a fixed name gets a Yes/No prompt whose answer becomes the
                            // result.
                            if (pvFixed == false)
                                return DialogError("SDE_DATABASE_NAME_SPECIFIED", SilentInstall);
                            else
                            {
                                //Database with same name already exist DATABASE_ALREADY
                                if (upgradeResult == SelectedDatabase.UpgradeType.no) return MessageBox("SDE_FMTSTR_DATABASE_ALREADY", SilentInstall, DatabaseName);
                                // Any other upgradeResult for an existing fixed name falls through
                                // and the method returns true.
                                if (upgradeResult == SelectedDatabase.UpgradeType.samegrade) return MessageBox("SDE_FMTSTR_DATABASE_ALREADY1", SilentInstall, DatabaseName);
                            }
                        }
                        else
                        {
                            LoggingClass.logger.Output("Database Not Found in GetDatabases List");
                        }
                    }
                    else
                    {
                        // When the warning is turned off, an upgrade passes with no prompt.
                        if (showUpgradeWarning) return MessageBox("SDE_UPGRADE_FMTSTR_DATABASE", SilentInstall, DatabaseName);
                    }
                }
                else
                {
                    return MessageBox("This feature is not implemented!", SilentInstall);
                }

            }
            catch (Exception ex)
            {
                LoggingClass.logger.OutputError("[PerformDBServerInstallUITests]Exception:" + ex.ToString());
                // Any exception, from connecting or listing databases, ends as the generic SQL
                // error and false.
                return DialogError("SDE_UNKNOWN_SQL_ERROR", SilentInstall);
            }
            return true;
        }

        /// <summary>
        /// Formats pvText with pvParams only for the log; in silent mode there is nobody to answer,
        /// so the result is always false, which makes every confirmation prompt a failure in a
        /// silent install.
        /// </summary>
        private bool MessageBox(string pvText, bool SilentInstall, params string[] pvParams)
        {
            if (SilentInstall)
            {
                LoggingClass.logger.OutputError(string.Format(pvText, pvParams));
                return false;
            }
            else
            {
                return (Dialogs.DialogResponse(pvText, ObrefenMessageBox.ObrefenMessageBoxButtons.YesNo, SystemIcons.Exclamation, pvParams) == DialogResult.Yes);
            }
        }

        public bool TestServerSelection(bool SilentInstall)
        {
            try
            {
                // Checks run cheapest first; each returns at the first failure, so later ones
                // never run against a server that was not reached.
                if (Server.Length == 0) return DialogError("SDE_DATABASE_SERVER_NAME1", SilentInstall);
                if (!CreateConnection()) return DialogError("SDE_DATABASE_SERVER_DOES", SilentInstall);
                // The checks below read IsUserSA, IsDotNetEnabled, SQLMainVersion and
                // IsSQLSameDomain after this call.
                Interogate();
                if (!IsUserSA) return DialogError("SDE_DATABASE_SERVER_DOES", SilentInstall);
                // Fails only when the CLR is both disabled on the server and required by the
                // caller.
                if (!IsDotNetEnabled & IsDotNetRequired) return DialogError("SDE_APPLICATION_REQUIRES_CLR", SilentInstall);
                
                #region check for MS-SQL version

                // Each known version must appear in the caller's supported list; any version not
                // named here is refused outright.
                if (SQLMainVersion == "2000")
                {
                    // A plain substring test: the list "2000,2005" accepts a 2000 server.
                    if (!(SQLMainVersionSupport.Contains("2000")))
                        return DialogError("SDE_APPLICATION_DOES_NOT1", SilentInstall);
                }
                else if (SQLMainVersion == "2005")
                {
                    if (!(SQLMainVersionSupport.Contains("2005")))
                        return DialogError("SDE_APPLICATION_DOES_NOT2", SilentInstall);
                }
                else if (SQLMainVersion == "2008")
                {
                    LoggingClass.logger.Output("SQLMainVersion = 2008");
                    // An exact token match is used here because a substring test would let the
                    // list "2008R2" accept a plain 2008 server.
                    if (!ContainsString(SQLMainVersionSupport, SQLMainVersion))
                    {
                        return DialogError("SDE_APPLICATION_DOES_NOT3", SilentInstall);

                    }
                }
                else if (SQLMainVersion == "2008R2")
                {
                    LoggingClass.logger.Output("SQLMainVersion = 2008R2");
                    if (!ContainsString(SQLMainVersionSupport, SQLMainVersion))
                    {
                        // The message key is shared by 2008 R2 and later versions; the extra
                        // argument names the version in the text.
                        return DialogError("SDE_APPLICATION_DOES_NOT4", SilentInstall, "MS-SQL 2008 R2");

                    }
                }

                else if (SQLMainVersion == "2012")
                {
                    if (!(SQLMainVersionSupport.Contains("2012")))
                        return DialogError("SDE_APPLICATION_DOES_NOT4", SilentInstall, "MS-SQL 2012");
                }

                else if (SQLMainVersion == "2014")
                {
                    if (!(SQLMainVersionSupport.Contains("2014")))
                        return DialogError("SDE_APPLICATION_DOES_NOT4", SilentInstall, "MS-SQL 2014");
                }
                else if (SQLMainVersion == "2016")
                {
                    if (!(SQLMainVersionSupport.Contains("2016")))
                        return DialogError("SDE_APPLICATION_DOES_NOT4", SilentInstall, "MS-SQL 2016");
                }
                else
                {
                    return DialogError("SDE_VERSION_SQL_DETECTED", SilentInstall);
                }
                #endregion

                // Checked last, and only when alternate domains are not allowed.
                if (!AllowAlternateDomain && (!IsSQLSameDomain))
                {
                    return DialogError("SDE_SQL_SERVER_APPLICATION", SilentInstall);

                }
               
            }
            catch (Exception ex)
            {
                LoggingClass.logger.OutputError("[PerformDBServerInstallUITests]Exception:" + ex.ToString());
                return DialogError("SDE_UNKNOWN_SQL_ERROR", SilentInstall);
            }
            return true;
        }

        public bool DialogError(string pvMessage, bool SuppressDialog, params string[] pvParams)
        {
            // The message key is formatted and logged whether or not a dialog follows.
            LoggingClass.logger.Output("pvMessage: " + string.Format(pvMessage, pvParams));
            if (SuppressDialog)
            { return false; }
            
            Dialogs.DialogError(pvMessage, pvParams);
            // Always false, so callers can fail a check with a single return statement.
            return false;
        }

        /// <summary>
        /// Returns true only for an exact, whitespace-trimmed token match; CommaSep is used only in
        /// the log lines.
        /// </summary>
        private bool ContainsString(string CommaSep, string NeededString)
        {
            LoggingClass.logger.Output("CommaSep: " + CommaSep);
            LoggingClass.logger.Output("NeededString: " + NeededString);
            // Splits the SQLMainVersionSupport field, not the CommaSep argument. Each token is
            // trimmed, so "2008, 2008R2" yields "2008R2".
            string[] SplitString = SQLMainVersionSupport.Split(',');
            foreach (string strVersion in SplitString)
            {
                if (strVersion.Trim().Equals(NeededString.Trim()))
                {
                    LoggingClass.logger.Output(string.Format("Found {0} in {1}", NeededString, CommaSep));
                    return true;
                }
            }
            return false;
        }
    }
}
