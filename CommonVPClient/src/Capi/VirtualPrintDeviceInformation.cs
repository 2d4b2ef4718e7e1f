namespace Obrefen.Cloud.CommonVPClient.Capi
{
    /// <summary>
    /// One of the user's cloud print devices, as the device sync gets it from the cloud.
    /// </summary>
    public class VirtualPrintDeviceInformation
    {
        public string Name { get; set; }

        public string DeviceModel { get; set; }

        public string SiteName { get; set; }

        /// <summary>
        /// Where the device takes print data directly: host, or host:port (port 9100 when absent).
        /// </summary>
        public string NetworkAddress { get; set; }
    }
}
