using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// The result of a SAML sign-in: the logon session and the name of the SAML configuration used.
    /// </summary>
    public class AdmSamlAuthenticationInfo
    {
        public AdmSamlAuthenticationInfo(IAdmLogonSession admLogonSession, string configurationName)
        {
            this.AdmLogonSession = admLogonSession;
            this.ConfigurationName = configurationName;
        }

        public IAdmLogonSession AdmLogonSession { get; }

        public string ConfigurationName { get; }
    }
}
