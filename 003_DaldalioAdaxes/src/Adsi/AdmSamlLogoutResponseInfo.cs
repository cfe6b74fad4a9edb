namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// The SAML response to a logout request and the URL of the identity provider to send it to.
    /// </summary>
    public class AdmSamlLogoutResponseInfo
    {
        public AdmSamlLogoutResponseInfo(string samlResponse, string destinationUrl)
        {
            this.SamlResponse = samlResponse;
            this.DestinationUrl = destinationUrl;
        }

        public string SamlResponse { get; }

        public string DestinationUrl { get; }
    }
}
