namespace Obrefen.Cloud.CommonVPClient.Notification
{
    using System.Collections.Generic;
    using Obrefen.Cloud.CommonVPClient.Capi;

    /// <summary>
    /// The icon of a notification. The values follow System.Windows.Forms.ToolTipIcon.
    /// </summary>
    public enum VPNotificationIcon
    {
        None,
        Info,
        Warning,
        Error,
    }

    /// <summary>
    /// What a click on a notification leads to.
    /// </summary>
    public enum VPNotificationAction
    {
        None,
        /// <summary>
        /// The job stays queued and is sent again.
        /// </summary>
        LaunchQueue,
        /// <summary>
        /// The offline dialog offers the job to the user's devices directly.
        /// </summary>
        LaunchShareCode,
    }

    /// <summary>
    /// What a notification shows.
    /// </summary>
    public class VPToastTaskData
    {
        public string Title { get; set; }

        public List<string> InfoLines { get; set; }

        public VPNotificationIcon Icon { get; set; }

        /// <summary>
        /// The job submission that the notification tells of; null for other notifications.
        /// </summary>
        public JobSubmissionStatus JobSubmission { get; set; }

        public bool IsOfflineError
        {
            get { return JobSubmission != null && JobSubmission.IsOfflineError; }
        }
    }

    /// <summary>
    /// The data that a click on a notification hands to the dispatcher (kept as JSON in a toast).
    /// </summary>
    public class VPNotificationTaskData
    {
        public VPNotificationAction Action { get; set; }

        public string JobFolder { get; set; }

        public JobStatus JobStatus { get; set; }
    }
}
