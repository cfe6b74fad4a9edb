using System;
using System.Threading.Tasks;
using System.Web.Http;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    /// <summary>
    /// The controller that supports deleted object restoring.
    /// </summary>
    public class RestoreController : DirectoryObjectOperationsController
    {
        private readonly IResourceProvider resourceProvider;
        private readonly IManagedDomainsUtils managedDomainsUtils;

        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreController"/> class.
        /// </summary>
        /// <param name="directoryObjectProvider">A provider that is used to create <see cref="IDirectoryObject"/> instances.</param>
        /// <param name="configurationRestrictor">A configuration restrictor to use.</param>
        /// <param name="operationExecutor">A provider that is used to execute directory operations.</param>
        /// <param name="resourceProvider">The resources provider.</param>
        /// <param name="managedDomainsUtils">The utilities for obtaining information about managed directories.</param>
        public RestoreController(IDirectoryObjectProvider directoryObjectProvider, IAppConfigurationRestrictor configurationRestrictor, 
            IDirectoryOperationExecutor operationExecutor, IResourceProvider resourceProvider, IManagedDomainsUtils managedDomainsUtils)
            : base(directoryObjectProvider, configurationRestrictor, operationExecutor)
        {
            if (resourceProvider == null)
            {
                throw new ArgumentNullException(nameof(resourceProvider));
            }

            if (managedDomainsUtils == null)
            {
                throw new ArgumentNullException(nameof(managedDomainsUtils));
            }

            this.resourceProvider = resourceProvider;
            this.managedDomainsUtils = managedDomainsUtils;
        }

        /// <summary>
        /// Restores a previously deleted object to the specified target container.
        /// </summary>
        /// <param name="request">The parameters of the operation.</param>
        /// <returns>The result of the operation.</returns>
        [HttpPost, ActionName("RestoreHere")]
        public async Task<OperationResult> RestoreHere(RestoreHereRequest request)
        {
            EnsureThatNotNull(request, nameof(request));

            // The container is loaded even when the recycle bin is not checked, so a missing
            // container fails before any restore is attempted.
            var targetContainer = await GetDirectoryObjectAsync(request.TargetContainer);

            if (request.CheckRecycleBinEnabled)
            {
                // When the container's domain cannot be determined, the check is skipped and the
                // restore proceeds.
                var targetContainerDomain = managedDomainsUtils.GetObjectDomain(targetContainer.GetObjectDN());
                if (targetContainerDomain != null && !targetContainerDomain.IsRecycleBinEnabled)
                {
                    // The domain name is inserted into a localized message formatted with the
                    // current culture.
                    var errorMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, resourceProvider.GetString("Directory.RecycleBinDisabledError_Srv"), targetContainerDomain.Name);

                    var unwillingException = new UnwillingToPerformException(errorMessage);
                    // The refusal is returned as a failed OperationResult instead of being thrown,
                    // so the caller gets the same result shape as an executed operation.
                    return new OperationResult(unwillingException);
                }
            }

            // The object to restore is passed as a key, not loaded here; the operation is left to
            // resolve it.
            var operation = new RestoreHereOperation(targetContainer, request.ObjectToRestore, newName: request.NewName);
            var result = await OperationExecutor.ExecuteOperationAsync(operation);
            return result;
        }
    }
}
