/*
 * Converts a matched timestamp filter pattern into criteria items. The isNever and isUnspecified
 * operators become equality checks against the symbolic values "never" and "unspecified". The "or
 * less/greater" operators and between become two-item compound criteria. Every other operator is
 * handled by the date-time base class. TryExtractDayNumber accepts a date value reference only
 * when its sole adjustment is a whole number of days.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection;

internal abstract class TimestampAttributePatternBase : DateTimeAttributePatternBase
{
    public const string IsNeverOperator = "isNever";
    public const string IsUnspecifiedOperator = "isUnspecified";
    public const string IsUnspecifiedOrLessThanOperator = "isUnspecifiedOrLessThen";
    public const string IsNeverOrGreaterThanOperator = "isNeverOrGreaterThan";
    public const string BetweenOperator = "between";

    /// <summary>
    /// Text "0" formatted with the invariant culture, so it compares exactly with the digits in
    /// LDAP filter values on any locale.
    /// </summary>
    public static readonly string UnspecifiedValue = 0L.ToString(CultureInfo.InvariantCulture);
    /// <summary>
    /// Text form of the largest long value, used in filters for the never case.
    /// </summary>
    public static readonly string NeverValue = 9223372036854775807L.ToString(CultureInfo.InvariantCulture);

    protected TimestampAttributePatternBase(PatternInfo patternInfo, string comparisonOperator)
        : base(patternInfo, comparisonOperator)
    {
    }

    protected override CriteriaItem CreateCriteriaItem(string attrName, DetectPatternContext context)
    {
        // Fixed-value operators need no parameter, so the criteria item is built straight from the
        // attribute name.
        if (CriteriaOperators.Comparer.Equals(ComparisonOperator, IsNeverOperator))
        {
            return new SimpleCriteriaItem
            {
                Property = attrName,
                Operator = "eq",
                Values = { "never" }
            };
        }

        if (CriteriaOperators.Comparer.Equals(ComparisonOperator,IsUnspecifiedOperator))
        {
            return new SimpleCriteriaItem
            {
                Property = attrName,
                Operator = "eq",
                Values = { "unspecified" }
            };
        }

        if (CriteriaOperators.Comparer.Equals(ComparisonOperator,IsUnspecifiedOrLessThanOperator))
        {
            object parsedValue;

            // If the captured value cannot be converted for this attribute, null is returned and
            // no criteria item is produced.
            if (!context.TryGetParameterAsAttrValue(ValueParamName, attrName, out parsedValue))
            {
                return null;
            }

            var innerComparison = new SimpleCriteriaItem
            {
                Property = attrName,
                Operator = "eq",
                Values = { "unspecified" }
            };

            var comparison = new SimpleCriteriaItem
            {
                Property = attrName,
                Operator = "lt",
                Values = { parsedValue }
            };

            // For example, (lastLogon<=X) becomes (lastLogon eq unspecified) OR (lastLogon lt
            // parsed X).
            var compoundCriteria = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.Or,
                Items = { innerComparison, comparison }
            };

            return compoundCriteria;
        }

        if (CriteriaOperators.Comparer.Equals(ComparisonOperator,IsNeverOrGreaterThanOperator))
        {
            object parsedValue;

            if (!context.TryGetParameterAsAttrValue(ValueParamName, attrName, out parsedValue))
            {
                return null;
            }

            var innerComparison = new SimpleCriteriaItem
            {
                Property = attrName,
                Operator = "eq",
                Values = { "never" }
            };

            var comparison = new SimpleCriteriaItem
            {
                Property = attrName,
                Operator = "gt",
                Values = { parsedValue }
            };

            var compoundCriteria = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.Or,
                Items = { innerComparison, comparison }
            };

            return compoundCriteria;
        }

        // Both bounds must convert, otherwise null is returned. The result is strictly gt min AND
        // lt max.
        if (CriteriaOperators.Comparer.Equals(ComparisonOperator, BetweenOperator))
        {
            object minParsedValue;

            if (!context.TryGetParameterAsAttrValue(MinValueParamName, attrName, out minParsedValue))
            {
                return null;
            }

            object maxParsedValue;

            if (!context.TryGetParameterAsAttrValue(MaxValueParamName, attrName, out maxParsedValue))
            {
                return null;
            }

            var comparison1 = new SimpleCriteriaItem
            {
                Property = attrName,
                Operator = "gt",
                Values = { minParsedValue }
            };

            var comparison2 = new SimpleCriteriaItem
            {
                Property = attrName,
                Operator = "lt",
                Values = { maxParsedValue }
            };

            var compoundCriteria = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.And,
                Items = { comparison1, comparison2 }
            };

            return compoundCriteria;
        }

        // Operators not handled here, such as occurredAgo or gt, are passed to the date-time base
        // handling.
        return base.CreateCriteriaItem(attrName, context);
    }

    protected override bool TryExtractDayNumber(ValueReference valueReference, bool isMidnightRequired, out int result)
    {
        result = 0;

        // A reference without a date modifier counts as zero days and is accepted.
        var dateVrModifier = valueReference.Modifier as DateValueReferenceModifier;

        if (dateVrModifier == null)
        {
            return true;
        }

        // Check if any adjustment is applied additionally, other than day adjustment.
        // For example, this will return false for 'currentdate#T1:00 - 1d' or 'currentdate-1y-1d' values.
        if (dateVrModifier.AddHours != 0 ||
            dateVrModifier.AddMinutes != 0 ||
            dateVrModifier.AddSeconds != 0 ||
            dateVrModifier.AddMonths != 0 ||
            dateVrModifier.AddYears != 0)
        {
            return false;
        }

        // Check day settings.
        if (isMidnightRequired)
        {
            // With isMidnightRequired, the time must be set explicitly to 00:00. Without it, no
            // time may be set at all.
            if (!dateVrModifier.SetTimeSpan.HasValue || dateVrModifier.SetTimeSpan.Value != TimeSpan.Zero)
            {
                return false;
            }
        }
        else
        {
            if (dateVrModifier.SetTimeSpan.HasValue)
            {
                return false;
            }
        }

        // For example, a modifier with only AddDays = -7 and, when midnight is required,
        // SetTimeSpan 00:00 gives result -7.
        result = dateVrModifier.AddDays;
        return true;
    }
}
