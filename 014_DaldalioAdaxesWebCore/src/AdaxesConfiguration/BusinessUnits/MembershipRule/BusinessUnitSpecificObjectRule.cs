using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits.MembershipRule
{
    /// <summary>
    /// Simple rule determining businsess units considering membership of their objects
    /// to the objects specifed.
    /// </summary>
    public class BusinessUnitSpecificObjectRule : BusinessUnitKeyBasedRule
    {
        /// <summary>
        /// Initializes new instance of <see cref="BusinessUnitSpecificObjectRule"/> with the
        /// specified parameters.
        /// </summary>
        public BusinessUnitSpecificObjectRule(bool isExclude, bool isDisabled, DirectoryObjectKey key)
            : base(isExclude, isDisabled, key)
        {
        }

        /// <summary>
        /// Gets the implemented rule type.
        /// </summary>
        public override BusinessUnitMembershipType Type
        {
            // Also the base of the group rule, which reports Group instead, so check Type rather
            // than the class.
            get { return BusinessUnitMembershipType.Specific; }
        }
    }
}
