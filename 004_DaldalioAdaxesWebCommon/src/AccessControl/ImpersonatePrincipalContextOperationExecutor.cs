using System;
using System.Security.Principal;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Provides operations executed while impersonating the specified identity.
    /// </summary>
    public class ImpersonatePrincipalContextOperationExecutor : IPrincipalContextOperationExecutor
    {
        private readonly IIdentity identity;
        private readonly IImpersonator impersonator;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImpersonatePrincipalContextOperationExecutor" /> class.
        /// </summary>
        /// <param name="identity">
        /// Identity of the principal that needs to be impersonated.
        /// </param>
        /// <param name="impersonator">
        /// <see cref="IImpersonator"/> object to do impersonation.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="identity" /> or <paramref name="impersonator" /> is <see langword="null" />.
        /// </exception>
        public ImpersonatePrincipalContextOperationExecutor(IIdentity identity, IImpersonator impersonator)
        {
            if (identity == null)
                throw new ArgumentNullException("identity");

            if (impersonator == null)
                throw new ArgumentNullException("impersonator");

            this.identity = identity;
            this.impersonator = impersonator;
        }

        /// <summary>
        /// Performs impersonation of defined identity and calls operation with
        /// user's credentials.
        /// </summary>
        /// <param name="operation">
        /// Operation that will be performed. Can not be <see langword="null" />.
        /// </param>
        public void Execute(IPrincipalContextOperation operation)
        {
            // The impersonation is undone when the delegate returns, even if the operation throws.
            // The operation gets null as its data, so it must act with the impersonated thread
            // identity.
            impersonator.RunImpersonated(identity, () => operation.Execute(null));
        }

        /// <summary>
        /// This runs synchronously inside the impersonation scope and returns a task that is
        /// already complete. An async operation could outlive the scope.
        /// </summary>
        public Task ExecuteAsync(IPrincipalContextOperation operation)
        {
            if (operation == null)
                throw new ArgumentNullException("operation");

            impersonator.RunImpersonated(identity, () => operation.Execute(null));
            return Task.FromResult<object>(null);
        }
    }
}
