using System;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>Contains information about a SAML response.</summary>
    [Serializable]
    public class SamlResponseInfo
    {
        private string samlResponse;
        private string destinationUrl;

        /// <summary>Initializes a new instance of the <see cref="SamlResponseInfo"/> class.</summary>
        /// <param name="samlResponse">SAML response message.</param>
        /// <param name="destinationUrl">The destination URL.</param>
        public SamlResponseInfo(string samlResponse, string destinationUrl)
        {
            // Both the message and the destination are required, and neither is checked for a
            // valid format.
            ExceptionHelper.ThrowIfNullOrEmpty(samlResponse, nameof(samlResponse));
            ExceptionHelper.ThrowIfNullOrEmpty(destinationUrl, nameof(destinationUrl));

            this.samlResponse = samlResponse;
            this.destinationUrl = destinationUrl;
        }

        /// <summary>Gets the SAML response message.</summary>
        public string SamlResponse
        {
            get { return samlResponse; }
        }

        /// <summary>Gets the destination URL.</summary>
        public string DestinationUrl
        {
            get { return destinationUrl; }
        }
    }
}
