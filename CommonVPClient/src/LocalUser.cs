namespace Obrefen.Cloud.CommonVPClient
{
    using System;
    using System.Configuration;
    using System.IO;
    using Microsoft.IdentityModel.Clients.ActiveDirectory;
    using Obrefen.Cloud.CommonVPClient.Capi;

    /// <summary>
    /// The user's local state and the program's settings. Each setting is read from the
    /// appSettings of the running program's configuration; an environment variable named
    /// OBREFEN_VP_ and the key overrides it. Keys: VirtualPrintApplicationId, CloudServiceUrl,
    /// AuthenticationServiceUrl, AddPrinterCloudWebUrl, JobPollTaskInterval,
    /// DriverUpdateTaskInterval and SyncUserDevicesInterval (TimeSpan, e.g. 00:00:30),
    /// DirectPrintEnabled (true or false, default false) and UserFolder (default
    /// LocalApplicationData\Obrefen\VirtualPrint). The user folder holds settings.json, the Azure AD
    /// token cache tokencache.dat, the job folder Jobs and the tasks folder Tasks.
    /// </summary>
    public static class LocalUser
    {
        private const string SettingsFileName = "settings.json";
        private const string TokenCacheFileName = "tokencache.dat";

        #region User settings and token cache

        /// <summary>
        /// Null when no settings are stored.
        /// </summary>
        public static VPUserSettings GetUserSettings()
        {
            string path = GetUserFile(SettingsFileName);
            return File.Exists(path) ? new JsonSerializer().DeserializeObject<VPUserSettings>(File.ReadAllText(path)) : null;
        }

        public static void SetUserSettings(VPUserSettings settings)
        {
            File.WriteAllText(GetUserFile(SettingsFileName), new JsonSerializer().SerializeObject(settings));
        }

        public static void DeleteUserSettings()
        {
            File.Delete(GetUserFile(SettingsFileName));
        }

        public static void ClearTokenCache()
        {
            File.Delete(GetUserFile(TokenCacheFileName));
            TokenCache.DefaultShared.Clear();
        }

        /// <summary>
        /// The Azure AD token cache, loaded from the user folder and written back on each change.
        /// </summary>
        internal static TokenCache GetTokenCache()
        {
            string path = GetUserFile(TokenCacheFileName);
            TokenCache cache = new TokenCache();
            if (File.Exists(path))
            {
                cache.DeserializeAdalV3(File.ReadAllBytes(path));
            }
            cache.AfterAccess = args =>
            {
                if (cache.HasStateChanged)
                {
                    File.WriteAllBytes(path, cache.SerializeAdalV3());
                    cache.HasStateChanged = false;
                }
            };
            return cache;
        }

        #endregion

        #region Program settings

        public static Guid GetVirtualPrintApplicationId()
        {
            return new Guid(GetSetting("VirtualPrintApplicationId"));
        }

        public static string GetCloudServiceUrl()
        {
            return GetSetting("CloudServiceUrl");
        }

        public static string GetAuthenticationServiceUrl()
        {
            return GetSetting("AuthenticationServiceUrl");
        }

        public static string GetAddPrintCloudWebUrl()
        {
            return GetSetting("AddPrinterCloudWebUrl");
        }

        public static string GetJobDirectoryPath()
        {
            return GetUserFolder("Jobs");
        }

        public static string GetTasksDirectoryPath()
        {
            return GetUserFolder("Tasks");
        }

        public static TimeSpan GetJobPollTaskInterval()
        {
            return TimeSpan.Parse(GetSetting("JobPollTaskInterval"));
        }

        public static TimeSpan GetDriverUpdateTaskInterval()
        {
            return TimeSpan.Parse(GetSetting("DriverUpdateTaskInterval"));
        }

        public static TimeSpan GetSyncUserDevicesInterval()
        {
            return TimeSpan.Parse(GetSetting("SyncUserDevicesInterval"));
        }

        public static bool IsDirectPrintEnabled()
        {
            return string.Equals(GetSetting("DirectPrintEnabled", false), "true", StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        private static string GetSetting(string key, bool required = true)
        {
            string value = Environment.GetEnvironmentVariable("OBREFEN_VP_" + key) ?? ConfigurationManager.AppSettings[key];
            if (value == null && required)
            {
                throw new ConfigurationErrorsException(string.Format("The setting {0} is missing from appSettings.", key));
            }
            return value;
        }

        /// <summary>
        /// The user folder, or a folder in it; created when missing.
        /// </summary>
        private static string GetUserFolder(string subFolder = "")
        {
            string userFolder = GetSetting("UserFolder", false) ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Obrefen", "VirtualPrint");
            return Directory.CreateDirectory(Path.Combine(userFolder, subFolder)).FullName;
        }

        private static string GetUserFile(string fileName)
        {
            return Path.Combine(GetUserFolder(), fileName);
        }
    }
}
