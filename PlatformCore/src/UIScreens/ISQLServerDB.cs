/*
 * Lets the user either create a new SQL database or reuse an existing one on the server stored in
 * session as SQL_SERVER. On load it fills the dropdown from ISQLServerSelect.UpgradeDBs,
 * preselects the database named in SQL_DB when both previous-value flags are true, and otherwise
 * picks the first entry; with no databases only the create-new path is left. The load routine and
 * the two radio handlers keep exactly one group of inputs enabled. Dropdown changes write the
 * chosen name and version into session, and Test reads them, or the typed name, to run the
 * database check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obrefen.Installer.Platform.InfoLogging;

namespace PlatformCore.UIScreens
{
    /// <summary>
    /// [ISQLServerDB]Form used to specify a new or existing database.
    /// </summary>
    public partial class ISQLServerDB : InstallScreenBase
    {
        /// <summary>
        /// Static formatter applied to every dropdown entry at load, so it must be assigned before
        /// the screen loads; swap in NoVersionDBDropDownName to hide versions.
        /// </summary>
        public static Func<string, string, string> DBDropDownNameFunction = DefaultDBDropDownName;
        /// <summary>
        /// Static, so it is shared by all instances; set true at the end of each load.
        /// </summary>
        public static bool DefaultsInited = false;
        private string[] ValidDBNames;
        private string[] ValidDBVersions;
        /// <summary>
        /// Position in UpgradeDBs.ValidDatabaseNames of the previous install's database; -1 means
        /// no match, and load then falls back to index 0.
        /// </summary>
        private int PreviousDatabaseIndex = -1;

        /// <summary>
        /// Forwarded as the last argument of TestDatabaseSelection on both the create and existing
        /// paths.
        /// </summary>
        public bool ShowDBTestUpgradeWarning = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public ISQLServerDB() : base()
        {
            // Must precede InitDefaults, which writes into controls that InitializeComponent
            // creates.
            InitializeComponent();
            InitDefaults();

            // tbDatabaseName, lbDBServer and cbSelectedDatabase are left out, so the session
            // values already written into them are not passed through translation.
            List<Control> controls = new List<Control>() {
                this,

                lbTitle,
                lbSubTitle,
                lbSQLServerName,

                rdCreateNew,
                lbDBName,
                lbDBInfo,

                rdUseExisting,
                lbSelectDB,
                lbDBBackup,
                btnTest
            };

            I18NTranslation.I18NControls(controls.ToArray());

            this.cbSelectedDatabase.MouseHover += cbSelectedDatabase_MouseHover;
            this.lbDBServer.MouseHover += lbDBServer_MouseHover;
            this.Load += new System.EventHandler(this.ISQLServerDB_Load);
        }

        public void SetToolTip(Label label)
        {
            // Tooltip only when the text is clipped, e.g. PreferredWidth 420 against Width 341
            // shows the full server name on hover; otherwise no tooltip is set here.
            if (label.PreferredWidth > label.Width)
            {
                this.ServerDBToolTip.SetToolTip(label, label.Text);
            }
        }

        private void lbDBServer_MouseHover(object sender, EventArgs e)
        {
            SetToolTip(this.lbDBServer);
        }

        private void cbSelectedDatabase_MouseHover(object sender, EventArgs e)
        {
            // Uses the current selection text, since long "name (version)" entries can be cut off
            // in the 394-pixel box.
            this.ServerDBToolTip.SetToolTip(this.cbSelectedDatabase, this.cbSelectedDatabase.Text);
        }

        public static string DefaultDBDropDownName(string name, string version)
        {
            // For example "Sales" and "5.2" give "Sales (5.2)".
            return name + " (" + version + ")";
        }

        public static string NoVersionDBDropDownName(string name, string version)
        {
            // The version argument is ignored, so entries show the bare name.
            return name;
        }

        /// <summary>
        /// Init the defaults for this Screen.
        /// </summary>
        public void InitDefaults()
        {
            logger.Output("ISQLServerDB- InitDefaults");
            // Restores the name Test saved under NEWDB_NAME, so a return to this screen shows what
            // was typed.
            tbDatabaseName.Text      = Session.GetSessionProperty("NEWDB_NAME");
            lbDBServer.Text         = Session.GetSessionProperty("SQL_SERVER");
        }


        /// <summary>
        /// [ISQLServerDB]Form is loading.
        /// </summary>
        private void ISQLServerDB_Load(object sender, EventArgs e)
        {
            // Cleared so a repeated load does not append the list twice.
            cbSelectedDatabase.Items.Clear();
            if (ISQLServerSelect.UpgradeDBs.Count > 0)
            {
                // A copy is formatted so the raw names in UpgradeDBs stay intact; the selection
                // handler reads them by the same index.
                var DBDropDownNames = new string[ISQLServerSelect.UpgradeDBs.ValidDatabaseNames.Length];
                Array.Copy(ISQLServerSelect.UpgradeDBs.ValidDatabaseNames,
                            DBDropDownNames, ISQLServerSelect.UpgradeDBs.ValidDatabaseNames.Length);
                // Attempt to find defaults from previous install
                try
                {
                    // Any exception in the lookup is logged below and the default selection is
                    // used instead.
                    if (Session.GetPropAsBool("GOTPREVDBVALS") &&
                        Session.GetPropAsBool("USEPREVDBVALS"))
                    {
                        logger.OutputImportant("Attempting to find previous database name in list");
                        logger.OutputImportant("SQL_DB: " + Session.GetSessionProperty("SQL_DB"));

                        for (int i = 0; i < ISQLServerSelect.UpgradeDBs.ValidDatabaseNames.Length; i++)
                        {
                            // String.CompareTo is a culture-sensitive, case-sensitive comparison;
                            // the first match wins.
                            if (ISQLServerSelect.UpgradeDBs.ValidDatabaseNames[i].CompareTo(
                                Session.GetSessionProperty("SQL_DB")) == 0)
                            {
                                PreviousDatabaseIndex = i;
                                logger.OutputImportant("Found db, settingPreviousDatabaseIndex to: " + i);
                                break;
                            }
                        }
                    }
                    else
                    {
                        logger.Output("(Previous db server and database name were not found) OR (USERPREVDBVALS set to False in Product.wxs)");
                    }
                }
                catch (Exception e2)
                {
                    logger.OutputError("Find DB Exception: " + e2.Message);
                }

                for (int i = 0; i < DBDropDownNames.Length; i++)
                {
                    // Pairs each name with the version at the same index, so ValidDatabaseVersions
                    // needs at least as many entries as the names.
                    DBDropDownNames[i] = DBDropDownNameFunction(DBDropDownNames[i],
                        ISQLServerSelect.UpgradeDBs.ValidDatabaseVersions[i]);
                }

                rdUseExisting.Enabled = true;
                lbSelectDB.Enabled    = true;
                lbDBBackup.Enabled    = true;
                // Setting SelectedIndex after filling raises SelectedIndexChanged, which stores
                // the name and version in session even when the user never touches the dropdown.
                cbSelectedDatabase.Items.AddRange(DBDropDownNames);
                if (PreviousDatabaseIndex == -1)
                {
                    logger.OutputImportant("BAU: Set SelectedIndex=0");
                    cbSelectedDatabase.SelectedIndex = 0;
                }
                else
                {
                    logger.OutputImportant("Setting SelectedIndex to: " + PreviousDatabaseIndex);
                    cbSelectedDatabase.SelectedIndex = PreviousDatabaseIndex;
                }
                // Checking this button clears rdCreateNew, since both sit directly on the form,
                // and raises the CheckedChanged handlers.
                rdUseExisting.Checked = true;
            }
            else
            {
                cbSelectedDatabase.Enabled = false;
                rdUseExisting.Enabled      = false;
                lbSelectDB.Enabled         = false;
                lbDBBackup.Enabled         = false;
                // With no existing databases, creating a new one is the only choice offered.
                rdCreateNew.Checked        = true;
            }

            // Repeats the handlers' work because no CheckedChanged event fires when a reload
            // leaves Checked unchanged.
            if(rdCreateNew.Checked)
            {
                lbDBName.Enabled       = true;
                tbDatabaseName.Enabled = true;
                lbDBInfo.Enabled       = true;
                btnTest.Enabled        = true;
                tbDatabaseName.Select();
            }
            else
            {
                lbDBName.Enabled        = false;
                tbDatabaseName.Enabled  = false;
                lbDBInfo.Enabled        = false;
                btnTest.Enabled         = false;
            }

            if (rdUseExisting.Checked)
            {
                lbSelectDB.Enabled         = true;
                cbSelectedDatabase.Enabled = true;
                lbDBBackup.Enabled         = true;
                cbSelectedDatabase.Select();
            }
            else
            {
                lbSelectDB.Enabled         = false;
                cbSelectedDatabase.Enabled = false;
                lbDBBackup.Enabled         = false;
            }

            DefaultsInited = true;
        }


        /// <summary>
        /// Required to implement InstallScreenBase - [ISQLServerDB]Test Database Connectivity.
        /// </summary>
        public override bool Test()
        {
            logger.Output("[ISQLServerDB]Test");
            // The server comes from session, not from the label shown on screen.
            SQLTests SQLTest = new SQLTests(Session.GetSessionProperty("SQL_SERVER"));
            if (rdCreateNew.Checked)
            {
                Session.SetSessionProperty("CREATE_NEWDB", Convert.ToString(true));
                // The trimmed text goes to both NEWDB_NAME and SQL_DB, e.g. " Sales " becomes
                // "Sales" in each.
                Session.SetSessionProperty("NEWDB_NAME", tbDatabaseName.Text.Trim());
                Session.SetSessionProperty("SQL_DB", tbDatabaseName.Text.Trim());
                return SQLTest.TestDatabaseSelection(Session.GetSessionProperty("NEWDB_NAME"),
                                                    false, false, false,
                                                    SelectedDatabase.UpgradeType.na, ShowDBTestUpgradeWarning);
            }
            // Existing path: name and version come from the properties the dropdown handler set,
            // and the upgrade type is derived from SELECTED_DBVERSION compared with
            // DB_DELTAVERSION.
            Session.SetSessionProperty("CREATE_NEWDB", Convert.ToString(false));
            return SQLTest.TestDatabaseSelection(Session.GetSessionProperty("SELECTED_DBNAME"),
                                            true, false, false,
                                            SelectedDatabase.DetermineUpgradeType(Session.GetSessionProperty("SELECTED_DBVERSION"),
                                            Session.GetSessionProperty("DB_DELTAVERSION")), ShowDBTestUpgradeWarning);
        }

        /// <summary>
        /// [ISQLServerDB]Selected Database Dropdown is being changed.
        /// </summary>
        private void cbSelectedDatabase_SelectedIndexChanged(object sender, EventArgs e)
        {
            logger.Output("Selected Database Dropdown is being changed");
            // SelectedIndex maps straight into the raw names because load added the entries in the
            // same order.
            Session.SetSessionProperty("SELECTED_DBNAME", ISQLServerSelect.UpgradeDBs.ValidDatabaseNames[cbSelectedDatabase.SelectedIndex]);
            Session.SetSessionProperty("SQL_DB", ISQLServerSelect.UpgradeDBs.ValidDatabaseNames[cbSelectedDatabase.SelectedIndex]);
            try
            {
                // A failed version lookup is only logged, leaving any earlier SELECTED_DBVERSION
                // value in place.
                Session.SetSessionProperty("SELECTED_DBVERSION", ISQLServerSelect.UpgradeDBs.ValidDatabaseVersions[cbSelectedDatabase.SelectedIndex]);
            }
            catch (Exception exc)
            {
                logger.OutputError("[SelectedIndexChanged]exception: " + exc.Message);
            }
            logger.Output("SELECTED_DBNAME: " + Session.GetSessionProperty("SELECTED_DBNAME"));
            logger.Output("SELECTED_DBVERSION: " + Session.GetSessionProperty("SELECTED_DBVERSION"));
        }

        /// <summary>
        /// Required to implement InstallScreenBase - Click next.
        /// </summary>
        public override bool DefaultNextClick(object sender, EventArgs e)
        {
            // Always moves on to IReadyToInstall and reports success.
            UIDriver.GoToForm(typeof(IReadyToInstall));
            return true;
        }

        /// <summary>
        /// Test the SQL Database Connectivity.
        /// </summary>
        private void btnTest_Click(object sender, EventArgs e)
        {
            // The confirmation dialog appears only when the test returns true.
            if (Test())
            {
                Dialogs.DialogOK("SDE_SERVER_CREDENTIALS_VALIDATED");
            }
        }

        /// <summary>
        /// Use Existing Database User Selected, Enabling corrosponding boxes.
        /// </summary>
        private void rdUseExisting_CheckedChanged(object sender, EventArgs e)
        {
            // Enables the dropdown group only while this option is checked.
            if (!rdUseExisting.Checked)
            {
                lbSelectDB.Enabled         = false;
                cbSelectedDatabase.Enabled = false;
                lbDBBackup.Enabled         = false;
            }
            else
            {
                lbSelectDB.Enabled         = true;
                cbSelectedDatabase.Enabled = true;
                lbDBBackup.Enabled         = true;
            }
        }

        /// <summary>
        /// Create New Database User Selected, Enabling corrosponding boxes.
        /// </summary>
        private void rdCreateNew_CheckedChanged(object sender, EventArgs e)
        {
            // Disables the name box and its Test button whenever the create-new option is
            // unchecked.
            if (!rdCreateNew.Checked)
            {
                lbDBName.Enabled        = false;
                tbDatabaseName.Enabled  = false;
                lbDBInfo.Enabled        = false;
                btnTest.Enabled         = false;
            }
            else
            {
                lbDBName.Enabled        = true;
                tbDatabaseName.Enabled  = true;
                lbDBInfo.Enabled        = true;
                btnTest.Enabled         = true;
            }
        }
    }
}
