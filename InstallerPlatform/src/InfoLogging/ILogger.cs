using System.Collections.Generic;

namespace Obrefen.Installer.Platform.InfoLogging
{
    /// <summary>
    /// A log that the installer writes to. Each Output form takes an optional context object, such
    /// as a LogLevel, that is shown with the entry, and the stack depth of the entry's source
    /// method, which callers pass as 3 (the HTML log does not show the source).
    /// </summary>
    public interface ILogger
    {
        void Output(string msg, object context = null, int depth = 3);
        void OutputHeader(string msg, object context = null, int depth = 3);
        void OutputImportant(string msg, object context = null, int depth = 3);
        void OutputWarning(string msg, object context = null, int depth = 3);
        void OutputError(string msg, object context = null, int depth = 3);

        /// <summary>
        /// The settings from which another program rebuilds the same logger.
        /// </summary>
        IDictionary<string, string> GetParameters();
    }

    /// <summary>
    /// The Output forms as static methods, for callers that hold the logger in a variable.
    /// </summary>
    public static class ILoggerExtension
    {
        public static void Output(this ILogger logger, string msg, object context = null, int depth = 3)
        {
            logger.Output(msg, context, depth);
        }

        public static void OutputHeader(this ILogger logger, string msg, object context = null, int depth = 3)
        {
            logger.OutputHeader(msg, context, depth);
        }

        public static void OutputImportant(this ILogger logger, string msg, object context = null, int depth = 3)
        {
            logger.OutputImportant(msg, context, depth);
        }

        public static void OutputWarning(this ILogger logger, string msg, object context = null, int depth = 3)
        {
            logger.OutputWarning(msg, context, depth);
        }

        public static void OutputError(this ILogger logger, string msg, object context = null, int depth = 3)
        {
            logger.OutputError(msg, context, depth);
        }
    }

    /// <summary>
    /// Detail level of an entry, passed as its context.
    /// </summary>
    public enum LogLevel { Trace }

    /// <summary>
    /// How an entry stands out in the log; each Output form writes one of these.
    /// </summary>
    public enum LogEntrySeverity { Normal, Header, Important, Warning, Error }

    /// <summary>
    /// Base of the classes that log: they share one process-wide logger.
    /// </summary>
    public class LoggingClass
    {
        /// <summary>
        /// Until Logging.SetDefaultLogger sets the install log, entries go to the trace listeners.
        /// </summary>
        public static ILogger logger = new HTMLLogger(null);
    }

    /// <summary>
    /// Sets and gets the process-wide logger of LoggingClass.
    /// </summary>
    public static class Logging
    {
        public static void SetDefaultLogger(ILogger defaultLogger)
        {
            LoggingClass.logger = defaultLogger;
        }

        public static ILogger GetDefaultLogger()
        {
            return LoggingClass.logger;
        }
    }
}
