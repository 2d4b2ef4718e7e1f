/*
 * Checks whether IIS management components are installed by comparing registry values under the
 * IIS components key against "1". Each feature class picks the feature names for the error dialog
 * in its constructor, based on OS version. Each check method adds its display name to features,
 * pass or fail, and clears AllPreRequisitesMet when its value is missing. DetectRequiredComponents
 * runs the IIS 6 compatibility group, then the web management tools group, and shows a dialog for
 * each group that failed.
 */
using System;
using Microsoft.Win32;
using Obrefen.Installer.Platform.InfoLogging;
using PlatformCore;
using System.Management;
using System.Linq;
using System.Security.Principal;

namespace PlatformCore
{
	/// <summary>
	/// Reads the registry values by which IIS marks its installed components.
	/// </summary>
	public class IISComponents : LoggingClass
	{
		public static bool DetectRegistrySetting(string keyPath, string keyName, string expectedValue)
		{
			logger.Output("[DetectRegistrySetting]");
			logger.Output("keyPath=" + keyPath);
			logger.Output("keyName=" + keyName);
			logger.Output("expectedValue=" + expectedValue);

			// A missing key, a missing value or a different value all give false; exceptions are
			// logged as warnings and also give false, so callers cannot tell an error from an
			// absent component.
			bool retVal = false;

			try
			{
                RegistryKey rKey = WrapRegistry.OpenKey(RegistryHive.LocalMachine, keyPath, !MachineInfo.Is64Bit(), false);
				if (rKey == null)
				{
					logger.Output("Registry key does not exist: " + keyName);
				}
				else
				{
					object readValue = rKey.GetValue(keyName);
					if (readValue != null)
					{
						// This is an exact, case-sensitive string match on the value's text form:
						// a DWORD value of 1 comes back as an int whose ToString is "1", which
						// matches an expectedValue of "1".
						if (readValue.ToString() == expectedValue)
						{
							logger.Output("key/expected value Found");
							retVal = true;
						}
						else
						{
							logger.Output("key found, non expected value: " + readValue.ToString());
						}
					}
					else
					{
						logger.Output("key not found: " + keyName);
					}
					rKey.Close();
				}
			}
			catch(Exception ex)
			{
				logger.OutputWarning("DetectRegistrySetting[exception]: " + ex.Message);
			}

			logger.Output("[DetectRegistrySetting]success");
			return retVal;
		}
	}

	public class IIS6ManagementCompatibility : WindowsFeatures
	{
		public IIS6ManagementCompatibility()
		{
			// When the OS version is 6.1 or later, both the feature and the sub-feature are named
			// "Management Tools"; on older versions, IIS is the feature and "Web Management Tools"
			// is the sub-feature.
			WINDOWS_FEATURE = (osIsR2? "Management Tools":"Internet Information Services");
			SUB_FEATURE = (osIsR2? "Management Tools" : "Web Management Tools");
			SUB_COMPONENT_SELECTION = "IIS 6 Management Compatibility";

			logger.Output("[IIS6ManagementCompatibility]ctor");
			logger.Output("WINDOWS_FEATURE=" + WINDOWS_FEATURE);
			logger.Output("SUB_FEATURE=" + SUB_FEATURE);
			logger.Output("SUB_COMPONENT_SELECTION=" + SUB_COMPONENT_SELECTION);
		}
		public bool IIS6ManagementConsole()
		{
			features.Add("IIS 6 Management Console");
			bool enabled = IISComponents.DetectRegistrySetting(
				@"SOFTWARE\Microsoft\InetStp\Components", "LegacySnapin", "1");
			// Nothing sets the flag back to true, so one failed check marks the whole group as
			// failed even if later checks pass.
			if(!enabled) AllPreRequisitesMet = false;
			return enabled;
		}

		public bool IIS6ScriptTools()
		{
			//IIS_ScriptingTools
			features.Add("IIS 6 Scripting Tools");
			bool enabled = IISComponents.DetectRegistrySetting(
				@"SOFTWARE\Microsoft\InetStp\Components", "LegacyScripts", "1");
			if(!enabled) AllPreRequisitesMet = false;
			return enabled;
		}

		public bool IIS6WMICompat()
		{
			features.Add("IIS 6 WMI Compatibility");
			bool enabled = IISComponents.DetectRegistrySetting(
				@"SOFTWARE\Microsoft\InetStp\Components", "WMICompatibility", "1");
			if(!enabled) AllPreRequisitesMet = false;
			return enabled;
		}

		public bool IISMetaIIS6Compat()
		{
			//IIS Metabase and IIS 6 configuration compatibility  (Vista)
			string DisplayName = (osIsR2? "IIS 6 Metabase Compatibility":
				"IIS Metabase and IIS 6 configuration compatibility");
			// Only the displayed name depends on OS version; the same ADSICompatibility value is
			// checked either way.
			features.Add(DisplayName);
			bool enabled = IISComponents.DetectRegistrySetting(
				@"SOFTWARE\Microsoft\InetStp\Components", "ADSICompatibility", "1");
			if(!enabled) AllPreRequisitesMet = false;
			return enabled;
		}
	}

