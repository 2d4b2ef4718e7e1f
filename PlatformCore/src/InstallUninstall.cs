using System;
using Microsoft.Win32;
using Obrefen.Installer.Platform.InfoLogging;
using System.Security.Cryptography.X509Certificates;

namespace PlatformCore
{
	/// <summary>
	/// InstallUninstall: finds the installed msi registry entries based on
	/// product and upgrade codes
	/// </summary>
	public class InstallUninstall : LoggingClass
	{
		public static string GetDisplayVersionUsingProductCode(string pvProductCode, bool pvReg64)
		{
			string DisplayVersion = string.Empty;
			try
			{
				RegistryKey cosKey = GetUninstallRegKeyFromProductCode( pvProductCode, pvReg64);
				// A missing key gives a null reference here, which is caught and leaves an empty
				// string.
				DisplayVersion = Convert.ToString(cosKey.GetValue("DisplayVersion", string.Empty));
				cosKey.Close();
			}
			catch(Exception) {}
			return DisplayVersion;
		}
		public static RegistryKey GetUninstallRegKeyFromProductCode( string pvProductCode, bool pv64Registry)
		{
			try
			{
				RegistryKey uninstreg = (pv64Registry ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64) :
														RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32));

				return uninstreg.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + pvProductCode, false);
			}
			catch(Exception) {}
			return null;
		}

		/// <summary>
		/// GetDisplayVersionFromUninstallKey: gets DisplayVersion from the uninstall regkey based off the
		/// msi upgrade code
		/// </summary>
		/// <param name="pvUpgradeCode">msi upgrade code</param>
		/// <param name="pvReg64">true to query 64-bit, false otherwise</param>
		/// <returns>DisplyVersion string, or empty string if not found</returns>
		public static string GetDisplayVersionFromUninstallKey(string pvUpgradeCode ,bool pvReg64)
		{
			string DisplayVersion = string.Empty;
			logger.Output("pvUpgradeCode: " + pvUpgradeCode);
			logger.Output("pvReg64: " + pvReg64);
			try
			{
				RegistryKey cosKey = GetUninstallRegKey( pvUpgradeCode , pvReg64 );
				DisplayVersion = Convert.ToString(cosKey.GetValue("DisplayVersion", String.Empty));
				cosKey.Close();
			}
			catch(Exception) {}
			return DisplayVersion;
		}
		/// <summary>
		/// GetUninstallRegKey: gets the RegistryKey based on the msi upgradecode
		/// </summary>
		/// <param name="pvUpgradeCode">msi Upgrade Code</param>
		/// <param name="pv64Registry">true to check 64-bit.false otherwise</param>
		/// <returns>RegistryKey(uninstall) or null</returns>
		public static RegistryKey GetUninstallRegKey(string pvUpgradeCode, bool pv64Registry)
		{
			try
			{
				RegistryKey uninstreg = (pv64Registry ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64) :
																	  RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32));
				// An empty GUID opens the Uninstall root itself rather than returning null.
				string tRegGuid = GetUninstallGuid(pvUpgradeCode, pv64Registry);

				return uninstreg.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + tRegGuid , false);
			}
			catch(Exception) {}
			return null;
		}

		public static string GetUninstallGuid(string pvUpgradeCode, bool pv64Bit)
		{
			logger.Output("[GetUninstallGuid]");
			logger.Output("pvUpgradeCode: " + pvUpgradeCode);
			logger.Output("pv64Bit: " + pv64Bit);

			string retString = string.Empty;
			RegistryKey upgradeCodeReg = GetInstalledRegKey(pvUpgradeCode, pv64Bit, false);
			if (upgradeCodeReg == null)
			{
				return retString;
			}
			// An UpgradeCodes key with no values means no related product is registered.
			if (upgradeCodeReg.ValueCount == 0)
			{
				upgradeCodeReg.Close();
				return retString;
			}
			else
			{
				//first upgradecode regset element is the product code reg key name
				retString = Helpers.UnStripGUID(Helpers.GUIDtoGUID(upgradeCodeReg.GetValueNames()[0]));
				upgradeCodeReg.Close();
			}
			return retString;
		}

		public static RegistryKey GetInstalledRegKey(string pvUpgradeCode, bool pvReg64, bool pvWriteable)
		{
			logger.Output("pvUpgradeCode: " + pvUpgradeCode);
			logger.Output("pvReg64: " + pvReg64);
			logger.Output("pvWriteable: " + pvWriteable);

			try
			{
				// The installer stores upgrade codes in a converted GUID form, so the code is
				// converted before it is used as the key name.
				string regGuid = Helpers.GUIDtoGUID(pvUpgradeCode);

				string installedReg = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\";
				installedReg = installedReg + @"UpgradeCodes\" + regGuid;

				RegistryKey localmachineReg = pvReg64 ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64) :
					RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
						
				return localmachineReg.OpenSubKey(installedReg, pvWriteable);
			}
			catch(Exception ex)
			{
				logger.OutputError("[GetInstalledRegKey]exception: " + ex.Message);
			}
			return null;
		}
	}
}
