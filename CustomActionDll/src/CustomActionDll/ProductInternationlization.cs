/*
 * Sets the default culture of both platform internationalization classes from a numeric culture
 * ID. The ID is either read from an installer session or passed in by the bootstrapper. Errors are
 * logged and not rethrown.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using Obrefen.Installer.Platform.InfoLogging;
using Obrefen.Installer.Platform.Core;
using Obrefen.Installer.Platform.Core.Bootstrapper;
using CustomActionDll.Bootstrapper;
using Obrefen.Installer.Platform.Core.Internationalization;

namespace CustomActionDll
{
    public class ProductInternationlization : LoggingClass
    {


        public static void SetCAInternationlization(Session session)
        {
            try
            {
                String cultureCode = null;

                try
                {
                    // A throw or an empty value here falls through to the deferred session
                    // property.
                    cultureCode = session["CULTUREID"];
                }
                catch
                {
                    cultureCode = null;
                }
                if (String.IsNullOrEmpty(cultureCode))
                {
                    try
                    {
                        cultureCode = PlatformCore.DeferredSession.GetSessionProperty("CULTUREID");
                    }
                    catch
                    {
                        cultureCode = null;
                    }
                }
                
                // Convert.ToInt16 gives 0 for null and throws on an empty or non-numeric string or
                // a value above 32767; for example, "1036" becomes 1036. A throw skips both
                // setters and is logged, and if Product's setter throws, Core's setter is skipped.
                Obrefen.Installer.Platform.Core.Internationalization.Product.SetDefaultCulture(Convert.ToInt16(cultureCode));
                Obrefen.Installer.Platform.Core.Internationalization.Core.SetDefaultCulture(Convert.ToInt16(cultureCode));


            }
            catch (Exception e)
            {
                logger.OutputError(e.Message);
            }
        }

        /// <summary>
        /// Uses the same conversion and call order as the session variant, for a culture code
        /// supplied directly.
        /// </summary>
        public static void SetBSInternationlization(String CultureCode)
        {
            try
            {
                Obrefen.Installer.Platform.Core.Internationalization.Product.SetDefaultCulture(Convert.ToInt16(CultureCode));
                Obrefen.Installer.Platform.Core.Internationalization.Core.SetDefaultCulture(Convert.ToInt16(CultureCode));

            }
            catch(Exception e)
            {
                logger.OutputError(e.Message);
            }

        }
 

    }
}
