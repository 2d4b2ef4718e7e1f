/*
 * Decides whether to run the bundled installer or to start an already installed job submission
 * app, then stores an authentication token and creates a refresh task. Main reads the install
 * metadata first, looks up the installed app through the registry, and runs the installer only
 * when no installed app is found, or when this assembly's version is newer and the user is an
 * administrator. Exceptions thrown inside Main are shown in a message box. Unhandled exceptions
 * are written to the Application event log and end the process with exit code 1.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Obrefen.Cloud.CommonVPClient;
using Obrefen.Cloud.CommonVPClient.Capi;
using Obrefen.Cloud.CommonVPClient.Task;
using Obrefen.Cloud.CommonVPClient.XmlFile;

namespace Obrefen.Cloud.VPTrigger
{
	class Program
	{
		const string InstallerFile = "ObrefenMobilityServiceClient.exe";
		const string xmpcConfigFile = "xmpc.json";
		static void Main(string[] args)
		{
			try
			{
				AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

				string strParam = null;
				for (int i = 0; i < args.Length; i++)
				{
					// Each argument gets a trailing space, and one containing spaces is quoted so
					// it is passed on whole; with no arguments strParam stays null and no Arguments
					// are set.
					strParam += (args[i].Contains(" ") ? "\"" + args[i] + "\"" : args[i]) + " ";
				}
				// Metadata is read before any process starts. If there is no metadata file and no
				// xmpc.json, the exception aborts Main before the installer or the app can run.
				var metadata = GetMetadata();

				bool isInstallerRunFirst = true;

				string systrayAppPath = GetSystrayAppLocation(); //path : systray / work client installed directory;
				// The double negation means the version check happens only when the registry gives
				// a path and that file exists. Otherwise the installer is run.
				if (!(string.IsNullOrEmpty(systrayAppPath) || !File.Exists(systrayAppPath)))
				{
					Version systrayAppVersion = GetVersion(systrayAppPath);
					Version printerInstallerVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

					if (!(printerInstallerVersion.CompareTo(systrayAppVersion) > 0 && IsUserAdministrator()))
					{
						isInstallerRunFirst = false;
					}

				}

				if (!isInstallerRunFirst)
				{
					Process.Start(systrayAppPath);
				}
				else
				{
					try
					{
						string exePath = Path.Combine(PathUtils.GetMainExeDirectory(), InstallerFile);
						ProcessStartInfo start = new ProcessStartInfo(exePath);
						start.CreateNoWindow = true;
						if (strParam != null)
						{
							start.Arguments = strParam;
						}

						// Waiting for exit makes the installer finish before the settings file and
						// task are written below.
						using (Process exeProcess = Process.Start(start))
						{
							exeProcess.WaitForExit();
						}
					}
					catch
					{
						// in case exe is not found
					}
				}

				// Create settings file
				if (metadata != null)
				{
					// These steps run on both branches, but only when metadata was read. When the
					// xmpc.json path was taken, metadata is null and both are skipped.
					CreateSettingsFile(metadata);
					CreateTriggerRefreshTask(metadata);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Virtual Printer", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private static void CreateTriggerRefreshTask(DeviceInstallMetaData metadata)
		{
			var task = new PrinterInstallTaskCreator(PathUtils.GetMainExeDirectory(),LocalUser.GetTasksDirectoryPath(), metadata);
			task.Create();
		}

		private static string GetSystrayAppLocation()
		{
			string applocation = null;

			// Read registry
			string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Obrefen\{574537D1-BEA4-4A46-94CA-1EFB8BCBFA4F}";
			string value = "INSTALLDIR";
			// A missing key or value gives null, so GetSystrayAppLocation returns null and Main
			// falls back to the installer.
			var location = Registry.GetValue(key, value, null) as string;

			if (!string.IsNullOrEmpty(location))
			{
				applocation = Path.Combine(location, "JobSubmission", "JobSubmission.exe");
			}

			return applocation;
		}

		private static void CreateSettingsFile(DeviceInstallMetaData metadata)
		{
			VPUserSettings settings = new VPUserSettings() { AuthenticationToken = metadata.AuthenticationToken };
			LocalUser.SetUserSettings(settings);
		}

		private static DeviceInstallMetaData GetMetadata()
		{
			var file = new DeviceInstallMetaDataFile(PathUtils.GetMainExeDirectory());
			var metadata = file.Read();

			// After xmpc.json is copied, metadata is still returned as null. That is how Main
			// learns to skip the settings and task steps.
			if (metadata == null)
			{
				if (IsXmpcJsonPresent())
					CopyXmpcJsonFile();
				else
					throw new Exception("No DeviceData.json");
			}
			return metadata;
		}

		private static Version GetVersion(string filePath)
		{
			Version version = null;
			if (File.Exists(filePath))
			{
				FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(filePath);
				if(versionInfo != null )
					Version.TryParse(versionInfo.ProductVersion, out version);
			}

			return version;
		}

		private static void CopyXmpcJsonFile()
		{
			string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obrefen", "XMPC");
			if (!Directory.Exists(folderPath))
			{
				Directory.CreateDirectory(folderPath);
			}
			// The overwrite flag replaces an existing copy in the common application data folder
			// on every run.
			File.Copy(Path.Combine(PathUtils.GetMainExeDirectory(), xmpcConfigFile), Path.Combine(folderPath, xmpcConfigFile), true);
		}

		private static bool IsXmpcJsonPresent()
		{
			return File.Exists(Path.Combine(PathUtils.GetMainExeDirectory(), xmpcConfigFile));
		}
		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Exception ex = e.ExceptionObject as Exception;

			LogException(ex);

			// Exit code 1 ends the process right after logging, even when the exception is not
			// terminating.
			Environment.Exit(1);
		}

		private static void LogException(Exception ex)
		{
			if (ex != null)
			{
				try
				{
					StringBuilder sb = new StringBuilder();

					sb.AppendLine($"[AppDomain_UnhandledException] Fatal error occurred. Obrefen PrintSafe Software Client is shutting down...");
					sb.AppendLine($"Exception: {ex.Message}");
					sb.AppendLine("Stacktrace:");
					sb.AppendLine(ex.StackTrace);

					Exception inner = ex.InnerException;
					// Walks the whole InnerException chain, so each nested message and stack trace
					// is logged in order.
					while (inner != null)
					{
						sb.AppendLine("Inner Exception:");
						sb.AppendLine($"  {inner.Message}");
						sb.AppendLine($"  Stacktrace: {inner.StackTrace}");

						inner = inner.InnerException;
					}

					using (EventLog eventLog = new EventLog("Application"))
					{
						eventLog.Source = "Application";
						eventLog.WriteEntry(sb.ToString(), EventLogEntryType.Error);
					}
				}
				catch
				{
					// If writing to the event log fails, the exception goes to the console
					// instead, and nothing is thrown further.
					Console.WriteLine(ex);
				}
			}
		}

		static bool IsUserAdministrator()
		{
			bool isAdmin = false;
			try
			{
				//first check Local Administrator
				using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
				{
					WindowsPrincipal principal = new WindowsPrincipal(identity);
					isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
				}

				//check Else
				if (isAdmin == false)
				{
					// Group lookup is used only when the local role check fails. Any exception
					// here, such as a failed directory query, makes the result false and is
					// logged.
					UserPrincipal user = UserPrincipal.Current;
					//returns the authorization group of a user, which contains all the authorization groups to which the user belongs.
					PrincipalSearchResult<Principal> groups = user.GetAuthorizationGroups();

					// check if the user is part of the administrators group 
					foreach (Principal item in groups)
					{
						// A group counts if it matches any of the four administrator SIDs. The
						// loop stops at the first match.
						isAdmin = item.Sid.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid) ||
									 item.Sid.IsWellKnown(WellKnownSidType.AccountDomainAdminsSid) ||
									 item.Sid.IsWellKnown(WellKnownSidType.AccountAdministratorSid) ||
									 item.Sid.IsWellKnown(WellKnownSidType.AccountEnterpriseAdminsSid);

						if (isAdmin == true) break;
					}
				}

			}
			catch (Exception ex)
			{
				isAdmin = false;
				LogException(ex);
			}
			return isAdmin;

		}

	}
}
