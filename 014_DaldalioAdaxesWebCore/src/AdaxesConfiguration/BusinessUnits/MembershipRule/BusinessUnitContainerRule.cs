using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits.MembershipRule
{
    /// <summary>
    /// Rule determining businsess units considering membership of their objects
    /// to the specifed container.
    /// </summary>
    public class BusinessUnitContainerRule : BusinessUnitScopeRule
    {
        /// <summary>
        /// Narrows the container rule to the listed object types inside the container named by the
        /// key.
        /// </summary>
        private readonly string[] objectTypes;

        /// <summary>
        /// Initializes new instance of <see cref="BusinessUnitContainerRule"/> with the
        /// specified parameters.
        /// </summary>
        public BusinessUnitContainerRule(bool isExclude, bool isDisabled, DirectoryObjectKey key, bool isOneLevel,
            string[] objectTypes) : base(isExclude, isDisabled, key, isOneLevel)
        {
            // The array is kept by reference, not copied; changes made by the caller are seen
            // through ObjectTypes.
            this.objectTypes = objectTypes;
        }

        /// <summary>
        /// Gets the implemented rule type.
        /// </summary>
        public override BusinessUnitMembershipType Type
        {
            get { return BusinessUnitMembershipType.Container; }
        }

        /// <summary>
        /// Gets the list of directory object types to consider within the container
        /// when processing the containers scope.
        /// </summary>
        public string[] ObjectTypes
        {
            get { return objectTypes; }
        }
    }
}
