namespace Obrefen.Cloud.CommonVPClient
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Paths of the running program and its last-chance error logging.
    /// </summary>
    public static class PathUtils
    {
        /// <summary>
        /// The event log source that the installer creates.
        /// </summary>
        private const string EventLogSource = "ObrefenVirtualPrint";

        /// <summary>
        /// Writes an unhandled exception to the event log, falling back to the trace when the
        /// source cannot be written.
        /// </summary>
        public static void EventLogHandler(object sender, UnhandledExceptionEventArgs e)
        {
            string message = string.Format("Fatal error occurred. {0} is shutting down...{1}{2}",
                Properties.Strings.SDE_OBREFEN_VP_NAME, Environment.NewLine, e.ExceptionObject);
            try
            {
                EventLog.WriteEntry(EventLogSource, message, EventLogEntryType.Error);
            }
            catch (Exception)
            {
                Trace.TraceError(message);
            }
        }

        /// <summary>
        /// The folder of the program's exe, where its plug-ins and data files sit.
        /// </summary>
        public static string GetMainExeDirectory()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            return entry != null ? Path.GetDirectoryName(entry.Location) : AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
