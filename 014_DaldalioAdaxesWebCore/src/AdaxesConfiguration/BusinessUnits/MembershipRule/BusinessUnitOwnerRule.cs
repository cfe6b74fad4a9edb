namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits.MembershipRule
{
    /// <summary>
    /// Represents membership rule referring to the objects owned by the specified user.
    /// </summary>
    public class BusinessUnitOwnerRule : BusinessUnitMembershipRule
    {
        /// <summary>
        /// Initializes new instance of <see cref="BusinessUnitOwnerRule"/> with the
        /// specified parameters.
        /// </summary>
        public BusinessUnitOwnerRule(bool isExclude, bool isDisabled)
            : base(isExclude, isDisabled)
        {
        }

        /// <summary>
        /// Gets the implemented rule type.
        /// </summary>
        public override BusinessUnitMembershipType Type
        {
            // Needs no key or scope: membership follows ownership by the user, so only the exclude
            // and disabled flags apply.
            get { return BusinessUnitMembershipType.Owner; }
        }
    }
}
