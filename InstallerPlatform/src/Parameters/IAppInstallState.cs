using Obrefen.Installer.Platform.Parameters.SerializableTypes;

namespace Obrefen.Installer.Platform.Parameters
{
    /// <summary>
    /// The install state that the installer hands to its other programs, as XML.
    /// </summary>
    public class IAppInstallState
    {
        public enum InstallSequence { ui, execute }

        public enum InstallStates { installnew, installupgrade, uninstallnonupgrade, uninstallupgrade }

        public string InstallDir { get; set; }

        /// <summary>
        /// The installer logger's parameters (ILogger.GetParameters), from which the receiver
        /// rebuilds it to write to the same log.
        /// </summary>
        public SerializableDictionary<string, string> LoggerParams { get; set; }

        public InstallStates InstallState { get; set; }

        public InstallSequence Sequence { get; set; }
    }

    public static class Helpers
    {
        /// <summary>
        /// A version as a number that orders like the version: each of up to four dot-separated
        /// parts (0 to 65535) takes 16 bits, so "10.0" is above "6.1" and "1.0" equals "1.0.0". A
        /// part that is not a number throws FormatException.
        /// </summary>
        public static long VersionToLong(string version)
        {
            string[] parts = version.Split('.');
            long number = 0;
            for (int i = 0; i < 4; i++)
            {
                number = (number << 16) + (i < parts.Length ? ushort.Parse(parts[i]) : 0);
            }
            return number;
        }
    }
}
