namespace Obrefen.Cloud.CommonVPClient.Task
{
    /// <summary>
    /// What the add-printer page hands to the launcher in DeviceData.json.
    /// </summary>
    public class DeviceInstallMetaData
    {
        public string AuthenticationToken { get; set; }
    }
}
