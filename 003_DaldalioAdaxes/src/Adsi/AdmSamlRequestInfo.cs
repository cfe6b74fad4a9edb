namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// A SAML request built for a sign-in and the URL of the identity provider to send it to.
    /// </summary>
    public class AdmSamlRequestInfo
    {
        public AdmSamlRequestInfo(string samlRequest, string destinationUrl)
        {
            this.SamlRequest = samlRequest;
            this.DestinationUrl = destinationUrl;
        }

        public string SamlRequest { get; }

        public string DestinationUrl { get; }
    }
}
