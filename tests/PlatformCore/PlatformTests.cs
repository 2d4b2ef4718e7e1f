/*
 * Exercises PlatformCore's registry, version, translation, service, layout and validation helpers
 * one at a time against HKLM's 32-bit view. Most tests first call Installer.Session so the code
 * under test reads its properties from a fresh session, and Dispose removes every key the tests
 * create. Because of this, the order of tests does not matter. The registry tests write through
 * the library's own calls and then check the raw keys with Machine, so each assertion sees what
 * was actually stored.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using PlatformCore;
using PlatformCore.UIScreens;
using Xunit;

public class PlatformTests : IDisposable
{
    private const string UpgradeCode = "{12345678-9ABC-DEF0-1234-56789ABCDEF0}";
    // Windows Installer names these keys by the packed GUIDs of the upgrade code and the product code.
    private const string UpgradeKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes\87654321CBA90FED21436587A9CBED0F";
    private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0FEDCBA9-8765-4321-0FED-CBA987654321}";
    /// <summary>
    /// The 32-bit view is used so the raw checks read the same keys the tests write.
    /// </summary>
    private static readonly RegistryKey Machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

    /// <summary>
    /// Removes what the tests write to the registry, and the Obrefen key when nothing else is left in it.
    /// </summary>
    public void Dispose()
    {
        // Passing false lets the delete pass quietly over keys that a test never created, so every
        // test can share this one cleanup.
        foreach (string key in new[] { @"SOFTWARE\Obrefen\" + UpgradeCode, ThirdPartyApps.RootThirdPartyKey, UpgradeKey, UninstallKey })
            Machine.DeleteSubKeyTree(key, false);
        WrapRegistry.DeleteKey(RegistryHive.LocalMachine, @"SOFTWARE\Obrefen", true);
    }

    [Fact]
    public void ProductValuesLiveUnderTheUpgradeCodeKeyUntilReadWithDelete()
    {
        Installer.Session("UpgradeCode=" + UpgradeCode);
        // Both values go under SOFTWARE\Obrefen\{upgrade code}, the key named by the session's
        // UpgradeCode.
        Product.WriteValueToProductRegistry("INSTALLDIR", "/opt/Obrefen/");
        Product.WriteValueToProductRegistry("SQL_DB", "Sales");

        Assert.Equal("/opt/Obrefen/", Machine.OpenSubKey(@"SOFTWARE\Obrefen\" + UpgradeCode).GetValue("INSTALLDIR"));
        // Reading with true hands the value back and deletes it, so the read on the next line
        // finds nothing and gets "" rather than null.
        Assert.Equal("Sales", Product.ReadValueFromProductRegistry("SQL_DB", true));
        Assert.Equal("", Product.ReadValueFromProductRegistry("SQL_DB", false));
        Product.ClearValueFromProductRegistry("INSTALLDIR");
        // INSTALLDIR was the last value left, so clearing it takes the whole upgrade-code key with
        // it.
        Assert.Null(Machine.OpenSubKey(@"SOFTWARE\Obrefen\" + UpgradeCode));
    }

    [Fact]
    public void DetectProductStateComparesTheInstalledVersionNumberByNumber()
    {
        Installer.Session();
        // The value name is the packed form of the product code in UninstallKey, which ties this
        // upgrade code to the installed DisplayVersion 10.0.1.
        Machine.CreateSubKey(UpgradeKey).SetValue("9ABCDEF056781234F0DEBC9A78563412", "");
        Machine.CreateSubKey(UninstallKey).SetValue("DisplayVersion", "10.0.1");

        // Compared as text, "9.5" would sort above "10.0.1". Getting downgrade here shows the
        // parts are compared as numbers.
        Assert.Equal(InstallState.AppState.downgrade, InstallState.DetectProductState(UpgradeCode, "9.5"));
        Assert.Equal(InstallState.AppState.samegrade, InstallState.DetectProductState(UpgradeCode, "10.0.1"));
        // 10 is greater than 1 in the third part, so "10.0.10" counts as newer even though it is a
        // longer string.
        Assert.Equal(InstallState.AppState.upgrade, InstallState.DetectProductState(UpgradeCode, "10.0.10"));
        // Only the first group differs from UpgradeCode, so no UpgradeCodes key matches and the
        // result is a new install.
        Assert.Equal(InstallState.AppState.newinstall, InstallState.DetectProductState("{00000000-9ABC-DEF0-1234-56789ABCDEF0}", "9.5"));
    }

    [Fact]
    public void ThirdPartyAppsAreFoundByTheirKeyAndTheRootGoesWithTheLast()
    {
        Installer.Session();
        Assert.False(ThirdPartyApps.Is3rdPartyInstalled(ThirdPartyApps.InstalledApps.Preton));
        // The version is stored as a string and read back on the next lines as a parsed Version of
        // 2.1.7.
        ThirdPartyApps.AddThirdPartyEntryRoot(ThirdPartyApps.InstalledApps.Preton, "2.1.7");

        Assert.True(ThirdPartyApps.AreAny3rdPartyAppsInstalled());
        Assert.Equal(new Version(2, 1, 7), ThirdPartyApps.GetThirdPartyVersion(ThirdPartyApps.InstalledApps.Preton));
        ThirdPartyApps.RemoveThirdPartyEntry(ThirdPartyApps.InstalledApps.Preton);
        // Preton was the only entry, so removing it also removes the root key, and the lookup
        // without creating returns null.
        Assert.Null(ThirdPartyApps.GetThirdPartyKey(false));
    }

    [Fact]
    public void DeferredSessionGoesToTheRegistryAndBackForTheDeferredAndUninstallActions()
    {
        // EXECUTEPARAMS names the properties SessionToRegistry saves: INSTALLDIR and CULTUREID.
        Installer.Session("UpgradeCode=" + UpgradeCode, "EXECUTEPARAMS=INSTALLDIR,CULTUREID", "INSTALLDIR=/opt/Obrefen/");
        Assert.True(DeferredSession.SessionToRegistry());
        // A fresh session replaces the old table, so INSTALLDIR can now come only from the saved
        // copy in the registry.
        Installer.Session();

        // The lowercase name still finds INSTALLDIR.
        Assert.Equal("/opt/Obrefen/", DeferredSession.GetSessionProperty("installdir"));
        Assert.Equal("1033", UninstallSessionProperties.GetPropertyValue("CULTUREID"));
        Assert.True(DeferredSession.ClearSessionRegistry());
        Assert.Null(Machine.OpenSubKey(@"SOFTWARE\Obrefen\" + UpgradeCode));
    }

    [Fact]
    public void ServicesStopAndStartOnTheServiceControlManager()
    {
        Installer.Session();
        // A random folder under the temp path keeps this test's service state files apart from any
        // other run.
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "Spooler"), "Running");
        // The service control manager used here keeps each service's state as a text file named
        // after the service in the folder SCM_STATE_DIR names, so the file contents show what each
        // call did.
        Environment.SetEnvironmentVariable("SCM_STATE_DIR", folder);
        try
        {
            Assert.True(Service.StopService("Spooler"));
            Assert.Equal("Stopped", File.ReadAllText(Path.Combine(folder, "Spooler")));
            Assert.True(Service.StartService("Spooler", true, 0, false, 5));
            Assert.Equal("Running", File.ReadAllText(Path.Combine(folder, "Spooler")));
            // There is no file for NoSuchService, so stopping it reports false.
            Assert.False(Service.StopService("NoSuchService"));
            // With the fourth argument true, a failed start throws instead of returning false.
            Assert.Throws<Exception>(() => Service.StartService("NoSuchService", true, 0, true, 1));
        }
        finally
        {
            // The finally block clears the variable and deletes the folder even when an assertion
            // fails, so later tests never see this folder.
            Environment.SetEnvironmentVariable("SCM_STATE_DIR", null);
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void TranslationFillsSessionAndGivenPropertiesAndKeepsUnknownKeys()
    {
        Installer.Session();

        // ProductName is filled in from the session table Installer.Session made.
        Assert.Equal("Install Obrefen Cloud Client to:", I18NTranslation.FormatText("SDE_INSTALL_TO"));
        // The given ProductName value takes the place of the session's value for this one string.
        Assert.Equal("Installing Print Agent...", I18NAtomicTranslation.StrFromEnumWithProperty("SDE_INSTALLING_PRODUCTNAME", false, "ProductName", "Print Agent", "1033"));
        Assert.Equal("Cancel", I18NAtomicTranslation.GetStringFromEnum("SDE_CANCEL", "1033"));
        // A key the table lacks comes back unchanged instead of failing.
        Assert.Equal("SDE_NO_SUCH_KEY", I18NTranslation.GetStringFromEnum("SDE_NO_SUCH_KEY"));
    }

    [Fact]
    public void ArabicCultureMirrorsTheScreenOnceWhenItLoads()
    {
        Installer.Session("CULTUREID=1025");
        using (IInstallWelcome screen = new IInstallWelcome())
        {
            // Closing on Shown makes ShowDialog return once the form has loaded, so the layout can
            // be checked afterwards.
            screen.Shown += (sender, e) => screen.Close();
            screen.ShowDialog();

            Assert.Equal(RightToLeft.Yes, screen.RightToLeft);
            Assert.True(screen.RightToLeftLayout);
            // The expected left edge is worked out from the panel's width, as the mirrored layout
            // places it. Mirroring a second time on load would move the button away from this
            // spot.
            Assert.Equal(screen.panel2.Width - 492 - 88, screen.btnCancel.Left);
        }
    }

    [Fact]
    public void SelectedDatabaseUpgradeTypeFollowsTheVersionsAndNeedsBoth()
    {
        Assert.Equal(SelectedDatabase.UpgradeType.upgrade, SelectedDatabase.DetermineUpgradeType("5.10", "5.11"));
        // The missing third part of "5.2" counts as equal to the 0 in "5.2.0".
        Assert.Equal(SelectedDatabase.UpgradeType.samegrade, SelectedDatabase.DetermineUpgradeType("5.2", "5.2.0"));
        // An older second version gives no, not a downgrade type.
        Assert.Equal(SelectedDatabase.UpgradeType.no, SelectedDatabase.DetermineUpgradeType("10.0", "9.0"));
        // An empty version on either side gives na.
        Assert.Equal(SelectedDatabase.UpgradeType.na, SelectedDatabase.DetermineUpgradeType("", "5.2"));
    }

    [Fact]
    public void DatabaseNamesOfWordCharactersUpTo63Pass()
    {
        // The pattern matches a run of 64 word characters or any single non-word character, so a
        // name is good only when RegExpMatch is false.
        const string BadName = @"\w{64}|\W";

        Assert.False(Helpers.RegExpMatch("Sales_2", BadName));
        Assert.False(Helpers.RegExpMatch(new string('a', 63), BadName));
        // The hyphen is a non-word character.
        Assert.True(Helpers.RegExpMatch("Sales-2", BadName));
        Assert.True(Helpers.RegExpMatch(new string('a', 64), BadName));
    }

    [Fact]
    public void VersionSupportListMatchesWholeTokensWithSpaces()
    {
        Installer.Session();
        // "np:nopipe" names no real server. The list has a space after the first comma on purpose,
        // to check tokens are trimmed.
        SQLTests server = new SQLTests("np:nopipe") { SQLMainVersionSupport = "2008, 2008R2,2012" };
        // ContainsString is private, so it is reached through reflection.
        MethodInfo containsString = typeof(SQLTests).GetMethod("ContainsString", BindingFlags.NonPublic | BindingFlags.Instance);

        Assert.True((bool)containsString.Invoke(server, new object[] { server.SQLMainVersionSupport, "2008R2" }));
        Assert.True((bool)containsString.Invoke(server, new object[] { server.SQLMainVersionSupport, "2012" }));
        // "2008R" is a prefix of the only token, so it does not count as a match.
        Assert.False((bool)containsString.Invoke(server, new object[] { "2008R2", "2008R" }));
    }

    [Fact]
    public void GuidPackingReversesTheGroupsAndUnpacksToTheSameGuid()
    {
        // The first three groups are reversed character by character: "12345678" becomes
        // "87654321". In the last sixteen digits each pair is swapped: "1234" becomes "2143".
        Assert.Equal("87654321CBA90FED21436587A9CBED0F", Helpers.GUIDtoGUID(UpgradeCode));
        // Packing twice gives back the plain digits, because the packing undoes itself.
        // UnStripGUID then puts back the braces and dashes.
        Assert.Equal(UpgradeCode, Helpers.UnStripGUID(Helpers.GUIDtoGUID(Helpers.GUIDtoGUID(UpgradeCode))));
    }
}
