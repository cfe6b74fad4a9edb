using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits.MembershipRule
{
    /// <summary>
    /// Base class for rules defining scope for its objects.
    /// </summary>
    public abstract class BusinessUnitScopeRule : BusinessUnitKeyBasedRule
    {
        /// <summary>
        /// Adds a lookup depth to the key, which names the object the lookup starts from.
        /// </summary>
        private readonly bool isOneLevel;

        /// <summary>
        /// Initializes new instance of <see cref="BusinessUnitScopeRule"/> with the
        /// specified parameters.
        /// </summary>
        protected BusinessUnitScopeRule(bool isExclude, bool isDisabled, DirectoryObjectKey key, bool isOneLevel)
            :
                base(isExclude, isDisabled, key)
        {
            // True limits processing to one level below the key object; false allows a deeper
            // lookup.
            this.isOneLevel = isOneLevel;
        }

        /// <summary>
        /// Gets the value indicating whether rule processing should be limited
        /// to a one-level lookup.
        /// </summary>
        public bool IsOneLevel
        {
            get { return isOneLevel; }
        }
    }
}
