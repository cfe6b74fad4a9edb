using System;
using System.Net;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Creates ADSI logon session objects using <see cref="IAdaxesService"/>.
    /// </summary>
    public class AdmLogonSessionFactory : IAdmLogonSessionFactory
    {
        /// <summary>
        /// This is the service used when a session must be built from a NetworkCredential.
        /// </summary>
        private readonly IAdaxesService adaxesService;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmLogonSessionFactory"/> class.
        /// </summary>
        /// <param name="adaxesService">
        /// The Adaxes Service.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="adaxesService"/> is <see langword="null"/>.
        /// </exception>
        public AdmLogonSessionFactory(IAdaxesService adaxesService)
        {
            if (adaxesService == null)
                throw new ArgumentNullException("adaxesService");

            this.adaxesService = adaxesService;
        }

        /// <summary>
        /// Creates the specified logon session using the provided principal's
        /// <see cref="IUserPrincipal.PrincipalContextOperationExecutor"/>.
        /// </summary>
        /// <param name="principal">
        /// The principal.
        /// </param>
        /// <returns>
        /// The logon session of the principal.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="principal" /> is <see langword="null" />.
        /// </exception>
        public IAdmLogonSession Create(IUserPrincipal principal)
        {
            if (principal == null)
                throw new ArgumentNullException("principal");

            // The principal's executor supplies the authentication data, either a logon session or
            // a credential, and the operation turns it into a session.
            var operation = new CreateAdmLogonSessionOperation(adaxesService);
            principal.PrincipalContextOperationExecutor.Execute(operation);
            // Result is read after Execute returns; it is null if the operation never ran.
            return operation.Result;
        }

        private class CreateAdmLogonSessionOperation : IPrincipalContextOperation
        {
            private readonly IAdaxesService adaxesService;
            private IAdmLogonSession result;

            public CreateAdmLogonSessionOperation(IAdaxesService adaxesService)
            {
                if (adaxesService == null)
                    throw new ArgumentNullException("adaxesService");

                this.adaxesService = adaxesService;
            }
            
            /// <summary>
            /// An existing logon session is reused as it is. Any other data is treated as a
            /// NetworkCredential.
            /// </summary>
            public void Execute(object authenticationData)
            {
                var logonSession = authenticationData as IAdmLogonSession;
                if (logonSession != null) {
                    result = logonSession;
                    return;
                }

                // Data that is neither a session nor a credential becomes null here and is passed
                // to CreateLogonSession as null.
                var credential = authenticationData as NetworkCredential;
                result = adaxesService.CreateLogonSession(credential);
            }

            public System.Threading.Tasks.Task ExecuteAsync(object authenticationData)
            {
                Execute(authenticationData);
                // WhenAll with no tasks returns a task that is already complete, because all the
                // work above runs synchronously.
                return System.Threading.Tasks.Task.WhenAll();
            }

            public IAdmLogonSession Result
            {
                get { return result; }
            }
        }
    }
}
