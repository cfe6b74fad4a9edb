using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    /// <summary>
    /// Handles /api/directoryObjects/account requests.
    /// </summary>
    [Route("api/directoryObjects/account")]
    public class AccountController : DirectoryObjectOperationsController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AccountController" /> class.
        /// </summary>
        /// <param name="directoryObjectProvider">The directory object provider.</param>
        /// <param name="configurationRestrictor">The configuration restrictor.</param>
        /// <param name="operationExecutor">TThe directory operation executor.</param>
        public AccountController(IDirectoryObjectProvider directoryObjectProvider,
                                IAppConfigurationRestrictor configurationRestrictor,
                                IDirectoryOperationExecutor operationExecutor)
            : base(directoryObjectProvider, configurationRestrictor, operationExecutor)
        {
        }

        /// <summary>
        /// Disables the account.
        /// </summary>
        /// <param name="request">The request that defines account to disable.</param>
        /// <returns>Operation result.</returns>
        [HttpPost("disable")]
        public async Task<OperationResult> Disable(DisableAccountRequest request)
        {
            EnsureThatNotNull(request, nameof(request));
            // The permission is checked before the object is loaded, so a request for a disallowed
            // action never reaches the directory.
            EnsureOperationIsAllowed(ConfigurationRestrictor.DisableAccount);

            IDirectoryObject directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject).ConfigureAwait(true);
            DisableAccountOperation operation = new(directoryObject);
            OperationResult result = await this.OperationExecutor.ExecuteOperationAsync(operation).ConfigureAwait(true);
            return result;
        }

        /// <summary>
        /// Enables the account.
        /// </summary>
        /// <param name="request">The request that defines account to enable.</param>
        /// <returns>Operation result.</returns>
        [HttpPost("enable")]
        public async Task<OperationResult> Enable(EnableAccountRequest request)
        {
            EnsureThatNotNull(request, nameof(request));
            // Enabling has its own restrictor entry, separate from DisableAccount, so a
            // configuration can allow one without the other.
            EnsureOperationIsAllowed(ConfigurationRestrictor.EnableAccount);

            IDirectoryObject directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject).ConfigureAwait(true);
            // Enabling reuses DisableAccountOperation, switched by enable: true.
            DisableAccountOperation operation = new(directoryObject, enable: true);
            OperationResult result = await this.OperationExecutor.ExecuteOperationAsync(operation).ConfigureAwait(true);
            return result;
        }

        /// <summary>
        /// Unlocks the account.
        /// </summary>
        /// <param name="request">The request that defines account to unlock.</param>
        /// <returns>Operation result.</returns>
        [HttpPost("unlock")]
        public async Task<OperationResult> Unlock(UnlockAccountRequest request)
        {
            EnsureThatNotNull(request, nameof(request));
            // Unlock is governed only by the UnlockAccount restriction, not by the enable or
            // disable settings.
            EnsureOperationIsAllowed(ConfigurationRestrictor.UnlockAccount);

            IDirectoryObject directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject).ConfigureAwait(true);
            UnlockAccountOperation operation = new(directoryObject);
            OperationResult result = await this.OperationExecutor.ExecuteOperationAsync(operation).ConfigureAwait(true);
            return result;
        }

        /// <summary>
        /// Resets the account.
        /// </summary>
        /// <param name="request">The request that defines account to reset.</param>
        /// <returns>Operation result.</returns>
        [HttpPost("reset")]
        public async Task<OperationResult> Reset(ResetAccountRequest request)
        {
            EnsureThatNotNull(request, nameof(request));
            // Reset is governed by its own ResetAccount restriction, checked before the object is
            // loaded.
            EnsureOperationIsAllowed(ConfigurationRestrictor.ResetAccount);

            IDirectoryObject directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject).ConfigureAwait(true);
            ResetAccountOperation operation = new(directoryObject);
            OperationResult result = await this.OperationExecutor.ExecuteOperationAsync(operation).ConfigureAwait(true);
            return result;
        }
    }
}
