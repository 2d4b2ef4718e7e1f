using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using Obrefen.Installer.Platform.InfoLogging.LogFileLoaders;

namespace Obrefen.Installer.Platform.InfoLogging
{
    /// <summary>
    /// Writes the install log as rows of an HTML table: time, severity and text. The file is opened
    /// only for each write, so the loggers of the bootstrapper and of each custom action can append
    /// to one log; the page head is written once, when the file is new or empty. Without a path,
    /// the entries go to the trace listeners. A failed write is traced, never thrown.
    /// </summary>
    public class HTMLLogger : ILogger
    {
        private const string PageHead = "<html><head><meta charset=\"utf-8\"><style>td{font:12px monospace;padding:1px 6px}"
            + ".header{font-weight:bold;background:#dde}.important{font-weight:bold}.warning{color:#a60}.error{color:#c00}</style></head><body><table>\r\n";
        private static readonly object fileLock = new object();
        private readonly string logPath;

        public HTMLLogger(string logPath)
        {
            this.logPath = logPath;
        }

        /// <summary>
        /// Writes the header that opens an install or uninstall pass, with the date.
        /// </summary>
        public void StartLog(string header)
        {
            OutputHeader(header + " " + DateTime.Now.ToString("yyyy-MM-dd"));
        }

        public void Output(string msg, object context = null, int depth = 3)
        {
            Write(LogEntrySeverity.Normal, msg, context);
        }

        public void OutputHeader(string msg, object context = null, int depth = 3)
        {
            Write(LogEntrySeverity.Header, msg, context);
        }

        public void OutputImportant(string msg, object context = null, int depth = 3)
        {
            Write(LogEntrySeverity.Important, msg, context);
        }

        public void OutputWarning(string msg, object context = null, int depth = 3)
        {
            Write(LogEntrySeverity.Warning, msg, context);
        }

        public void OutputError(string msg, object context = null, int depth = 3)
        {
            Write(LogEntrySeverity.Error, msg, context);
        }

        /// <summary>
        /// new HTMLLogger(parameters["LogFile"]) writes to the same log.
        /// </summary>
        public IDictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string> { { "LogFile", logPath } };
        }

        /// <summary>
        /// Appends another program's log, entry by entry, under a header that names its file. The
        /// loaded entries keep their own severity and have no time.
        /// </summary>
        public void LoadLogFile(LogFileLoader loader)
        {
            StringBuilder rows = new StringBuilder(Row(LogEntrySeverity.Header, DateTime.Now, "Loaded log: " + loader.LogFile));
            foreach (KeyValuePair<LogEntrySeverity, string> entry in loader.ReadEntries())
            {
                rows.Append(Row(entry.Key, null, entry.Value));
            }
            Append(rows.ToString());
        }

        private void Write(LogEntrySeverity severity, string msg, object context)
        {
            Append(Row(severity, DateTime.Now, context == null ? msg : msg + " [" + context + "]"));
        }

        private static string Row(LogEntrySeverity severity, DateTime? time, string text)
        {
            return string.Format("<tr class=\"{0}\"><td>{1:HH:mm:ss.fff}</td><td>{2}</td><td>{3}</td></tr>\r\n",
                severity.ToString().ToLower(), time, severity, WebUtility.HtmlEncode(text));
        }

        private void Append(string rows)
        {
            if (string.IsNullOrEmpty(logPath))
            {
                Trace.Write(rows);
                return;
            }
            try
            {
                lock (fileLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(logPath)));
                    bool isNew = !File.Exists(logPath) || new FileInfo(logPath).Length == 0;
                    File.AppendAllText(logPath, (isNew ? PageHead : string.Empty) + rows);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[HTMLLogger]cannot write " + logPath + ": " + ex.Message);
            }
        }
    }
}
