namespace Obrefen.Cloud.CommonVPClient.Notification
{
    /// <summary>
    /// Outcomes of printing a job directly on a device.
    /// </summary>
    public enum PrintDirectError
    {
        PrintCodeSuccess,
        PrintCodeNoDevice,
        PrintCodeNoDocument,
        PrintCodeDeviceUnreachable,
    }

    /// <summary>
    /// The result of printing a job directly on a device.
    /// </summary>
    public class JobOfflineActionResult
    {
        public JobOfflineActionResult(PrintDirectError printCode)
        {
            PrintCode = printCode;
        }

        public PrintDirectError PrintCode { get; private set; }
    }
}
