using System;
using System.Collections.Generic;
using Obrefen.Installer.Platform.Core;

namespace CustomActionDll.Bootstrapper
{
    public class Parser
    {
        /// <summary>
        /// Returns 1 on success and 0 when the command line fails to parse or anything throws. The
        /// exception detail is dropped.
        /// </summary>
        public static int ParseKey(string keyParamsFile)
        {
            try
            {
                ParamFile pf = new ParamFile(keyParamsFile);

                // Parse the COMMAND_LINE
                if (ParseCommandLine(keyParamsFile, pf.Read("COMMAND_LINE")) == false)
                {
                    return 0;
                }
            }
            catch (Exception)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Writes each parsed name and value pair back into the same parameters file. When the
        /// command line has no entries, nothing is written. Always returns true unless it throws.
        /// </summary>
        public static bool ParseCommandLine(string keyParamsFile, string commandLine)
        {
            ParamFile pf = new ParamFile(keyParamsFile);

            // Parse the COMMAND_LINE parameters
            Dictionary<string, string> EnvValues = CommandLine.Parse(commandLine);
            foreach (KeyValuePair<string, string> autoIndexEntry in EnvValues)
            {
                pf.Write(autoIndexEntry.Key, autoIndexEntry.Value);
            }

            return true;
        }
    }
}
