using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Api;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.Common.Directory.ObjectRequirements
{
    /// <summary>
    /// Provides configuration requirements for directory object (directory store object) of group.
    /// </summary>
    [ServiceRegistration(typeof(IDirectoryObjectRequirementsFactory))]
    public class GroupsToRemoveFromRequirementsFactory : DirectoryObjectRequirementsFactory
    {
        /// <summary>
        /// Initializes a new instance of the factory.
        /// </summary>
        /// <param name="criteriaUtils">
        /// Utilities for working with search criteria.
        /// </param>
        public GroupsToRemoveFromRequirementsFactory(ICriteriaUtils criteriaUtils)
            : base(criteriaUtils)
        {
        }

        /// <summary>
        /// Creates requirements using the specified request parameters.
        /// </summary>
        /// <param name="request">
        /// Request details.
        /// </param>
        /// <returns>
        /// (<c>null</c>) if <paramref name="request.Target"/> is not equals <see cref="SelectDirectoryObjectTarget.GroupsToRemoveFrom"/>;
        /// otherwise newly created instance of <see cref="DirectoryObjectRequirementsDto"/>.
        /// </returns>
        public override DirectoryObjectRequirementsDto Create(GetDirectoryObjectRequirementsRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, "request");

            if (request.Target != SelectDirectoryObjectTarget.GroupsToRemoveFrom)
            {
                return null;
            }

            // Request criteria are merged last, so they add to the group filter built here.
            var requestCriteria = MergeCriteriaWithSettings(request.Criteria, request.CriteriaSettings);

            // Each key becomes a value joined with And, so a group matches only if it directly
            // contains every given object.
            var filter = new SimpleCriteriaItem
            {
                Property = "adm-SearchAttrDirectMembers",
                Operator = "eq",
                ValueLogicalOperator = LogicalOperator.And
            };

            if (request.Keys != null)
            {
                foreach (var key in request.Keys)
                {
                    filter.AddValue(key.ToCriteriaValue());
                }
            }

            // With no keys the filter is dropped, so all groups are offered; an empty value list
            // would leave the filter holding no value at all.
            if (filter.Values.Count == 0)
            {
                filter = null;
            }

            var allCriteria = new Daldalio.Adaxes.Directory.Criteria.Criteria().AddType("group", filter).MergeWith(requestCriteria);

            var result = new DirectoryObjectRequirementsDto
            {
                DefaultCriteria = allCriteria.ToDto()
            };

            return result;
        }
    }
}
