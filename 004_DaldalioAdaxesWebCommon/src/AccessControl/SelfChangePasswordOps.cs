using System;
using System.Linq;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Provides ability to change password on behalf of a regular user.
    /// </summary>
    public class SelfChangePasswordOps : ISelfChangePasswordOps
    {
        private readonly IAdmObjectProvider objectProvider;
        private readonly WebUIConfiguration activeConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelfChangePasswordOps" /> class.
        /// </summary>
        public SelfChangePasswordOps(IAdmObjectProvider objectProvider, WebUIConfiguration activeConfiguration)
        {
            if (objectProvider == null)
                throw new ArgumentNullException("objectProvider");

            if (activeConfiguration == null)
                throw new ArgumentNullException("activeConfiguration");

            this.objectProvider = objectProvider;
            this.activeConfiguration = activeConfiguration;
        }

        /// <summary>
        /// Executes changing operation.
        /// </summary>
        /// <param name="parameters">
        /// Parameters of the operation.
        /// </param>
        /// <returns>
        /// A <see cref="OperationResult" />
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="parameters" /> is <see langword="null" />.</exception>
        public async Task<OperationResult> ChangePasswordAsync(SelfChangePasswordParameters parameters)
        {
            if (parameters == null)
                throw new ArgumentNullException("parameters");

            // The username parameters are read from the active configuration on every call, so
            // configuration changes apply to the next call.
            var signInUsernameSettings = activeConfiguration.SignInUsernameSettings;
            var usernameParameters = new UsernameParameters(
                signInUsernameSettings.DefaultDomain,
                signInUsernameSettings.UsernameProperties.ToArray());
            // The cast assumes the backend root DSE wrapper supports password change; if it does
            // not, an InvalidCastException is thrown.
            var backendRootDse = (IAdmChangePasswordOpsWrapper)await GetBackendRootDseAsync();

            return await backendRootDse.ChangeUserPasswordAsync(
                                            parameters, 
                                            usernameParameters);
        }

        private System.Threading.Tasks.Task<IAdmTopWrapper> GetBackendRootDseAsync()
        {
            return objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.BackendRootDse);
        }
    }
}
