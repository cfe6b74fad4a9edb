/*
 * Reads the attribute name and value captured by a template and produces one criteria item using
 * the operator given at construction. An optional predicate can reject the attribute.
 */
namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection;

internal class AttributeGenericPattern : Pattern
{
    private readonly string comparisonOperator;
    private readonly Func<string, DetectPatternContext, bool>? attributePredicate;

    public AttributeGenericPattern(PatternInfo patternInfo, string comparisonOperator,
        Func<string, DetectPatternContext, bool>? attributePredicate = null) : base(patternInfo)
    {
        this.comparisonOperator = comparisonOperator;
        this.attributePredicate = attributePredicate;
    }

    protected override Criteria? TryCreateCriteria(DetectPatternContext context)
    {
        // A missing or empty name, a name rejected by the predicate, or a value that cannot be
        // converted or is null each returns null, so this pattern does not match.
        if (!context.TryGetParameter(AttributeParamName, out string? attrName) || string.IsNullOrEmpty(attrName))
        {
            return null;
        }
        if (attributePredicate != null && !attributePredicate(attrName, context))
        {
            return null;
        }
        // The value is converted according to the captured attribute, so the same text can become
        // different value types for different attributes.
        if (!context.TryGetParameterAsAttrValue(ValueParamName, attrName, out var value) || value == null)
        {
            return null;
        }
        var criteria = new Criteria();
        criteria.AddType("*", new SimpleCriteriaItem() { Property = attrName, Operator = comparisonOperator, Values = { value } });
        return criteria;
    }
}
