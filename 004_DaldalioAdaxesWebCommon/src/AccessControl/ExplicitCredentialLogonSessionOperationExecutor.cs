using System;
using System.Net;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Provides operations with explicitly specified credential (user name, password, domain) tokens.
    /// </summary>
    public class ExplicitCredentialLogonSessionOperationExecutor : ExplicitCredentialPrincipalContextOperationExecutor,
        IExplicitCredentialPasswordChange
    {
        private ExplicitCredentialLogonSession session;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExplicitCredentialLogonSessionOperationExecutor" />
        /// </summary>
        /// <param name="session">
        /// Explicit credential session.
        /// </param>
        public ExplicitCredentialLogonSessionOperationExecutor(ExplicitCredentialLogonSession session)
            : base(ExtractCredential(session))
        {
            this.session = session;
        }

        /// <summary>
        /// Sets new user password.
        /// </summary>
        /// <param name="newPassword">The new password.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="newPassword" /> is <see langword="null" />.
        /// </exception>
        public void SetPassword(string newPassword)
        {
            if (newPassword == null)
                throw new ArgumentNullException("newPassword");

            // The user name and domain are kept; only the password changes.
            var credentialTemplate = session.Credential;
            var newCredential = new NetworkCredential(credentialTemplate.UserName, newPassword,
                                                      credentialTemplate.Domain);
            // The session is updated first, then the executor's copy is rebuilt from it, so both
            // hold the new password.
            session.Credential = newCredential;
            Credential = ExtractCredential(session);
        }

        private static NetworkCredential ExtractCredential(ExplicitCredentialLogonSession session)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            var credential = session.Credential;
            // Makes a fresh NetworkCredential so that later changes to the session's credential do
            // not reach it.
            return new NetworkCredential(credential.UserName, credential.Password, credential.Domain);
        }
    }
}
