/*
 * Turns LDAP filter patterns on the account expiry timestamp into criteria items, with the
 * attribute name fixed to accountExpires and every attribute accepted. The hasExpired and
 * hasNotExpired operators become an "expired" item with true or false, but only when the captured
 * value is a plain reference to adm-CurrentDateTime. isNotNever becomes a "ne never" item. Any
 * other operator is handled by the timestamp base class.
 */
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection;

internal class AccountExpiresPattern : TimestampAttributePatternBase
{
    public const string HasExpiredOperator = "hasExpired";
    public const string HasNotExpiredOperator = "hasNotExpired";
    public const string IsNotNeverOperator = "isNotNever";

    public AccountExpiresPattern(PatternInfo patternInfo, string comparisonOperator) : base(patternInfo, comparisonOperator)
    {
    }

    protected override string GetAttributeName(DetectPatternContext context)
    {
        return "accountExpires";
    }

    protected override bool IsAttributeApplicable(string attributeName, DetectPatternContext context)
    {
        return true;
    }

    protected override CriteriaItem? CreateCriteriaItem(string attrName, DetectPatternContext context)
    {
        // For both expiry operators, a value other than a bare current date-time reference returns
        // null, so this pattern yields no item and the filter is not treated as an expiry check.
        if (CriteriaOperators.Comparer.Equals(ComparisonOperator, HasExpiredOperator))
        {
            if (!IsValueCurrentDateTime(context))
            {
                return null;
            }
            return new SimpleCriteriaItem() { Property = attrName, Operator = "expired", Values = { true } };
        }
        if (CriteriaOperators.Comparer.Equals(ComparisonOperator, HasNotExpiredOperator))
        {
            if (!IsValueCurrentDateTime(context))
            {
                return null;
            }
            return new SimpleCriteriaItem() { Property = attrName, Operator = "expired", Values = { false } };
        }
        if (CriteriaOperators.Comparer.Equals(ComparisonOperator, IsNotNeverOperator))
        {
            // This branch needs no value check: the comparison against "never" does not depend on
            // the captured value.
            return new SimpleCriteriaItem() { Property = attrName, Operator = "ne", Values = { "never" } };
        }
        return base.CreateCriteriaItem(attrName, context);
    }

    /// <summary>
    /// The value parameter must resolve to a value reference whose property name equals
    /// adm-CurrentDateTime, compared ignoring case, and it must carry no modifier. Any modifier, or
    /// a value that is not a reference, returns false.
    /// </summary>
    private static bool IsValueCurrentDateTime(DetectPatternContext context)
    {
        if (!context.TryGetParameterAsValueReference(ValueParamName, out var value))
        {
            return false;
        }
        if (!StringComparer.OrdinalIgnoreCase.Equals("adm-CurrentDateTime", value!.ResolvedPropertyName))
        {
            return false;
        }
        if (value.Modifier != null)
        {
            return false;
        }
        return true;
    }
}
