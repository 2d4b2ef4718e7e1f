using Obrefen.Installer.Platform.Parameters.SerializableTypes;

namespace Parameters
{
    /// <summary>
    /// What the database tool needs to create or upgrade one product database, handed to it as
    /// XML (SQLDBParams builds it from the session).
    /// </summary>
    public class IDBCreateNT
    {
        public string ProductLanguage { get; set; }
        public string ProductVersion { get; set; }
        public string InstallDir { get; set; }
        public string DBDeltaVersion { get; set; }
        public string SQLServerName { get; set; }
        public string DatabaseName { get; set; }

        /// <summary>
        /// True to create DatabaseName, false to upgrade the existing one.
        /// </summary>
        public bool CreateDB { get; set; }

        /// <summary>
        /// The install logger's parameters, from which the tool rebuilds it to write to the same log.
        /// </summary>
        public SerializableDictionary<string, string> LoggerParams { get; set; }
    }
}
