namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Defines authentication types.
    /// </summary>
    public enum AuthenticationType
    {
        /// <summary>
        /// Authentication with credentials.
        /// </summary>
        Credentials = 0,

        /// <summary>
        /// Authentication with windows built-in authentication mechanism.
        /// </summary>
        Windows = 1,

        /// <summary>
        /// Authentication with SAML response. See <see cref="ISamlAuthenticator"/> interface.
        /// </summary>
        Saml = 2,
    }
}
