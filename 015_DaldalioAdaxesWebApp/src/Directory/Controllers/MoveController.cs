/*
 * Serves moving directory objects through two endpoints: a GET that lists the managed domain names
 * an object may be moved into, and a POST that performs the move. Both endpoints first check for
 * null input and the Move restriction, then load objects through the base controller. The GET
 * probes the object for children. An object with at least one child is limited to its own domain.
 * Otherwise the GET offers the AD managed domains in the object's forest, leaving out domains of
 * DomainFunctionalLevelType.Second mode other than the object's own. The POST resolves the moving
 * object and the target container and runs a MoveDirectoryObjectOperation through the executor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    /// <summary>
    /// Handles /api/directoryObjects/move operations.
    /// </summary>
    [Route("api/directoryObjects/move")]
    public class MoveController : DirectoryObjectOperationsController
    {
        /// <summary>
        /// Supplies the moving object's domain and the list of managed domains; the constructor
        /// rejects null for it.
        /// </summary>
        private readonly IManagedDomainsUtils managedDomainsUtils;

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveController"/> class.
        /// </summary>
        /// <param name="directoryObjectProvider">The directory object provider.</param>
        /// <param name="configurationRestrictor">The configuration restrictor.</param>
        /// <param name="operationExecutor">TThe directory operation executor.</param>
        /// <param name="managedDomainsUtils">Managed domains utilities.</param>
        public MoveController(IDirectoryObjectProvider directoryObjectProvider,
                              IAppConfigurationRestrictor configurationRestrictor,
                              IDirectoryOperationExecutor operationExecutor,
                              IManagedDomainsUtils managedDomainsUtils)
            : base(directoryObjectProvider, configurationRestrictor, operationExecutor)
        {
            if (managedDomainsUtils is null) throw new ArgumentNullException(nameof(managedDomainsUtils));

            this.managedDomainsUtils = managedDomainsUtils;
        }

        /// <summary>
        /// Get allowed managed domains.
        /// </summary>
        /// <param name="directoryObject">The directory object key which defines view of moving object.</param>
        /// <returns>The collection of allowed managed domains names.</returns>
        [HttpGet]
        public async Task<string[]> GetAllowedManagedDomains(DirectoryObjectKey directoryObject)
        {
            EnsureThatNotNull(directoryObject, nameof(directoryObject));
            EnsureOperationIsAllowed(ConfigurationRestrictor.Move);

            IDirectoryObject dirObject = await GetDirectoryObjectAsync(directoryObject).ConfigureAwait(true);
            // The object's domain is looked up from its distinguished name, and its Name and
            // ForestName drive both branches below.
            ManagedDomainDto movingObjectDomain = managedDomainsUtils.GetObjectDomain(dirObject.GetObjectDN());
            // Starts permissive; only finding a child object turns cross-domain moving off.
            bool allowCrossDomainMoving = true;

            // A COMException from the child search is swallowed, which leaves cross-domain moving
            // allowed.
            try
            {
                IDirectorySearcher searcher = dirObject.FindChildObject(false);
                searcher.CreateObjectParameters = new CreateDirectoryObjectDtoParameters();
                // Only whether any child exists matters, so the search stops after one result.
                searcher.SizeLimit = 1;
                using IDirectorySearchResultIterator results = searcher.Execute();
                DirectoryObjectDto[] allDirectoryObjects = await results.GetAllAsync().ConfigureAwait(true);
                // One or more children means the object may stay only in its own domain.
                if (allDirectoryObjects.Length > 0)
                {
                    allowCrossDomainMoving = false;
                }
            }
            catch (COMException)
            {
            }

            if (!allowCrossDomainMoving)
            {
                // Returns just the moving object's domain name, without consulting the managed
                // domain list.
                return new[] { movingObjectDomain.Name };
            }
            else
            {
                // Candidate domains come from the AD managed domains; the filter below keeps only
                // the moving object's forest.
                IList<ManagedDomainDto> domains = managedDomainsUtils.GetDomains(DirectoryTypes.AD, true);
                var domainNames = new List<string>();
                foreach (ManagedDomainDto domain in domains)
                {
                    // Forest and domain names are compared case-insensitively. Example: with
                    // domains A (own), B and C in the object's forest, where B and C are in Second
                    // mode and only A and B are not, the result is A and B, excluding C.
                    if (StringComparer.OrdinalIgnoreCase.Equals(movingObjectDomain.ForestName, domain.ForestName))
                    {
                        // A domain of this mode is allowed only when it is the moved object's own domain.
                        if (domain.Mode != DomainFunctionalLevelType.Second ||
                            StringComparer.OrdinalIgnoreCase.Equals(movingObjectDomain.Name, domain.Name))
                        {
                            domainNames.Add(domain.Name);
                        }
                    }
                }
                // Can be empty if no managed domain shares the object's forest, since the own
                // domain is added only when GetDomains returns it.
                return domainNames.ToArray();
            }
        }

        /// <summary>
        /// Moves the object.
        /// </summary>
        /// <param name="request">The move object request.</param>
        /// <returns>Operation result.</returns>
        [HttpPost]
        public async Task<OperationResult> MoveObject([FromBody] MoveObjectRequest request)
        {
            EnsureThatNotNull(request, nameof(request));
            EnsureOperationIsAllowed(ConfigurationRestrictor.Move);

            // The moving object is resolved before the target container, so a bad moving object
            // fails first.
            IDirectoryObject movingObject = await GetDirectoryObjectAsync(request.DirectoryObject).ConfigureAwait(true);
            IDirectoryObject targetContainer = await GetDirectoryObjectAsync(request.TargetContainer).ConfigureAwait(true);
            // The operation takes the target container first, then the object being moved.
            MoveDirectoryObjectOperation operation = new(targetContainer, movingObject);
            OperationResult result = await OperationExecutor.ExecuteOperationAsync(operation).ConfigureAwait(true);
            return result;
        }
    }
}
