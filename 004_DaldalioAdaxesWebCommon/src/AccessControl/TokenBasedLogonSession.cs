using System;
using System.Security.Principal;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Provides base class for all logon session objects created by providing access to
    /// authenticated user account via independently representation and application (not AD) storage.
    /// </summary>
    public abstract class TokenBasedLogonSession : LogonSession
    {
        private readonly RsaPublicKey signatureKey;

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenBasedLogonSession" /> class.
        /// </summary>
        /// <param name="accountInfo">
        /// User's account information.
        /// </param>
        /// <param name="signatureKey">
        /// Public key for the users' user private/public RSA key pair.
        /// </param>
        protected TokenBasedLogonSession(AuthenticatedUserAccountInfo accountInfo, RsaPublicKey signatureKey)
            : base(accountInfo)
        {
            // The key may be null until SpecifySignatureKey is called, which fills it exactly
            // once.
            this.signatureKey = signatureKey;
        }

        /// <summary>
        /// Creates a <see cref="IPrincipalContextOperationExecutor"/> to invoke operations through 
        /// <see cref="IUserPrincipal"/> object in accordance with logon session type.
        /// </summary>
        /// <returns>
        /// Operation executor for certain session.
        /// </returns>
        public abstract IPrincipalContextOperationExecutor CreateOperationExecutor();

        /// <summary>
        /// Creates <see cref="UserPrincipal"/> for the session identity, account information and signature key.
        /// </summary>
        /// <param name="principalContextOperationExecutor">
        /// Executor that performs operations on behalf of the principal.
        /// </param>
        /// <returns>
        /// User Principal that represents current identity.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principalContextOperationExecutor" /> is <see langword="null" />.
        /// </exception>
        public sealed override IUserPrincipal CreatePrincipal(IPrincipalContextOperationExecutor principalContextOperationExecutor)
        {
            // This override is sealed, so each session type changes only the identity, through
            // CreateIdentity.
            if (principalContextOperationExecutor == null)
                throw new ArgumentNullException("principalContextOperationExecutor");

            // The signature key passed on may be null if none has been set yet.
            return new UserPrincipal(
                CreateIdentity(),
                AccountInfo,
                principalContextOperationExecutor,
                signatureKey,
                true);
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
        /// <exception cref="ArgumentNullException"><paramref name="newKey" /> is <see langword="null" />.</exception>
        /// <exception cref="InvalidOperationException">
        /// Session keys can't be changed if a signature key already presents.
        /// </exception>
        public abstract TokenBasedLogonSession SpecifySignatureKey(RsaPublicKey newKey);

        /// <summary>
        /// Creates GenericIdentity object to create <see cref="UserPrincipal"/>.
        /// </summary>
        protected abstract GenericIdentity CreateIdentity();

        internal RsaPublicKey SignatureKey
        {
            get { return signatureKey; }
        }
    }
}
