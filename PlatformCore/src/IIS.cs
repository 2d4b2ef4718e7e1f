using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Obrefen.Installer.Platform.InfoLogging;

namespace PlatformCore
{
    /// <summary>
    /// The web sites of the local IIS, through its ADSI provider (IIS://localhost/W3SVC, as IIS7
    /// uses): each site is an IIsWebServer entry named by its id, with its name in ServerComment.
    /// Errors are logged and give an empty result, so the screens can show that no site was found.
    /// </summary>
    public class IIS : LoggingClass
    {
        private const string W3SVC = "IIS://localhost/W3SVC";

        private static List<DirectoryEntry> GetSites()
        {
            List<DirectoryEntry> sites = new List<DirectoryEntry>();
            try
            {
                foreach (DirectoryEntry child in new DirectoryEntry(W3SVC).Children)
                {
                    if (child.SchemaClassName == "IIsWebServer")
                        sites.Add(child);
                }
            }
            catch (Exception ex)
            {
                logger.OutputError("[GetSites]exception: " + ex.Message);
            }
            return sites;
        }

        /// <summary>
        /// The names of the started sites (ServerState 2).
        /// </summary>
        public static List<string> GetRunningSites()
        {
            return GetSites().Where(site => Convert.ToInt32(site.Properties["ServerState"].Value) == 2)
                             .Select(site => Convert.ToString(site.Properties["ServerComment"].Value)).ToList();
        }

        public static string GetRunningSitesCSV()
        {
            return string.Join(",", GetRunningSites());
        }

        public static string GetSiteIDByName(string name)
        {
            DirectoryEntry site = GetSites().FirstOrDefault(entry => Convert.ToString(entry.Properties["ServerComment"].Value) == name);
            return site == null ? string.Empty : site.Name;
        }

        /// <summary>
        /// The port of the site's first binding (ServerBindings, "ip:port:host").
        /// </summary>
        public static string GetPortByID(string siteId)
        {
            return GetBindingPort(siteId, "ServerBindings");
        }

        /// <summary>
        /// The SSL port when preferSSL is set and the site has a secure binding (isSSL is then
        /// true), else its plain port.
        /// </summary>
        public static string GetBestPort(string siteId, bool preferSSL, ref bool isSSL)
        {
            string sslPort = preferSSL ? GetBindingPort(siteId, "SecureBindings") : string.Empty;
            isSSL = sslPort.Length > 0;
            return isSSL ? sslPort : GetPortByID(siteId);
        }

        private static string GetBindingPort(string siteId, string property)
        {
            try
            {
                object bindings = new DirectoryEntry(W3SVC + "/" + siteId).Properties[property].Value;
                string binding = Convert.ToString(bindings is object[] ? ((object[])bindings)[0] : bindings);
                return binding.Split(':')[1];
            }
            catch (Exception ex)
            {
                logger.OutputError("[GetBindingPort]" + property + " of site " + siteId + ": " + ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// The hash of the certificate bound to the site (SSLCertHash); empty when none is bound.
        /// </summary>
        public static byte[] GetCertHashOnWebsite(string siteId)
        {
            object hash = new DirectoryEntry(W3SVC + "/" + siteId).Properties["SSLCertHash"].Value;
            if (hash is object[])
                return ((object[])hash).Select(b => Convert.ToByte(b)).ToArray();
            return hash as byte[] ?? new byte[0];
        }

        /// <summary>
        /// Binds the certificate with this hash, from the machine's personal store, to the site.
        /// </summary>
        public static bool BindCertHashToWebsite(string siteId, object[] hash)
        {
            return SetSiteProperties(siteId, "SSLCertHash", hash, "SSLStoreName", "MY");
        }

        /// <summary>
        /// Makes the site answer HTTPS on port 443 on all its addresses.
        /// </summary>
        public static bool SetSecureBindingOnWebsite(string siteId)
        {
            return SetSiteProperties(siteId, "SecureBindings", new object[] { ":443:" });
        }

        private static bool SetSiteProperties(string siteId, params object[] namesAndValues)
        {
            try
            {
                DirectoryEntry site = new DirectoryEntry(W3SVC + "/" + siteId);
                for (int i = 0; i < namesAndValues.Length; i += 2)
                {
                    site.Properties[(string)namesAndValues[i]].Value = namesAndValues[i + 1];
                }
                site.CommitChanges();
                return true;
            }
            catch (Exception ex)
            {
                logger.OutputError("[SetSiteProperties]site " + siteId + ": " + ex.Message);
            }
            return false;
        }
    }

    /// <summary>
    /// Finds the first certificate of an issuer in a certificate store.
    /// </summary>
    public class Certificate : LoggingClass
    {
        private static X509Certificate2 Find(StoreName storeName, StoreLocation storeLocation, string issuer, bool validOnly)
        {
            X509Store store = new X509Store(storeName, storeLocation);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByIssuerName, issuer, validOnly);
                logger.Output("[Certificate]" + found.Count + " certificates from " + issuer);
                return found.Count > 0 ? found[0] : null;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Null when the store holds no certificate of the issuer.
        /// </summary>
        public static byte[] GetCertificateHash(StoreName storeName, StoreLocation storeLocation, string issuer, bool validOnly)
        {
            X509Certificate2 certificate = Find(storeName, storeLocation, issuer, validOnly);
            return certificate == null ? null : certificate.GetCertHash();
        }

        /// <summary>
        /// The thumbprint in upper-case hex; empty when the store holds no certificate of the issuer.
        /// </summary>
        public static string GetCertificateThumbprint(StoreName storeName, StoreLocation storeLocation, string issuer, bool validOnly)
        {
            X509Certificate2 certificate = Find(storeName, storeLocation, issuer, validOnly);
            return certificate == null ? string.Empty : certificate.Thumbprint.ToUpperInvariant();
        }
    }

    public class Domain : LoggingClass
    {
        /// <summary>
        /// The computer's Active Directory domain and the domains it trusts. Outside a domain, or
        /// when the domain can't be reached, the computer's own name, under which its local
        /// accounts are.
        /// </summary>
        public static string[] GetAllTrustedDomainNames()
        {
            List<string> names = new List<string>();
            try
            {
                using (System.DirectoryServices.ActiveDirectory.Domain domain = System.DirectoryServices.ActiveDirectory.Domain.GetComputerDomain())
                {
                    names.Add(domain.Name);
                    foreach (TrustRelationshipInformation trust in domain.GetAllTrustRelationships())
                    {
                        names.Add(trust.TargetName);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.OutputWarning("[GetAllTrustedDomainNames]exception: " + ex.Message);
                names.Add(Environment.MachineName);
            }
            return names.ToArray();
        }
    }
}
