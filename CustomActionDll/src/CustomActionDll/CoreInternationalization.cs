/*
 * Sets the platform UI culture from the CULTUREID value. It reads the MSI session first, then
 * PlatformCore.DeferredSession, and falls back to LCID 1033 when both give nothing. Failures are
 * logged rather than thrown, so the previous UI culture stays in place.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using Obrefen.Installer.Platform.InfoLogging;

namespace CustomActionDll
{
    public class CoreInternationalization: LoggingClass
    {
        //Internationalization
        public static void SetNewCoreCulture(Session session)
        {
            try
            {
                string cultureInfo = string.Empty;
                try
                {
                    // An exception from reading the property is ignored so that the deferred
                    // session can be tried next.
                    cultureInfo = session["CULTUREID"];
                }
                catch
                {
                }

                if (string.IsNullOrEmpty(cultureInfo))
                {
                    try
                    {
                        cultureInfo = PlatformCore.DeferredSession.GetSessionProperty("CULTUREID");
                    }
                    catch
                    {
                    }
                }

                logger.Output("[SetNewCoreCulture]LCID: " + cultureInfo);

                //Default culture info if its empty.
                if (string.IsNullOrEmpty(cultureInfo))
                {
                    cultureInfo = "1033";
                    logger.Output("Reset LCID to 1033");
                }

                // The value must be a numeric LCID. Text such as "en-US" makes Convert.ToInt32
                // throw, and an unknown number makes the CultureInfo constructor throw; both end
                // in the outer catch.
                Obrefen.Installer.Platform.Core.UI.UIManager.ApplicationUICultureInfo = new System.Globalization.CultureInfo(Convert.ToInt32(cultureInfo));
            }
            catch (Exception e)
            {
                logger.OutputError("[SetNewCoreCulture]exception: " + e.Message);
            }
        }
    }
}
