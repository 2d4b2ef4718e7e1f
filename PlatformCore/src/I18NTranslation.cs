using System;
using System.Resources;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Obrefen.Installer.Platform.InfoLogging;

namespace PlatformCore
{
	/// <summary>
	/// Summary description for I18NTranslation.
	/// </summary>
	public class I18NTranslation : LoggingClass
	{
		public static Regex  I18NFilter;
		public static ResourceManager TalriraResourceManager;
		/// <summary>
		/// The static constructor runs once, on first use of any member, and reads CULTUREID and
		/// USEIF from the installer session; any failure here is rethrown, so every later use of
		/// this type fails with a type initialization error.
		/// </summary>
		static I18NTranslation()
		{
			logger.Output("[I18NTranslation]");

		    string strInstallLanguage = string.Empty;
			string tProdLanguage = Session.GetSessionProperty("CULTUREID");
		    string Use_IFNOTFR = Session.GetSessionProperty("USEIF");

			//if no culture set, default to the current culture
			if (tProdLanguage == string.Empty)
				tProdLanguage = Convert.ToString(CultureInfo.CurrentCulture.LCID);
			logger.Output("tProdLanguage: " + tProdLanguage);

			try
			{
				/// <summary>
				/// 12/20/2013, setting this property allows us to bypass the (false) decision by MsiLocateComponent that computes CULTUREID to 1036
				/// this is applied for the LAE product where International French and French have the same unique resource id
				/// </summary>
				if ((tProdLanguage == "1036") && (!string.IsNullOrEmpty(Use_IFNOTFR)))
				{
					logger.Output("Use International French instead of French: Set USE_IFNOTFR to true");
					Cultures.USE_IFNOTFR = true;
				}

				//return the translation for the given installer LCID
				string tRtCulture = Cultures.CultureCodeToCultureString(tProdLanguage);
				logger.Output("RtCulture: " + tRtCulture);

                // The resource base name is the fixed prefix plus the culture string, so each
                // language needs an embedded resource with exactly that name in this assembly.
                strInstallLanguage = "PlatformCore.StringResources.InstallerLibrary" + tRtCulture;
                TalriraResourceManager = new ResourceManager(strInstallLanguage, typeof(I18NTranslation).Assembly);
				logger.Output("baseName: " + strInstallLanguage);
				logger.Output("talriraResourceManager.BaseName: " + TalriraResourceManager.BaseName);
			}
			catch (Exception exc)
			{
				logger.Output("I18NTranslation[Exception]:" + exc.Message);
				throw new Exception("I18NTranslation[Exception]:" + exc.Message);
			}
		}
		/// <summary>
		/// FormatText: returns enums with any [prop] formatted
		/// </summary>
		/// <param name="pvText">Enum with possible [prop]</param>
		/// <returns>cText formatted string</returns>
		public static string FormatText(string pvText)
		{
			string cText = "";
			try
			{
				// The filter is built lazily and shared; FormatText and I18NControls create it the
				// same way, so whichever runs first builds it.
				if (I18NFilter == null)
				{
					I18NFilter = new Regex(@"\[.+?\]", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
				}
				cText = GetStringFromEnum(pvText);
				// Each match is "[name]" with no nested brackets; replacing it substitutes every
				// occurrence of that placeholder at once, and the loop keeps walking the matches
				// of the original text.
				for (Match matchType = I18NFilter.Match(cText); matchType.Success; matchType = matchType.NextMatch())
				{
					string prop = matchType.Groups[0].Value.Replace("[", "").Replace("]", "");
					string strValue = Session.GetSessionProperty(prop);
					logger.Output("prop: " + prop);
					// A property that is not set in the session replaces its placeholder with
					// whatever GetSessionProperty returns for it.
					cText = cText.Replace("[" + prop + "]", strValue);
					logger.Output("sText: " + cText);
				}
			}
			catch (Exception exc)
			{
				// On an exception the text built so far is returned, which may be an empty string
				// if the lookup itself failed.
				logger.OutputError("FormatText[Exception]:" + exc.Message);
			}
			return cText;
		}

		/// <summary>
		/// I18NControls: returns controls with any [prop] formatted
		/// </summary>
		/// <param name="pvControls">list of controls to format</param>
		public static void I18NControls(params Control[] pvControls)
		{
			try
			{
				if(I18NFilter == null)
				{
					I18NFilter = new Regex(@"\[.+?\]", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
				}

				//iterate control list for controls to be I18N formatted.
				for (int i = 0; i < pvControls.Length; i++)
				{
					// The control's current Text is treated as a resource key; when no translation
					// exists the key stays as the text.
					pvControls[i].Text = GetStringFromEnum(pvControls[i].Text);

					//possibly override the control text with a custom [prop]
					for (Match LMatch = I18NFilter.Match(pvControls[i].Text); LMatch.Success; LMatch = LMatch.NextMatch())
					{
						string prop = LMatch.Groups[0].Value.Replace("[","").Replace("]","");
						string strValue = Session.GetSessionProperty(prop);
						pvControls[i].Text = pvControls[i].Text.Replace("[" + prop + "]", strValue);
					}
				}
			}
			catch (Exception exc)
			{
				logger.OutputError("I18NControls[Exception]:" + exc.Message);
			}
		}

		/// <summary>
		/// Returns the translation, or the key unchanged when the resource is missing or empty; an
		/// exception, including a null key, yields "{Ter}" followed by the key.
		/// </summary>
		public static string GetStringFromEnum(string pvEnum)
		{
			string lReturnString = string.Empty;

			//11/17/2006, return translation for given enum
			try
			{
				//only look for the string at the current installer language
				lReturnString = TalriraResourceManager.GetString(pvEnum.Trim());
				if (!string.IsNullOrEmpty(lReturnString))
				{
					return lReturnString;
				}
			}
			catch (Exception exc)
			{
				logger.OutputError("[I18NText]Exception"  + exc.Message);
				return "{Ter}" + pvEnum;
			}
			//fall back to the enum itself if no string found
			return pvEnum;
		}

		/// <summary>
		/// Every placeholder in the translated string is filled either from the session or with the
		/// same PropValue, depending on UseSession.
		/// </summary>
		public static string StrFromEnumWithProperty(string pvEnum, bool UseSession, string PropValue)
		{
			string returnString = string.Empty;

			logger.Output("pvEnum: " + pvEnum);
			logger.Output("useSession: " + UseSession);
			logger.Output("PropValue: " + PropValue);

			try
			{
				returnString = TalriraResourceManager.GetString(pvEnum.Trim());
				if (string.IsNullOrEmpty(returnString))
				{
					// A missing translation yields "{Ters}" plus the key instead of the key
					// itself, unlike GetStringFromEnum.
					return "{Ters}" + pvEnum;
				}

				Regex regFilter = new Regex(@"\[.+?\]", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
				string value = string.Empty;

				for (Match matchType = regFilter.Match(returnString); matchType.Success; matchType = matchType.NextMatch())
				{
					string prop = matchType.Groups[0].Value.Replace("[","").Replace("]","");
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
			catch (Exception exc)
			{
				logger.OutputError("[I18NText]Exception" + exc.Message);
				return "{Ter}" + pvEnum;
			}
			return returnString;
		}
	}
}
