/*
 * Logon session that wraps an existing IAdmLogonSession instead of a credential. Its operation
 * executor hands that session to each operation, and its identity takes the session's Username.
 * SpecifySignatureKey builds a new instance that shares the same IAdmLogonSession.
 */
using System;
using System.Security.Principal;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Implements logon session based on the application pool account which the WebUI application is running under.
    /// </summary>
    public class ServiceLogonSession : TokenBasedLogonSession
    {
        private readonly IAdmLogonSession admLogonSession;

        public ServiceLogonSession(AuthenticatedUserAccountInfo accountInfo, RsaPublicKey signatureKey, IAdmLogonSession admLogonSession)
            : base(accountInfo, signatureKey)
        {
            if(admLogonSession == null)
                throw new ArgumentNullException("admLogonSession");

            this.admLogonSession = admLogonSession;
        }

        public override IPrincipalContextOperationExecutor CreateOperationExecutor()
        {
            return new ServiceLogonSessionOperationExecutor(admLogonSession);
        }

        /// <summary>
        /// A key can be set only once: a session that already has a SignatureKey throws
        /// InvalidOperationException, and the current instance is left unchanged.
        /// </summary>
        public override TokenBasedLogonSession SpecifySignatureKey(RsaPublicKey newKey)
        {
            if (newKey == null)
                throw new ArgumentNullException("newKey");
            if (SignatureKey != null)
                throw new InvalidOperationException();

            return new ServiceLogonSession(AccountInfo, newKey, admLogonSession);
        }

        protected override GenericIdentity CreateIdentity()
        {
            return new GenericIdentity(admLogonSession.Username);
        }
    }
}
