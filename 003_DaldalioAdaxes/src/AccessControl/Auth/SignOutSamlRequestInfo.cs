using System;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>Contains information about a SAML sign-out request.</summary>
    [Serializable]
    public class SignOutSamlRequestInfo
    {
        private string samlRequest;
        private string configurationName;

        /// <summary>Initializes a new instance of the <see cref="SignOutSamlRequestInfo"/> class.</summary>
        /// <param name="samlRequest">SAML request message.</param>
        /// <param name="configurationName">The name of configuration.</param>
        public SignOutSamlRequestInfo(string samlRequest, string configurationName)
        {
            // Only the request is required. The configuration name may be null or empty.
            ExceptionHelper.ThrowIfNullOrEmpty(samlRequest, nameof(samlRequest));

            this.samlRequest = samlRequest;
            this.configurationName = configurationName;
        }

        /// <summary>Gets the SAML request message.</summary>
        public string SamlRequest
        {
            get { return samlRequest; }
        }

        /// <summary>Gets the configuration name.</summary>
        public string ConfigurationName
        {
            get { return configurationName; }
        }
    }
}
