using System;
using System.Security.Principal;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Represents authentication session (see <see cref="ISessionManager"/>) for authenticated user.
    /// </summary>
    public abstract class LogonSession
    {
        private AuthenticatedUserAccountInfo accountInfo;

        /// <summary>
        /// Creates <see cref="IUserPrincipal"/> to give application access to information about authenticated user account and 
        /// perform domain operations on behalf of this user.
        /// </summary>
        /// <param name="principalContextOperationExecutor">Operation that allows to perform an operation to which <see cref="IPrincipalContext"/> is passed.</param>
        /// <returns>Object implementing <see cref="IUserPrincipal"/> interface to access basic user account information and impersonate user to operate with AD on his/her behalf.</returns>
        public abstract IUserPrincipal CreatePrincipal(IPrincipalContextOperationExecutor principalContextOperationExecutor);

        protected LogonSession(AuthenticatedUserAccountInfo accountInfo)
        {
            // Every session must carry account info; derived sessions depend on it when they build
            // principals.
            if (accountInfo == null)
                throw new ArgumentNullException("accountInfo");

            this.accountInfo = accountInfo;
        }

        protected internal AuthenticatedUserAccountInfo AccountInfo
        {
            get { return accountInfo; }
        }
    }
}
