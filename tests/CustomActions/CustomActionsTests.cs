/*
 * Runs the installer's custom actions directly, each with a Session built from NAME=VALUE
 * properties, and checks what they leave in files, environment variables and the registry. The
 * constructor lays out a fresh temporary folder and points the working folder and the
 * SCM_STATE_DIR and SPOOLER_STATE_FILE variables into it. Dispose undoes all of that, restores the
 * JSON settings file and removes the registry keys the actions write. Deferred actions need two
 * steps first, in this order: ExecuteBegin stores the session, then NewProcess clears
 * DeferredSession's cache so that the stored session is read back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CustomActionDll;
using CustomActionDll.Bootstrapper;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Obrefen.Cloud.VirtualPrint.Install;
using Obrefen.Installer.Platform.InfoLogging;
using PlatformCore;
using PlatformCore.UIScreens;
using Xunit;
using Session = Microsoft.Deployment.WindowsInstaller.Session;

/// <summary>
/// The custom actions as msiexec calls them, on a machine of stand-ins kept in a temporary folder:
/// the service states (SCM_STATE_DIR, with the spooler running), the spooler's file
/// (SPOOLER_STATE_FILE), the install folder with the port monitor, and the current folder, which
/// stands in for the system folder that Mono leaves empty. Tests that set the process's environment
/// share one collection.
/// </summary>
[Collection("Process environment")]
public class CustomActionsTests : IDisposable
{
    /// <summary>
    /// Passed as the UpgradeCode property. The product's registry values live in a subkey named
    /// after it, which the uninstall test expects to be gone and which Dispose deletes.
    /// </summary>
    private const string UpgradeCode = "{574537D1-BEA4-4A46-94CA-1EFB8BCBFA4F}";
    private const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
    /// <summary>
    /// The installer's UpgradeCodes entry. One test adds a value to it so that the product counts
    /// as installed, and Dispose removes the whole key.
    /// </summary>
    private const string UpgradeCodesKey = @"SOFTWARE\Classes\Installer\UpgradeCodes\1D7354754AEB64A449ACE1BFB8BCAFF4";
    /// <summary>
    /// The product and UpgradeCodes keys are handled through this 32-bit view, while the Run key
    /// goes through the default view of Registry.LocalMachine.
    /// </summary>
    private static readonly RegistryKey Machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
    /// <summary>
    /// Machine-wide JSON settings file that InstallExecuteSeq writes with the account id. It lies
    /// outside the temporary folder, so its prior contents are saved in json and put back by
    /// Dispose.
    /// </summary>
    private static readonly string JsonFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obrefen", "XMPC", "xmpc.json");

    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own random folder, which
    /// Dispose deletes recursively.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private readonly string installDir;
    private readonly string log;
    /// <summary>
    /// Captured before the constructor changes the working folder, so Dispose can put it back.
    /// </summary>
    private readonly string currentDirectory = Environment.CurrentDirectory;
    /// <summary>
    /// Put back as the default in Dispose, so a logger set during one test does not carry into the
    /// next.
    /// </summary>
    private readonly ILogger logger = Logging.GetDefaultLogger();
    /// <summary>
    /// Null when the file did not exist. Dispose then deletes the file instead of rewriting it.
    /// </summary>
    private readonly string json = File.Exists(JsonFile) ? File.ReadAllText(JsonFile) : null;
    /// <summary>
    /// Passed to Installer.Drive along with the handlers. Tests count its entries to tell whether a
    /// message was shown.
    /// </summary>
    private readonly List<string> messages = new List<string>();

    public CustomActionsTests()
    {
        // The trailing slash stays because tests compare INSTALLDIR with installDir verbatim and
        // build paths by plain concatenation, e.g. installDir + "JobSubmission/JobSubmission.exe".
        installDir = Path.Combine(folder, "install") + "/";
        log = Path.Combine(folder, "install.html");
        Directory.CreateDirectory(Path.Combine(installDir, "PortMonitor", "x32"));
        // The port monitor DLL. Its text "monitor" lets the tests tell a copied file from an empty
        // or locked one.
        File.WriteAllText(Path.Combine(installDir, "PortMonitor", "x32", "XMPCPortMon.dll"), "monitor");
        Directory.CreateDirectory(Path.Combine(folder, "scm"));
        // The Spooler service starts as Running. The install test expects the sequence to stop it
        // and find it Running again, and deleting this file makes the sequence fail.
        File.WriteAllText(Path.Combine(folder, "scm", "Spooler"), "Running");
        Directory.CreateDirectory(Path.Combine(folder, "system"));
        // Tests name XMPCPortMon.dll by a bare relative path, so they read and write it in this
        // folder.
        Environment.CurrentDirectory = Path.Combine(folder, "system");
        Environment.SetEnvironmentVariable("SCM_STATE_DIR", Path.Combine(folder, "scm"));
        // spooler.txt is not created here, so Spooler() throws until an action or a test writes
        // it.
        Environment.SetEnvironmentVariable("SPOOLER_STATE_FILE", Path.Combine(folder, "spooler.txt"));
    }

    public void Dispose()
    {
        // Cleared first, so the deferred session cached during this test is not seen by the next
        // one.
        NewProcess();
        Logging.SetDefaultLogger(logger);
        Environment.CurrentDirectory = currentDirectory;
        Environment.SetEnvironmentVariable("SCM_STATE_DIR", null);
        Environment.SetEnvironmentVariable("SPOOLER_STATE_FILE", null);
        Directory.Delete(folder, true);
        if (json != null)
            File.WriteAllText(JsonFile, json);
        else
            File.Delete(JsonFile);
        // The false argument turns a missing key into a no-op instead of an exception, since not
        // every test writes these keys.
        Machine.DeleteSubKeyTree(@"SOFTWARE\Obrefen\" + UpgradeCode, false);
        Machine.DeleteSubKeyTree(UpgradeCodesKey, false);
        // CreateSubKey opens the Run key writable, creating it if absent, and DeleteValue with
        // false ignores a missing value.
        Registry.LocalMachine.CreateSubKey(RunKey).DeleteValue("XMPCJobMonitor", false);
        // The two flag values are removed before the vendor key itself.
        WrapRegistry.DeleteValueKey(RegistryHive.LocalMachine, @"SOFTWARE\Obrefen", "uninstall_for_upgrade", true);
        WrapRegistry.DeleteValueKey(RegistryHive.LocalMachine, @"SOFTWARE\Obrefen", "CurrentMSIUpgradeCode", true);
        WrapRegistry.DeleteKey(RegistryHive.LocalMachine, @"SOFTWARE\Obrefen", true);
    }

    /// <summary>
    /// A session with these NAME=VALUE properties that logs to the test's install log.
    /// </summary>
    private Session Session(params string[] properties)
    {
        // LOG comes first, so every action logs to install.html. For example,
        // Session("SILENT_INSTALL=True") builds a session from LOG=<folder>/install.html and
        // SILENT_INSTALL=True.
        return new Session(Installer.Session(new[] { "LOG=" + log }.Concat(properties).ToArray()));
    }

    private static ActionResult Call(string action, Session session)
    {
        // Looks up a public static method of CustomActions by name, because the final screens
        // theory receives its action as a string. An unknown name makes GetMethod return null and
        // this line throw NullReferenceException, and an exception raised inside the action
        // arrives wrapped in TargetInvocationException.
        return (ActionResult)typeof(CustomActions).GetMethod(action).Invoke(null, new object[] { session });
    }

    /// <summary>
    /// The next deferred action runs in a new process of the installer: the deferred session is read
    /// from the registry again.
    /// </summary>
    private static void NewProcess()
    {
        // Sets the private static sessionArray to null through reflection. If that field is
        // renamed, GetField returns null and this line throws, also inside every test's Dispose.
        typeof(DeferredSession).GetField("sessionArray", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    private string Spooler()
    {
        // Throws FileNotFoundException until spooler.txt has been written.
        return File.ReadAllText(Path.Combine(folder, "spooler.txt"));
    }

    [Fact]
    public void LaunchUIInstallsOrCancelsAndAnInteractiveUpgradeTakesThePreviousFolder()
    {
        // An interactive upgrade. INSTALLDIR starts as /opt/other/, but with UPGRADEINSTALL=True
        // and OVERRIDE_INSTALLDIR=False the test expects the folder written to the product
        // registry on the next line to win.
        Session session = Session("UpgradeCode=" + UpgradeCode, "UPGRADEINSTALL=True", "OVERRIDE_INSTALLDIR=False", "INSTALLDIR=/opt/other/");
        PlatformCore.Product.WriteValueToProductRegistry("INSTALLDIR", installDir);
        List<Type> shown = new List<Type>();
        string licence = null;
        // Each handler records the screen's type before pressing Next, so shown ends up listing
        // the screens in the order they appeared.
        Action<InstallScreenBase> next = screen => { shown.Add(screen.GetType()); Installer.Next(screen); };

        // The three handlers answer the screens in turn. The first and last press Next; the middle
        // one keeps the licence text and checks the radio button before going on.
        Assert.Equal(ActionResult.Success, Installer.Drive(() => CustomActions.LaunchUI(session), messages,
            next, screen =>
            {
                licence = Installer.Find<System.Windows.Forms.RichTextBox>(screen).Text;
                Installer.Find<System.Windows.Forms.RadioButton>(screen).Checked = true;
                next(screen);
            }, next));
        Assert.Equal(new[] { typeof(IInstallWelcome), typeof(IEula), typeof(IReadyToInstall) }, shown);
        Assert.Contains("licence agreement", licence);
        Assert.Equal(installDir, session["INSTALLDIR"]);
        // The same session driven with a Cancel handler ends with UserExit instead.
        Assert.Equal(ActionResult.UserExit, Installer.Drive(() => CustomActions.LaunchUI(session), messages, Installer.Cancel));
        session["SILENT_INSTALL"] = "True";
        // With SILENT_INSTALL=True no handler is passed and the action still succeeds, so no
        // screen waits for an answer.
        Assert.Equal(ActionResult.Success, Installer.Drive(() => CustomActions.LaunchUI(session), messages));
    }

    [Theory]
    [InlineData("LaunchSuccess", typeof(ExitSuccess))]
    [InlineData("LaunchSetupInterrupted", typeof(SetupInterrupted))]
    [InlineData("LaunchSetupError", typeof(SetupCompleteError))]
    public void FinalScreensShowUnlessSilent(string action, Type finalScreen)
    {
        Session session = Session();
        Type shown = null;
        // The action shows its screen modally and blocks this thread, so this WinForms timer
        // answers it from the message loop. Every 200 ms it looks for a visible FinalScreen,
        // records its type and presses Next. The using block disposes the timer before the silent
        // run.
        using (System.Windows.Forms.Timer finish = new System.Windows.Forms.Timer { Interval = 200, Enabled = true })
        {
            finish.Tick += (sender, e) =>
            {
                FinalScreen screen = System.Windows.Forms.Application.OpenForms.OfType<FinalScreen>().FirstOrDefault(form => form.Visible);
                if (screen != null)
                {
                    shown = screen.GetType();
                    Installer.Next(screen);
                }
            };
            Assert.Equal(ActionResult.Success, Call(action, session));
        }
        Assert.Equal(finalScreen, shown);
        session["SILENT_INSTALL"] = "True";
        // In silent mode Drive gets no handlers, and the log line confirms that the form was
        // skipped.
        Assert.Equal(ActionResult.Success, Installer.Drive(() => Call(action, session), messages));
        Assert.Contains("Do not launch Form - this is silent mode.", File.ReadAllText(log));
    }

    [Fact]
    public void LaunchConditionsNeedTheBootstrapperAndSayWhyUnlessSilent()
    {
        // Without BOOTSTRAPPER=TRUE the check fails and shows one message.
        Assert.Equal(ActionResult.Failure, Installer.Drive(() => CustomActions.CheckLaunchConditions(Session()), messages));
        Assert.Single(messages);
        // messages still holds the first entry, so Single here means the silent failure added no
        // second message.
        Assert.Equal(ActionResult.Failure, Installer.Drive(() => CustomActions.CheckLaunchConditions(Session("SILENT_INSTALL=True")), messages));
        Assert.Single(messages);
        Assert.Equal(ActionResult.Success, Installer.Drive(() => CustomActions.CheckLaunchConditions(Session("BOOTSTRAPPER=TRUE")), messages));
    }

    [Fact]
    public void UISequenceChecksSucceedAndPreExecuteCopiesTheIcon()
    {
        Session session = Session();
        // Deleted first, so the Exists check proves that PreExecuteAction wrote the icon.
        File.Delete(Path.Combine(Path.GetTempPath(), "_Icon.ico"));

        Assert.Equal(ActionResult.Success, CustomActions.CheckInstallationState(session));
        // CheckInstallationState fills ProductName with the product's display name.
        Assert.Equal("Obrefen Workplace Cloud Client", session["ProductName"]);
        Assert.Equal(ActionResult.Success, CustomActions.PreExecuteAction(session));
        Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "_Icon.ico")));
        // Removed again so the shared temp folder holds no leftover icon.
        File.Delete(Path.Combine(Path.GetTempPath(), "_Icon.ico"));
        Assert.Equal(ActionResult.Success, CustomActions.InstallOtherProducts(session));
        Assert.Equal(ActionResult.Success, CustomActions.UninstallForUpgrade(session));
    }

    [Fact]
    public void ExecuteBeginKeepsTheSessionAndExecuteInitializeForcesTheRebootOrTakesThePreviousFolder()
    {
        // Silent and without BOOTSTRAPPER=TRUE, ExecuteBegin fails.
        Assert.Equal(ActionResult.Failure, CustomActions.ExecuteBegin(Session("UpgradeCode=" + UpgradeCode, "SILENT_INSTALL=True")));
        // EXECUTEPARAMS names the property to carry into the deferred phase. After NewProcess,
        // GetSessionProperty reads INSTALLDIR back from what ExecuteBegin stored.
        Assert.Equal(ActionResult.Success, CustomActions.ExecuteBegin(Session("UpgradeCode=" + UpgradeCode, "BOOTSTRAPPER=TRUE", "EXECUTEPARAMS=INSTALLDIR", "INSTALLDIR=" + installDir)));
        NewProcess();
        Assert.Equal(installDir, DeferredSession.GetSessionProperty("INSTALLDIR"));

        // mainproduct.ipf in TEMPGUIDDIR asks for a reboot, which a plain install turns into
        // REBOOT=Force.
        File.WriteAllText(Path.Combine(folder, "mainproduct.ipf"), "REBOOT_REQUIRED=True");
        Session session = Session("TEMPGUIDDIR=" + folder, "OVERRIDE_INSTALLDIR=False", "UPGRADEINSTALL=False");
        Assert.Equal(ActionResult.Success, CustomActions.ExecuteInitialize(session));
        Assert.Equal("Force", session["REBOOT"]);
        // The same ipf file still asks for a reboot, yet in this silent upgrade REBOOT stays
        // empty. INSTALLDIR is taken from the product registry value written next.
        session = Session("TEMPGUIDDIR=" + folder, "OVERRIDE_INSTALLDIR=False", "UPGRADEINSTALL=True", "SILENT_INSTALL=True", "UpgradeCode=" + UpgradeCode);
        PlatformCore.Product.WriteValueToProductRegistry("INSTALLDIR", "/opt/previous/");
        Assert.Equal(ActionResult.Success, CustomActions.ExecuteInitialize(session));
        Assert.Equal("/opt/previous/", session["INSTALLDIR"]);
        Assert.Equal("", session["REBOOT"]);
    }

    [Fact]
    public void InstallExecuteSeqInstallsTheMonitorAndTheAppOutsideMaintenanceAndFailsWithTheFatalMessage()
    {
        // Stores INSTALLDIR for the deferred phase, as in the ExecuteBegin test, then clears the
        // cache.
        CustomActions.ExecuteBegin(Session("UpgradeCode=" + UpgradeCode, "BOOTSTRAPPER=TRUE", "EXECUTEPARAMS=INSTALLDIR", "INSTALLDIR=" + installDir));
        NewProcess();
        // CustomActionData holds semicolon-separated NAME=VALUE pairs. ACCOUNTID ends up as
        // AccountId in the JSON file.
        string data = "CustomActionData=ACCOUNTID=A12;UPGRADEINSTALL=False;INSTALLDIR=" + installDir;

        // One run checks the whole install: the spooler is stopped and left Running, the monitor
        // is copied into the working folder, spooler.txt gains an M line, the Run value holds the
        // quoted app path, and the JSON file holds the account id.
        Assert.Equal(ActionResult.Success, CustomActions.InstallExecuteSeq(Session(data)));
        Assert.Contains("Service is running, stop it", File.ReadAllText(log));
        Assert.Equal("Running", File.ReadAllText(Path.Combine(folder, "scm", "Spooler")));
        Assert.Equal("monitor", File.ReadAllText("XMPCPortMon.dll"));
        Assert.Contains("M\tObrefen Cloud Port Monitor\t", Spooler());
        Assert.Equal("\"" + installDir + "JobSubmission/JobSubmission.exe\"", Registry.LocalMachine.OpenSubKey(RunKey).GetValue("XMPCJobMonitor"));
        Assert.Equal("{\"AccountId\": \"A12\"}", File.ReadAllText(JsonFile));

        // A maintenance run with account B34 leaves the JSON file at A12, so the account is
        // written only outside maintenance.
        Assert.Equal(ActionResult.Success, CustomActions.InstallExecuteSeq(new Session(Installer.Session("LOG=" + log, data.Replace("A12", "B34")), InstallRunMode.Maintenance)));
        Assert.Equal("{\"AccountId\": \"A12\"}", File.ReadAllText(JsonFile));

        // Without the Spooler state file the sequence fails. The fatal message goes to
        // Console.Out, so it is captured here, and the original writer is restored in finally even
        // if the assertion throws.
        File.Delete(Path.Combine(folder, "scm", "Spooler"));
        StringWriter console = new StringWriter();
        TextWriter output = Console.Out;
        Console.SetOut(console);
        try
        {
            Assert.Equal(ActionResult.Failure, CustomActions.InstallExecuteSeq(Session(data)));
        }
        finally
        {
            Console.SetOut(output);
        }
        Assert.StartsWith("[FatalExit] The installation of Obrefen Workplace Cloud Client failed", console.ToString());
    }

    [Fact]
    public void InstallExecuteUndoRemovesTheCloudPrintersMonitorAndAppButKeepsTheMonitorForAnUpgrade()
    {
        CustomActions.ExecuteBegin(Session("UpgradeCode=" + UpgradeCode, "BOOTSTRAPPER=TRUE", "EXECUTEPARAMS=INSTALLDIR", "INSTALLDIR=" + installDir));
        NewProcess();
        // spooler.txt holds tab-separated lines: M for a monitor, P for a port with its monitor,
        // and R for a printer with its port and driver.
        const string Monitor = "M\tObrefen Cloud Port Monitor\tWindows x64\tXMPCPortMon.dll\n";
        // Cloud prints to XMPC_1, a port of the cloud monitor. Office prints to LPT1:, and it must
        // survive the undo.
        File.WriteAllText(Path.Combine(folder, "spooler.txt"), Monitor + "P\tXMPC_1\tObrefen Cloud Port Monitor\t\nP\tLPT1:\tLocal Port\t\n"
            + "R\tCloud\t\tXMPC_1\tCloud Driver\t\t\t\twinprint\tRAW\t\t0\t1\t1\t0\t0\nR\tOffice\t\tLPT1:\tGeneric\t\t\t\twinprint\tRAW\t\t0\t1\t1\t0\t0\n");
        File.WriteAllText("XMPCPortMon.dll", "monitor");
        Registry.LocalMachine.CreateSubKey(RunKey).SetValue("XMPCJobMonitor", "JobSubmission.exe");

        // The undo removes the cloud printer, its port and monitor, the DLL in the working folder
        // and the Run value, while Office stays.
        Assert.Equal(ActionResult.Success, CustomActions.InstallExecuteUndo(Session()));
        Assert.DoesNotContain("XMPC_1", Spooler());
        Assert.DoesNotContain("Obrefen Cloud Port Monitor", Spooler());
        Assert.Contains("R\tOffice\t", Spooler());
        Assert.False(File.Exists("XMPCPortMon.dll"));
        Assert.Null(Registry.LocalMachine.OpenSubKey(RunKey).GetValue("XMPCJobMonitor"));

        File.AppendAllText(Path.Combine(folder, "spooler.txt"), Monitor);
        // With uninstall_for_upgrade set to 1, the undo leaves the re-added monitor line in place.
        Machine.CreateSubKey(@"SOFTWARE\Obrefen").SetValue("uninstall_for_upgrade", "1");
        Assert.Equal(ActionResult.Success, CustomActions.InstallExecuteUndo(Session()));
        Assert.Contains("Obrefen Cloud Port Monitor", Spooler());
    }

    [Fact]
    public void PostInstallFinalizeKeepsTheFolderAndStartsTheAppAndPostUninstallFinalizeClearsThem()
    {
        Directory.CreateDirectory(Path.Combine(installDir, "JobSubmission"));
        string marker = Path.Combine(folder, "started");
        // JobSubmission.exe is a shell script that touches marker, so starting it can be observed.
        // chmod makes it runnable.
        File.WriteAllText(Path.Combine(installDir, "JobSubmission", "JobSubmission.exe"), "#!/bin/sh\ntouch " + marker + "\n");
        Process.Start("chmod", "+x " + Path.Combine(installDir, "JobSubmission", "JobSubmission.exe")).WaitForExit();
        Session session = Session("UpgradeCode=" + UpgradeCode, "SHORTNAME=XVP", "INSTALLDIR=" + installDir, "SQL_SERVER=db1", "SQL_DB=Sales");

        // After finalizing, ShortName, INSTALLDIR and SQL_DB are read back from the product
        // registry.
        Assert.Equal(ActionResult.Success, CustomActions.PostInstallFinalize(session));
        Assert.Equal("XVP", PlatformCore.Product.ReadValueFromProductRegistry("ShortName", false));
        Assert.Equal(installDir, PlatformCore.Product.ReadValueFromProductRegistry("INSTALLDIR", false));
        Assert.Equal("Sales", PlatformCore.Product.ReadValueFromProductRegistry("SQL_DB", false));
        // The app is started without waiting on it, so the marker is polled for up to 5 seconds.
        Assert.True(SpinWait.SpinUntil(() => File.Exists(marker), 5000));

        Assert.Equal(ActionResult.Success, CustomActions.PostUninstallFinalize(session));
        // Uninstall finalizing removes the product's registry key.
        Assert.Null(Machine.OpenSubKey(@"SOFTWARE\Obrefen\" + UpgradeCode));
    }

    [Fact]
    public void SilentValidationsStopAnInstalledProductAndStopJobSubmissionAppEndsTheApp()
    {
        // The product's own OS condition, evaluated on this machine.
        ActionResult onThisOS = Parser.ParseOSCondition(BootstrapperState.bssession["OSCONDITIONS"]) ? ActionResult.Success : ActionResult.UserExit;
        Assert.Equal(onThisOS, CustomActions.SilentExecuteValidations(Session()));
        // A value under the UpgradeCodes key marks the product as installed, and validation then
        // ends with UserExit whatever the OS condition gave.
        Machine.CreateSubKey(UpgradeCodesKey).SetValue("1A0A58CC448B9AC46D875AEBA305AE3D", "");
        Assert.Equal(ActionResult.UserExit, CustomActions.SilentExecuteValidations(Session()));

        // A copy of sleep named JobSubmission runs for 60 seconds. StopJobSubmissionApp must end
        // it, which the 5-second wait checks.
        File.Copy("/bin/sleep", Path.Combine(folder, "JobSubmission"));
        using (Process app = Process.Start(Path.Combine(folder, "JobSubmission"), "60"))
        {
            Assert.Equal(ActionResult.Success, CustomActions.StopJobSubmissionApp(Session()));
            Assert.True(app.WaitForExit(5000));
        }
    }

    [Fact]
    public void InstallLogStartsOnceASessionAndTheBootstrapperMergesItsLogsAndParsesTheKey()
    {
        Session session = Session();
        // Two actions run on one session. Splitting on the header and skipping the text before it
        // leaves one piece per header, so Single means the log was started once.
        CustomActions.InstallOtherProducts(session);
        CustomActions.UninstallForUpgrade(session);
        Assert.Single(File.ReadAllText(log).Split(new[] { "Install Log Start:" }, StringSplitOptions.None).Skip(1));

        string bootstrapperLog = Path.Combine(folder, "setup.html"), rawLog = Path.Combine(folder, "setup.log"), msiLog = Path.Combine(folder, "msi.log");
        File.WriteAllText(rawLog, "Error: no disk space\n");
        File.WriteAllText(msiLog, "Action ended 14:00:02: InstallFiles. Return value 3.\n");
        // Each bootstrapper call returns 1 on success.
        Assert.Equal(1, BootstrapperState.SetLog(bootstrapperLog));
        Assert.Equal(1, BootstrapperState.SetLCID("1033"));
        Assert.Equal(1, BootstrapperState.LoadBootstrapperLog(rawLog));
        Assert.Equal(1, BootstrapperLogging.LoadMSILog(msiLog));
        // Loading moves the raw logs into the HTML log: both source files are deleted and their
        // lines appear in setup.html.
        Assert.False(File.Exists(rawLog) || File.Exists(msiLog));
        Assert.Contains("Error: no disk space", File.ReadAllText(bootstrapperLog));
        Assert.Contains("Return value 3", File.ReadAllText(bootstrapperLog));
        Assert.Equal("1033", BootstrapperState.bssession["LCID"]);
        Assert.Equal(Results.INSTALL_PRODUCT, MainProduct.Validate(""));

        string key = Path.Combine(folder, "key.ipf");
        // The quoted INSTALLDIR contains a space. ParseKey writes the parsed pairs back into the
        // same file, where ParamFile reads INSTALLDIR without the quotes.
        File.WriteAllText(key, "COMMAND_LINE=INSTALLDIR=\"/opt/Obrefen Cloud\" /qn SILENT_INSTALL=True\n");
        Assert.Equal(1, Parser.ParseKey(key));
        Assert.Equal("/opt/Obrefen Cloud", new Obrefen.Installer.Platform.Core.ParamFile(key).Read("INSTALLDIR"));
        // While the file is held open with FileShare.None, ParseKey cannot read it and returns 0
        // instead of throwing.
        using (new FileStream(key, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
        {
            Assert.Equal(0, Parser.ParseKey(key));
        }
    }

    [Theory]
    [InlineData("XI_OS_VER_MAJORVERSION({0}, VER_EQUAL)", true)]
    [InlineData("XI_OS_VER_MAJORVERSION({0}, VER_GREATER)", false)]
    [InlineData("XI_OS_VER_MINORVERSION({1}, VER_GREATER_EQUAL)", true)]
    [InlineData("XI_OS_VER_SERVICEPACKMAJOR(1, VER_GREATER_EQUAL) | XI_OS_VER_MINORVERSION({1}, VER_EQUAL)", true)]
    [InlineData("XI_OS_VER_MAJORVERSION({0}, VER_EQUAL) & XI_OS_VER_MINORVERSION({1}, VER_GREATER)", false)]
    [InlineData("XI_OS_VER_MAJORVERSION({0}, VER_EQUAL) && !XI_OS_VER_PRODUCT_TYPE(VER_NT_SERVER, VER_EQUAL)", true)]
    [InlineData("XI_OS_VER_MAJORVERSION({0}, VER_EQUAL) | XI_OS_VER_MAJORVERSION({0}, VER_GREATER) & XI_OS_VER_MAJORVERSION({0}, VER_GREATER)", true)]
    [InlineData("(XI_OS_VER_MAJORVERSION({0}, VER_EQUAL) | XI_OS_VER_MAJORVERSION({0}, VER_GREATER)) & XI_OS_VER_MAJORVERSION({0}, VER_GREATER)", false)]
    [InlineData("!XI_OS_VER_MAJORVERSION({0}, VER_EQUAL) | XI_OS_VER_MAJORVERSION({0}, VER_EQUAL)", true)]
    [InlineData("XI_OS_VER_MAJORVERSION({0}, VER_EQUAL", null)]
    [InlineData("XI_OS_VER_MAJORVERSION({0}, VER_EQUAL) |", null)]
    [InlineData("XI_OS_VER_MAJORVERSION({0}, VER_LESS)", null)]
    [InlineData("XI_OS_VER_BUILDNUMBER({0}, VER_EQUAL)", null)]
    public void OSConditionsFollowTheOperatorsAndTheirPrecedence(string condition, bool? expected)
    {
        // {0} and {1} become this machine's major and minor version, so MAJORVERSION({0},
        // VER_EQUAL) is true and VER_GREATER is false. Because & binds tighter than |, T | F & F
        // gives T | (F & F) = true, whereas (T | F) & F gives false.
        string expression = string.Format(condition, Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor);

        // Null marks conditions that must be rejected with FormatException: an unclosed
        // parenthesis, a trailing operator, the VER_LESS comparison and the BUILDNUMBER function.
        if (expected == null)
            Assert.Throws<FormatException>(() => Parser.ParseOSCondition(expression));
        else
            Assert.Equal(expected, Parser.ParseOSCondition(expression));
    }

    [Theory]
    [InlineData("downgrade", "normal", 0, 1)]
    [InlineData("downgrade", "silent", 0, 0)]
    [InlineData("samegrade", "normal", 0, 1)]
    [InlineData("samegrade", "silent", 0, 0)]
    [InlineData("upgrade", "normal", 2, 1)]
    [InlineData("upgrade", "silent", 2, 0)]
    [InlineData("fresh", "normal", 2, 0)]
    public void UpgradeCheckEndsADowngradeOrSamegradeAndAsksOnlyInNormalMode(string upgradeMode, string installMode, int expected, int dialogs)
    {
        Installer.Session();
        // The mode, upgrade mode and previous version are set on the bootstrapper state before
        // UpgradeCheck reads them.
        BootstrapperState.SetMode(installMode);
        BootstrapperState.SetUpgradeMode(upgradeMode);
        BootstrapperState.SetPreviousVersionNumber("5.0.50");

        // Downgrades and samegrades return 0, while upgrades and fresh installs return 2. In
        // normal mode a downgrade, samegrade or upgrade shows one dialog; silent mode and a fresh
        // install show none.
        Assert.Equal(expected, Installer.Drive(() => MainProduct.UpgradeCheck(""), messages));
        Assert.Equal(dialogs, messages.Count);
    }

    [Fact]
    public void CopyFilesTriesThreeTimesSoAFileLockedForTwoSecondsIsCopied()
    {
        Installer.Session("UpgradeCode=" + UpgradeCode);
        PlatformCore.Product.WriteValueToProductRegistry("INSTALLDIR", installDir);
        NewProcess();
        // FileMode.Create leaves an empty, exclusively locked file. The thread releases it after
        // 1.5 seconds, so only a copy retried past that point can write "monitor".
        FileStream locked = new FileStream("XMPCPortMon.dll", FileMode.Create, FileAccess.ReadWrite, FileShare.None);
        new Thread(() => { Thread.Sleep(1500); locked.Dispose(); }).Start();

        // CopyFiles is private and static, so it is invoked by reflection with no arguments, after
        // INSTALLDIR was written to the product registry above.
        typeof(PortMonitor).GetMethod("CopyFiles", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        Assert.Equal("monitor", File.ReadAllText("XMPCPortMon.dll"));
    }
}
