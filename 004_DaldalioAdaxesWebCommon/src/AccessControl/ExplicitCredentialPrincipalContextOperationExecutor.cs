using System;
using System.Net;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Provides operations with explicitly specified credential (user name, password, domain) tokens.
    /// </summary>
    public class ExplicitCredentialPrincipalContextOperationExecutor : IPrincipalContextOperationExecutor
    {
        /// <summary>
        /// This is replaced by the derived executor after a password change, so later Execute calls
        /// use the new value.
        /// </summary>
        private NetworkCredential credential;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExplicitCredentialPrincipalContextOperationExecutor" />
        /// class.
        /// </summary>
        /// <param name="credential">
        /// The credential.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="credential" /> is <see langword="null" />.
        /// </exception>
        public ExplicitCredentialPrincipalContextOperationExecutor(NetworkCredential credential)
        {
            if (credential == null)
                throw new ArgumentNullException("credential");

            this.credential = credential;
        }

        /// <summary>
        /// Performs operation with supplied credential.
        /// </summary>
        /// <param name="operation">
        /// Operation that will be performed. Must not be <see langword="null" />.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="operation"/> is <see langword="null" />.
        /// </exception>
        public void Execute(IPrincipalContextOperation operation)
        {
            if (operation == null)
                throw new ArgumentNullException("operation");

            // The operation gets the credential itself as its authentication data.
            operation.Execute(credential);
        }

        public Task ExecuteAsync(IPrincipalContextOperation operation)
        {
            if (operation == null)
                throw new ArgumentNullException("operation");

            return operation.ExecuteAsync(credential);
        }

        internal NetworkCredential Credential
        {
            get { return credential; }
            set { credential = value; }
        }
    }
}
