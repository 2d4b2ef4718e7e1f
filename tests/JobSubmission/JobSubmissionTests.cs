/*
 * Drives the tray application through the TrayApp helpers against a CloudServiceStandIn reached at
 * cloud.Url. TrayApp.Invoke is used where a result is needed and TrayApp.Post where a call opens a
 * modal form. Disposing the cloud object while the app runs makes the service unreachable, which
 * is how the offline paths are reached. Jobs are dropped into app.JobFolder with
 * CommonVPClientTests.WriteJob, and their outcome is read from balloon tips, the cloud's
 * JobsFolder and whether the job folder still exists. Private handlers and fields are reached
 * through app.Member and app.Field.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Obrefen.Cloud.CommonVPClient;
using Obrefen.Cloud.CommonVPClient.Capi;
using Obrefen.Cloud.CommonVPClient.Notification;
using Obrefen.Cloud.CommonVPClient.Task;
using Obrefen.Cloud.JobSubmission;
using Obrefen.Cloud.JobSubmission.Authentication;
using Obrefen.Cloud.JobSubmission.Notification;
using Obrefen.Cloud.JobSubmission.Task;
using Xunit;

/// <summary>
/// The tray app's jobs, each from its start as Program builds it, with the cloud stand-in.
/// </summary>
[Collection("Process environment")]
public class JobSubmissionTests
{
    /// <summary>
    /// Address used for every sign-in. Tests compare it with the address read back from tokens and
    /// menu text.
    /// </summary>
    private const string Email = "ann.smith@example.com";

    [Fact]
    public void StartShowsTheSignedOutTrayOnceAProcess()
    {
        // IsAlreadyRunning is private, so it is reached by reflection on the Program type in the
        // app's assembly.
        MethodInfo isAlreadyRunning = typeof(MainApplicationContext).Assembly.GetType("JobSubmission.Program")
            .GetMethod("IsAlreadyRunning", BindingFlags.Static | BindingFlags.NonPublic);
        // The first call in the process returns false and the second returns true, so the check
        // stays set for the rest of the process.
        Assert.False((bool)isAlreadyRunning.Invoke(null, null));
        Assert.True((bool)isAlreadyRunning.Invoke(null, null));

        using (CloudServiceStandIn cloud = new CloudServiceStandIn())
        using (TrayApp app = new TrayApp(cloud))
        {
            // A tray started without a token shows its icon with sign-in enabled and sign-out
            // disabled.
            app.OpenMenu();

            Assert.True(TrayApp.Invoke(() => app.TrayIcon.Visible));
            Assert.True(TrayApp.Invoke(() => app.Item("signin").Enabled));
            Assert.False(TrayApp.Invoke(() => app.Item("signout").Enabled));
        }
    }

    [Fact]
    public void SignInGoesThroughTheServiceStepsAndSavesTheToken()
    {
        using (CloudServiceStandIn cloud = new CloudServiceStandIn())
        using (TrayApp app = new TrayApp(cloud))
        {
            // Posted rather than invoked because the click opens the sign-in form, and the test
            // must go on while that form is open. OpenForm then waits for it.
            TrayApp.Post(() => app.Item("signin").PerformClick());
            AuthenticationForm form = TrayApp.OpenForm<AuthenticationForm>();
            // Each Submit fills one step's field and presses Submit: first the address, then a
            // wrong password that shows the fault text, then the right one, and finally a press
            // with no field.
            Submit(form, "txtemail", Email);
            Submit(form, "txtpassword", "wrong");
            Assert.Equal("The password is incorrect.", TrayApp.Invoke(() => form.Controls.Find("faultlabel", true)[0].Text));
            Submit(form, "txtpassword", "Secret-1");
            Submit(form, null, null);

            // The settings appear only once sign-in has completed, so the test waits for them
            // before reading the token's address.
            TrayApp.WaitFor(() => LocalUser.GetUserSettings() != null);
            Assert.Equal(Email, new Obrefen.Cloud.CommonVPClient.Authentication.AuthenticationToken(LocalUser.GetUserSettings().AuthenticationToken).GetEmailAddress());
            Assert.False(TrayApp.Invoke(() => form.Visible));
            app.OpenMenu();
            Assert.False(TrayApp.Invoke(() => app.Item("signin").Enabled));
            Assert.Equal("Sign out (" + Email + ")", TrayApp.Invoke(() => app.Item("signout").Text));
        }
    }

    [Fact]
    public void SignOutDeletesTheSettingsAndResetsTheMenu()
    {
        // The token from cloud.SignIn makes the app start signed in.
        using (CloudServiceStandIn cloud = new CloudServiceStandIn())
        using (TrayApp app = new TrayApp(cloud, cloud.SignIn(Email, "Secret-1")))
        {
            app.OpenMenu();
            Assert.True(TrayApp.Invoke(() => app.Item("signout").Enabled));

            // Invoke takes a function, so actions that have no result return true.
            TrayApp.Invoke(() => { app.Item("signout").PerformClick(); return true; });

            Assert.Null(LocalUser.GetUserSettings());
            app.OpenMenu();
            Assert.True(TrayApp.Invoke(() => app.Item("signin").Enabled));
            Assert.Equal("Sign out", TrayApp.Invoke(() => app.Item("signout").Text));
        }
    }

    [Fact]
    public void AddPrinterOpensThePageOfTheSettings()
    {
        // Mono cannot hand a URL to a browser (its shell execute finds no file of that name), so
        // the setting names a program here: a script that notes how it was started.
        string folder = CloudServiceStandIn.NewFolder(), page = Path.Combine(folder, "addprinter");
        // $0 is the script's own path, so starting it leaves page.opened beside it.
        File.WriteAllText(page, "#!/bin/sh\necho opened > \"$0.opened\"\n");
        Process.Start("chmod", "+x \"" + page + "\"").WaitForExit();
        // The page path goes to TrayApp as the add-printer setting, with no token.
        using (CloudServiceStandIn cloud = new CloudServiceStandIn())
        using (TrayApp app = new TrayApp(cloud, null, page))
        {
            TrayApp.Invoke(() => { app.Item("AddPrinter").PerformClick(); return true; });

            TrayApp.WaitFor(() => File.Exists(page + ".opened"));
        }
    }

    [Fact]
    public void AboutShowsTheProductAndItsVersion()
    {
        using (CloudServiceStandIn cloud = new CloudServiceStandIn())
        using (TrayApp app = new TrayApp(cloud))
        {
            TrayApp.Post(() => app.Item("about").PerformClick());
            About about = TrayApp.OpenForm<About>();

            Assert.Equal("Obrefen Virtual Print", TrayApp.Invoke(() => about.Controls["productLabel"].Text));
            // The version label must show the version of the About form's assembly.
            Assert.Equal(typeof(About).Assembly.GetName().Version.ToString(), TrayApp.Invoke(() => about.Controls["versionLabel"].Text));
            TrayApp.Invoke(() => { ((Button)about.Controls["okButton"]).PerformClick(); return true; });
            TrayApp.WaitFor(() => !about.Visible);
        }
    }

    [Fact]
    public void ExitAsksAndEndsOnlyOnYes()
    {
        using (CloudServiceStandIn cloud = new CloudServiceStandIn())
        using (TrayApp app = new TrayApp(cloud))
        {
            // Answering No keeps the icon; answering Yes ends the app, whose icon then disappears.
            AnswerExit(app, "No");
            Assert.True(TrayApp.Invoke(() => app.TrayIcon.Visible));

            AnswerExit(app, "Yes");
            TrayApp.WaitFor(() => !app.TrayIcon.Visible);
        }
    }

    [Fact]
    public void ReadyJobIsSubmittedAndOfflineErrorIsNotified()
    {
        using (CloudServiceStandIn cloud = new CloudServiceStandIn())
        using (TrayApp app = new TrayApp(cloud, cloud.SignIn(Email, "Secret-1")))
        {
            // WriteJob returns the job's folder, which a completed submission removes.
            string jobFolder = CommonVPClientTests.WriteJob(app.JobFolder, "report.pdf");

            // The balloon joins the document name and the submission status on two lines.
            Assert.Equal("report.pdf" + Environment.NewLine + "Submission status: Completed", TrayApp.WaitFor(TrayApp.Balloon));
            Assert.Single(Directory.GetFiles(cloud.JobsFolder, "report.pdf", SearchOption.AllDirectories));
            Assert.False(Directory.Exists(jobFolder));

            TrayApp.CloseBalloons();
            // With the cloud gone, the next job fails and its folder is kept.
            cloud.Dispose();
            jobFolder = CommonVPClientTests.WriteJob(app.JobFolder, "minutes.txt");

            // The wait accepts only a balloon for minutes.txt, so the earlier balloon cannot
            // satisfy it.
            Assert.Contains("Unable to send the document to 127.0.0.1.", TrayApp.WaitFor(() => TrayApp.Balloon() != null && TrayApp.Balloon().StartsWith("minutes.txt") ? TrayApp.Balloon() : null));
            Assert.True(Directory.Exists(jobFolder));
        }
    }

    [Fact]
    public void OfflineNotificationClickPrintsTheJobOnTheChosenDevice()
    {
        string printed = CloudServiceStandIn.NewFolder();
        // Device.exe listens on port 9100 and writes the data it receives into printed.
        Process device = StartDevice(9100, printed);
        // The offline dialog is WPF, which Mono lacks: a form plays the user who picks the first device.
        PrintingTask task = new PrintingTask();
        // Setting the private static _instance makes the offline flow use PrintingTask. The
        // finally block clears it and stops the device even if an assertion fails.
        FieldInfo instance = typeof(VPOfflineTask).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic);
        instance.SetValue(null, task);
        try
        {
            using (CloudServiceStandIn cloud = new CloudServiceStandIn())
            using (TrayApp app = new TrayApp(cloud, cloud.SignIn(Email, "Secret-1")))
            {
                // The devices are synced at the start, before the cloud goes away.
                Thread.Sleep(3000);
                cloud.Dispose();
                string jobFolder = CommonVPClientTests.WriteJob(app.JobFolder, "travel.txt");
                TrayApp.WaitFor(TrayApp.Balloon);

                // OnBalloonTipClicked is protected, so the click is raised by reflection on the UI
                // thread.
                TrayApp.Invoke(() => typeof(NotifyIcon).GetMethod("OnBalloonTipClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(app.TrayIcon, new object[] { EventArgs.Empty }));

                // The wait ends once PrintResult is set. The file the device received must then
                // hold %PDF, and the job folder must be gone.
                TrayApp.WaitFor(() => task.PrintResult);
                Assert.Equal(VPOfflinePrintingStatus.PrintingSuccess, task.PrintingStatus);
                Assert.Equal("Completed", task.PrintStatusMessage);
                Assert.Equal("Reception MFP", task.SelectedPrinter.Name);
                Assert.Equal("travel.txt - Unable to send the document to " + MainApplicationContext.ObrefenCloudServicesName + ".", task.ShownText);
                Assert.Equal("%PDF", File.ReadAllText(TrayApp.WaitFor(() => Directory.GetFiles(printed).FirstOrDefault())));
                Assert.False(Directory.Exists(jobFolder));
            }
        }
        finally
        {
            instance.SetValue(null, null);
            device.Kill();
            device.Dispose();
        }
    }

    [Fact]
    public void PrinterInstallTaskRefreshesTheTokenInstallsThePrinterAndSyncsDevices()
    {
        string tasksFolder = CloudServiceStandIn.NewFolder(), spooler = Path.Combine(tasksFolder, "spooler.txt");
        // The spooler file starts with only the cloud monitor line. The variable is cleared in
        // finally, since other tests share the process environment.
        File.WriteAllText(spooler, "M\tObrefen Cloud Port Monitor\tWindows x64\tXMPCPortMon.dll\n");
        Environment.SetEnvironmentVariable("SPOOLER_STATE_FILE", spooler);
        try
        {
            using (CloudServiceStandIn cloud = new CloudServiceStandIn())
            using (TrayApp app = new TrayApp(cloud))
            {
                // The token is taken from the cloud directly and handed to the install task, while
                // the app itself starts signed out.
                string token = cloud.SignIn(Email, "Secret-1");
                // As the launcher writes it.
                new PrinterInstallTaskCreator(AppDomain.CurrentDomain.BaseDirectory, LocalUser.GetTasksDirectoryPath(), new DeviceInstallMetaData { AuthenticationToken = token }).Create();

                // The refreshed token is the user's and is saved.
                TrayApp.WaitFor(() => LocalUser.GetUserSettings() != null);
                app.OpenMenu();
                Assert.Equal("Sign out (" + Email + ")", TrayApp.Invoke(() => app.Item("signout").Text));
                // The printer must appear as an R line using the virtual print port and the cloud
                // driver. The wait returns the file's text as soon as any R line exists.
                Assert.Contains("R\tObrefen Virtual Print\t\tXMPC_ObrefenVirtualPrint\tObrefen Cloud Driver\t", TrayApp.WaitFor(() => File.ReadAllText(spooler).Contains("\nR\t") ? File.ReadAllText(spooler) : null));
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("SPOOLER_STATE_FILE", null);
        }
    }

    [Fact]
    public void DoubleClickShowsTheLastNotificationAgainButNoOfflineError()
    {
        using (CloudServiceStandIn cloud = new CloudServiceStandIn())
        using (TrayApp app = new TrayApp(cloud, cloud.SignIn(Email, "Secret-1")))
        {
            // _trayIcon_DoubleClick is private, so it is called through its MethodInfo on
            // app.Context.
            MethodInfo doubleClick = (MethodInfo)app.Member("_trayIcon_DoubleClick");
            CommonVPClientTests.WriteJob(app.JobFolder, "report.pdf");
            string shown = TrayApp.WaitFor(TrayApp.Balloon);
            TrayApp.CloseBalloons();

            // A double click shows the last notification again with the same text.
            TrayApp.Invoke(() => doubleClick.Invoke(app.Context, new object[] { app.TrayIcon, EventArgs.Empty }));
            Assert.Equal(shown, TrayApp.WaitFor(TrayApp.Balloon));

            TrayApp.CloseBalloons();
            cloud.Dispose();
            CommonVPClientTests.WriteJob(app.JobFolder, "minutes.txt");
            TrayApp.WaitFor(TrayApp.Balloon);
            TrayApp.CloseBalloons();
            TrayApp.Invoke(() => doubleClick.Invoke(app.Context, new object[] { app.TrayIcon, EventArgs.Empty }));
            // After an offline error a double click shows nothing. Half a second passes before the
            // check, so a late balloon would still be caught.
            Thread.Sleep(500);
            Assert.Null(TrayApp.Invoke(TrayApp.Balloon));
        }
    }

    [Fact]
    public void AuthenticationFormFlagsAnEmptyFieldBeforeAnyRequestAndShowsTheNextStepsFields()
    {
        using (CloudServiceStandIn cloud = new CloudServiceStandIn())
        {
            // The form is built on the UI thread and then shown modally through Post, so the test
            // keeps running.
            AuthenticationForm form = TrayApp.Invoke(() => new AuthenticationForm(cloud.Url + "/auth", LocalUser.GetVirtualPrintApplicationId()));
            TrayApp.Post(() => form.ShowDialog());
            TrayApp.OpenForm<AuthenticationForm>();
            try
            {
                cloud.Dispose();
                // Empty: flagged, and no request (an unreachable service would show an error).
                Submit(form, "txtemail", "  ");
                Assert.False(TrayApp.Invoke(() => form.Controls.Find("faultlabel", true)[0].Visible));
                Submit(form, "txtemail", Email);
                // Only a non-blank address reaches the service, and with the service gone the form
                // shows its generic error text.
                Assert.Equal("An unexpected error occurred.", TrayApp.Invoke(() => form.Controls.Find("faultlabel", true)[0].Text));
            }
            finally
            {
                TrayApp.Invoke(() => { form.Close(); return true; });
            }
        }
        using (CloudServiceStandIn cloud = new CloudServiceStandIn())
        {
            AuthenticationForm form = TrayApp.Invoke(() => new AuthenticationForm(cloud.Url + "/auth", LocalUser.GetVirtualPrintApplicationId()));
            TrayApp.Post(() => form.ShowDialog());
            TrayApp.OpenForm<AuthenticationForm>();
            try
            {
                // With the service up, submitting the address moves the form to the password step,
                // whose first label names that address.
                Submit(form, "txtemail", Email);

                // The step's visible param gets a password box and a required label; the hidden e-mail gets none.
                Assert.True(TrayApp.Invoke(() => ((TextBox)form.Controls.Find("txtpassword", true)[0]).UseSystemPasswordChar));
                Assert.Single(TrayApp.Invoke(() => form.Controls.Find("lblpassword*", true)));
                Assert.Empty(TrayApp.Invoke(() => form.Controls.Find("txtemail", true)));
                Assert.Equal("Enter the password of " + Email + ".", TrayApp.Invoke(() => form.Controls.Find("lbl0", true)[0].Text));
                // Submitting an empty password keeps the form on the same step, so the password
                // box stays in place.
                Submit(form, "txtpassword", "");
                Assert.Single(TrayApp.Invoke(() => form.Controls.Find("txtpassword", true)));
            }
            finally
            {
                TrayApp.Invoke(() => { form.Close(); return true; });
            }
        }
    }

    [Fact]
    public void ExpiredSavedTokenLeavesTheMenuSignedOut()
    {
        // The claims are base64 with the padding trimmed, and they are joined into a three-part
        // header.claims.signature token. With this exp the saved token counts as expired, so the
        // menu starts signed out.
        string claims = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"email\":\"" + Email + "\",\"exp\":1000}")).TrimEnd('=');
        using (CloudServiceStandIn cloud = new CloudServiceStandIn())
        using (TrayApp app = new TrayApp(cloud, "e30." + claims + ".sig"))
        {
            app.OpenMenu();

            Assert.True(TrayApp.Invoke(() => app.Item("signin").Enabled));
            Assert.Equal("Sign out", TrayApp.Invoke(() => app.Item("signout").Text));
        }
    }

    [Fact]
    public void StatusEventBecomesToastDataWithItsLinesAndOfflineErrorsAreNotKept()
    {
        using (CloudServiceStandIn cloud = new CloudServiceStandIn())
        using (TrayApp app = new TrayApp(cloud))
        {
            MethodInfo statusEvent = (MethodInfo)app.Member("_taskDispatcher_TaskStatusEvent");
            // Raises the private status handler on the UI thread with a null sender.
            Func<TaskEventArgs, bool> raise = args => { TrayApp.Invoke(() => statusEvent.Invoke(app.Context, new object[] { null, args })); return true; };

            // An empty successful status stores no toast data.
            raise(new TaskEventArgs { StatusMessage = "", Succeed = true });
            Assert.Null(app.Field("_lastToastDataShown"));

            // A failure stores toast data holding the message followed by its extra lines, an
            // error icon and the app title.
            raise(new TaskEventArgs { StatusMessage = "report.pdf", Succeed = false, AdditionalInfoLines = new[] { "first", "second" } });
            VPToastTaskData shown = (VPToastTaskData)app.Field("_lastToastDataShown");
            Assert.Equal(new[] { "report.pdf", "first", "second" }, shown.InfoLines);
            Assert.Equal(VPNotificationIcon.Error, shown.Icon);
            Assert.Equal("Obrefen Virtual Print", shown.Title);

            // An offline status clears the stored toast data, so a double click has nothing to
            // repeat.
            raise(new TaskEventArgs { StatusMessage = "offline.txt", UserState = new JobSubmissionStatus(JobStatus.Offline, "job", true) });
            Assert.Null(app.Field("_lastToastDataShown"));
        }
    }

    [Fact]
    public void DirectPrintToAnUnreachableDeviceFailsAndKeepsTheJob()
    {
        string jobFolder = CommonVPClientTests.WriteJob(CloudServiceStandIn.NewFolder(), "travel.txt");
        PrintingTask task = new PrintingTask();
        // A port that nothing listens on.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        // Binding port 0 gets a free port, which is released again so that nothing listens on it.
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        // Printing goes straight to the only device, which is unreachable, so the job folder must
        // remain.
        task.ShowOfflineDialog(jobFolder, new List<VirtualPrintDeviceInformation> { new VirtualPrintDeviceInformation { Name = "Gone", NetworkAddress = "127.0.0.1:" + port } });

        TrayApp.WaitFor(() => task.PrintResult);
        Assert.Equal(PrintDirectError.PrintCodeDeviceUnreachable, task.PrintResult.PrintCode);
        Assert.Equal(VPOfflinePrintingStatus.PrintingFailed, task.PrintingStatus);
        Assert.Equal("Failed", task.PrintStatusMessage);
        Assert.Equal("../Resources/Fault_Enabled.png", task.PrintStatusImage);
        Assert.True(Directory.Exists(jobFolder));
    }

    /// <summary>
    /// The offline task with a form in place of the WPF dialog: it prints on the first device, as
    /// OfflineControl's Print button does with the selected one.
    /// </summary>
    private sealed class PrintingTask : VPOfflineTask, IOfflineForm
    {
        /// <summary>
        /// The text the offline dialog would show, kept for the test's assertion.
        /// </summary>
        public string ShownText { get; private set; }

        public bool Modal
        {
            get { return false; }
        }

        /// <summary>
        /// Takes the place of the dialog. It records the UnableInternet text and starts printing on
        /// the first device without waiting for a choice.
        /// </summary>
        public DialogResult ShowDialog(VPOfflineTaskBase task)
        {
            ShownText = UnableInternet;
            StartPrinting(Printers[0]);
            return DialogResult.OK;
        }

        /// <summary>
        /// Returning this instance makes the task use this class as its form.
        /// </summary>
        protected override IOfflineForm GetOfflineForm()
        {
            return this;
        }
    }

    /// <summary>
    /// With a null textBox, only the Submit button is pressed.
    /// </summary>
    private static void Submit(AuthenticationForm form, string textBox, string text)
    {
        TrayApp.Invoke(() =>
        {
            if (textBox != null)
            {
                form.Controls.Find(textBox, true)[0].Text = text;
            }
            ((Button)form.Controls.Find("btnSubmit", true)[0]).PerformClick();
            return true;
        });
    }

    private static void AnswerExit(TrayApp app, string answer)
    {
        TrayApp.Post(() => app.Item("close").PerformClick());
        // The question is the visible form with the app's title. The button whose text matches the
        // answer is clicked.
        Form question = TrayApp.WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Visible && form.Text == "Obrefen Virtual Print"));
        TrayApp.Invoke(() => { question.Controls.OfType<Button>().First(button => button.Text == answer).PerformClick(); return true; });
    }

    private static Process StartDevice(int port, string folder)
    {
        // Device.exe runs under mono with the port and the folder. Standard output is redirected
        // so its first line, which says that it listens, can be read before the device is used.
        Process device = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"",
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Device.exe"), port, folder)) { UseShellExecute = false, RedirectStandardOutput = true });
        // The first line says that it listens.
        device.StandardOutput.ReadLine();
        return device;
    }
}
