using System;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// The interface of the SAML Authentication Provider.
    /// </summary>
    [Obsolete("Use mechanism of authenticators (SAML authenticator) instead of this interface.", false)]
    public interface ISamlAuthenticationProvider
    {
        /// <summary>
        /// Builds the SAML Request.
        /// </summary>
        /// <param name="returnUrl">The URL to return to.</param>
        /// <param name="configurationName">Name of the SAML Provider configuration in Adaxes.</param>
        /// <returns>The SAML Request data.</returns>
        AdmSamlRequestInfo BuildSamlRequest(string returnUrl, string configurationName);
    
        /// <summary>
        /// Authenticates the specified SAML response.
        /// </summary>
        /// <param name="samlResponseInfo">The SAML response.</param>
        /// <returns>The authentication information.</returns>
        AdmSamlAuthenticationInfo AuthenticateUser(AdmSamlResponseInfo samlResponseInfo);

        /// <summary>
        /// Logouts the specified SAML logout request.
        /// </summary>
        /// <param name="samlLogoutRequestInfo">The SAML logout request.</param>
        /// <returns>The SAML logout response.</returns>
        AdmSamlLogoutResponseInfo LogoutUser(AdmSamlLogoutRequestInfo samlLogoutRequestInfo);

        /// <summary>
        /// Takes no input and returns nothing, so a caller learns only whether the call completes
        /// or throws. Implementers must still supply it, and since the interface is obsolete
        /// without error, code using it compiles with a warning.
        /// </summary>
        void PingIAdmSamlAuthenticationProvider();
    }
}
