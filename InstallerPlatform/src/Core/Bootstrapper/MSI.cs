using System;
using Microsoft.Win32;
using Obrefen.Installer.Platform.InfoLogging;

namespace Obrefen.Installer.Platform.Core.Bootstrapper
{
    public class MSI : LoggingClass
    {
        /// <summary>
        /// Whether Windows Installer has a product of this upgrade code installed. It lists them
        /// under Installer\UpgradeCodes, in a key named by the packed code: the first three groups
        /// reversed, and the characters of each later pair swapped, without braces and dashes.
        /// </summary>
        public static bool IsProductInstalled(string upgradeCode)
        {
            logger.Output("[IsProductInstalled]upgradeCode: " + upgradeCode);
            string code = new Guid(upgradeCode).ToString("N").ToUpper();
            string packed = Reverse(code.Substring(0, 8)) + Reverse(code.Substring(8, 4)) + Reverse(code.Substring(12, 4));
            for (int i = 16; i < 32; i += 2)
            {
                packed += Reverse(code.Substring(i, 2));
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\UpgradeCodes\" + packed))
            {
                return key != null && key.ValueCount > 0;
            }
        }

        private static string Reverse(string text)
        {
            char[] chars = text.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }
    }
}
