namespace Obrefen.Cloud.CommonVPClient.XmlFile
{
    using System.IO;
    using Obrefen.Cloud.CommonVPClient.Capi;
    using Obrefen.Cloud.CommonVPClient.Task;

    /// <summary>
    /// DeviceData.json, which the add-printer page gives the user to run the launcher with.
    /// </summary>
    public class DeviceInstallMetaDataFile
    {
        private const string FileName = "DeviceData.json";

        private readonly string _directory;

        public DeviceInstallMetaDataFile(string directory)
        {
            _directory = directory;
        }

        /// <summary>
        /// Null when the folder holds no DeviceData.json.
        /// </summary>
        public DeviceInstallMetaData Read()
        {
            string path = Path.Combine(_directory, FileName);
            return File.Exists(path) ? new JsonSerializer().DeserializeObject<DeviceInstallMetaData>(File.ReadAllText(path)) : null;
        }
    }
}