	public class WebManagementTools : WindowsFeatures
	{
		public WebManagementTools()
		{
			WINDOWS_FEATURE = (osIsR2? "Management Tools":"Internet Information Services");
			// On 6.1 or later SUB_FEATURE stays empty, and this class never sets
			// SUB_COMPONENT_SELECTION, so both are passed to the dialog as empty strings.
			if(!osIsR2) SUB_FEATURE = "Web Management Tools";
			logger.Output("[WebManagementTools]ctor");
			logger.Output("WINDOWS_FEATURE=" + WINDOWS_FEATURE);
			logger.Output("SUB_FEATURE=" + SUB_FEATURE);
			logger.Output("SUB_COMPONENT_SELECTION=" + SUB_COMPONENT_SELECTION);
		}
		public bool ConsoleInstalled()
		{
			features.Add("IIS Management Console");
			bool enabled = IISComponents.DetectRegistrySetting(
				@"SOFTWARE\Microsoft\InetStp\Components", "ManagementConsole", "1");
			if(!enabled) AllPreRequisitesMet = false;
			return enabled;
		}

		public bool ScriptsToolsEnabled()
		{
			features.Add("IIS Management Scripts and Tools");
			bool enabled = IISComponents.DetectRegistrySetting(
				@"SOFTWARE\Microsoft\InetStp\Components", "ManagementScriptingTools", "1");
			if(!enabled) AllPreRequisitesMet = false;
			return enabled;
		}

		public bool ManagementServiceEnabled()
		{
			string DisplayName = (osIsR2? "Management Service" : "IIS Management Service");
			features.Add(DisplayName);
			bool enabled = IISComponents.DetectRegistrySetting(
				@"SOFTWARE\Microsoft\InetStp\Components", "AdminService", "1");
			if(!enabled) AllPreRequisitesMet = false;
			return enabled;
		}
	}
	public class IISHostableWebCore : WindowsFeatures
	{
		public IISHostableWebCore()
		{
			WINDOWS_FEATURE = "Web Server (IIS)";
			logger.Output("[IISHostableWebCore]ctor");
			logger.Output("WINDOWS_FEATURE=" + WINDOWS_FEATURE);
		}
		/// <summary>
		/// This checks the HostableWebCore value, not a management console, despite the method
		/// name.
		/// </summary>
		public bool ConsoleInstalled()
		{
			features.Add("IIS Hostable Web Core");
			bool enabled = IISComponents.DetectRegistrySetting(
				@"SOFTWARE\Microsoft\InetStp\Components", "HostableWebCore", "1");
			if(!enabled) AllPreRequisitesMet = false;
			return enabled;
		}
	}

	public abstract class WindowsFeatures : LoggingClass
	{
		/// <summary>
		/// Holds display names in the order the checks ran; DisplayPrereqError casts it to a string
		/// array, so only strings may be added.
		/// </summary>
		public System.Collections.ArrayList features;
		public bool AllPreRequisitesMet = true;
		public string WINDOWS_FEATURE = "";
		public string SUB_FEATURE = "";
		public string SUB_COMPONENT_SELECTION = "";
		public string delim = "|";
		public int space = 2;

		public bool x64RegEntry = true;
        /// <summary>
        /// Compares the OS major.minor version, e.g. "6.1", as a number; the base field initializer
        /// runs before derived constructor bodies, so the value is set when they pick names.
        /// </summary>
        public bool osIsR2 = PlatformCore.Helpers.VersionToLong(Environment.OSVersion.Version.ToString(2))>= PlatformCore.Helpers.VersionToLong("6.1");

		public WindowsFeatures()
		{
			features = new System.Collections.ArrayList();
		}
		///<summary>
		/// Display prequisite error
		///</summary>
		public void DisplayPrereqError()
		{
			// The dialog lists every checked feature, not just the failing ones.
			if(!AllPreRequisitesMet)
			{
				Dialogs.DialogPreRequisiteError(WINDOWS_FEATURE, SUB_FEATURE, SUB_COMPONENT_SELECTION,
					delim, space, (string[])features.ToArray(typeof(string)));
			}
		}
	}

	public class IISPrerequisites : LoggingClass
	{
		public static bool DetectRequiredComponents()
		{
			logger.Output("[ComponentDetection]DetectRequiredComponents");

			try
			{
				IIS6ManagementCompatibility iis6ManagementCompat = new IIS6ManagementCompatibility();
				iis6ManagementCompat.IIS6ManagementConsole();
				iis6ManagementCompat.IIS6ScriptTools();
				iis6ManagementCompat.IIS6WMICompat();
				iis6ManagementCompat.IISMetaIIS6Compat();
				// Each group shows its own dialog right after its checks, so a user may see two
				// dialogs.
				iis6ManagementCompat.DisplayPrereqError();

				WebManagementTools webManagementTools = new WebManagementTools();
				webManagementTools.ConsoleInstalled();
				webManagementTools.ManagementServiceEnabled();
				webManagementTools.ScriptsToolsEnabled();
				webManagementTools.DisplayPrereqError();

				logger.Output("[DetectRequiredComponents]success");
				// True only when both groups passed; any exception, including one from a dialog,
				// is logged and gives false.
				return (iis6ManagementCompat.AllPreRequisitesMet && webManagementTools.AllPreRequisitesMet);
			}
			catch(Exception ex)
			{
				logger.OutputWarning("[DetectRequiredComponents]exception: " + ex.Message);
			}

			return false;
		}
	}
}
