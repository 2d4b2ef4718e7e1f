/*
 * Tests the virtual print client library end to end, mostly against a CloudServiceStandIn process:
 * sign-in and token checks, user settings, job submission online and offline, printer installation
 * through a spooler state file, and JSON round trips. Tests that start a dispatcher share the
 * Listen and WriteJob helpers: handlers are attached, the dispatcher is started, and then a job is
 * written as the port monitor writes it. Results arrive on dispatcher threads and are handed over
 * through BlockingCollections, which the test reads with a 30-second limit.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using Obrefen.Cloud.CommonVPClient;
using Obrefen.Cloud.CommonVPClient.Authentication;
using Obrefen.Cloud.CommonVPClient.Capi;
using Obrefen.Cloud.CommonVPClient.Notification;
using Obrefen.Cloud.CommonVPClient.Task;
using Obrefen.Cloud.CommonVPClient.XmlFile;
using Xunit;

/// <summary>
/// Some tests set process-wide environment variables; tests in one xUnit collection do not run in
/// parallel with each other.
/// </summary>
[Collection("Process environment")]
public class CommonVPClientTests
{
    private const string Email = "ann.smith@example.com";
    /// <summary>
    /// Bounds every wait on a dispatcher event or status, so a missing event fails the test instead
    /// of hanging it.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

    [Fact]
    public void SignInStepsGiveAValidTokenOfTheUser()
    {
        using (CloudServiceStandIn cloud = new CloudServiceStandIn())
        {
            AuthenticationToken token = new AuthenticationToken(cloud.SignIn(Email, "Secret-1"));

            Assert.True(token.IsValid());
            Assert.Equal(Email, token.GetEmailAddress());
        }
    }

    [Fact]
    public void WrongPasswordIsRefusedWithTheServiceMessage()
    {
        using (CloudServiceStandIn cloud = new CloudServiceStandIn())
        {
            ServiceProviderException error = Assert.Throws<ServiceProviderException>(() => cloud.SignIn(Email, "wrong"));

            Assert.Equal("The password is incorrect.", error.Message);
        }
    }

    [Fact]
    public void ExpiredOrUnreadableTokenIsNotValid()
    {
        // The claims are Base64 with the padding trimmed, and they carry an exp of 1000, which the
        // test expects to count as expired even though the email is right.
        string claims = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"email\":\"" + Email + "\",\"exp\":1000}")).TrimEnd('=');

        Assert.False(new AuthenticationToken("e30." + claims + ".sig").IsValid());
        // A string with no dot-separated parts at all must also read as not valid rather than
        // throw.
        Assert.False(new AuthenticationToken("not a token").IsValid());
    }

    [Fact]
    public void UserSettingsAreSavedLoadedAndDeleted()
    {
        // Points the user settings at an empty folder, so the first read finds no settings and
        // returns null; finally clears the variable for the other tests.
        Environment.SetEnvironmentVariable("OBREFEN_VP_UserFolder", CloudServiceStandIn.NewFolder());
        try
        {
            Assert.Null(LocalUser.GetUserSettings());
            LocalUser.SetUserSettings(new VPUserSettings { AuthenticationToken = "token-1" });
            Assert.Equal("token-1", LocalUser.GetUserSettings().AuthenticationToken);
            LocalUser.DeleteUserSettings();
            Assert.Null(LocalUser.GetUserSettings());
        }
        finally
        {
            Environment.SetEnvironmentVariable("OBREFEN_VP_UserFolder", null);
        }
    }

    [Fact]
    public void ReadyJobIsSubmittedToTheCloud()
    {
        string jobs = CloudServiceStandIn.NewFolder();
        using (CloudServiceStandIn cloud = new CloudServiceStandIn())
        using (TaskDispatcher dispatcher = cloud.NewDispatcher(cloud.SignIn(Email, "Secret-1"), jobs, CloudServiceStandIn.NewFolder()))
        {
            BlockingCollection<TaskEventArgs> statuses = Listen(dispatcher);
            string jobFolder = WriteJob(jobs, "report.pdf");

            TaskEventArgs status;
            // One status is expected for the one job; Succeed with the document name as message
            // means the cloud accepted it.
            Assert.True(statuses.TryTake(out status, Wait));
            Assert.True(status.Succeed);
            Assert.Equal("report.pdf", status.StatusMessage);
            // The service may store the document in a subfolder, so the search is recursive; the
            // content must be the four bytes WriteJob wrote.
            Assert.Equal("%PDF", File.ReadAllText(Directory.GetFiles(cloud.JobsFolder, "report.pdf", SearchOption.AllDirectories)[0]));
            // After a successful submission the dispatcher removes the job's folder.
            Assert.False(Directory.Exists(jobFolder));
        }
    }

    [Fact]
    public void JobForAnUnreachableCloudFailsAsOffline()
    {
        string jobs = CloudServiceStandIn.NewFolder();
        using (CloudServiceStandIn cloud = new CloudServiceStandIn())
        using (TaskDispatcher dispatcher = cloud.NewDispatcher(cloud.SignIn(Email, "Secret-1"), jobs, CloudServiceStandIn.NewFolder()))
        {
            BlockingCollection<TaskEventArgs> statuses = Listen(dispatcher);
            BlockingCollection<string> tokens = new BlockingCollection<string>();
            dispatcher.AuthenticationCompletedEvent += (sender, token) => tokens.Add(token);
            // The devices are synced, then a token refresh is answered, before the cloud goes away.
            dispatcher.ScheduleSyncUserDevicesTask();
            dispatcher.RefreshAuthenticationToken(dispatcher.GetAuthenticationToken());
            string fresh;
            // Waiting for the refreshed token makes sure the sync and the refresh were served
            // while the cloud was still up.
            Assert.True(tokens.TryTake(out fresh, Wait));
            cloud.Dispose();
            string jobFolder = WriteJob(jobs, "offline.txt");

            TaskEventArgs status;
            Assert.True(statuses.TryTake(out status, Wait));
            JobSubmissionStatus submission = Assert.IsType<JobSubmissionStatus>(status.UserState);
            Assert.False(status.Succeed);
            // With the cloud gone the submission fails as offline, and the earlier device sync is
            // expected to leave devices for offline printing.
            Assert.True(submission.IsOfflineError);
            Assert.True(submission.HasOfflineDevices);
            Assert.Equal(jobFolder, submission.JobFolder);
            // A job that failed as offline keeps its folder, and the status points at it.
            Assert.True(Directory.Exists(jobFolder));
        }
    }

    [Fact]
    public void PrinterInstallTaskLeadsToTheCloudPrinterOnTheSpooler()
    {
        string tasks = CloudServiceStandIn.NewFolder();
        string spooler = Path.Combine(tasks, "spooler.txt");
        // The spooler stand-in, with the cloud port monitor that the installer adds.
        File.WriteAllText(spooler, "M\tObrefen Cloud Port Monitor\tWindows x64\tXMPCPortMon.dll\n");
        Environment.SetEnvironmentVariable("SPOOLER_STATE_FILE", spooler);
        BlockingCollection<string> tokens = new BlockingCollection<string>();
        try
        {
            using (CloudServiceStandIn cloud = new CloudServiceStandIn())
            using (TaskDispatcher dispatcher = cloud.NewDispatcher(null, CloudServiceStandIn.NewFolder(), tasks))
            {
                string token = cloud.SignIn(Email, "Secret-1");
                // As the tray app answers the event.
                dispatcher.UpdateTokenEvent += updated =>
                {
                    tokens.Add(updated);
                    dispatcher.RefreshAuthenticationToken(updated);
                    dispatcher.SchedulePrinterInstallationTask();
                };
                dispatcher.StartAsync();
                new PrinterInstallTaskCreator(AppDomain.CurrentDomain.BaseDirectory, tasks, new DeviceInstallMetaData { AuthenticationToken = token }).Create();

                string raised;
                Assert.True(tokens.TryTake(out raised, Wait));
                Assert.Equal(token, raised);
                // The dispatcher has consumed the task file by the time the token event has fired.
                Assert.Empty(Directory.GetFiles(tasks, "*.task"));
                string state = string.Empty;
                // Polls for up to 300 times 100 ms, the same 30 seconds as Wait, until a line
                // beginning with R appears in the spooler state.
                for (int i = 0; i < 300 && !state.Contains("\nR\t"); i++)
                {
                    System.Threading.Thread.Sleep(100);
                    state = File.ReadAllText(spooler);
                }
                // The installation adds a port on the cloud port monitor, then a printer on that
                // port with the cloud driver.
                Assert.Contains("P\tXMPC_ObrefenVirtualPrint\tObrefen Cloud Port Monitor\t127.0.0.1,PCL6\n", state);
                Assert.Contains("R\tObrefen Virtual Print\t\tXMPC_ObrefenVirtualPrint\tObrefen Cloud Driver\t", state);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("SPOOLER_STATE_FILE", null);
        }
    }

    [Fact]
    public void NotificationTaskDataSurvivesJson()
    {
        JsonSerializer serializer = new JsonSerializer();
        VPNotificationTaskData data = serializer.DeserializeObject<VPNotificationTaskData>(serializer.SerializeObject(
            new VPNotificationTaskData { Action = VPNotificationAction.LaunchShareCode, JobFolder = @"C:\Jobs\1", JobStatus = JobStatus.Offline }));

        Assert.Equal(VPNotificationAction.LaunchShareCode, data.Action);
        Assert.Equal(@"C:\Jobs\1", data.JobFolder);
        Assert.Equal(JobStatus.Offline, data.JobStatus);
    }

    [Fact]
    public void DeviceDataIsReadWhenPresent()
    {
        string folder = CloudServiceStandIn.NewFolder();
        // With no DeviceData.json in the folder, Read gives null rather than throwing.
        Assert.Null(new DeviceInstallMetaDataFile(folder).Read());

        File.WriteAllText(Path.Combine(folder, "DeviceData.json"), "{\"AuthenticationToken\":\"token-3\"}");
        Assert.Equal("token-3", new DeviceInstallMetaDataFile(folder).Read().AuthenticationToken);
    }

    private static BlockingCollection<TaskEventArgs> Listen(TaskDispatcher dispatcher)
    {
        BlockingCollection<TaskEventArgs> statuses = new BlockingCollection<TaskEventArgs>();
        // Both handlers are attached before StartAsync, so statuses and ready jobs from the very
        // first run are seen.
        dispatcher.TaskStatusEvent += (sender, args) => statuses.Add(args);
        // As the tray app does: a job that is ready is submitted.
        dispatcher.JobReadyEvent += ready => dispatcher.ScheduleJobSubmissionTask();
        dispatcher.StartAsync();
        return statuses;
    }

    /// <summary>
    /// A job as the port monitor leaves it: the document in the job's folder, then the ready file.
    /// </summary>
    internal static string WriteJob(string jobs, string documentName)
    {
        string jobFolder = Directory.CreateDirectory(Path.Combine(jobs, Guid.NewGuid().ToString("N"))).FullName;
        File.WriteAllText(Path.Combine(jobFolder, documentName), "%PDF");
        // The ready marker sits beside the job folder, with the folder's path plus .ready, and is
        // written last, so a job is ready only once its document exists.
        File.WriteAllText(jobFolder + ".ready", string.Empty);
        return jobFolder;
    }
}
