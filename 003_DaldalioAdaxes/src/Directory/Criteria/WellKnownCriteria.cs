/*
 * Holds prebuilt criteria for common searches. The one shown matches objects of type "user" that
 * meet all three conditions at once. The property builds a new Criteria on every read, so callers
 * can change the result without affecting others.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Directory.Criteria
{
    public static class WellKnownCriteria
    {
        /// <summary>
        /// Gets the list of accounts to be licensed: user accounts, that are neither disabled, 
        /// nor expired and have no on-premises object GUID.
        /// </summary>
        public static Criteria AccountsToBeLicensed =>
            new Criteria(
                new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.And,
                    Items =
                    {
                        new SimpleCriteriaItem
                        {
                            // Each condition holds one boolean; under the expired and empty
                            // operators, GetValuesSafe passes it through without schema
                            // conversion.
                            Property = "accountExpires",
                            Operator = "expired",
                            Values = { false }
                        },
                        new SimpleCriteriaItem
                        {
                            Property = "adm-SearchAttrAccountDisabled",
                            Operator = "eq",
                            Values = { false }
                        },
                        new SimpleCriteriaItem
                        {
                            Property = "onPremisesObjectGuid",
                            Operator = "empty",
                            Values = { true }
                        }
                    }
                },
                "user");
    }
}
