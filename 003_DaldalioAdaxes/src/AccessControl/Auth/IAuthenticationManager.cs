namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Used to authenticate users and to manage authentication tickets.
    /// </summary>
    public interface IAuthenticationManager
    {
        #region IAuthenticationManager members

        /// <summary>
        /// Creates an authenticator, associates that with the current session.
        /// </summary>
        /// <returns>The newly created instance of authenticator.</returns>
        IAuthenticator CreateAuthenticator(CreateAuthenticatorParams createParams);

        /// <summary>
        /// Registers the authenticator that was created with CreateAuthenticator().
        /// </summary>
        /// <param name="authenticator">The authenticator to register.</param>
        /// <returns>The registration identifier of the authenticator.</returns>
        AuthenticatorRegistration RegisterAuthenticator(IAuthenticator authenticator);

        /// <summary>
        /// Returns previously registered authenticator.
        /// </summary>
        /// <param name="id">The identifier of authenticator.</param>
        /// <returns>Authenticator associated with specified id.</returns>
        IAuthenticator GetRegisteredAuthenticator(string id);

        /// <summary>
        /// Unregisters previously registered authenticator.
        /// </summary>
        /// <param name="id">The identifier of authenticator.</param>
        void UnregisterAuthenticator(string id);

        /// <summary>
        /// Retrieves authentication ticket by identifier or access token.
        /// </summary>
        /// <param name="ticketIdOrToken">Authentication ticket identifier or access token.</param>
        /// <returns>A ticket associated with the identifier.</returns>
        AuthenticationTicket GetAuthTicket(string ticketIdOrToken);

        /// <summary>
        /// Renews authentication ticket by identifier or access token.
        /// </summary>
        /// <param name="ticketIdOrToken">Authentication ticket identifier or access token.</param>
        /// <returns>A renewed ticket associated with the identifier.</returns>
        AuthenticationTicket RenewAuthTicket(string ticketIdOrToken);

        /// <summary>
        /// Removes authentication ticket by identifier or access token.
        /// </summary>
        /// <param name="ticketIdOrToken">Authentication ticket identifier or access token.</param>
        void RemoveAuthTicket(string ticketIdOrToken);

        #endregion IAuthenticationManager members
    }
}
