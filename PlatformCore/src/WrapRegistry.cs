using System;
using System.IO;
using Microsoft.Win32;

namespace PlatformCore
{
	public class WrapRegistry : Obrefen.Installer.Platform.InfoLogging.LoggingClass
	{
		/// <summary>
		/// Read the Value Key.
		/// </summary>
		/// <param name="pvRegPath">The path of the registry where the entries are read.</param>
		/// <param name="pvValueName">Key name whose value needs to be read at the indicated Path.</param>
		/// <param name="pvReg86">Flag indicating whether the registry path is 32bit or 64 bit.</param>
		/// <param name="pvDeleteKey">Flag indicating wehter the value key needs to be deleted.</param>
		/// <returns>The value of the key requested based on the Key name provided.</returns>
		public static object ReadValueKey(RegistryHive regHive, string pvRegPath, string pvValueName, bool pvReg86, bool pvDeleteKey)
		{
			logger.Output("[ReadValueKey]");
			logger.Output("regHive: " + regHive.ToString());
			logger.Output("pvRegPath: " + pvRegPath);
			logger.Output("pvValueName: " + pvValueName);
			logger.Output("pvReg86: " + pvReg86);
			object lvRegValue = null;
			try
			{
				// OpenSubKey gives null for a missing path, so GetValue then throws; the catch
				// below logs it and the method returns null, the same result as a missing value.
				using (RegistryKey lvRegKey = OpenKey(regHive, pvRegPath, pvReg86, false))
				{
					lvRegValue = lvRegKey.GetValue(pvValueName);
					if (lvRegValue != null)
						logger.Output("tmpRegValue: " + lvRegValue.ToString());
				}
				// The value is removed only after a successful read, so a failed read never
				// deletes anything.
				logger.Output("[ReadRegKey]success-1");
				//Need to delete the key
				if (pvDeleteKey)
					DeleteValueKey(regHive, pvRegPath, pvValueName, pvReg86);
			}
			catch (Exception ex)
			{

				logger.Output("[ReadRegKey]exception: " + ex.Message);

			}

			return lvRegValue;
		}

		/// <summary>
		/// Write the Value Key for a given value.
		/// </summary>
		/// <param name="pvRegPath">The path of the registry where the entries are written.</param>
		/// <param name="pvValueKeyName">Key name whose value needs to be written at the indicated Path.</param>
		/// <param name="pvKeyValue">The value that needs to be associated with the key.</param>
		/// <param name="pvReg86">Flag indicating whether the registry path is 32bit or 64 bit.</param>
		public static void WriteValueKey(RegistryHive regHive, string pvRegPath, string pvValueKeyName, string pvKeyValue, bool pvReg86)
		{
			logger.Output("[WriteValueKey]");
			logger.Output("regHive: " + regHive);
			logger.Output("pvRegPath: " + pvRegPath);
			logger.Output("pvValueKeyName: " + pvValueKeyName);
			logger.Output("pvKeyValue: " + pvKeyValue);
			logger.Output("pvReg86: " + pvReg86);
			// When pvReg86 is true the 32-bit view is used, which on 64-bit Windows maps to the
			// redirected WOW6432Node tree; every method here must get the same flag to see the
			// same key.
			using (RegistryKey hklm = RegistryKey.OpenBaseKey(regHive, pvReg86 ? RegistryView.Registry32 : RegistryView.Registry64))
			{
				// CreateSubKey opens the key if it exists or creates the whole path if not, so
				// writing never fails for a missing parent.
				RegistryKey rk = hklm.CreateSubKey(pvRegPath);
				// A string argument is stored as a REG_SZ value, replacing any value of the same
				// name.
				rk.SetValue(pvValueKeyName, pvKeyValue);
				rk.Close();
				hklm.Flush();
			}
			// Unlike the other operations there is no catch here, so registry errors reach the
			// caller.
			logger.Output("[WriteValueKey]-Success");
		}

		/// <summary>
		/// Delete the Value Key.
		/// </summary>
		/// <param name="pvRegPath">The path of the registry where the entires are deleted.</param>
		/// <param name="pvKeyName">The Key name for which the value needs to be deleted.</param>
		/// <param name="pvReg86">Flag indicating whether the registry path is 32bit or 64 bit.</param>
		public static void DeleteValueKey(RegistryHive regHive, string pvRegPath, string pvKeyName, bool pvReg86)
		{
			logger.Output("[DeleteValueKey]");
			logger.Output("regHive: " + regHive.ToString());
			logger.Output("pvRegPath: " + pvRegPath);
			logger.Output("pvKeyName: " + pvKeyName);
			logger.Output("pvReg86: " + pvReg86);
			try
			{
				using (RegistryKey hklm = RegistryKey.OpenBaseKey(regHive, pvReg86 ? RegistryView.Registry32 : RegistryView.Registry64))
				{
					RegistryKey rk = hklm.OpenSubKey(pvRegPath, true);


					// Passing false means a value that is already gone does not throw.
					rk.DeleteValue(pvKeyName, false);

					int valueCount = rk.GetValueNames().Length;
					int subKeyCount = rk.GetSubKeyNames().Length;
					rk.Close();

					// The key is removed only when it is left with no values and no subkeys, so
					// shared keys survive.
					if ((valueCount == 0) && (subKeyCount == 0))
					{
						hklm.DeleteSubKey(pvRegPath);
					}
					
					hklm.Flush();
				}
			}
			catch { }
		}

