using System;
using System.Globalization;
using System.Resources;
using Obrefen.Installer.Platform.InfoLogging;

namespace Obrefen.Installer.Platform.Core.Internationalization
{
    /// <summary>
    /// One string table: the .resx beside its class, English in this assembly and other languages
    /// in satellite assemblies, and the culture that lookups use.
    /// </summary>
    internal class StringTable : LoggingClass
    {
        private readonly ResourceManager resources;
        private CultureInfo defaultCulture;

        internal StringTable(Type table)
        {
            resources = new ResourceManager(table);
        }

        /// <summary>
        /// 0, as when no culture was given, makes lookups follow the UI culture. An unknown lcid
        /// throws and leaves the culture as it was.
        /// </summary>
        internal void SetDefaultCulture(int lcid)
        {
            defaultCulture = lcid == 0 ? null : new CultureInfo(lcid);
        }

        /// <summary>
        /// The text of the key in the culture, or else in the default culture. A missing key is
        /// logged and comes back as it is, so the screen shows the key rather than nothing.
        /// </summary>
        internal string GetString(string key, CultureInfo culture)
        {
            string text = resources.GetString(key, culture ?? defaultCulture);
            if (text == null)
            {
                logger.OutputWarning("[GetStringFromEnum]no text for key: " + key);
                return key;
            }
            return text;
        }
    }
}
