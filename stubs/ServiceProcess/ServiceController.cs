// Stand-in for the Windows Service Control Manager as System.ServiceProcess.ServiceController shows it.
// Each installed service is one file in the state folder (SCM_STATE_DIR, else
// <CommonApplicationData>/ServiceControlStandIn), named after the service and holding its
// ServiceControllerStatus name, e.g. "Running". A service with no file is not installed. Every process
// that uses this assembly acts on the same files, as every program on Windows acts on the same SCM.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.ServiceProcess
{
    /// <summary>
    /// The states a service can be in, with the values Windows gives them.
    /// </summary>
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7,
    }

    /// <summary>
    /// Thrown by WaitForStatus when the service does not reach the status in time.
    /// </summary>
    public class TimeoutException : SystemException
    {
        public TimeoutException(string message) : base(message) { }
    }

    /// <summary>
    /// Controls one service of the local machine. As on Windows, constructing it does not check that
    /// the service exists; the first status read or control of a missing one throws
    /// InvalidOperationException.
    /// </summary>
    public class ServiceController : IDisposable
    {
        private const int ERROR_SERVICE_ALREADY_RUNNING = 1056;
        private const int ERROR_SERVICE_DOES_NOT_EXIST = 1060;
        private const int ERROR_SERVICE_NOT_ACTIVE = 1062;

        private readonly string serviceName;

        public ServiceController(string name)
        {
            serviceName = name;
        }

        /// <summary>
        /// The folder that holds one state file per service.
        /// </summary>
        private static string StateFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("SCM_STATE_DIR");
                return String.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ServiceControlStandIn")
                    : folder;
            }
        }

        /// <summary>
        /// The current status, read from the service's state file on every access.
        /// </summary>
        public ServiceControllerStatus Status
        {
            get { return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(StateFile()).Trim()); }
        }

        /// <summary>
        /// A service accepts Stop only while it runs or is paused.
        /// </summary>
        public bool CanStop
        {
            get { return Status == ServiceControllerStatus.Running || Status == ServiceControllerStatus.Paused; }
        }

        public void Start()
        {
            if (Status != ServiceControllerStatus.Stopped)
                throw ControlFailed("start", ERROR_SERVICE_ALREADY_RUNNING);
            SetStatus(ServiceControllerStatus.Running);
        }

        public void Stop()
        {
            if (!CanStop)
                throw ControlFailed("stop", ERROR_SERVICE_NOT_ACTIVE);
            SetStatus(ServiceControllerStatus.Stopped);
        }

        public void Continue()
        {
            if (Status == ServiceControllerStatus.Stopped)
                throw ControlFailed("continue", ERROR_SERVICE_NOT_ACTIVE);
            SetStatus(ServiceControllerStatus.Running);
        }

        /// <summary>
        /// Polls the state file until the service has the status (another process may change it),
        /// and throws TimeoutException when the time runs out first.
        /// </summary>
        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow >= end)
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Nothing is held open between calls, so there is nothing to release.
        /// </summary>
        public void Close()
        {
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// The service's state file, matched without regard to case as Windows matches service names.
        /// </summary>
        private string StateFile()
        {
            string file = Directory.Exists(StateFolder)
                ? Directory.GetFiles(StateFolder).FirstOrDefault(f => String.Equals(Path.GetFileName(f), serviceName, StringComparison.OrdinalIgnoreCase))
                : null;
            if (file == null)
                throw new InvalidOperationException(String.Format("Service {0} was not found on computer '.'.", serviceName),
                                                    new Win32Exception(ERROR_SERVICE_DOES_NOT_EXIST));
            return file;
        }

        private void SetStatus(ServiceControllerStatus status)
        {
            File.WriteAllText(StateFile(), status.ToString());
        }

        private InvalidOperationException ControlFailed(string action, int error)
        {
            return new InvalidOperationException(String.Format("Cannot {0} {1} service on computer '.'.", action, serviceName),
                                                 new Win32Exception(error));
        }
    }
}
