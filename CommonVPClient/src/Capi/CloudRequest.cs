namespace Obrefen.Cloud.CommonVPClient.Capi
{
    using System.IO;
    using System.Net;
    using Newtonsoft.Json.Linq;
    using Obrefen.Cloud.CommonVPClient.Authentication;

    /// <summary>
    /// One HTTP request to the cloud or authentication service. An answer with an error status
    /// becomes a ServiceProviderException with the service's message (the "Message" of its JSON);
    /// a service that cannot be reached throws the WebException.
    /// </summary>
    internal static class CloudRequest
    {
        internal static string Send(string url, string method, byte[] body, string headerName, string headerValue)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            if (headerValue != null)
            {
                request.Headers[headerName] = headerValue;
            }
            try
            {
                if (body != null)
                {
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                using (WebResponse response = request.GetResponse())
                {
                    return new StreamReader(response.GetResponseStream()).ReadToEnd();
                }
            }
            catch (WebException ex) when (ex.Response != null)
            {
                string text = new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                string message;
                try
                {
                    message = (string)JObject.Parse(text)["Message"] ?? text;
                }
                catch (Newtonsoft.Json.JsonException)
                {
                    message = string.IsNullOrEmpty(text) ? ex.Message : text;
                }
                throw new ServiceProviderException(message, ex);
            }
        }

        /// <summary>
        /// A request of the signed-in user to the cloud service.
        /// </summary>
        internal static string SendWithToken(string url, string method, byte[] body, string token)
        {
            return Send(url, method, body, "Authorization", token != null ? "Bearer " + token : null);
        }
    }
}
