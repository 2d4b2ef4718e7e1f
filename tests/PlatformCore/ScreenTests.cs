/*
 * Runs real installer screen chains through Installer.Run, with one step per screen shown and OK
 * pressed on every message box. Each test then checks the ActionResult, the message texts
 * collected and the properties the screens left in the session table. The screens write into the
 * same dictionary that Installer.Session returns, so the table can be read after the run to see
 * what the user's choices set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Deployment.WindowsInstaller;
using PlatformCore;
using PlatformCore.UIScreens;
using Xunit;

public class ScreenTests
{
    /// <summary>
    /// xUnit makes a new ScreenTests for each test, so every test starts with an empty list.
    /// </summary>
    private readonly List<string> messages = new List<string>();

    [Fact]
    public void RunAccountScreensKeepAnExistingAccountAndInstall()
    {
        Dictionary<string, string> session = Installer.Session();
        string title = null;

        // Each step acts on whichever screen is showing when the clicker finds no open message
        // box. The third step types into the first TextBox of the screen then showing.
        ActionResult result = Installer.Run(() => new IChooseRunAccount(), messages,
            screen => { title = screen.Text + "|" + ((IChooseRunAccount)screen).lbTitle.Text; ((IChooseRunAccount)screen).rbUseExisting.Checked = true; Installer.Next(screen); },
            Installer.Next,
            screen => { Installer.Find<TextBox>(screen).Text = "svc_print"; Installer.Next(screen); },
            screen => { Assert.IsType<IReadyToInstall>(screen); Installer.Next(screen); });

        Assert.Equal(ActionResult.Success, result);
        Assert.Equal("Obrefen Cloud Client Setup|Run Account", title);
        Assert.Equal(new[] { "Please enter the user name of the account." }, messages);
        Assert.Equal("svc_print", session["RUN_ACCOUNT_USER"]);
        // Keeping an existing account sets the domain to this computer's name.
        Assert.Equal(Environment.MachineName, session["RUN_ACCOUNT_DOMAIN"]);
        Assert.Equal("False", session["RUN_ACCOUNT_CREATE"]);
    }

    [Fact]
    public void SqlScreensTakeThePreviousDatabaseAndStopAtTheServerCheck()
    {
        Dictionary<string, string> session = Installer.Session("SQL_SERVER=np:nopipe", "SQL_SERVER2=np:nopipe", "GOTPREVDBVALS=true", "USEPREVDBVALS=True", "SQL_DB=Archive");
        // Both screen types share one static list. Archive is the second name, and its version is
        // the second entry, 5.2.
        ISQLServerSelect.UpgradeDBs = ISQLServerSelect2.UpgradeDBsAlt = new ProductDatabases { ValidDatabaseNames = new[] { "Sales", "Archive" }, ValidDatabaseVersions = new[] { "5.1", "5.2" } };

        // np:nopipe cannot be reached, so Next raises the server message and Cancel then ends the
        // chain with UserExit. The three runs give three messages.
        Assert.Equal(ActionResult.UserExit, Installer.Run(() => new ISQLServerSelect(), messages, Installer.Next, Installer.Cancel));
        Assert.Equal(ActionResult.UserExit, Installer.Run(() => new ISQLServerDB(), messages, Installer.Next, Installer.Cancel));
        Assert.Equal(ActionResult.UserExit, Installer.Run(() => new ISQLServerDB2(), messages, Installer.Next, Installer.Cancel));

        Assert.Equal(3, messages.Count(text => text.StartsWith("The database server does not exist")));
        Assert.Equal("Archive|5.2|False", session["SELECTED_DBNAME"] + "|" + session["SELECTED_DBVERSION"] + "|" + session["CREATE_NEWDB"]);
        // The second database did not take SQL_DB and got the first name and version in the list.
        Assert.Equal("Sales|5.1|False", session["SELECTED_DBNAME2"] + "|" + session["SELECTED_DBVERSION2"] + "|" + session["CREATE_NEWDB2"]);
    }

    [Fact]
    public void WebSiteScreenWithoutRunningSitesShowsTheMessageAndLeaves()
    {
        Installer.Session();

        // No steps are given. The screen shows its message and leaves on its own, and Drive still
        // requires the empty step queue.
        Assert.Equal(ActionResult.Success, Installer.Run(() => new IWebSite(), messages));
        Assert.Equal(new[] { "No running web site was found on this computer. Please start a web site in IIS and run Setup again." }, messages);
    }

    [Fact]
    public void SqlExpressFolderNeedsItsFreeSpaceThenLeadsToTheInstallFolder()
    {
        // The required free space is ulong.MaxValue, so no drive can pass the check at first.
        Installer.Session("INSTALLDIR=/opt/Obrefen/", "SQL_FREESPACEREQUIRED=18446744073709551615");
        string installDir = null;

        // The first Next fails the space check and shows the message. The second step lowers the
        // need to 1 byte and moves on. The third step reads the path the next screen shows.
        ActionResult result = Installer.Run(() => new ISQLExpressDestination(), messages,
            Installer.Next,
            screen => { ((ISQLExpressDestination)screen).SQL_FREESPACEREQUIRED = 1; Installer.Next(screen); },
            screen => { installDir = screen.Controls.OfType<PlatformCore.UIScreens.Controls.PathLabel>().Single().Text; Installer.Next(screen); },
            Installer.Next);

        Assert.Equal(ActionResult.Success, result);
        Assert.Single(messages, text => text.StartsWith("There is not enough free space on the drive of "));
        Assert.Equal("/opt/Obrefen/", installDir);
    }
}
