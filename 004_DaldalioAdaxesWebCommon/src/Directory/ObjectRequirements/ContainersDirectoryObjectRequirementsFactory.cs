/*
 * Builds search requirements for picking containers in the directory, and answers only requests
 * whose target is Directory. Create merges the request criteria with its settings. It then derives
 * three criteria from the configured container object types: all of them, all except the plain
 * container class, and only that class, each merged with the request criteria. Allowed domains are
 * computed only for the CreateObject purpose, by resolving the target object type to its schema
 * class and listing the managed domains of that class's directory type.
 */
using System;
using System.Linq;

using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Api;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.Common.Directory.ObjectRequirements
{
    /// <summary>
    /// Provides requirements for directory objects of type "container".
    /// </summary>
    [ServiceRegistration(typeof(IDirectoryObjectRequirementsFactory))]
    public class ContainersDirectoryObjectRequirementsFactory : DirectoryObjectRequirementsFactory
    {
        /// <summary>
        /// Request's additional data parameter name to specify requirements purpose.
        /// </summary>
        public const string ParameterPurpose = "purpose";

        /// <summary>
        /// Request's additional data parameter name to specify container directory object type.
        /// </summary>
        public const string ParameterObjectType = "objectType";

        #region Fields
        /// <summary>
        /// Schema lookup, managed-domain listing and configured container types; all three are
        /// required and checked for null at construction.
        /// </summary>
        private readonly IDirectorySchemaOps schemaOps;
        private readonly IManagedDomainsUtils domainsUtils;
        private readonly IConfigurationUtils configUtils;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the factory.
        /// </summary>
        public ContainersDirectoryObjectRequirementsFactory(
            IDirectorySchemaOps schemaOps,
            IManagedDomainsUtils domainsUtils,
            IConfigurationUtils configUtils,
            ICriteriaUtils criteriaUtils)
            : base(criteriaUtils)
        {
            ExceptionHelper.ThrowIfNull(schemaOps, "schemaOps");
            ExceptionHelper.ThrowIfNull(domainsUtils, "domainsUtils");
            ExceptionHelper.ThrowIfNull(configUtils, "configUtils");

            this.schemaOps = schemaOps;
            this.domainsUtils = domainsUtils;
            this.configUtils = configUtils;
        }
        #endregion

        #region DirectoryObjectRequirementsFactory
        /// <summary>
        /// Creates requirements using the specified request parameters.
        /// </summary>
        /// <param name="request">
        /// Request details.
        /// </param>
        /// <returns>
        /// (<c>null</c>) if <paramref name="request.Target"/> is not equals <see cref="SelectDirectoryObjectTarget.Directory"/>;
        /// otherwise newly created instance of <see cref="ContainerDirectoryObjectRequirementsDto"/>.
        /// </returns>
        public override DirectoryObjectRequirementsDto Create(GetDirectoryObjectRequirementsRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, "request");

            // Any target other than Directory yields null rather than an empty requirements
            // object.
            if (request.Target != SelectDirectoryObjectTarget.Directory)
            {
                return null;
            }

            // Null for any purpose except CreateObject, and an empty array when the object type
            // has no schema class; the DTO keeps that difference.
            string[] allowedDomains = GetAvailableDomains(request);

            var mergedCriteria = MergeCriteriaWithSettings(request.Criteria, request.CriteriaSettings);

            var containerObjectTypes = configUtils.GetContainerObjectTypes();

            // The DefaultCriteria base lists every configured container type.
            var onlyContainersCriteria = new Daldalio.Adaxes.Directory.Criteria.Criteria().AddTypes(containerObjectTypes);

            var criteriaSettings = new Daldalio.Adaxes.Directory.Criteria.Criteria();

            // Builds the type list for ExcludeContainersCriteria, ignoring case, so Container or
            // CONTAINER is dropped too. With configured types container and organizationalUnit,
            // only organizationalUnit remains; if container is the only type, the list ends up
            // empty.
            foreach (var containerObjectType in containerObjectTypes)
            {
                if (!containerObjectType.Equals("container", StringComparison.OrdinalIgnoreCase))
                {
                    criteriaSettings.AddType(containerObjectType);
                }
            }

            // The OnlyContainersCriteria base always holds the single type container, whatever the
            // configuration lists.
            var onlyContainersCriteriaSettings = new Daldalio.Adaxes.Directory.Criteria.Criteria().AddType("container");

            // Each base criteria object is merged with the same mergedCriteria before conversion
            // to its DTO.
            var result = new ContainerDirectoryObjectRequirementsDto
            {
                AllowedDomains = allowedDomains,
                DefaultCriteria = onlyContainersCriteria.MergeWith(mergedCriteria).ToDto(),
                ExcludeContainersCriteria = criteriaSettings.MergeWith(mergedCriteria).ToDto(),
                OnlyContainersCriteria = onlyContainersCriteriaSettings.MergeWith(mergedCriteria).ToDto()
            };

            return result;
        }

        private string[] GetAvailableDomains(GetDirectoryObjectRequirementsRequest request)
        {
            // The purpose comes from the request's additional data under the key purpose. Any
            // value other than CreateObject falls to the default branch and yields null.
            var purpose = request.GetAdditionalDataParameter<ContainersRequirementsPurpose>(ParameterPurpose, false);
            switch (purpose)
            {
                case ContainersRequirementsPurpose.CreateObject:
                    // For CreateObject, the objectType entry (for example user) is read as well
                    // and resolved to its schema class.
                    var objectType = request.GetAdditionalDataParameter<string>(ParameterObjectType, true);
                    var objectClass = schemaOps.GetObjectClass(objectType, true);
                    if (objectClass == null)
                    {
                        return Array.Empty<string>();
                    }
                    // Domain names come from the managed domains of the class's directory type, in
                    // the order the utility returns them.
                    return domainsUtils.GetDomains(objectClass.DirectoryType, true).Select(domain => domain.Name).ToArray();

                default:
                    break;
            }
            return null;
        }
        #endregion
    }
}
