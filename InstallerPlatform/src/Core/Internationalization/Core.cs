using System.Globalization;

namespace Obrefen.Installer.Platform.Core.Internationalization
{
    /// <summary>
    /// The core string table (Core.resx): the texts of the platform's own dialogs, by SDE_ key.
    /// </summary>
    public static class Core
    {
        private static readonly StringTable table = new StringTable(typeof(Core));

        public static void SetDefaultCulture(short lcid)
        {
            table.SetDefaultCulture(lcid);
        }

        internal static string GetString(string key, CultureInfo culture)
        {
            return table.GetString(key, culture);
        }
    }
}
