namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits.MembershipRule
{
    /// <summary>
    /// Base class for rules defining membership of the directory objects
    /// to the business unit.
    /// </summary>
    public abstract class BusinessUnitMembershipRule
    {
        /// <summary>
        /// Common flags for every rule; Type tells consumers which subclass to cast to.
        /// </summary>
        private readonly bool isExclude;
        private readonly bool isDisabled;

        /// <summary>
        /// Initializes new instance of <see cref="BusinessUnitMembershipRule"/> with the
        /// specified parameters.
        /// </summary>
        protected BusinessUnitMembershipRule(bool isExclude, bool isDisabled)
        {
            // Both flags are fixed at construction; a rule cannot be switched on or off later,
            // only rebuilt.
            this.isExclude = isExclude;
            this.isDisabled = isDisabled;
        }

        /// <summary>
        /// Returns the type of the current rule.
        /// </summary>
        public abstract BusinessUnitMembershipType Type { get; }

        /// <summary>
        /// Gets a value indicating whether the rule serves
        /// to exclude its members from the results.
        /// </summary>
        public bool IsExclude
        {
            get { return isExclude; }
        }

        /// <summary>
        /// Gets a value indicating whether the rule is disabled.
        /// </summary>
        public bool IsDisabled
        {
            // A disabled rule stays in the rule list but is meant to be left out when membership
            // is evaluated.
            get { return isDisabled; }
        }
    }
}
