using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Obrefen.Installer.Platform.Core;
using Obrefen.Installer.Platform.Core.IO;
using Obrefen.Installer.Platform.InfoLogging;


namespace PlatformCore
{
	public class Utilities : LoggingClass
	{

		/// <summary>
		/// Returns the last resource whose name ends with PVAssembly, ignoring case, or null if
		/// none matches. A short name can therefore match a longer resource name that ends with it.
		/// </summary>
		public static Stream FindResourceStream(string PVAssembly, Assembly LocalObj)
		{
			logger.Output("PVAssembly=" + PVAssembly, null, 3);
			logger.Output("LocalObj.ToString()=" + LocalObj.GetName().FullName, null, 3);
			Stream tFileStream = null;
			string[] names = LocalObj.GetManifestResourceNames();
			for (int i = 0; i < names.Length; i++)
			{
				logger.Output("names[" + i + "]=" + names[i], null, 3);
				if (names[i].ToLower().EndsWith(PVAssembly.ToLower()))
				{
					tFileStream = LocalObj.GetManifestResourceStream(names[i]);
				}
			}
			return tFileStream;
		}

		/// <summary>
		/// Writes the embedded resource next to the loading assembly, overwriting any file of that
		/// name. A failed write, for example when no resource matched, is logged and thrown.
		/// </summary>
		public static string ExtractAssembly(string PVAssembly, Assembly LocalObj)
		{
			logger.Output("PVAssembly: " + PVAssembly, null, 3);
			logger.Output("LocalObj.ToString(): " + LocalObj.GetName().FullName, null, 3);

			string tFilePath = Path.GetDirectoryName(LocalObj.Location) + "\\" + PVAssembly;
			logger.Output("tFilePath: " + tFilePath, null, 3);

			string tNS = LocalObj.GetType().Namespace;
			logger.Output("tNS: " + tNS, null, 3);

			Stream rStream = FindResourceStream(PVAssembly, LocalObj);
			
			logger.Output("Stream Out Assembly to >" + tFilePath, null, 3);
			try
			{
				using (rStream)
				using (FileStream wStream = new FileStream(tFilePath, FileMode.Create))
				{
					byte[] data = new byte[rStream.Length];
					// A single Read call is assumed to fill the whole buffer. Resources larger than
					// int range cannot be handled.
					rStream.Read(data, 0, (int)rStream.Length);
				
					wStream.Write(data, 0, (int)rStream.Length);
					wStream.Flush();
					wStream.Close();
				}
			}
			catch (Exception ex)
			{
				logger.OutputError("[ExtractAssembly]exception: " + ex.Message, null, 3);
				throw;
			}
			return tFilePath;
		}

		#region Make File Wrteable

        /// <summary>
        /// Checks to see if a file is read only and makes it writeable if it is in fact read only
        /// </summary>
        /// <param name="file">the file location and name</param>
        /// <returns>true if the read only attribute was cleared, otherwise false</returns>
        [Obsolete("Please use same function in class: Obrefen.Installer.Platform.Core.Helpers ")]
		public static bool MakeReadOnlyWriteable(string file)
		{
			logger.Output("[MakeReadOnlyWriteable]", null, 3);
			logger.Output("file=" + file, null, 3);
			try
			{
				FileInfo fileInfo = new FileInfo(file);                
				// Any attribute set that includes ReadOnly is replaced by Normal, so hidden,
				// system and other attributes are cleared along with it.
				if(fileInfo.Attributes.ToString().IndexOf("ReadOnly") >= 0)
				{
					fileInfo.Attributes = FileAttributes.Normal;
					return true;
				}
				return false;                
			}
			catch (Exception e)
			{
				logger.OutputWarning("MakeReadOnlyWriteable[Exception]:" + e.Message, null, 3);
				return false;
			}

		}
		#endregion

		/// <summary>
		/// Appends ".ipf" unless it is already there, in any case, and roots the name in
		/// TEMPGUIDDIR. Example: "abc" becomes TEMPGUIDDIR\abc.ipf.
		/// </summary>
		public static string KeyParamFile(string key)
		{
			logger.Output("KeyParamFile", null, 3);
			logger.Output("key: " + key, null, 3);

			//append .ipf if not appended
			if(!key.EndsWith(".ipf", StringComparison.InvariantCultureIgnoreCase))
			{
				key += ".ipf";
			}

			string filename = System.IO.Path.Combine(Session.GetSessionProperty("TEMPGUIDDIR"), key);
			logger.Output("filename: " + filename, null, 3);
			return filename;
		}
	}
}
