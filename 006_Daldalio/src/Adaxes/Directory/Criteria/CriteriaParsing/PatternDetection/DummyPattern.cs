/*
 * A pattern that ignores the match context and returns a new Criteria on every call. That Criteria
 * holds one condition, built from the constructor's property, operator and value, filed under
 * objectType ("*" unless another type is given).
 */
namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection
{
    internal class DummyPattern : Pattern
    {
        private readonly string property;
        private readonly string @operator;
        private readonly object value;
        private readonly string objectType;

        public DummyPattern(PatternInfo patternInfo, string property, string @operator, object value, string objectType = "*") : base(patternInfo)
        {
            this.property = property;
            this.@operator = @operator;
            this.value = value;
            this.objectType = objectType;
        }

        protected override Criteria TryCreateCriteria(DetectPatternContext context)
        {
            var criteria = new Criteria();

            // Unlike DNAttributePattern, there is no null branch here. The stored value is always
            // added as it stands.
            var item = new SimpleCriteriaItem
            {
                Property = property,
                Operator = @operator,
                Values = { value }
            };

            criteria.AddType(objectType, item);
            return criteria;
        }
    }
}
