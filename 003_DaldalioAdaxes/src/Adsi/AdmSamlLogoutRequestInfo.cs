namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// A SAML logout request received from the identity provider, with the name of the SAML configuration it is for.
    /// </summary>
    public class AdmSamlLogoutRequestInfo
    {
        public AdmSamlLogoutRequestInfo(string samlRequest, string configurationName)
        {
            this.SamlRequest = samlRequest;
            this.ConfigurationName = configurationName;
        }

        public string SamlRequest { get; }

        public string ConfigurationName { get; }
    }
}
