namespace Obrefen.Cloud.CommonVPClient
{
    using System.Net;

    /// <summary>
    /// Settings of the proxy that every web request of the program goes through.
    /// </summary>
    public static class GlobalProxy
    {
        /// <summary>
        /// Lets the system proxy authenticate as the signed-in Windows user.
        /// </summary>
        public static void SetUseDefaultCredential()
        {
            if (WebRequest.DefaultWebProxy != null)
            {
                WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
            }
        }
    }
}
