namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Processes SAML sign-in requests and responses.
    /// </summary>
    public interface ISamlAuthenticator : IAuthenticator
    {
        #region ISamlAuthenticator members

        /// <summary>
        /// Builds a SAML sign-in request.
        /// </summary>
        /// <param name="returnUrl">URL to navigate after successful authentication.</param>
        /// <returns>SAML request to post to external identity provider.</returns>
        SamlRequestInfo BuildSignInRequest(string returnUrl);

        /// <summary>
        /// Takes SAML response from external identity provider and sets it as the authentication token.
        /// </summary>
        /// <param name="samlResponse">SAML response from external identity provider.</param>
        void SetSignInResponse(string samlResponse);

        #endregion ISamlAuthenticator members
    }
}
