using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using Microsoft.CSharp;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// The launcher run as its users start it: VPTrigger.exe under Mono from a folder that holds what the
/// case needs, with the tray app registered (or not) in the registry and the user folder in a temp folder.
/// </summary>
[Collection("Process environment")]
public class LauncherTests : IDisposable
{
    private const string ProductKey = @"SOFTWARE\WOW6432Node\Obrefen\{574537D1-BEA4-4A46-94CA-1EFB8BCBFA4F}";
    private const string DeviceData = "{\"AuthenticationToken\":\"token-7\"}";

    private readonly string _launcherFolder = CloudServiceStandIn.NewFolder();
    private readonly string _installFolder = CloudServiceStandIn.NewFolder();
    private readonly string _userFolder = CloudServiceStandIn.NewFolder();

    public LauncherTests()
    {
        foreach (string file in new[] { "VPTrigger.exe", "CommonVPClient.dll", "Newtonsoft.Json.dll",
            "Microsoft.IdentityModel.Clients.ActiveDirectory.dll", "System.DirectoryServices.AccountManagement.dll" })
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(_launcherFolder, file));
        }
        WriteRecorder(Path.Combine(_launcherFolder, "ObrefenMobilityServiceClient.exe"), "1.0.0.0");
    }

    [Fact]
    public void RegisteredTrayAppIsStartedThenSettingsAndTaskAreWritten()
    {
        RegisterTrayApp("1.0.0.0");
        File.WriteAllText(Path.Combine(_launcherFolder, "DeviceData.json"), DeviceData);

        Assert.Equal(0, RunLauncher().ExitCode);

        Assert.Equal(string.Empty, TrayAppStarted());
        Assert.Null(Started(Path.Combine(_launcherFolder, "ObrefenMobilityServiceClient.exe")));
        Assert.Contains("\"token-7\"", File.ReadAllText(Path.Combine(_userFolder, "settings.json")));
        Assert.Contains("\"DeviceData\":" + DeviceData, File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(_userFolder, "Tasks"), "*.task"))));
    }

    [Fact]
    public void WithoutTheRegistryValueTheInstallerRunsWithTheArgumentsBeforeTheSettings()
    {
        File.WriteAllText(Path.Combine(_launcherFolder, "DeviceData.json"), DeviceData);

        Assert.Equal(0, RunLauncher("/quiet", "EMAIL=ann.smith@example.com").ExitCode);

        // Recorded by the time the launcher exits: it waited for the installer.
        Assert.Equal("/quiet EMAIL=ann.smith@example.com", Started(Path.Combine(_launcherFolder, "ObrefenMobilityServiceClient.exe")));
        Assert.Contains("\"token-7\"", File.ReadAllText(Path.Combine(_userFolder, "settings.json")));
        Assert.Single(Directory.GetFiles(Path.Combine(_userFolder, "Tasks"), "*.task"));
    }

    [Fact]
    public void OnlyXmpcJsonIsCopiedToProgramDataAndTheAppStillStarts()
    {
        RegisterTrayApp("1.0.0.0");
        string account = "{\"AccountId\":\"" + Guid.NewGuid() + "\"}";
        File.WriteAllText(Path.Combine(_launcherFolder, "xmpc.json"), account);

        Assert.Equal(0, RunLauncher().ExitCode);

        Assert.Equal(account, File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obrefen", "XMPC", "xmpc.json")));
        Assert.Equal(string.Empty, TrayAppStarted());
        Assert.False(File.Exists(Path.Combine(_userFolder, "settings.json")));
        Assert.False(Directory.Exists(Path.Combine(_userFolder, "Tasks")));
    }

    [Fact]
    public void NeitherFileShowsTheErrorBoxAndLaunchesNothing()
    {
        RegisterTrayApp("1.0.0.0");
        using (Process launcher = StartLauncher())
        {
            // The user finds the launcher's error box (its text is read on the screenshot in the README's run) and presses Enter.
            // The box may be found before it can take the focus: Enter is pressed until the launcher ends.
            string window = Xdotool("search --sync --onlyvisible --name \"^Virtual Printer$\"").Split('\n')[0];
            for (int tries = 0; tries < 30 && !launcher.HasExited; tries++)
                Xdotool("windowfocus --sync " + window + " key Return sleep 1");

            Assert.True(launcher.WaitForExit(30000));
        }
        Assert.Null(Started(Path.Combine(_installFolder, "JobSubmission", "JobSubmission.exe")));
        Assert.Null(Started(Path.Combine(_launcherFolder, "ObrefenMobilityServiceClient.exe")));
        Assert.False(File.Exists(Path.Combine(_userFolder, "settings.json")));
    }

    /// <summary>
    /// A launcher newer than the installed app upgrades through the installer for an administrator. The
    /// local check comes first: this runs as root, which Mono counts as a local administrator, while the
    /// directory lookup fails here (stubs/AccountManagement).
    /// </summary>
    [Fact]
    public void NewerLauncherRunsTheInstallerForALocalAdministratorWithoutTheDirectory()
    {
        RegisterTrayApp("0.9.0.0");
        File.WriteAllText(Path.Combine(_launcherFolder, "DeviceData.json"), DeviceData);

        Assert.Equal(0, RunLauncher().ExitCode);

        Assert.Equal(string.Empty, Started(Path.Combine(_launcherFolder, "ObrefenMobilityServiceClient.exe")));
        Assert.Null(Started(Path.Combine(_installFolder, "JobSubmission", "JobSubmission.exe")));

        // An installed app without a product version counts as older.
        File.Delete(Path.Combine(_launcherFolder, "started.txt"));
        File.WriteAllText(Path.Combine(_installFolder, "JobSubmission", "JobSubmission.exe"), "no version resource");
        Assert.Equal(0, RunLauncher().ExitCode);
        Assert.Equal(string.Empty, Started(Path.Combine(_launcherFolder, "ObrefenMobilityServiceClient.exe")));
    }

    public void Dispose()
    {
        Registry.LocalMachine.DeleteSubKeyTree(ProductKey, false);
    }

    private void RegisterTrayApp(string version)
    {
        WriteRecorder(Path.Combine(Directory.CreateDirectory(Path.Combine(_installFolder, "JobSubmission")).FullName, "JobSubmission.exe"), version);
        using (RegistryKey product = Registry.LocalMachine.CreateSubKey(ProductKey))
        {
            product.SetValue("INSTALLDIR", _installFolder);
        }
    }

    private Process StartLauncher(params string[] args)
    {
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(_launcherFolder, "VPTrigger.exe") + "\" " + string.Join(" ", args)) { UseShellExecute = false };
        start.EnvironmentVariables["OBREFEN_VP_UserFolder"] = _userFolder;
        return Process.Start(start);
    }

    private Process RunLauncher(params string[] args)
    {
        Process launcher = StartLauncher(args);
        Assert.True(launcher.WaitForExit(60000));
        return launcher;
    }

    /// <summary>
    /// The arguments the registered tray app was started with; the launcher does not wait for it.
    /// </summary>
    private string TrayAppStarted()
    {
        string exe = Path.Combine(_installFolder, "JobSubmission", "JobSubmission.exe");
        for (int i = 0; i < 300 && Started(exe) == null; i++)
        {
            System.Threading.Thread.Sleep(100);
        }
        return Started(exe);
    }

    /// <summary>
    /// The arguments an exe written by WriteRecorder was started with, or null when it was not started.
    /// </summary>
    private static string Started(string exe)
    {
        string record = Path.Combine(Path.GetDirectoryName(exe), "started.txt");
        return File.Exists(record) ? File.ReadAllText(record) : null;
    }

    /// <summary>
    /// An exe with the given version that records its arguments in its application folder (where the runtime
    /// finds its assemblies), in place of the tray app or the installer.
    /// </summary>
    private static void WriteRecorder(string exe, string version)
    {
        string source = "[assembly: System.Reflection.AssemblyFileVersion(\"" + version + "\")] class Recorder { static void Main(string[] args) {"
            + " System.IO.File.WriteAllText(System.AppDomain.CurrentDomain.BaseDirectory + \"started.txt\", string.Join(\" \", args)); } }";
        CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { OutputAssembly = exe, GenerateExecutable = true }, source);
        Assert.Empty(results.Errors);
    }

    private static string Xdotool(string arguments)
    {
        using (Process xdotool = Process.Start(new ProcessStartInfo("timeout", "30 xdotool " + arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
        {
            string output = xdotool.StandardOutput.ReadToEnd();
            Assert.True(xdotool.WaitForExit(30000));
            return output.Trim();
        }
    }
}
