namespace Obrefen.Cloud.CommonVPClient.Authentication
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Obrefen.Cloud.CommonVPClient.Capi;

    /// <summary>
    /// Client of the authentication service's sign-in steps: the e-mail lookup, then steps, then
    /// the final step that issues the cloud token. Each request is JSON posted with the
    /// application id in the ApplicationId header; a service error becomes a
    /// ServiceProviderException with the service's message.
    /// </summary>
    public class GenesisAuthentication
    {
        private readonly string _serviceBaseUrl;
        private readonly Guid _applicationId;

        public GenesisAuthentication(string serviceBaseUrl, Guid applicationId)
        {
            _serviceBaseUrl = serviceBaseUrl.TrimEnd('/');
            _applicationId = applicationId;
        }

        /// <summary>
        /// Finds the user's account and returns its first sign-in step.
        /// </summary>
        public AuthenticationResponse EmailLookup(string email)
        {
            return Post<AuthenticationResponse>(new Dictionary<string, string> { { "email", email } }, _serviceBaseUrl + "/emaillookup");
        }

        public AuthenticationResponse Step(IDictionary<string, string> parameters, string url)
        {
            return Post<AuthenticationResponse>(parameters, url);
        }

        /// <summary>
        /// Returns the cloud token.
        /// </summary>
        public string FinalStep(IDictionary<string, string> parameters, string url)
        {
            return (string)Post<JObject>(parameters, url)["Token"];
        }

        private T Post<T>(IDictionary<string, string> parameters, string url)
        {
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(parameters));
            return JsonConvert.DeserializeObject<T>(CloudRequest.Send(url, "POST", body, "ApplicationId", _applicationId.ToString()));
        }
    }
}
