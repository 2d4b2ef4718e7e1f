namespace Obrefen.Cloud.CommonVPClient.Task
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The outcome of a task, for the user's notification.
    /// </summary>
    public class TaskEventArgs : EventArgs
    {
        public bool Succeed { get; set; }

        public string StatusMessage { get; set; }

        /// <summary>
        /// Further lines of the notification; may be null.
        /// </summary>
        public IEnumerable<string> AdditionalInfoLines { get; set; }

        /// <summary>
        /// The task's own data, e.g. a JobSubmissionStatus.
        /// </summary>
        public object UserState { get; set; }
    }
}