		public static void DeleteKey(RegistryHive regHive, string pvRegPath, bool pvReg86)
		{
			logger.Output("[DeleteKey]");
			logger.Output("regHive: " + regHive.ToString());
			logger.Output("pvRegPath: " + pvRegPath);
			logger.Output("pvReg86: " + pvReg86);
			try
			{
				using (RegistryKey hklm = RegistryKey.OpenBaseKey(regHive, pvReg86 ? RegistryView.Registry32 : RegistryView.Registry64))
				{
					//lets see if the key has any values, if yes do not delete the sub key.
					if (!ContainsValueKey(regHive, pvRegPath, pvReg86))
					{
						logger.Output("No Value Keys, delete the Sub Key.");
						// Subkeys without values go with it.
						hklm.DeleteSubKeyTree(pvRegPath);
					}
					else
					{
						logger.Output("Value Keys are present, do not delete the Sub Key.");
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Check if the registry path contains the value.
		/// </summary>
		/// <param name="pvRegPath">The path of the registry that is checked for values.</param>
		/// <param name="pvReg86">Flag indicating whether the registry path is 32bit or 64 bit.</param>
		public static bool ContainsValueKey(RegistryHive regHive, string pvRegPath, bool pvReg86, bool checkSubkeys = true)
		{
			try
			{
				using (RegistryKey hklm = RegistryKey.OpenBaseKey(regHive, pvReg86 ? RegistryView.Registry32 : RegistryView.Registry64), rk = hklm.OpenSubKey(pvRegPath, false))
				{
					int valueCount = rk.GetValueNames().Length;
					int subKeyCount = rk.GetSubKeyNames().Length;

					if (valueCount > 0)
						return true;

					// A key with no values and no subkeys counts as empty.
					if (subKeyCount == 0)
						return false;

					// With checkSubkeys false, subkeys alone do not count as content.
					if ((subKeyCount > 0) && (!checkSubkeys))
						return false;

					bool found = false;
					// Depth-first search that stops at the first descendant holding a value.
					for(int i =0;i<subKeyCount;i++)
					{
						found = ContainsValueKey(regHive, pvRegPath + "\\" + rk.GetSubKeyNames()[i], pvReg86, checkSubkeys);
						if (found)
							break;
					}

					return found;
				}
			}
			catch (Exception ex)
			{
				logger.Output("[ContainsValueKey]: " + ex.Message);
				// A missing or unreadable key is reported as holding no values.
				return false;
			}
		}


		/// <summary>
		/// Open a given registry key.
		/// </summary>
		/// <param name="pvRegPath">The Path to be used for reading the registry subpath.</param>
		/// <param name="pvReg86">Flag indicating whether the registry path is 32bit or 64 bit.</param>
		public static Microsoft.Win32.RegistryKey OpenKey(RegistryHive regHive, string pvRegPath , bool pvReg86, bool pvWriteable)
		{
			logger.Output("[OpenKeyReadOnly]");
			logger.Output("regHive: " + regHive.ToString());
			logger.Output("pvRegPath: " + pvRegPath);
			logger.Output("pvReg86: " + pvReg86);
			logger.Output("pvWriteable: " + pvWriteable);
			// Returns null when the path does not exist; the caller owns and disposes the returned
			// key.
			return RegistryKey.OpenBaseKey(regHive, pvReg86 ? RegistryView.Registry32 : RegistryView.Registry64).OpenSubKey(pvRegPath, pvWriteable);
		}

		public static RegistryKey OpenCreateSKey(RegistryHive regHive, string pvRegPath,  bool reg86)
		{
			logger.Output("[OpenCreateSKey]");
			logger.Output("pvRegPath: " + pvRegPath);
			logger.Output("regHive: " + regHive.ToString());
			logger.Output("reg86: " + reg86);

			// Creates any missing part of the path and returns a writable key the caller must
			// dispose.
			return RegistryKey.OpenBaseKey(regHive, reg86 ? RegistryView.Registry32 : RegistryView.Registry64).CreateSubKey(pvRegPath);
		}

	}
}
