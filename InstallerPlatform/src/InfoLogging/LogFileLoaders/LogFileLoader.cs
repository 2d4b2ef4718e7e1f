using System.Collections.Generic;
using System.IO;

namespace Obrefen.Installer.Platform.InfoLogging.LogFileLoaders
{
    /// <summary>
    /// Reads another program's log file as log entries for HTMLLogger.LoadLogFile: one entry for
    /// each line that is not blank.
    /// </summary>
    public abstract class LogFileLoader
    {
        protected LogFileLoader(string logFile)
        {
            LogFile = logFile;
        }

        public string LogFile { get; private set; }

        public IEnumerable<KeyValuePair<LogEntrySeverity, string>> ReadEntries()
        {
            foreach (string line in File.ReadAllLines(LogFile))
            {
                if (line.Trim().Length > 0)
                    yield return new KeyValuePair<LogEntrySeverity, string>(SeverityOf(line), line);
            }
        }

        protected abstract LogEntrySeverity SeverityOf(string line);
    }

    /// <summary>
    /// The bootstrapper's own log, kept until the install log exists: a line that starts with a
    /// severity name and a colon, such as "Error: no disk space", has that severity.
    /// </summary>
    public class RawEntryLogFileLoader : LogFileLoader
    {
        public RawEntryLogFileLoader(string logFile) : base(logFile)
        {
        }

        protected override LogEntrySeverity SeverityOf(string line)
        {
            int colon = line.IndexOf(':');
            string name = colon > 0 ? line.Substring(0, colon) : string.Empty;
            return System.Enum.IsDefined(typeof(LogEntrySeverity), name) ? (LogEntrySeverity)System.Enum.Parse(typeof(LogEntrySeverity), name) : LogEntrySeverity.Normal;
        }
    }

    /// <summary>
    /// A Windows Installer verbose log (msiexec /l*v): action starts become headers, the lines that
    /// begin and end the log stand out, and failed actions ("Return value 3") and product errors
    /// ("-- Error") are errors.
    /// </summary>
    public class MSILogFileLoader : LogFileLoader
    {
        public MSILogFileLoader(string logFile) : base(logFile)
        {
        }

        protected override LogEntrySeverity SeverityOf(string line)
        {
            if (line.Contains("Return value 3") || line.Contains("-- Error"))
                return LogEntrySeverity.Error;
            if (line.StartsWith("Action start"))
                return LogEntrySeverity.Header;
            return line.StartsWith("===") ? LogEntrySeverity.Important : LogEntrySeverity.Normal;
        }
    }
}
