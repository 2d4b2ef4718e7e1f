using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PlatformCore
{
    /// <summary>
    /// Conversions that the installer's registry, SQL and IIS code share.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// A version as a number that orders like the version ("10.0" above "6.1").
        /// </summary>
        public static long VersionToLong(string version)
        {
            return Obrefen.Installer.Platform.Parameters.Helpers.VersionToLong(version);
        }

        /// <summary>
        /// Packs a GUID the way Windows Installer names it under Installer\UpgradeCodes: braces and
        /// dashes dropped, the first three groups reversed and the two hex digits of each later byte
        /// swapped, so {12345678-9ABC-DEF0-1234-56789ABCDEF0} gives 87654321CBA90FED21436587A9CBED0F.
        /// Packing the packed form gives the plain 32 digits back.
        /// </summary>
        public static string GUIDtoGUID(string guid)
        {
            string digits = guid.Replace("{", "").Replace("}", "").Replace("-", "");
            StringBuilder packed = new StringBuilder();
            foreach (int length in new[] { 8, 4, 4, 2, 2, 2, 2, 2, 2, 2, 2 })
            {
                packed.Append(digits.Substring(packed.Length, length).Reverse().ToArray());
            }
            return packed.ToString();
        }

        /// <summary>
        /// 32 hex digits as an upper-case GUID in braces, the form of a product code.
        /// </summary>
        public static string UnStripGUID(string digits)
        {
            return new Guid(digits).ToString("B").ToUpperInvariant();
        }

        public static bool RegExpMatch(string input, string pattern)
        {
            return Regex.IsMatch(input, pattern);
        }

        /// <summary>
        /// The bytes boxed one by one, the array form the IIS metabase takes for a binary property.
        /// </summary>
        public static object[] ConvertIntByteArrayToHexObjectArray(byte[] bytes)
        {
            return bytes.Select(b => (object)b).ToArray();
        }
    }

    public static class MachineInfo
    {
        public static bool Is64Bit()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }

    /// <summary>
    /// The culture strings of the installer's languages, which name both its string tables
    /// (StringResources/InstallerLibrary&lt;culture&gt;) and its support folders.
    /// </summary>
    public static class Cultures
    {
        /// <summary>
        /// Makes 1036 give International French ("if") instead of French ("fr").
        /// </summary>
        public static bool USE_IFNOTFR { get; set; }

        /// <summary>
        /// The two-letter language of a Windows LCID: "1033" gives "en", "1025" "ar". An empty,
        /// unknown or invariant LCID gives English.
        /// </summary>
        public static string CultureCodeToCultureString(string lcid)
        {
            int code;
            if (!int.TryParse(lcid, out code))
                return "en";
            if (code == 1036 && USE_IFNOTFR)
                return "if";
            try
            {
                CultureInfo culture = CultureInfo.GetCultureInfo(code);
                return culture.Equals(CultureInfo.InvariantCulture) ? "en" : culture.TwoLetterISOLanguageName;
            }
            catch (CultureNotFoundException)
            {
                return "en";
            }
        }
    }

    /// <summary>
    /// The installer's parameter file (.ipf, see Utilities.KeyParamFile), the same file the
    /// bootstrapper writes.
    /// </summary>
    public class ParamFile : Obrefen.Installer.Platform.Core.ParamFile
    {
        public ParamFile(string path) : base(path)
        {
        }
    }
}
