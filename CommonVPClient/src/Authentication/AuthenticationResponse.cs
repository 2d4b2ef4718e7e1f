namespace Obrefen.Cloud.CommonVPClient.Authentication
{
    using System.Collections.Generic;

    /// <summary>
    /// The authentication service's answer to a sign-in step: the fields of the next screen and
    /// the URL they go to, or the Azure AD sign-in that the next step needs.
    /// </summary>
    public class AuthenticationResponse
    {
        /// <summary>
        /// "email" while the e-mail address is still to be looked up.
        /// </summary>
        public string Alert { get; set; }

        /// <summary>
        /// True when ServiceUrl takes a further step; false when it issues the token.
        /// </summary>
        public bool IsStep { get; set; }

        public string ServiceUrl { get; set; }

        public List<UiParamGroup> UiParamGroups { get; set; }

        #region Azure AD sign-in, when the user's account is in Azure AD

        public string AadAuthority { get; set; }

        public string AadClientId { get; set; }

        public string AadResource { get; set; }

        public string AadRedirectUri { get; set; }

        #endregion

        public bool IsAzureActiveDirectory()
        {
            return !string.IsNullOrEmpty(AadAuthority);
        }
    }

    /// <summary>
    /// A group of input fields with its description.
    /// </summary>
    public class UiParamGroup
    {
        public string Description { get; set; }

        public List<UiParam> UiParams { get; set; }
    }

    /// <summary>
    /// One input field; its name and value go to the next step.
    /// </summary>
    public class UiParam
    {
        public string DictionaryName { get; set; }

        public string DictionaryValue { get; set; }

        public string Label { get; set; }

        public bool IsRequired { get; set; }

        public bool IsVisible { get; set; }

        /// <summary>
        /// A password: its text is hidden.
        /// </summary>
        public bool IsSecure { get; set; }
    }
}
