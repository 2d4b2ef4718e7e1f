namespace Obrefen.Cloud.CommonVPClient.Task
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Windows.Forms;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Obrefen.Cloud.CommonVPClient.Authentication;
    using Obrefen.Cloud.CommonVPClient.Capi;
    using Obrefen.Cloud.CommonVPClient.Notification;
    using Obrefen.Cloud.CommonVPClient.Properties;

    /// <summary>
    /// Runs the client's cloud tasks in the background. Scheduled tasks run one at a time on the
    /// dispatcher's own thread; the job poll, driver update and device sync also run at their
    /// intervals, and task files that appear in the tasks folder are picked up. Events are raised
    /// through the synchronization context of the thread that created the dispatcher (the
    /// program's UI thread). Cloud service requests: GET driver, GET devices, GET jobs,
    /// POST jobs?name=document (the document's bytes), POST token/refresh; all but the driver with
    /// the user's token as the bearer.
    /// </summary>
    public class TaskDispatcher : IDisposable
    {
        #region Job and task folders

        // The job folder, as the port monitor writes it:
        //   JobPath\<job id>\<document>   the spooled document; its file name is the document's name
        //   JobPath\<job id>.ready        written once the document is complete: the job is ready
        // A job leaves the folder once the cloud took it or it was printed directly on a device. A
        // job that the cloud did not take stays ready and is sent again at the next job poll; its
        // failure is reported once.
        internal const string ReadyExtension = ".ready";

        // The tasks folder: TaskPath\<id>.task, as PrinterInstallTaskCreator writes it.
        internal const string TaskExtension = ".task";

        #endregion

        private const string PortMonitorName = "Obrefen Cloud Port Monitor";

        private readonly TaskDispatcherParam _param;
        private readonly SynchronizationContext _eventContext;
        private readonly BlockingCollection<Action> _tasks = new BlockingCollection<Action>();
        private readonly List<IDisposable> _triggers = new List<IDisposable>();
        private readonly HashSet<string> _reportedJobs = new HashSet<string>();
        private Thread _worker;
        private int _jobSubmissionPending;
        private volatile string _authenticationToken;
        private volatile List<VirtualPrintDeviceInformation> _devices = new List<VirtualPrintDeviceInformation>();
        private JObject _driver;

        /// <summary>
        /// Raised with the new token after a sign-in or a token refresh.
        /// </summary>
        public event EventHandler<string> AuthenticationCompletedEvent;

        public event EventHandler<TaskEventArgs> TaskStatusEvent;

        /// <summary>
        /// Raised with the token of a printer-install task (null when it has none).
        /// </summary>
        public event Action<string> UpdateTokenEvent;

        /// <summary>
        /// Raised with the ready file of a job that is ready in the job folder.
        /// </summary>
        public event Action<string> JobReadyEvent;

        public TaskDispatcher(TaskDispatcherParam param)
        {
            _param = param;
            _authenticationToken = param.AuthenticationToken;
            _eventContext = SynchronizationContext.Current ?? new SynchronizationContext();
        }

        /// <summary>
        /// Starts the dispatcher's thread, its periodic tasks and its folder watchers, and returns.
        /// </summary>
        public void StartAsync()
        {
            _worker = new Thread(() =>
            {
                foreach (Action task in _tasks.GetConsumingEnumerable())
                {
                    Run(task);
                }
            }) { IsBackground = true, Name = "TaskDispatcher" };
            _worker.Start();

            Watch(_param.JobPath, ReadyExtension, ready => Raise(() => JobReadyEvent?.Invoke(ready)));
            Watch(_param.TaskPath, TaskExtension, file => Schedule(ReadTaskFiles));
            Schedule(ReadTaskFiles);
            Every(_param.JobPollInterval, PollJobs);
            Every(_param.DriverUpdateInterval, UpdateDriver);
            Every(_param.SyncUserDevicesInterval, SyncUserDevices);
        }

        public void Stop()
        {
            foreach (IDisposable trigger in _triggers)
            {
                trigger.Dispose();
            }
            _triggers.Clear();
            _tasks.CompleteAdding();
            if (_worker != null)
            {
                _worker.Join(TimeSpan.FromSeconds(10));
            }
        }

        public void Dispose()
        {
            Stop();
            _tasks.Dispose();
        }

        #region Token

        public string GetAuthenticationToken()
        {
            return _authenticationToken;
        }

        public void ClearAuthenticationToken()
        {
            _authenticationToken = null;
            _devices = new List<VirtualPrintDeviceInformation>();
        }

        /// <summary>
        /// Takes the token and exchanges it with the cloud for a fresh one.
        /// </summary>
        public void RefreshAuthenticationToken(string token)
        {
            _authenticationToken = token;
            Schedule(RefreshToken);
        }

        #endregion

        #region Scheduling

        /// <summary>
        /// Shows the sign-in dialog; on OK its token becomes the user's.
        /// </summary>
        public void ScheduleAuthenticationTask()
        {
            Schedule(Authenticate);
        }

        public void ScheduleSyncUserDevicesTask()
        {
            Schedule(SyncUserDevices);
        }

        /// <summary>
        /// Sends the ready jobs to the cloud; one submission waits at most.
        /// </summary>
        public void ScheduleJobSubmissionTask()
        {
            if (Interlocked.Exchange(ref _jobSubmissionPending, 1) == 0)
            {
                Schedule(SubmitJobs);
            }
        }

        /// <summary>
        /// Puts the cloud printer on the local spooler.
        /// </summary>
        public void SchedulePrinterInstallationTask()
        {
            Schedule(InstallPrinter);
        }

        /// <summary>
        /// Opens the add-printer page for the user.
        /// </summary>
        public void ScheduleGetPrintTask()
        {
            Schedule(OpenAddPrinterPage);
        }

        /// <summary>
        /// Acts on a click on a notification: LaunchQueue sends the queued jobs again now,
        /// LaunchShareCode shows the offline dialog for the job through the offline task.
        /// </summary>
        public void Toast_ActionHandler(object state, VPOfflineTaskBase offlineTask)
        {
            VPNotificationTaskData taskData = state as VPNotificationTaskData;
            if (taskData == null)
            {
                return;
            }
            if (taskData.Action == VPNotificationAction.LaunchQueue)
            {
                ScheduleJobSubmissionTask();
            }
            else if (taskData.Action == VPNotificationAction.LaunchShareCode && Directory.Exists(taskData.JobFolder))
            {
                List<VirtualPrintDeviceInformation> devices = _devices;
                _eventContext.Post(unused => offlineTask.ShowOfflineDialog(taskData.JobFolder, devices), null);
            }
        }

        #endregion

        #region Tasks

        private void Authenticate()
        {
            DialogResult result = DialogResult.None;
            _eventContext.Send(unused => result = _param.AuthenticationForm.ShowDialog(), null);
            if (result == DialogResult.OK && !string.IsNullOrEmpty(_param.AuthenticationForm.AuthenticationToken))
            {
                SetToken(_param.AuthenticationForm.AuthenticationToken);
            }
        }

        private void RefreshToken()
        {
            string token = _authenticationToken;
            if (token != null)
            {
                SetToken((string)JObject.Parse(CloudRequest.SendWithToken(CloudUrl("token/refresh"), "POST", new byte[0], token))["Token"]);
            }
        }

        private void SyncUserDevices()
        {
            if (_authenticationToken != null)
            {
                _devices = JsonConvert.DeserializeObject<List<VirtualPrintDeviceInformation>>(
                    CloudRequest.SendWithToken(CloudUrl("devices"), "GET", null, _authenticationToken));
                Trace.TraceInformation("TaskDispatcher: {0} devices synced", _devices.Count);
            }
        }

        /// <summary>
        /// Gets the current driver of the cloud printer: DriverName, Version and Pdl.
        /// </summary>
        private void UpdateDriver()
        {
            _driver = JObject.Parse(CloudRequest.Send(CloudUrl("driver"), "GET", null, null, null));
            Trace.TraceInformation("TaskDispatcher: driver {0} {1}", _driver["DriverName"], _driver["Version"]);
        }

        /// <summary>
        /// Tells of a job that is ready in the job folder, and asks the cloud how the user's jobs
        /// stand.
        /// </summary>
        private void PollJobs()
        {
            string ready = Directory.GetFiles(_param.JobPath, "*" + ReadyExtension).FirstOrDefault();
            if (ready != null)
            {
                Raise(() => JobReadyEvent?.Invoke(ready));
            }
            if (_authenticationToken != null)
            {
                JArray jobs = JArray.Parse(CloudRequest.SendWithToken(CloudUrl("jobs"), "GET", null, _authenticationToken));
                Trace.TraceInformation("TaskDispatcher: {0} jobs at the cloud, {1} queued", jobs.Count, jobs.Count(job => (string)job["Status"] == "Queued"));
            }
        }

        /// <summary>
        /// Sends each ready job with the user's token; without a token the jobs wait.
        /// </summary>
        private void SubmitJobs()
        {
            Interlocked.Exchange(ref _jobSubmissionPending, 0);
            string token = _authenticationToken;
            if (token == null)
            {
                return;
            }
            foreach (string ready in Directory.GetFiles(_param.JobPath, "*" + ReadyExtension))
            {
                string jobFolder = ready.Substring(0, ready.Length - ReadyExtension.Length);
                string document = Directory.Exists(jobFolder) ? Directory.GetFiles(jobFolder).FirstOrDefault() : null;
                if (document == null)
                {
                    continue;
                }
                string documentName = Path.GetFileName(document);
                try
                {
                    CloudRequest.SendWithToken(CloudUrl("jobs?name=" + Uri.EscapeDataString(documentName)), "POST", File.ReadAllBytes(document), token);
                    DeleteJob(jobFolder);
                    _reportedJobs.Remove(jobFolder);
                    ReportJob(documentName, new JobSubmissionStatus(JobStatus.Submitted, jobFolder, false), null);
                }
                catch (Exception ex) when (ex is WebException || ex is ServiceProviderException)
                {
                    Trace.TraceWarning("TaskDispatcher: job {0} not sent: {1}", jobFolder, ex.Message);
                    if (_reportedJobs.Add(jobFolder))
                    {
                        // A WebException here means no answer: the cloud cannot be reached.
                        bool offline = ex is WebException;
                        ReportJob(documentName, new JobSubmissionStatus(offline ? JobStatus.Offline : JobStatus.Failed, jobFolder,
                            offline && _param.DirectPrintEnabled && _devices.Count > 0),
                            offline ? string.Format(Strings.SDE_UNABLE_SEND_DOCUMENT, new Uri(_param.CloudServiceUrl).Host) : ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Reads and deletes the task files; a printer-install task raises UpdateTokenEvent.
        /// </summary>
        private void ReadTaskFiles()
        {
            foreach (string file in Directory.GetFiles(_param.TaskPath, "*" + TaskExtension))
            {
                PrinterInstallTaskCreator.TaskFile task = JsonConvert.DeserializeObject<PrinterInstallTaskCreator.TaskFile>(File.ReadAllText(file));
                File.Delete(file);
                if (task.TaskType == PrinterInstallTaskCreator.PrinterInstallTaskType)
                {
                    string token = task.DeviceData != null ? task.DeviceData.AuthenticationToken : null;
                    Raise(() => UpdateTokenEvent?.Invoke(token));
                }
            }
        }

        /// <summary>
        /// Puts the cloud printer on an XMPC_ port of the cloud port monitor, with the cloud's
        /// driver; a port or printer kept from an earlier installation is reused.
        /// </summary>
        private void InstallPrinter()
        {
            if (_driver == null)
            {
                UpdateDriver();
            }
            string printerName = Strings.SDE_OBREFEN_VP_NAME;
            string portName = "XMPC_" + printerName.Replace(" ", string.Empty);
            int code = VirtualPrint.Install.WinSpool.AddPort(portName, PortMonitorName);
            if (code == 0 || code == PrinterSpool.ERROR_ALREADY_EXISTS)
            {
                code = VirtualPrint.Install.WinSpool.ConfigureCloudPort(portName, PortMonitorName, new Uri(_param.CloudServiceUrl).Host, (string)_driver["Pdl"]);
            }
            if (code == 0)
            {
                code = PrinterSpool.AddPrinter(printerName, portName, (string)_driver["DriverName"]);
            }
            if (code == 0 || code == PrinterSpool.ERROR_PRINTER_ALREADY_EXISTS)
            {
                Trace.TraceInformation("TaskDispatcher: printer {0} installed on {1}", printerName, portName);
            }
            else
            {
                Trace.TraceError("TaskDispatcher: printer {0} not installed on {1}, error {2}", printerName, portName, code);
            }
        }

        /// <summary>
        /// The page gets the user's token, so that it can hand out DeviceData.json.
        /// </summary>
        private void OpenAddPrinterPage()
        {
            string token = _authenticationToken;
            Process.Start(token != null ? _param.GetPrinterCloudWebUrl + "?token=" + Uri.EscapeDataString(token) : _param.GetPrinterCloudWebUrl);
        }

        #endregion

        #region Helpers

        internal static void DeleteJob(string jobFolder)
        {
            File.Delete(jobFolder + ReadyExtension);
            if (Directory.Exists(jobFolder))
            {
                Directory.Delete(jobFolder, true);
            }
        }

        private void ReportJob(string documentName, JobSubmissionStatus status, string reason)
        {
            bool succeed = status.Status == JobStatus.Submitted;
            List<string> lines = new List<string> { string.Format("{0}: {1}", Strings.SDE_SUBMISSION_STATUS, succeed ? Strings.SDE_COMPLETED : Strings.SDE_FAILED) };
            if (reason != null)
            {
                lines.Add(reason);
            }
            TaskEventArgs args = new TaskEventArgs { Succeed = succeed, StatusMessage = documentName, AdditionalInfoLines = lines, UserState = status };
            Raise(() => TaskStatusEvent?.Invoke(this, args));
        }

        private void SetToken(string token)
        {
            _authenticationToken = token;
            Raise(() => AuthenticationCompletedEvent?.Invoke(this, token));
        }

        private string CloudUrl(string path)
        {
            return _param.CloudServiceUrl.TrimEnd('/') + "/" + path;
        }

        private void Raise(Action raise)
        {
            _eventContext.Post(unused => raise(), null);
        }

        private void Schedule(Action task)
        {
            try
            {
                _tasks.Add(task);
            }
            catch (InvalidOperationException)
            {
                // Stopped: the task is dropped.
            }
        }

        private static void Run(Action task)
        {
            try
            {
                task();
            }
            catch (Exception ex)
            {
                Trace.TraceError("TaskDispatcher: {0} failed: {1}", task.Method.Name, ex);
            }
        }

        private void Every(TimeSpan interval, Action task)
        {
            if (interval > TimeSpan.Zero)
            {
                _triggers.Add(new System.Threading.Timer(unused => Schedule(task), null, TimeSpan.Zero, interval));
            }
        }

        private void Watch(string folder, string extension, Action<string> found)
        {
            FileSystemWatcher watcher = new FileSystemWatcher(folder, "*" + extension);
            watcher.Created += (sender, e) => found(e.FullPath);
            watcher.Renamed += (sender, e) =>
            {
                if (e.FullPath.EndsWith(extension))
                {
                    found(e.FullPath);
                }
            };
            watcher.EnableRaisingEvents = true;
            _triggers.Add(watcher);
        }

        #endregion
    }
}
