namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Used to authenticate users with SAML.
    /// </summary>
    public interface ISamlAuthenticationManager
    {
        /// <summary>
        /// Handles SAML sign-out, while ISamlAuthenticator handles the sign-in request and
        /// response.
        /// </summary>
        SamlResponseInfo ProcessSignOutRequest(SignOutSamlRequestInfo requestInfo);
    }
}
