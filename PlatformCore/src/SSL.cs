/*
 * Checks and sets which certificate an IIS website uses for SSL by comparing the hash bound to the
 * site with a certificate found in a given store by issuer. Two checks exist: one compares raw
 * hash bytes, the other compares a hex string against the store thumbprint. InstallCertOnWebSite
 * binds the store certificate's hash to the site and then turns on secure bindings. Every method
 * logs its inputs and returns false on any exception instead of throwing.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using Obrefen.Installer.Platform.InfoLogging;

namespace PlatformCore
{
    public class SSL:LoggingClass
    {
        public static bool IsSSLBoundToCertificate
            (
            String pvIssuerName,
            StoreName sName,
            StoreLocation sLocation,
            string pvWebSiteName,
            bool pvValidCertOnly
            )
        {
            logger.Output("[IsSSLBoundToCertificate]");
            logger.Output("sName: " + sName.ToString());
            logger.Output("sLocation: " + sLocation.ToString());
            logger.Output("pvWebSiteName: " + pvWebSiteName);
            logger.Output("pvValidCertOnly: " + pvValidCertOnly.ToString());
            try
            {
                
                // SequenceEqual compares byte by byte; if either lookup returns null it throws,
                // which the catch turns into false.
                if (IIS.GetCertHashOnWebsite(IIS.GetSiteIDByName(pvWebSiteName)).SequenceEqual(Certificate.GetCertificateHash(sName, sLocation, pvIssuerName, pvValidCertOnly)))
                {
                    logger.Output("Certs match, SSL is bound to our certificate");
                    return true;
                }
                else
                {
                    logger.Output("Certs don't match, SSL is not  bound to our certificate");
                }
            }
            catch (Exception ex)
            {
                logger.Output("[IsSSLBoundToCertificate]exception: " + ex.Message);
            }
            // Reached on a mismatch or an exception; callers cannot tell these apart.
            return false;
        }
        public static bool IsSSLBoundToCertificatebyThumbprint
            (
            String pvIssuerName,
            StoreName sName,
            StoreLocation sLocation,
            string pvWebSiteName,
            bool pvValidCertOnly
            )
        {
            logger.Output("[IsSSLBoundToCertificate]");
            logger.Output("sName: " + sName.ToString());
            logger.Output("sLocation: " + sLocation.ToString());
            logger.Output("pvWebSiteName: " + pvWebSiteName);
            logger.Output("pvValidCertOnly: " + pvValidCertOnly.ToString());
            try
            {
                // Same lookup as the byte-based check, but the store side is read as a thumbprint
                // string.
                string tPrintOfCertInStore = Certificate.GetCertificateThumbprint(sName, sLocation, pvIssuerName, pvValidCertOnly);
                var siteHash = IIS.GetCertHashOnWebsite(IIS.GetSiteIDByName(pvWebSiteName));
                // Errors while logging the bytes are swallowed so the comparison below still runs.
                try
                {
                    logger.Output("Website byte array: ");
                    foreach (var b in siteHash)
                    {
                        logger.Output("byte: " + b.ToString());
                    }
                }
                catch { }

                var sb = new System.Text.StringBuilder();

                for (int i = 0; i < siteHash.Length; i++)
                {
                    sb.AppendFormat("{0:X2}", siteHash[i]);
                }

                // BitConverter gives "0A-FF" for bytes {0x0A, 0xFF}; removing the hyphens leaves
                // "0AFF" in uppercase.
                string bitConvertedHash = BitConverter.ToString(siteHash).Replace("-", string.Empty);
                logger.Output("tPrintOfCertInStore: " + tPrintOfCertInStore);
                logger.Output("bitConvertedHash: " + bitConvertedHash);
                // string.Compare here is case-sensitive, so the store thumbprint matches only in
                // the same uppercase form with no separators.
                if (string.Compare(tPrintOfCertInStore,bitConvertedHash) == 0)
                {
                    logger.Output("Thumbprints match, SSL is bound to our certificate");
                    return true;
                }
                else
                {
                    logger.Output("Certs don't match, SSL is not  bound to our certificate");
                }
            }
            catch (Exception ex)
            {
                logger.Output("[IsSSLBoundToCertificate]exception: " + ex.Message);
            }
            return false;
        }
        public static bool InstallCertOnWebSite
            (
            String pvIssuerName,
            string pvWebSiteName,
            StoreName sName,
            StoreLocation sLocation,
            bool pvValidCertOnly
            )
        {
            logger.Output("[InstallCertOnWebSite]");
            logger.Output("pvIssuerName: " + pvIssuerName);
            logger.Output("pvWebSiteName: " + pvWebSiteName);
            logger.Output("sName: " + sName.ToString());
            logger.Output("sLocation: " + sLocation.ToString());
            logger.Output("pvValidCertOnly: " + pvValidCertOnly.ToString());
            try
            {
                // The store hash is converted to the object array form that BindCertHashToWebsite
                // takes.
                var cHash = Helpers.ConvertIntByteArrayToHexObjectArray( Certificate.GetCertificateHash(sName, sLocation, pvIssuerName, pvValidCertOnly));
                if (IIS.BindCertHashToWebsite(IIS.GetSiteIDByName(pvWebSiteName), cHash))
                {
                    logger.Output("Successfully bound the certificate has to the website, lets set the secure bindings");
                    // The site ID is looked up again for the second step; success needs both
                    // steps, and nothing here undoes the hash binding if this one fails.
                    if (IIS.SetSecureBindingOnWebsite(IIS.GetSiteIDByName(pvWebSiteName)))
                    {
                        logger.Output("Successfully set the secure bindings");
                        return true;
                    }
                    else
                    {
                        logger.OutputError("Unable to set secure bindings on website");
                    }
                }
                else
                {
                    logger.OutputError("Unable to bind the certificate hash to the website");
                }

            }
            catch (Exception ex)
            {
                // An exception in either step is logged and the method returns false.
                logger.Output("[InstallCertOnWebSite]exception: " + ex.Message);
            }
            return false;
        }
    }
}
