using System;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>Contains information about a SAML request.</summary>
    [Serializable]
    public class SamlRequestInfo
    {
        private string samlRequest;
        private string destinationUrl;

        /// <summary>Initializes a new instance of the <see cref="SamlRequestInfo"/> class.</summary>
        /// <param name="samlRequest">SAML request message.</param>
        /// <param name="destinationUrl">The destination URL.</param>
        public SamlRequestInfo(string samlRequest, string destinationUrl)
        {
            // Both the message and the destination are required, and neither is checked for a
            // valid format.
            ExceptionHelper.ThrowIfNullOrEmpty(samlRequest, nameof(samlRequest));
            ExceptionHelper.ThrowIfNullOrEmpty(destinationUrl, nameof(destinationUrl));

            this.samlRequest = samlRequest;
            this.destinationUrl = destinationUrl;
        }

        /// <summary>Gets the SAML request message.</summary>
        public string SamlRequest
        {
            get { return samlRequest; }
        }

        /// <summary>Gets the destination URL.</summary>
        public string DestinationUrl
        {
            get { return destinationUrl; }
        }
    }
}
