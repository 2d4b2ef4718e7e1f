using System;
using System.Resources;
using System.Text.RegularExpressions;

using Obrefen.Installer.Platform.InfoLogging;

namespace PlatformCore
{

    /// <summary>
    /// Like I18NTranslation but with the language passed on each call, so a new ResourceManager is
    /// built every time and the session culture is not used.
    /// </summary>
    public class I18NAtomicTranslation : LoggingClass
	{

		/// <summary>
		/// GetStringFromEnum: returns the string from the appropriate resource file (caller is responsible
		/// to match lanCode to string in resource file
		/// </summary>
		/// <param name="pvEnum">enum of string</param>
		/// <returns>string from resource file based on installer lang code</returns>
		public static string GetStringFromEnum(string pvEnum, string lanCode)
		{
			string returnString = string.Empty;

			//11/17/2006, return translation for given enum
			try
			{
				//convert lancode into 'RunTime' lancode
				string lang = Cultures.CultureCodeToCultureString(lanCode);
                String baseName = "PlatformCore.StringResources.InstallerLibrary" + lang;
		        //only look for the string at the current installer language
				ResourceManager resources = new ResourceManager(baseName, typeof(I18NTranslation).Assembly);
				returnString = resources.GetString(pvEnum.Trim());
				if (!string.IsNullOrEmpty(returnString))
				{
					return returnString;
				}
			}
			catch (Exception exc)
			{
				logger.OutputError("[I18NAtomicTranslation]Exception" + exc.Message);
				return "{Ter}" + pvEnum;
			}

			//fall back to the enum itself if no string found
			return pvEnum;
		}

		/// <summary>
		/// StrFromEnumWithProperty: replaces properties in a I18N string with the passed value or session value
		/// </summary>
		/// <param name="pvEnum">enum to find string for replacements</param>
		/// <param name="UseSession">true to extract prop value from session, false replace using PropValue</param>
		/// <param name="propName">session property</param>
		/// <param name="PropValue">value of session or passed in value to use in string</param>
		/// <returns>I18N'd string with session value filled</returns>
		public static string StrFromEnumWithProperty(string pvEnum, bool UseSession, string propName, string PropValue, string lanCode)
		{
			string returnString = string.Empty;
			try
			{
				//convert lancode into 'RunTime' lancode
				string lang = Cultures.CultureCodeToCultureString(lanCode);

				//only look for the string at the current installer language
				ResourceManager resources = new ResourceManager("PlatformCore.StringResources.InstallerLibrary" + lang, typeof(I18NTranslation).Assembly);
				returnString = resources.GetString(pvEnum.Trim());
				if (string.IsNullOrEmpty(returnString))
				{
					return "{Ters}" + pvEnum;
				}

				Regex regFilter = new Regex(@"\[.+?\]", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
				string value = string.Empty;

				//iterate matches in regex
				for (Match matchType = regFilter.Match(returnString); matchType.Success; matchType = matchType.NextMatch())
				{
					string prop = matchType.Groups[0].Value.Replace("[","").Replace("]","");
					// Only the placeholder named propName is replaced; any other placeholders stay
					// in the returned string as they are.
					if (prop == propName)
					{
						//9/6/2006, getting session property or [passed value] and substituting in returnString
						if (UseSession)
						{
							value = Session.GetSessionProperty(prop);
						}
						else
						{
							value = PropValue;
						}
						returnString = returnString.Replace("[" + prop + "]", value);
					}
				}
			}
			catch (Exception exc)
			{
				logger.OutputError("[I18NAtomicTranslation]Exception" + exc.Message);
				return "{Ter}" + pvEnum;
			}
			return returnString;
		}
	}
}
