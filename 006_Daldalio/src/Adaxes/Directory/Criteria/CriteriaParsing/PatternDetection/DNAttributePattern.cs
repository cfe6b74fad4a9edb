/*
 * Turns a matched DN-attribute filter into a single-condition Criteria under the "*" type key,
 * using the property, operator and optional fixed value captured at construction.
 */
namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection
{
    internal class DNAttributePattern : Pattern
    {
        private readonly string property;
        private readonly string compareOperator;
        private readonly object value;

        public DNAttributePattern(PatternInfo patternInfo, string property, string compareOperator, object value = null) : base(patternInfo)
        {
            this.property = property;
            this.compareOperator = compareOperator;
            this.value = value;
        }

        protected override Criteria TryCreateCriteria(DetectPatternContext context)
        {
            var item = new SimpleCriteriaItem
            {
                Property = property,
                Operator = compareOperator
            };

            // A null value means the value comes from the matched placeholder. A non-null value,
            // as used by the presence patterns, is a fixed boolean added as it is.
            if (value == null)
            {
                // The target property name is passed along with the parameter name. If the context
                // cannot supply a value, null is returned and no criteria is produced.
                if (!context.TryGetParameterAsAttrValue(ValueParamName, item.Property, out var parameterValue))
                {
                    return null;
                }
                item.AddValue(parameterValue);
            }
            else
            {
                item.AddValue(value);
            }

            var criteria = new Criteria();
            criteria.AddType("*", item);

            return criteria;
        }

    }
}
