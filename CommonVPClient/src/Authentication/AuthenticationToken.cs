namespace Obrefen.Cloud.CommonVPClient.Authentication
{
    using System;
    using System.Text;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Reads the cloud token: three base64url parts separated by dots, the second a JSON object
    /// with the claims "email" and "exp" (expiry, seconds since 1970-01-01 UTC). The signature is
    /// the service's to check.
    /// </summary>
    public class AuthenticationToken
    {
        private readonly JObject _claims;

        public AuthenticationToken(string token)
        {
            try
            {
                string payload = token.Split('.')[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                _claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
            }
            catch (Exception)
            {
                _claims = null;
            }
        }

        /// <summary>
        /// True for a readable token with an e-mail address that has not expired.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(GetEmailAddress()) && _claims["exp"] != null
                && DateTimeOffset.FromUnixTimeSeconds((long)_claims["exp"]) > DateTimeOffset.UtcNow;
        }

        public string GetEmailAddress()
        {
            return _claims != null ? (string)_claims["email"] : null;
        }
    }
}
