/*
 * Static entry points that pass a log file path or a message on to ProductLogging and return 1
 * once the call comes back. The Load methods hand over the bootstrapper and MSI log files, and the
 * Output methods write through ProductLogging.defaultLogger at one of five levels: plain, header,
 * important, warning or error.
 */
using Obrefen.Installer.Platform.InfoLogging;

namespace CustomActionDll.Bootstrapper
{
    public class BootstrapperLogging
    {
        //Logging
        public static int LoadBootstrapperLog(string bootstrapperLogFile)
        {
            // Nothing here catches exceptions, so any exception from ProductLogging reaches the
            // caller instead of a return code.
            ProductLogging.LoadBootstrapperLog(bootstrapperLogFile);
            return 1;
        }

        public static int LoadMSILog(string msiLogFile)
        {
            ProductLogging.LoadMSILog(msiLogFile);
            return 1;
        }

        public static int Output(string output)
        {
            ProductLogging.defaultLogger.Output(output);
            return 1;
        }

        public static int OutputHeader(string output)
        {
            ProductLogging.defaultLogger.OutputHeader(output);
            return 1;
        }

        public static int OutputImportant(string output)
        {
            ProductLogging.defaultLogger.OutputImportant(output);
            return 1;
        }

        public static int OutputWarning(string output)
        {
            ProductLogging.defaultLogger.OutputWarning(output);
            return 1;
        }

        public static int OutputError(string output)
        {
            ProductLogging.defaultLogger.OutputError(output);
            return 1;
        }
    }
}
