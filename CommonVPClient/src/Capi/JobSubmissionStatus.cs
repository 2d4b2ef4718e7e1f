namespace Obrefen.Cloud.CommonVPClient.Capi
{
    /// <summary>
    /// Where a print job stands after its submission to the cloud.
    /// </summary>
    public enum JobStatus
    {
        None,
        Submitted,
        Failed,
        /// <summary>
        /// The cloud could not be reached; the job stays in the job folder.
        /// </summary>
        Offline,
    }

    /// <summary>
    /// The result of one job submission, carried in the status event's UserState.
    /// </summary>
    public class JobSubmissionStatus
    {
        public JobSubmissionStatus(JobStatus status, string jobFolder, bool hasOfflineDevices)
        {
            Status = status;
            JobFolder = jobFolder;
            HasOfflineDevices = hasOfflineDevices;
        }

        public JobStatus Status { get; private set; }

        public string JobFolder { get; private set; }

        /// <summary>
        /// True when the job can be printed directly on one of the user's devices.
        /// </summary>
        public bool HasOfflineDevices { get; private set; }

        public bool IsOfflineError
        {
            get { return Status == JobStatus.Offline; }
        }
    }
}
