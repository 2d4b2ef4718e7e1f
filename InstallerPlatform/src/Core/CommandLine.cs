using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Obrefen.Installer.Platform.Core
{
    public static class CommandLine
    {
        /// <summary>
        /// Splits a setup command line into its NAME=VALUE pairs, as msiexec reads them: a value in
        /// double quotes may hold spaces, and "" inside it stands for one quote. Words without '='
        /// (switches such as /qn) are skipped; a name given twice keeps its last value. Example:
        /// INSTALLDIR="C:\Program Files\X" /qn SILENT_INSTALL=true gives two pairs.
        /// </summary>
        public static Dictionary<string, string> Parse(string commandLine)
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            foreach (Match pair in Regex.Matches(commandLine ?? string.Empty, "([^\\s=\"]+)=(\"(?:[^\"]|\"\")*\"|[^\\s\"]*)"))
            {
                string value = pair.Groups[2].Value;
                if (value.StartsWith("\""))
                    value = value.Substring(1, value.Length - 2).Replace("\"\"", "\"");
                pairs[pair.Groups[1].Value] = value;
            }
            return pairs;
        }
    }
}
