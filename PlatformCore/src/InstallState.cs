/*
 * Classifies how the running package relates to what is already installed, and gathers
 * install-state settings into one object. DetectProductState reads the installed version through
 * InstallUninstall and compares it with the package version, which is either passed in or taken
 * from the session properties UpgradeCode and ProductVersion. GetInstallStateParameters copies a
 * directory, a state, a sequence and the logger's parameters into an IAppInstallState. Both
 * methods log exceptions and return whatever they had built so far.
 */
using System;
using Obrefen.Installer.Platform.InfoLogging;

using Obrefen.Installer.Platform.Parameters;
using Obrefen.Installer.Platform.Parameters.SerializableTypes;

namespace PlatformCore
{
    public class InstallState : LoggingClass
    {
        /// <summary>
        /// The assignments are wrapped so that a failure, such as logger.GetParameters throwing, is
        /// logged and a partly filled object is still returned. A null logger fails before that, at
        /// the first Output call, which is outside the try.
        /// </summary>
        public static IAppInstallState GetInstallStateParameters(IAppInstallState.InstallSequence sequence, IAppInstallState.InstallStates installState, string installDir, ILogger logger)
        {
            logger.Output("[GetInstallStateParameters]");
            IAppInstallState appState = new IAppInstallState();
            try
            {
                appState.InstallDir = installDir;
                appState.LoggerParams = new SerializableDictionary<string, string>(logger.GetParameters());
                appState.InstallState = installState;
                appState.Sequence = sequence;
            }
            catch (Exception ex)
            {
                logger.OutputError("GetInstallStateParameters[Exception]:" + ex.Message);
            }
            return appState;
        }

        /// <summary>
        /// Both values come from Session.GetSessionProperty, which yields an empty string when a
        /// property is missing or cannot be read. An empty ProductVersion then reaches
        /// VersionToLong in the overload below.
        /// </summary>
        public static AppState DetectProductState()
        {
            LoggingClass.logger.Output("[DetectProductState]- using session variables for parameters");
            return DetectProductState(Session.GetSessionProperty("UpgradeCode"), Session.GetSessionProperty("ProductVersion"));
        }
        
        public static AppState DetectProductState(string pvUpgradeCode, string pvProductVersion)
        {
            LoggingClass.logger.Output("[DetectProductState]");
            LoggingClass.logger.Output("pvUpgradeCode: " + pvUpgradeCode);
            LoggingClass.logger.Output("pvProductVersion: " + pvProductVersion);

            // This is also the result when anything below throws, so a failed lookup or version
            // conversion reports a new install.
            AppState ret = AppState.newinstall;
            try
            {
                string tInstalledVersion = InstallUninstall.GetDisplayVersionFromUninstallKey(pvUpgradeCode, false);
                LoggingClass.logger.Output("tInstalledVersion: " + tInstalledVersion);

                if (string.IsNullOrEmpty(tInstalledVersion))
                {
                    ret = AppState.newinstall;
                    LoggingClass.logger.Output("New Installation detected");
                    return ret;
                }

                // Versions are compared only as the numbers VersionToLong returns. If the
                // installed version converts to 200 and the package to 150, the second test below
                // picks downgrade; 150 against 200 falls through to upgrade.
                if (Obrefen.Installer.Platform.Parameters.Helpers.VersionToLong(tInstalledVersion) == Obrefen.Installer.Platform.Parameters.Helpers.VersionToLong(pvProductVersion))
                {
                    LoggingClass.logger.Output("Samegrade detected");
                    ret = AppState.samegrade;
                }

                else if (Obrefen.Installer.Platform.Parameters.Helpers.VersionToLong(tInstalledVersion) > Obrefen.Installer.Platform.Parameters.Helpers.VersionToLong(pvProductVersion))
                {
                    LoggingClass.logger.Output("Downgrade detected");
                    ret = AppState.downgrade;
                }

                else
                {
                    LoggingClass.logger.Output("Upgrade detected");
                    ret = AppState.upgrade;
                }
            }
            catch (Exception ex)
            {
                LoggingClass.logger.OutputError("[DetectProductState]exception: " + ex.Message);
            }
            return ret;
        }

        #region MsiType
        /// <summary>
        /// Each state has an explicit number, so reordering the members keeps the values 0 to 3.
        /// </summary>
        public enum AppState
        {
            /// <summary>
            /// new install
            /// </summary>
            newinstall = 0,
            /// <summary>
            /// downgrade
            /// </summary>
            downgrade = 1,
            /// <summary>
            /// samegrade
            /// </summary>
            samegrade = 2,
            /// <summary>
            /// upgrade
            /// </summary>
            upgrade = 3
        }

        #endregion 

    }
}
