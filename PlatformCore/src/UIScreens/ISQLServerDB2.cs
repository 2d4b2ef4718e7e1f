/*
 * Lets the user either create a new second database or pick one from the list held in
 * ISQLServerSelect2.UpgradeDBsAlt, and keeps that choice in the session properties ending in "2".
 * The constructor fills the name and server from the session, translates the fixed labels and
 * hooks the hover tooltips and Load. Load fills the dropdown and chooses which option is checked.
 * Picking a dropdown entry writes SELECTED_DBNAME2 and SELECTED_DBVERSION2, which Test later
 * reads. Test writes CREATE_NEWDB2, runs SQLTests on the choice and rejects it when it names the
 * same database as the primary choice.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Obrefen.Installer.Platform.InfoLogging;
using System.ServiceProcess;
using InfoLogging = Obrefen.Installer.Platform.InfoLogging;

namespace PlatformCore.UIScreens
{
    public partial class ISQLServerDB2 : InstallScreenBase
    {
        /// <summary>
        /// Static, so one setting applies to every instance; Load calls it once per dropdown entry
        /// with the name and version at the same index, e.g. "Sales" and "7.2" give "Sales (7.2)"
        /// by default, or just "Sales" if NoVersionDBDropDownName is assigned.
        /// </summary>
        public static System.Func<string, string, string> DBDropDownNameFunction = DefaultDBDropDownName;
        /// <summary>
        /// Set to true at the end of Load and not reset anywhere in this class.
        /// </summary>
        public static bool DefaultsInited = false;

        /// <summary>
        /// Passed as the last argument to TestDatabaseSelection in both the create-new and the
        /// use-existing branch of Test.
        /// </summary>
        public bool ShowDBTestUpgradeWarning = true;

        public ISQLServerDB2()
            : base()
        {
            // Must come before InitDefaults, which writes into tbDatabaseName and lbDBServer that
            // are created here.
            InitializeComponent();

            InitDefaults();

            // The text box, the dropdown and lbDBServer are left out because their text comes from
            // the session or the database list.
            IEnumerable<System.Windows.Forms.Control> controls = new List<System.Windows.Forms.Control> () {this, lbTitle, lbSubTitle, lbSQLServerName, 
                rdCreateNew, lbDBName, lbDBInfo, rdUseExisting, lbSelectDB, lbDBBackup, btnTest};

            I18NTranslation.I18NControls(controls.ToArray());

            // Tooltips are set on hover, so they show the text current at that moment.
            cbSelectedDatabase.MouseHover += new System.EventHandler(cbSelectedDatabase_MouseHover);
            lbDBServer.MouseHover += new System.EventHandler(lbDBServer_MouseHover);

            // The dropdown is filled on Load, so it reflects UpgradeDBsAlt as it is when the form
            // loads.
            this.Load += new EventHandler(ISQLServerDB2_Load);
        }

/**
 * After <code>Label</code> is loaded it checks if Text is too long for predefined
 * space an in that case sets <code>ToolTip</code> for it.
 * 
 * @param Label to be checked
 */ 
        public void SetToolTip(Label label)
        {
            // PreferredWidth is the width the whole text needs; a tooltip is added only when the
            // text does not fit, e.g. a 400-pixel server name in the 341-pixel lbDBServer.
            if (label.PreferredWidth > label.Width)
            {
                ServerDB2ToolTip.SetToolTip(label, label.Text);
            }
        }

/**
 * Updates screen label for Server.
 * @see SetToolTip
 */ 
        private void lbDBServer_MouseHover(object sender, System.EventArgs e)
        {
            SetToolTip(lbDBServer);
        }
 /**
 * Updates screen dropdown for Selected Database.
 */ 
        private void cbSelectedDatabase_MouseHover(object sender, System.EventArgs e)
        {
            // Unlike labels, the dropdown gets its tooltip whatever the text length.
            ServerDB2ToolTip.SetToolTip(cbSelectedDatabase, cbSelectedDatabase.Text);
        }

        public static string DefaultDBDropDownName(string name, string version)
        {
            return name + " (" + version + ")";
        }

        public static string NoVersionDBDropDownName(string name, string version)
        {
            return name;
        }

