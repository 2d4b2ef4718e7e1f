using System;
using Microsoft.Win32;
using Obrefen.Installer.Platform.InfoLogging;

namespace PlatformCore
{
    /// <summary>
    /// String values of the installed product, kept in the 32-bit view under its own key below
    /// HKLM\SOFTWARE\Obrefen, named after the UpgradeCode. A deferred action has no UpgradeCode in
    /// its session; it uses the one DeferredSession.SessionToRegistry stored as CurrentMSIUpgradeCode.
    /// </summary>
    public class Product : LoggingClass
    {
        private static string ProductKey()
        {
            string upgradeCode = Session.GetSessionProperty("UpgradeCode");
            if (string.IsNullOrEmpty(upgradeCode))
                upgradeCode = Convert.ToString(WrapRegistry.ReadValueKey(RegistryHive.LocalMachine, @"SOFTWARE\Obrefen", "CurrentMSIUpgradeCode", true, false));
            return @"SOFTWARE\Obrefen\" + upgradeCode;
        }

        /// <summary>
        /// Returns an empty string for a missing value; with deleteAfterRead the value is removed
        /// once read.
        /// </summary>
        public static string ReadValueFromProductRegistry(string name, bool deleteAfterRead)
        {
            logger.Output("[ReadValueFromProductRegistry]" + name);
            return Convert.ToString(WrapRegistry.ReadValueKey(RegistryHive.LocalMachine, ProductKey(), name, true, deleteAfterRead));
        }

        public static void WriteValueToProductRegistry(string name, string value)
        {
            logger.Output("[WriteValueToProductRegistry]" + name);
            WrapRegistry.WriteValueKey(RegistryHive.LocalMachine, ProductKey(), name, value, true);
        }

        /// <summary>
        /// Removes the value, and the product key once it is empty.
        /// </summary>
        public static void ClearValueFromProductRegistry(string name)
        {
            logger.Output("[ClearValueFromProductRegistry]" + name);
            WrapRegistry.DeleteValueKey(RegistryHive.LocalMachine, ProductKey(), name, true);
        }
    }

    /// <summary>
    /// One session property as DeferredSession keeps it in the registry, serialised to XML.
    /// </summary>
    [Serializable]
    public class DeferredSessionProperty
    {
        public DeferredSessionProperty()
        {
        }

        public DeferredSessionProperty(string name, string value)
        {
            PropertyName = name;
            PropertyValue = value;
        }

        public string PropertyName { get; set; }

        public string PropertyValue { get; set; }
    }
}
