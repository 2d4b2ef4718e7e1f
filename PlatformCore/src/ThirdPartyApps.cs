/*
 * Records, detects and removes installed third-party apps as subkeys under one root key in the
 * 32-bit view of the local-machine registry. Each app's subkey name is its enum name and holds
 * string values such as InstallDate and Version. The add methods create the keys as needed, while
 * the query methods read through GetThirdPartyKey or the value getter. Removal deletes the app's
 * subkey and then the root key once nothing is left under it.
 */
using System;
using System.Linq;
using Obrefen.Installer.Platform.InfoLogging;
using Microsoft.Win32;



namespace PlatformCore
{
	public class ThirdPartyApps : LoggingClass
	{
		public static string RootThirdPartyKey = @"SOFTWARE\Obrefen\3rdParty";

		// Defines current third party apps that we are installing.  These use 2 certificates.
		public enum InstalledApps { XPA, Preton };

		/// <summary>
		/// Opens the root key read-only or writable; returns null when the root key does not exist.
		/// </summary>
		public static RegistryKey GetThirdPartyKey(Boolean pvWriteable)
		{
			// Registry32 makes a 64-bit process see the same keys a 32-bit installer writes.
			RegistryKey lKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,  RegistryView.Registry32);
			return lKey.OpenSubKey(RootThirdPartyKey, pvWriteable);
		}

		public static Boolean AreAny3rdPartyAppsInstalled()
		{
			logger.Output("[AreAny3rdPartyAppsInstalled]");
			Boolean lResult = false;
			// The root key is opened only to test that it exists, and is closed again before the
			// per-app checks reopen it.
			RegistryKey lRootKey = GetThirdPartyKey(false);
			if (lRootKey == null)
			{
				logger.Output("No  third party apps found in registry");
				return lResult;
			}
			lRootKey.Close();

			// The loop does not stop at the first match, so every installed app gets logged.
			foreach (InstalledApps lAppName in (InstalledApps[]) Enum.GetValues(typeof(InstalledApps)))
			{
				if (Is3rdPartyInstalled(lAppName))
				{
					logger.Output("Third party " + lAppName.ToString() + " should be installed");
					lResult = true;
				}
			}

			return lResult;
		}

		public static Boolean Is3rdPartyInstalled(InstalledApps pvAppKeyName)
		{
			logger.Output("[Is3rdPartyInstalled]");

			try
			{
				RegistryKey lkey = GetThirdPartyKey(false);
				if (lkey == null)  { return false; } // we don't have permissions

				string[] lSubKeys = lkey.GetSubKeyNames();
				for (int x = 0; x < lSubKeys.Length; x++)
				{
					logger.Output("SubKey: " + lSubKeys[x]);
					// The name match ignores case, so a subkey "xpa" counts as XPA.
					if (lSubKeys[x].ToLower() == pvAppKeyName.ToString().ToLower())
					{
						logger.Output("Bingo");
						lkey.Close();
						return true;
					}
				}
				lkey.Close();
			}
			catch (Exception ex)
			{
				logger.OutputError("[Is3rdPartyInstalled]exception: " + ex.Message);
			}

			return false;
		}

