using System.Globalization;

namespace Obrefen.Installer.Platform.Core.StringResolver
{
    /// <summary>
    /// Resolves the keys of the platform's own texts, such as message box buttons, in the core
    /// string table for one language.
    /// </summary>
    public class TranslationStringResolver
    {
        private readonly CultureInfo culture;

        /// <summary>
        /// lcid is a Windows language id such as 1033; 0 takes the core table's default culture.
        /// </summary>
        public TranslationStringResolver(int lcid)
        {
            culture = lcid == 0 ? null : new CultureInfo(lcid);
        }

        public string Resolve(string key)
        {
            return Internationalization.Core.GetString(key, culture);
        }
    }
}
