/*
 * Holds the bootstrapper's shared state in a static string dictionary, bssession, which
 * MainProduct.UpgradeCheck and the MSI custom actions read by key. Each setter stores one value
 * under a fixed key and returns 1; assigning through the indexer replaces any earlier value rather
 * than throwing. SetLog and the two Load methods pass their path to ProductLogging instead.
 * UpgradeCheck compares INSTALLMODE and UPGRADEMODE against the mode constants.
 */
using System.Collections.Generic;
using Obrefen.Installer.Platform.InfoLogging;

namespace CustomActionDll.Bootstrapper
{
    public class BootstrapperState: LoggingClass
    {
        public static string INSTALL_MODE_NORMAL = "normal";
        public static string INSTALL_MODE_SILENT = "silent";

        public static string UPGRADE_MODE_FRESH = "fresh";
        public static string UPGRADE_MODE_UPGRADE = "upgrade";
        public static string UPGRADE_MODE_SAMEGRADE = "samegrade";
        public static string UPGRADE_MODE_DOWNGRADE = "downgrade";

        /// <summary>
        /// The class has an explicit static constructor, so WXIDefinitions.Run executes once per
        /// application domain, before the first use of any static member, including the first read
        /// or write of bssession.
        /// </summary>
        static BootstrapperState()
        {
            WXIDefinitions.Run();
        }

        public static Dictionary<string, string> bssession = new Dictionary<string, string>();

        public static int SetMode(string installMode)
        {
            bssession["INSTALLMODE"] = installMode;
            return 1;
        }

        public static int SetUpgradeMode(string upgradeMode)
        {
            bssession["UPGRADEMODE"] = upgradeMode;
            return 1;
        }

        public static int SetLog(string installLog)
        {
            ProductLogging.SetBSLogging(installLog);
            return 1;
        }

        // This handles the specific case of overriding the temporary msi and bootstrapper logs for overrides
        public static int LoadBootstrapperLog(string bootstrapperLog)
        {
            ProductLogging.LoadBootstrapperLog(bootstrapperLog);
            return 1;
        }

        // This handles the specific case of overriding the temporary msi and bootstrapper logs for overrides
        public static int LoadMSILog(string msiLog)
        {
            ProductLogging.LoadMSILog(msiLog);
            return 1;
        }

        public static int SetTempGUIDDir(string tempGuidDir)
        {
            bssession["TEMPGUIDDIR"] = tempGuidDir;
            return 1;
        }

        public static int SetPreviousVersionNumber(string previousVersion)
        {
            bssession["PREVIOUSVERSIONNUMBER"] = previousVersion;
            return 1;
        }

        public static int SetLCID(string lcid)
        {
            // The LCID goes both into bssession and to ProductInternationlization, so the two stay
            // in step only when it is set through this method.
            bssession["LCID"] = lcid;
            ProductInternationlization.SetBSInternationlization(lcid);
            return 1;
        }

        public static int SetInstallDir(string installdir)
        {
            bssession["INSTALLDIR"] = installdir;
            return 1;
        }
    }
}
