namespace Obrefen.Cloud.CommonVPClient.Authentication
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.IdentityModel.Clients.ActiveDirectory;

    /// <summary>
    /// Helpers of the sign-in steps, among them the Azure AD sign-in of accounts kept there.
    /// </summary>
    public static class GenesisAadHelper
    {
        /// <summary>
        /// The name of the parameter that carries the Azure AD token to the final step.
        /// </summary>
        private const string AadTokenParamName = "aadToken";

        /// <summary>
        /// Null when the response has no field of that name.
        /// </summary>
        public static UiParam FindUiParameterByName(AuthenticationResponse response, string name)
        {
            return (response.UiParamGroups ?? new List<UiParamGroup>()).SelectMany(group => group.UiParams).FirstOrDefault(param => param.DictionaryName == name);
        }

        /// <summary>
        /// Signs the user in to Azure AD for the authority, client and resource that the response
        /// names (interactively when the token cache holds no usable token) and returns the
        /// response's field values with the Azure AD token, for the final step. Throws
        /// AdalException when the sign-in fails.
        /// </summary>
        public static async System.Threading.Tasks.Task<IDictionary<string, string>> GetUiParams(AuthenticationResponse response)
        {
            AuthenticationContext context = new AuthenticationContext(response.AadAuthority, LocalUser.GetTokenCache());
            AuthenticationResult result = await context.AcquireTokenAsync(response.AadResource, response.AadClientId,
                new Uri(response.AadRedirectUri), new PlatformParameters(PromptBehavior.Auto));

            IDictionary<string, string> parameters = (response.UiParamGroups ?? new List<UiParamGroup>()).SelectMany(group => group.UiParams)
                .Where(param => !string.IsNullOrEmpty(param.DictionaryValue)).ToDictionary(param => param.DictionaryName, param => param.DictionaryValue);
            parameters[AadTokenParamName] = result.AccessToken;
            return parameters;
        }
    }
}
