using System;
using System.Windows.Forms;

namespace PlatformCore.UIScreens
{
    /// <summary>
    /// Chooses the SQL Server of the product's database, SQL_SERVER. Next tests it against the
    /// product's needs (SQL_DOTNETREQUIRED, SQL_VERSIONSUPPORT, SQL_ALLOWALTERNATEDOMAIN), keeps
    /// the product databases found there (those with the DB_VERSIONTABLE table) in UpgradeDBs
    /// and goes on to ISQLServerDB.
    /// </summary>
    public class ISQLServerSelect : InstallScreenBase
    {
        public static ProductDatabases UpgradeDBs = new ProductDatabases();
        private readonly string suffix;
        private readonly TextBox tbServer;

        public ISQLServerSelect() : this("")
        {
        }

        /// <summary>
        /// suffix names the session properties of the database ("2" for the second one).
        /// </summary>
        protected ISQLServerSelect(string suffix)
        {
            this.suffix = suffix;
            AddTitle("SDE_DATABASE_SERVER", "SDE_SELECT_DATABASE_SERVER");
            Add(new Label(), "SDE_DATABASE_SERVER3", 43, 111, 510, 20);
            tbServer = Add(new TextBox(), "", 45, 134, 394, 21);
            tbServer.Text = Session.GetSessionProperty("SQL_SERVER" + suffix);
        }

        public override bool Test()
        {
            Session.SetSessionProperty("SQL_SERVER" + suffix, tbServer.Text);
            SQLTests server = new SQLTests(Session.GetSessionProperty("SQL_SERVER" + suffix));
            if (!server.TestServerSelection(Session.GetPropAsBool("SQL_DOTNETREQUIRED"), Session.GetSessionProperty("SQL_VERSIONSUPPORT"),
                                            Session.GetPropAsBool("SQL_ALLOWALTERNATEDOMAIN"), false))
                return false;
            SetUpgradeDatabases(server.GetProductDatabases(Session.GetSessionProperty("DB_VERSIONTABLE" + suffix)));
            return true;
        }

        protected virtual void SetUpgradeDatabases(ProductDatabases found)
        {
            UpgradeDBs = found;
        }

        public override bool DefaultNextClick(object sender, EventArgs e)
        {
            UIDriver.GoToForm(typeof(ISQLServerDB));
            return true;
        }
    }

    /// <summary>
    /// The same for the second database: SQL_SERVER2, DB_VERSIONTABLE2, UpgradeDBsAlt, ISQLServerDB2.
    /// </summary>
    public class ISQLServerSelect2 : ISQLServerSelect
    {
        public static ProductDatabases UpgradeDBsAlt = new ProductDatabases();

        public ISQLServerSelect2() : base("2")
        {
        }

        protected override void SetUpgradeDatabases(ProductDatabases found)
        {
            UpgradeDBsAlt = found;
        }

        public override bool DefaultNextClick(object sender, EventArgs e)
        {
            UIDriver.GoToForm(typeof(ISQLServerDB2));
            return true;
        }
    }
}
