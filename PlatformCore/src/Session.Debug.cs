using System.Collections.Generic;

namespace PlatformCore
{
    public partial class Session
    {
        /// <summary>
        /// The property table used instead of the installer's session while RUN_FOR_DEV is set, so
        /// that screens and actions run from a debugger without msiexec. A property never set reads
        /// as an empty string, as in the installer.
        /// </summary>
        internal static class EmulateSessionForDebug
        {
            private static readonly Dictionary<string, string> properties = new Dictionary<string, string>();

            public static string GetDebugSessionPropValue(string name)
            {
                string value;
                return properties.TryGetValue(name, out value) ? value : string.Empty;
            }

            public static void SetDebugSessionPropValue(string name, string value)
            {
                properties[name] = value;
            }
        }
    }
}
