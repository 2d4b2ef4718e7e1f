using System;
using Microsoft.Win32;
using Obrefen.Installer.Platform.InfoLogging;

namespace PlatformCore
{
	public class UninstallForUpgrade : LoggingClass
	{
		/// <summary>
		/// A function to determine if this uninstall is occuring because of an upgrade or not.
		/// </summary>
		[Obsolete("Use Obrefen.Installer.Platform.Core.Uninstall.ForUpgrade() going forward")]
		public static bool UninstallingForUpgrade(bool pvReg86)
		{
			logger.Output("UninstallingForUpgrade", null, 3);		
			
			try
			{
				// Don't rely on passed in property - instead, attempt to read from current reg setting - if it's there, this IS an upgrade
				RegistryKey tKey = WrapRegistry.OpenKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Obrefen", pvReg86, false);

				if(tKey != null)
				{

					if(tKey.GetValue("uninstall_for_upgrade", null) != null)
					{
						logger.Output("This uninstallation should be occuring because of an upgrade", null, 3);
						tKey.Close();
						return true;
					}
					tKey.Close();
				}
			}
			catch(Exception e)
			{
				logger.OutputError("[UninstallingForUpgrade]exception: " + e.Message, null, 3);
			}

			return false;
		}

		public UninstallForUpgrade()
		{			
		}
		
	}
}
