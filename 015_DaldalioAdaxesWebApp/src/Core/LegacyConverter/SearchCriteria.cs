/*
 * Mutable holder for one search condition: a property name, a SearchCondition operator, an array
 * of values and a LogicalOperator kept in CompareOperator.
 */
namespace Daldalio.Adaxes.Web.App.Core.LegacyConverter
{
    public class SearchCriteria
    {
        private string property;
        /// <summary>
        /// The underscore prefix is needed because operator is a C# keyword.
        /// </summary>
        private SearchCondition _operator;
        private string[] values;
        private LogicalOperator compareOperator;

        public string Property
        {
            get { return property; }
            set { property = value; }
        }

        public SearchCondition Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }

        public string[] Values
        {
            get { return values; }
            set { values = value; }
        }

        public LogicalOperator CompareOperator
        {
            get { return compareOperator; }
            set { compareOperator = value; }
        }
    }
}
