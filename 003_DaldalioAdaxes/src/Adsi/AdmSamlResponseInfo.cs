namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// A SAML response received from the identity provider, with the name of the SAML configuration it is for.
    /// </summary>
    public class AdmSamlResponseInfo
    {
        public AdmSamlResponseInfo(string samlResponse, string configurationName)
        {
            this.SamlResponse = samlResponse;
            this.ConfigurationName = configurationName;
        }

        public string SamlResponse { get; }

        public string ConfigurationName { get; }
    }
}
