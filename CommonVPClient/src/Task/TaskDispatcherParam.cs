namespace Obrefen.Cloud.CommonVPClient.Task
{
    using System;
    using System.Resources;
    using Obrefen.Cloud.CommonVPClient.Authentication;

    /// <summary>
    /// What the program hands to its TaskDispatcher.
    /// </summary>
    public class TaskDispatcherParam
    {
        public Guid ApplicationId { get; set; }

        /// <summary>
        /// The saved token; null when the user is signed out.
        /// </summary>
        public string AuthenticationToken { get; set; }

        public string CloudServiceUrl { get; set; }

        public string JobPath { get; set; }

        public string TaskPath { get; set; }

        public string GetPrinterCloudWebUrl { get; set; }

        /// <summary>
        /// Intervals of the periodic tasks; a task with no positive interval runs only when scheduled.
        /// </summary>
        public TimeSpan JobPollInterval { get; set; }

        public TimeSpan DriverUpdateInterval { get; set; }

        public TimeSpan SyncUserDevicesInterval { get; set; }

        public IAuthenticationForm AuthenticationForm { get; set; }

        public ResourceManager ResourceManager { get; set; }

        /// <summary>
        /// Whether a job that the cloud cannot take may be printed directly on a device.
        /// </summary>
        public bool DirectPrintEnabled { get; set; }
    }
}
