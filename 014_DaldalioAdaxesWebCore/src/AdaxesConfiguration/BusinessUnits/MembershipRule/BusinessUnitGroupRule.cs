using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits.MembershipRule
{
    /// <summary>
    /// Simple rule determining businsess units considering membership of their objects
    /// to the groups specifed.
    /// </summary>
    public class BusinessUnitGroupRule : BusinessUnitSpecificObjectRule
    {
        /// <summary>
        /// Extends the specific-object rule so the key names a group whose members are taken.
        /// </summary>
        private readonly bool includeDirectMembersOnly;

        /// <summary>
        /// Initializes new instance of <see cref="BusinessUnitGroupRule"/> with the
        /// specified parameters.
        /// </summary>
        public BusinessUnitGroupRule(bool isExclude, bool isDisabled, DirectoryObjectKey key,
            bool includeDirectMembersOnly)
            : base(isExclude, isDisabled, key)
        {
            // The property's summary speaks of recursive processing, yet true here means direct
            // members only; read the name, not the summary.
            this.includeDirectMembersOnly = includeDirectMembersOnly;
        }

        /// <summary>
        /// Gets the implemented rule type.
        /// </summary>
        public override BusinessUnitMembershipType Type
        {
            // Overrides the Specific type of the base class, so type checks must test this class
            // before its base.
            get { return BusinessUnitMembershipType.Group; }
        }

        /// <summary>
        /// Gets the value indicating whether the specified nested groups should be
        /// processed recursively.
        /// </summary>
        public bool IncludeDirectMembersOnly
        {
            get { return includeDirectMembersOnly; }
        }
    }
}
