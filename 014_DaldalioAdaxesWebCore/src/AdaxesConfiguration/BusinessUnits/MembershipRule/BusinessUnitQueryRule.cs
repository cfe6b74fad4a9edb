using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Criteria;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits.MembershipRule
{
    /// <summary>
    /// Rule determining businsess units considering lookup results for specific query. 
    /// </summary>
    public class BusinessUnitQueryRule : BusinessUnitScopeRule
    {
        /// <summary>
        /// The query runs from the key object as its base, using the one-level setting inherited
        /// from the scope rule.
        /// </summary>
        private readonly CriteriaDto criteria;

        /// <summary>
        /// Initializes new instance of <see cref="BusinessUnitQueryRule"/> with the
        /// specified parameters.
        /// </summary>
        public BusinessUnitQueryRule(bool isExclude, bool isDisabled, DirectoryObjectKey key, bool isOneLevel,
            CriteriaDto criteria) : base(isExclude, isDisabled, key, isOneLevel)
        {
            // Criteria are stored as given and may be null.
            this.criteria = criteria;
        }

        /// <summary>
        /// Gets the implemented rule type.
        /// </summary>
        public override BusinessUnitMembershipType Type
        {
            get { return BusinessUnitMembershipType.Query; }
        }

        /// <summary>
        /// Gets the query criteria.
        /// </summary>
        public CriteriaDto Criteria
        {
            get { return criteria; }
        }
    }
}
