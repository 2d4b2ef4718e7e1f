using System;
using System.Collections;
using Obrefen.Installer.Platform.Core;
using Obrefen.Installer.Platform.InfoLogging;

namespace PlatformCore
{
	/// <summary>
	/// Reads setup properties back from data saved in the product registry while an uninstall is
	/// running.
	/// </summary>
	public class UninstallSessionProperties : LoggingClass
	{
		/// <summary>
		/// Loaded from the registry on first use and cached for the rest of the process. Later
		/// registry changes are not seen.
		/// </summary>
		private static ArrayList UninstallProps;
		
		/// <summary>
		/// Get a Session property while running in Uninstall. Reads the properties saved in the product registry instead of the session object, which is probably not configured
		/// </summary>
		/// <param name="PropName">The property string name, all caps please</param>
		/// <returns>The property value or empty string if not found</returns>
		public static string GetPropertyValue(string PropName)
		{
			logger.Output("PropName: " + PropName, null, 3);

			string tValue = String.Empty;
			try
			{

				// If loading throws, the cache stays null, so the next call tries again.
				if(UninstallProps == null)
				{
					logger.Output("UninstallProps == null, initialize from registry", null, 3);
					UninstallProps = DeferredSession.DeSerializeArrayList(Product.ReadValueFromProductRegistry("ExecuteProps",false));
					logger.Output(string.Format("Loaded {0} properties ",UninstallProps.Count.ToString()), null, 3);
				}
				else
				{					
					logger.Output("UninstallProps was initialized", null, 3);

				}
				IEnumerator tEnum = UninstallProps.GetEnumerator();

				while(tEnum.MoveNext())
				{
					DeferredSessionProperty tProperty = (DeferredSessionProperty)tEnum.Current;

					// Names are compared without regard to case, and the first match wins. A null
					// PropName throws; the error is logged and an empty string is returned.
					if(tProperty.PropertyName.ToLower() == PropName.ToLower())
					{																
						logger.Output("Found Property: " + tProperty.PropertyName, null, 3);

						tValue = tProperty.PropertyValue;
						break;
					}
				}
			}
			catch(Exception e)
			{
				logger.OutputError("[GetPropertyValue]exception: " + e.Message, null, 3);
			}
			logger.Output("Return a property value of: " + tValue, null, 3);

			return tValue;
		}


	}
}