/**
 * Default values are set for Setup Wizard from the session.
 */ 
        public void InitDefaults()
        {
            logger.Output("ISQLServerDB2- InitDefaults");

            // Both values come from the session, so returning to this screen shows what was last
            // stored.
            tbDatabaseName.Text = Session.GetSessionProperty("NEWDB_NAME2");
            lbDBServer.Text = Session.GetSessionProperty("SQL_SERVER2");
        }


        private void ISQLServerDB2_Load(object sender, EventArgs e)
        {
            cbSelectedDatabase.Items.Clear();

            // With no databases to offer, only the create-new option stays usable.
            if (ISQLServerSelect2.UpgradeDBsAlt.Count > 0)
            {
                // Formatting a copy leaves ValidDatabaseNames unchanged, and keeps dropdown
                // indices aligned with ValidDatabaseNames and ValidDatabaseVersions, which
                // cbSelectedDatabase_SelectedIndexChanged relies on.
                string[] dropDownDBNames = new string[ISQLServerSelect2.UpgradeDBsAlt.ValidDatabaseNames.Length];
                Array.Copy(ISQLServerSelect2.UpgradeDBsAlt.ValidDatabaseNames, dropDownDBNames, ISQLServerSelect2.UpgradeDBsAlt.ValidDatabaseNames.Length);

                for (int i = 0; i < dropDownDBNames.Length; i++)
                {
                    dropDownDBNames[i] = DBDropDownNameFunction(dropDownDBNames[i], ISQLServerSelect2.UpgradeDBsAlt.ValidDatabaseVersions[i]);
                }

                rdUseExisting.Enabled = true;
                lbSelectDB.Enabled = true;
                lbDBBackup.Enabled = true;

                cbSelectedDatabase.Items.AddRange(dropDownDBNames);

                // Raises SelectedIndexChanged, so the first entry's name and version reach the
                // session even if the user never touches the dropdown.
                cbSelectedDatabase.SelectedIndex = 0;

                // Checking one radio button unchecks the other in the same container and fires
                // both CheckedChanged handlers.
                rdUseExisting.Checked = true;
            }
            else
            {
                cbSelectedDatabase.Enabled = false;
                rdUseExisting.Enabled = false;
                lbSelectDB.Enabled = false;
                lbDBBackup.Enabled = false;

                rdCreateNew.Checked = true;
            }

            // Repeats the CheckedChanged logic so enabled states match the checked option, and
            // also moves focus to the active input.
            if (rdCreateNew.Checked == false)
            {
                lbDBName.Enabled = false;
                tbDatabaseName.Enabled = false;
                lbDBInfo.Enabled = false;
                btnTest.Enabled = false;
            }
            else
            {
                lbDBName.Enabled = true;
                tbDatabaseName.Enabled = true;
                lbDBInfo.Enabled = true;
                btnTest.Enabled = true;

                tbDatabaseName.Select();
            }

            if (rdUseExisting.Checked == false)
            {
                lbSelectDB.Enabled = false;
                cbSelectedDatabase.Enabled = false;
                lbDBBackup.Enabled = false;
            }
            else
            {
                lbSelectDB.Enabled = true;
                cbSelectedDatabase.Enabled = true;
                lbDBBackup.Enabled = true;

                cbSelectedDatabase.Select();
            }

            DefaultsInited = true;
        }


        public override bool Test()
        {
            logger.Output("[ISQLServerDB2]Test");

            bool TestSuccessful = false;

            // The server name is read from the session, not from lbDBServer.
            SQLTests testObj = new SQLTests(Session.GetSessionProperty("SQL_SERVER2"));

            if (rdCreateNew.Checked)
            {
                //testing new database asked, pass the full, fresh database seeding

                Session.SetSessionProperty("CREATE_NEWDB2", Convert.ToString(true));
                // The trimmed name is stored first, so TestDatabaseSelection and the duplicate
                // check below both see the trimmed value.
                Session.SetSessionProperty("NEWDB_NAME2", tbDatabaseName.Text.Trim());
                TestSuccessful = (testObj.TestDatabaseSelection(
                    Session.GetSessionProperty("NEWDB_NAME2"),
                    false, false, false,SelectedDatabase.UpgradeType.na, ShowDBTestUpgradeWarning));
            }
            else
            {
                // Uses the name and version the dropdown handler stored; the upgrade type is
                // derived from that version and DB_DELTAVERSION2.
                Session.SetSessionProperty("CREATE_NEWDB2", Convert.ToString(false));

                //we are getting the results at this point, so the only test is, are they the
                //same server and DB they just picked? if so, this
                //is an upgrade setup, so do the apporpriate sequence

                TestSuccessful = (testObj.TestDatabaseSelection(
                    Session.GetSessionProperty("SELECTED_DBNAME2"),
                    true,
                    //we are exercizing a server button here 
                    //we need not to persist upgrade into server proeprties here
                    false, false, SelectedDatabase.DetermineUpgradeType(
                        Session.GetSessionProperty("SELECTED_DBVERSION2"),
                        Session.GetSessionProperty("DB_DELTAVERSION2")), ShowDBTestUpgradeWarning
                    ));
            }

            if (TestSuccessful == true)
            {
                //additional checking.....
                //check if DBSelected is the same as UpgradeDBSelected ... if so
                //then popup a message telling the user that the DB is already being
                //selected for upgrade by the other app
                String primDBName = "";
                String secondDBName = "";

                // The primary choice is read from the properties without the "2" suffix using the
                // same new-or-existing rule; e.g. primary new "Main" and second existing "main"
                // compare equal ignoring case, so the error is shown and Test returns false.
                if (Convert.ToBoolean(Session.GetSessionProperty("CREATE_NEWDB")) == true)
                {
                    primDBName = Session.GetSessionProperty("NEWDB_NAME");
                }
                else
                {
                    primDBName = Session.GetSessionProperty("SELECTED_DBNAME");
                }

                if (Convert.ToBoolean(Session.GetSessionProperty("CREATE_NEWDB2")) == true)
                {
                    secondDBName = Session.GetSessionProperty("NEWDB_NAME2");
                }
                else
                {
                    secondDBName = Session.GetSessionProperty("SELECTED_DBNAME2");
                }

                if (String.Equals(primDBName, secondDBName, StringComparison.InvariantCultureIgnoreCase))
                {
                    Dialogs.DialogError("SDE_DATABASE_ALREADY_SELECTED");
                    TestSuccessful = false;
                }
            }
            return TestSuccessful;
        }

        private void cbSelectedDatabase_SelectedIndexChanged(object sender, EventArgs e)
        {
            logger.Output("Selected Database Dropdown is being changed");

            // The dropdown index maps straight into ValidDatabaseNames because Load filled the
            // items in the same order.
            Session.SetSessionProperty("SELECTED_DBNAME2", ISQLServerSelect2.UpgradeDBsAlt.ValidDatabaseNames[cbSelectedDatabase.SelectedIndex]);
            try
            {
                // If this lookup throws, the error is logged and SELECTED_DBVERSION2 keeps
                // whatever value it held before.
                Session.SetSessionProperty("SELECTED_DBVERSION2", ISQLServerSelect2.UpgradeDBsAlt.ValidDatabaseVersions[cbSelectedDatabase.SelectedIndex]);
            }
            catch (Exception ex)
            {
                logger.OutputError("[SelectedIndexChanged]exception: " + ex.Message);
            }

            logger.Output(
               ("SELECTED_DBNAME2: " + Session.GetSessionProperty("SELECTED_DBNAME2")));
            logger.Output(
                ("SELECTED_DBVERSION2: " + Session.GetSessionProperty("SELECTED_DBVERSION2")));

        }

        public override bool DefaultNextClick(object sender, EventArgs e)
        {
            // Moves to the IWebSite screen and reports the click as handled.
            UIDriver.GoToForm(typeof(IWebSite));
            return true;
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            //test the currently selected database settings
            if (Test() == true)
            {
                // Only success is reported here; the duplicate-name case shows its own error
                // inside Test.
                Dialogs.DialogOK("SDE_SERVER_CREDENTIALS_VALIDATED");
            }
        }

        /// <summary>
        /// The Test button is tied to the create-new option, so it is disabled while an existing
        /// database is chosen.
        /// </summary>
        private void rdCreateNew_CheckedChanged(object sender, EventArgs e)
        {
            if (rdCreateNew.Checked == false)
            {
                lbDBName.Enabled = false;
                tbDatabaseName.Enabled = false;
                lbDBInfo.Enabled = false;
                btnTest.Enabled = false;
            }
            else
            {
                lbDBName.Enabled = true;
                tbDatabaseName.Enabled = true;
                lbDBInfo.Enabled = true;
                btnTest.Enabled = true;               
            }
        }

        /// <summary>
        /// Mirrors rdCreateNew_CheckedChanged for the use-existing controls; since checking one
        /// radio button unchecks the other, both handlers run on each switch.
        /// </summary>
        private void rdUseExisting_CheckedChanged(object sender, EventArgs e)
        {
            if (rdUseExisting.Checked == false)
            {
                lbSelectDB.Enabled = false;
                cbSelectedDatabase.Enabled = false;
                lbDBBackup.Enabled = false;
            }
            else
            {
                lbSelectDB.Enabled = true;
                cbSelectedDatabase.Enabled = true;
                lbDBBackup.Enabled = true;            
            }
        }
    }
}