		public static void AddThirdPartyEntryRoot(InstalledApps pvApp, string pvAppVersion)
		{
			logger.Output("AddThirdPartyEntry");
			logger.Output("pvApp: " + pvApp);
			logger.Output("pvAppVersion: " + pvAppVersion);
			using (RegistryKey lKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
			{
				string tRegPath = RootThirdPartyKey + "\\" + pvApp.ToString();
				logger.Output("tRegPath: " + tRegPath);
				// CreateSubKey opens an existing key or creates it, along with any missing parent
				// keys, so this step needs no prior check.
				RegistryKey lAppKey = lKey.CreateSubKey(tRegPath);

				// The date is stored in the current culture's format.
				lAppKey.SetValue("InstallDate", DateTime.Now.ToString());
				lAppKey.SetValue("Version", pvAppVersion);
				lAppKey.Close();

				logger.Output("Successfully added in the first 2 value keys");
			}
		}


		public static void AddThirdPartyEntrySubkey(InstalledApps pvApp, string pvSubKeyName, string pvValue)
		{
			logger.Output("AddThirdPartyEntrySubkey");
			logger.Output("pvApp: " + pvApp);
			logger.Output("pvSubKeyName: " + pvSubKeyName);
			logger.Output("pvValue: " + pvValue);

			using (RegistryKey lKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
			{
				string tRegPath = RootThirdPartyKey + "\\" + pvApp.ToString();
				logger.Output("tRegPath: " + tRegPath);

				// Despite the method's name, this writes a named value on the app key, not a
				// separate subkey.
				RegistryKey lAppKey = lKey.CreateSubKey(tRegPath) ;
				lAppKey.SetValue(pvSubKeyName, pvValue);
				lAppKey.Close();
				logger.Output("Successfully added in subkey: " + pvSubKeyName + " with the value: " + pvValue);
			}
		}

		public static void RemoveThirdPartyEntry(InstalledApps pvAppName)
		{
			logger.Output("RemoveThirdPartyEntry");
			logger.Output("pvAppName: " + pvAppName.ToString());

			try
			{
				// Delete our 2 value keys
				Boolean lvDeleteUs = false;
				using (RegistryKey lKey = GetThirdPartyKey(true))
				{
					// Passing false means an app with no entry is not an error.
					lKey.DeleteSubKey(pvAppName.ToString(), false);

					logger.Output("Successfully deleted 2 value keys");

					// Check if our 3rdParty key is empty
					if (lKey.GetValueNames().Length == 0 && lKey.GetSubKeyNames().Length == 0)
					{
						lvDeleteUs = true;
					}
				}

				// Delete the RootThirdPartyKey if it is empty
				if (lvDeleteUs)
				{
					// The root key cannot delete itself, so its parent key is opened writable to
					// remove it.
					using (RegistryKey lKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
					{
						using (RegistryKey lObrefenKey = lKey.OpenSubKey(@"SOFTWARE\Obrefen", true))
							lObrefenKey.DeleteSubKey("3rdParty");
						logger.Output("Successfully deleted subkey 3rdParty");
					}
				}
			}
			catch (Exception ex)
			{
				logger.OutputError("[RemoveThirdPartyEntry]exception: " + ex.Message);
			}
		}

		public static Version GetThirdPartyVersion(InstalledApps pvInstalledApp)
		{
			logger.Output("GetThirdPartyVersion");
			logger.Output("pvInstalledApp: " + pvInstalledApp.ToString());
			Version tVersion = null;
			try
			{
				object tValue = GetThirdPartyRegKeyValue(pvInstalledApp, "Version");
				if (tValue == null)
				{
					logger.OutputError("Unable to retrieve version number from the registry");
					return tVersion;
				}

				// A stored "2.1.0" parses to Version 2.1.0; a string that cannot be parsed throws,
				// is logged, and null is returned.
				tVersion = new Version(tValue.ToString());
				logger.Output("tVersion: " + tVersion.ToString());
			}
			catch (Exception ex)
			{
				logger.OutputError("[GetThirdPartyVersion]exception: " + ex.Message);
			}
			return tVersion;
		}

		public static object GetThirdPartyRegKeyValue(InstalledApps pvInstalledApp, string pvValueKeyName)
		{
			logger.Output("GetThirdPartyRegKeyValue");
			logger.Output("GetThirdPartyRegKeyValue: " + pvInstalledApp.ToString());
			logger.Output("pvValueKeyName: " + pvValueKeyName);

			try
			{
				using (RegistryKey lKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
				{
					// If the app's key is absent, OpenSubKey yields null; the failing GetValue
					// call lands in the catch, and the method returns null.
					using (RegistryKey lAppKey = lKey.OpenSubKey(RootThirdPartyKey + "\\" + pvInstalledApp))
						return lAppKey.GetValue(pvValueKeyName);
								
				}
			}
			catch (Exception ex)
			{
				logger.OutputError("[GetThirdPartyRegKeyValue]exception: " + ex.Message);
			}

			return null;
		}


	}
}
