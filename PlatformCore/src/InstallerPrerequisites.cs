using System;
using Microsoft.Win32;
using Obrefen.Installer.Platform.InfoLogging;

namespace PlatformCore
{
	/// <summary>
	/// Summary description for InstallerPrerequisites.
	/// </summary>
	public class InstallerPrerequisites : LoggingClass
	{
		public static bool CheckGenericPrereqs()
		{
			logger.Output("[CheckGenericPrereqs]");

			//check to ensure the MSI was executed via setup.exe, exit if it fails
			if(!CheckBootstrapperProof())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// CheckBootstrapperProof()
		/// use: Check for the existance of the property 'BOOTSTRAPPER' to
		/// confirm that setup.exe was used to install this msi
		/// </summary>
		/// <returns>
		///	true	- if setup.exe executed this msi, or true if verification could not be completed
		/// false	- if setup.exe did not execute this msi
		/// </returns>
		public static bool CheckBootstrapperProof()
		{
			try
			{
				if(Session.GetSessionProperty("BOOTSTRAPPER") != "TRUE")
				{
					logger.OutputError("Installation must be run via Setup.exe, not the internal MSI.");
					// SILENT_INSTALL is compared case-insensitively; only "true" suppresses the
					// error dialog.
					if (Session.GetSessionProperty("SILENT_INSTALL").ToLower() != "true")
					{
						Dialogs.DialogError("SDE_OPERATION_FAILED_PLEASE");
					}
					return false;
				}
			}
			catch(Exception)
			{}
			return true;
		}
	}
}
