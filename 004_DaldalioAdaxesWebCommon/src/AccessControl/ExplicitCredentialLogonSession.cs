using System;
using System.Net;
using System.Security.Principal;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{

    /// <summary>
    /// Implements logon session based on explicitly supplied credential (user name, password) token.
    /// </summary>
    public class ExplicitCredentialLogonSession : TokenBasedLogonSession
    {
        /// <summary>
        /// This field is not readonly: the executor's SetPassword replaces it after a password
        /// change, so later executors use the new password.
        /// </summary>
        private NetworkCredential credential;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExplicitCredentialLogonSession" /> class.
        /// </summary>
        /// <param name="accountInfo">
        /// User's account information.
        /// </param>
        /// <param name="signatureKey">
        /// Public key for the users' user private/public RSA key pair.
        /// </param>
        /// <param name="credential">
        /// The user credential.
        /// </param>
        public ExplicitCredentialLogonSession(AuthenticatedUserAccountInfo accountInfo, RsaPublicKey signatureKey, NetworkCredential credential) : 
            base(accountInfo, signatureKey)
        {
            if (credential == null)
                throw new ArgumentNullException("credential");

            this.credential = credential;
        }

        /// <summary>
        /// Creates explicit credential-based operation executor to execute operations with permissions of next domain user.
        /// </summary>
        /// <returns>
        /// Operation executor invoking operations with the provided credential representation.
        /// </returns>
        public override IPrincipalContextOperationExecutor CreateOperationExecutor()
        {
            return new ExplicitCredentialLogonSessionOperationExecutor(this);
        }

        /// <summary>
        /// Creates a new instance of the session with the specified RSA signature key.
        /// </summary>
        /// <param name="newKey">
        /// RSA signature key. Must not be <see langword="null"/>.
        /// </param>
        /// <returns>
        /// Another instance of the session object which differs from the current instance only with the signature key specified.
        /// </returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="newKey" /> is <see langword="null" />.</exception>
        /// <exception cref="System.InvalidOperationException">
        /// Session keys can't be changed if a signature key already presents.
        /// </exception>
        public override TokenBasedLogonSession SpecifySignatureKey(RsaPublicKey newKey)
        {
            if (newKey == null)
                throw new ArgumentNullException("newKey");
            // The key can be set only once, on a session that has none; after that the call
            // throws.
            if (SignatureKey != null)
                throw new InvalidOperationException();

            // The same credential instance is shared with the new session, not copied.
            return new ExplicitCredentialLogonSession(this.AccountInfo, newKey, credential);
        }

        /// <summary>
        /// Creates GenericIdentity object to create <see cref="UserPrincipal"/>.
        /// </summary>
        protected override GenericIdentity CreateIdentity()
        {
            // The identity name comes from the credential's user name.
            return new GenericIdentity(NetworkCredentialHelper.ExtractUserName(credential));
        }

        internal NetworkCredential Credential
        {
            get { return credential; }
            set { credential = value; }
        }
    }
}
