/*
 * Sets the 32-bit application flag on one IIS application pool through its metabase path; failures
 * are logged as a warning and rethrown, so the caller decides how to go on.
 */
using System;
using System.DirectoryServices;
using System.Security.Principal;
using Obrefen.Installer.Platform.InfoLogging;


namespace PlatformCore
{
	/// <summary>
	/// Settings of IIS 7 application pools, written through the IIS metabase.
	/// </summary>
	public class IIS7 : LoggingClass
	{
		public static void Set32bitAppsOnAppPool(string appPoolName, bool enabled)
		{
			logger.Output("[Enable32bitAppsOnAppPool]");
			logger.Output("appPoolName: " + appPoolName);
			logger.Output("enabled: " + enabled);

			try
			{
				using (DirectoryEntry obj = new DirectoryEntry("IIS://localhost/W3SVC/AppPools/" + appPoolName))
				{
					obj.Properties["Enable32BitAppOnWin64"].Value = enabled;
					// Without this commit the assigned value stays in the entry's local property
					// cache and is never written.
					obj.CommitChanges();
				}
			}
			catch(Exception ex)
			{
				logger.OutputWarning("Enable32bitAppsOnAppPool[exception]: " + ex.Message);
				throw;
			}

			logger.Output("[Enable32bitAppsOnAppPool]success");
		}
	}
}
