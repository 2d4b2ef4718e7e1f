using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Win32;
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
            Dictionary<string, string> parameters = CommandLine.Parse(commandLine);
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                pf.Write(parameter.Key, parameter.Value);
            }

            return true;
        }

        #region OS conditions
        /// <summary>
        /// Evaluates an OSCONDITIONS expression (see WXIDefinitions) against the running OS. Each
        /// function, e.g. XI_OS_VER_MINORVERSION(1, VER_GREATER), compares the OS's major version,
        /// minor version, service pack major or product type (VER_NT_WORKSTATION, VER_NT_SERVER,
        /// ...) with its value by VER_EQUAL, VER_GREATER or VER_GREATER_EQUAL. ! binds tightest,
        /// then &amp; and &amp;&amp; (the same), then |; parentheses group. A malformed expression throws
        /// FormatException.
        /// </summary>
        public static bool ParseOSCondition(string osCondition)
        {
            List<string> tokens = new List<string>();
            foreach (Match token in Regex.Matches(osCondition, @"\s*(&&|[A-Za-z0-9_]+|\S)"))
            {
                tokens.Add(token.Groups[1].Value);
            }

            int position = 0;
            bool result = ParseOr(tokens, ref position);
            if (position < tokens.Count)
            {
                throw new FormatException("Unexpected '" + tokens[position] + "' in the OS condition");
            }
            return result;
        }

        private static bool ParseOr(List<string> tokens, ref int position)
        {
            bool result = ParseAnd(tokens, ref position);
            while (Accept(tokens, ref position, "|"))
            {
                result = ParseAnd(tokens, ref position) | result;
            }
            return result;
        }

        private static bool ParseAnd(List<string> tokens, ref int position)
        {
            bool result = ParseNot(tokens, ref position);
            while (Accept(tokens, ref position, "&") || Accept(tokens, ref position, "&&"))
            {
                result = ParseNot(tokens, ref position) & result;
            }
            return result;
        }

        /// <summary>
        /// A negation, a group in parentheses, or one function call.
        /// </summary>
        private static bool ParseNot(List<string> tokens, ref int position)
        {
            if (Accept(tokens, ref position, "!"))
            {
                return !ParseNot(tokens, ref position);
            }
            if (Accept(tokens, ref position, "("))
            {
                bool result = ParseOr(tokens, ref position);
                Expect(tokens, ref position, ")");
                return result;
            }

            string function = Next(tokens, ref position);
            Expect(tokens, ref position, "(");
            string value = Next(tokens, ref position);
            Expect(tokens, ref position, ",");
            string comparison = Next(tokens, ref position);
            Expect(tokens, ref position, ")");

            int osValue = OSValue(function);
            int conditionValue = ProductTypes.ContainsKey(value) ? ProductTypes[value] : int.Parse(value);
            switch (comparison)
            {
                case "VER_EQUAL":
                    return osValue == conditionValue;
                case "VER_GREATER":
                    return osValue > conditionValue;
                case "VER_GREATER_EQUAL":
                    return osValue >= conditionValue;
            }
            throw new FormatException("Unknown comparison '" + comparison + "' in the OS condition");
        }

        /// <summary>
        /// The running OS's value for a function. Under Mono, Environment.OSVersion gives the
        /// kernel's version and no service pack (0).
        /// </summary>
        private static int OSValue(string function)
        {
            switch (function)
            {
                case "XI_OS_VER_MAJORVERSION":
                    return Environment.OSVersion.Version.Major;
                case "XI_OS_VER_MINORVERSION":
                    return Environment.OSVersion.Version.Minor;
                case "XI_OS_VER_SERVICEPACKMAJOR":
                    Match servicePack = Regex.Match(Environment.OSVersion.ServicePack, @"\d+");
                    return servicePack.Success ? int.Parse(servicePack.Value) : 0;
                case "XI_OS_VER_PRODUCT_TYPE":
                    // Windows names its edition under ProductOptions: WinNT, LanmanNT (domain
                    // controller) or ServerNT. A system without that value, such as Linux under
                    // Mono, offers no server edition to tell apart, so it counts as a workstation.
                    string productType = Convert.ToString(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\ProductOptions", "ProductType", "WinNT"));
                    return productType == "ServerNT" ? ProductTypes["VER_NT_SERVER"] : productType == "LanmanNT" ? ProductTypes["VER_NT_DOMAIN_CONTROLLER"] : ProductTypes["VER_NT_WORKSTATION"];
            }
            throw new FormatException("Unknown function '" + function + "' in the OS condition");
        }

        /// <summary>
        /// The product types with the values Windows gives them.
        /// </summary>
        private static readonly Dictionary<string, int> ProductTypes = new Dictionary<string, int>
        {
            { "VER_NT_WORKSTATION", 1 }, { "VER_NT_DOMAIN_CONTROLLER", 2 }, { "VER_NT_SERVER", 3 }
        };

        private static bool Accept(List<string> tokens, ref int position, string token)
        {
            if (position < tokens.Count && tokens[position] == token)
            {
                position++;
                return true;
            }
            return false;
        }

        private static void Expect(List<string> tokens, ref int position, string token)
        {
            if (Next(tokens, ref position) != token)
            {
                throw new FormatException("'" + token + "' expected in the OS condition");
            }
        }

        private static string Next(List<string> tokens, ref int position)
        {
            if (position >= tokens.Count)
            {
                throw new FormatException("The OS condition ends early");
            }
            return tokens[position++];
        }
        #endregion
    }
}
