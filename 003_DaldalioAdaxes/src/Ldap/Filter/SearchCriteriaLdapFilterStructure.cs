/*
 * Holds the inputs of a search: an array of property criteria, the logical operator that joins
 * them, and a list of object types. All three are set once in the constructors, and null arrays
 * are replaced by empty ones, so the getters never return null. The getters return the stored
 * arrays themselves, not copies.
 */
namespace Daldalio.Adaxes.Ldap.Filter
{
    public class SearchCriteriaLdapFilterStructure
    {
        private readonly Daldalio.Adaxes.Ldap.Filter.PropertyCriteria.PropertySearchCriterion[] criterionItems;
        private readonly Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM logicalOperator;
        private readonly string[] objectTypes;

        /// <summary>
        /// When only object types are given, there are no criteria and the operator defaults to OR.
        /// </summary>
        public SearchCriteriaLdapFilterStructure(string[] objectTypes)
            : this(null, Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR, objectTypes)
        {
        }

        /// <summary>
        /// When only criteria are given, the object types become an empty array.
        /// </summary>
        public SearchCriteriaLdapFilterStructure(
            Daldalio.Adaxes.Ldap.Filter.PropertyCriteria.PropertySearchCriterion[] criterionItems,
            Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM logicalOperator)
            : this(criterionItems, logicalOperator, null)
        {
        }

        public SearchCriteriaLdapFilterStructure(
            Daldalio.Adaxes.Ldap.Filter.PropertyCriteria.PropertySearchCriterion[] criterionItems,
            Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM logicalOperator,
            string[] objectTypes)
        {
            this.criterionItems = criterionItems ?? new Daldalio.Adaxes.Ldap.Filter.PropertyCriteria.PropertySearchCriterion[0];
            this.logicalOperator = logicalOperator;
            this.objectTypes = objectTypes ?? new string[0];
        }

        public Daldalio.Adaxes.Ldap.Filter.PropertyCriteria.PropertySearchCriterion[] CriterionItems
        {
            get { return criterionItems; }
        }

        public Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM LogicalOperator
        {
            get { return logicalOperator; }
        }

        public string[] ObjectTypes
        {
            get { return objectTypes; }
        }
    }
}
