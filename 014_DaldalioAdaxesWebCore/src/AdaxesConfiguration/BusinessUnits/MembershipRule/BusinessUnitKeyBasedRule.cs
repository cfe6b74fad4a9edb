using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits.MembershipRule
{
    /// <summary>
    /// Base class for rules referring to directory objects by key.
    /// </summary>
    public abstract class BusinessUnitKeyBasedRule : BusinessUnitMembershipRule
    {
        /// <summary>
        /// Shared by every rule that points at one directory object; the key is fixed after
        /// construction.
        /// </summary>
        private readonly DirectoryObjectKey key;

        /// <summary>
        /// Initializes new instance of <see cref="BusinessUnitKeyBasedRule"/> with the
        /// specified parameters.
        /// </summary>
        protected BusinessUnitKeyBasedRule(bool isExclude, bool isDisabled, DirectoryObjectKey key)
            : base(isExclude, isDisabled)
        {
            // The key is not checked for null here.
            this.key = key;
        }

        /// <summary>
        /// Gets the key of the directory object the current rule refers to.
        /// </summary>
        public DirectoryObjectKey Key
        {
            get { return key; }
        }
    }
}
