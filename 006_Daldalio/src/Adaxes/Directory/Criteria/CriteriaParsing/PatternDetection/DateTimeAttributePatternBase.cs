/*
 * Shared logic for date/time patterns. Once a tree has matched, TryCreateCriteria gets the
 * attribute name and checks that it applies. It then builds one criteria item according to the
 * pattern's comparison operator and wraps it in a Criteria under the type key '*'. Plain lt and gt
 * keep the bound value as converted by the attribute syntax. Each relative operator instead
 * requires references to adm-CurrentDateTime whose day offsets, extracted by the subclass, fit a
 * fixed rule, and it records a number of days. Any failed step returns null, meaning the pattern
 * does not apply.
 */
using System;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection
{
    internal abstract class DateTimeAttributePatternBase : Pattern
    {
        protected DateTimeAttributePatternBase(PatternInfo patternInfo, string comparisonOperator) : base(patternInfo)
        {
            this.comparisonOperator = comparisonOperator;
        }

        protected override Criteria TryCreateCriteria(DetectPatternContext context)
        {
            string attrName = GetAttributeName(context);
            if (string.IsNullOrEmpty(attrName))
            {
                return null;
            }

            if (!IsAttributeApplicable(attrName, context))
            {
                return null;
            }

            CriteriaItem item = CreateCriteriaItem(attrName, context);
            if (item == null)
            {
                return null;
            }

            Criteria result = new Criteria();
            result.AddType("*", item);
            return result;
        }

        protected string ComparisonOperator => comparisonOperator;

        /// <summary>
        /// Dispatches on the operator given at construction, compared with
        /// CriteriaOperators.Comparer; an operator not listed here gives null.
        /// </summary>
        protected virtual CriteriaItem CreateCriteriaItem(string attrName, DetectPatternContext context)
        {
            if (CriteriaOperators.Comparer.Equals(comparisonOperator, "lt") ||
                CriteriaOperators.Comparer.Equals(comparisonOperator, "gt"))
            {
                // The Value parameter is converted through the attribute syntax, and a value that
                // fails conversion rejects the pattern. A bound null value is accepted and stored
                // as null.
                if (!context.TryGetParameterAsAttrValue(ValueParamName, attrName, out object value))
                {
                    return null;
                }

                return new SimpleCriteriaItem
                {
                    Property = attrName,
                    Operator = comparisonOperator,
                    Values = { value }
                };
            }

            if (CriteriaOperators.Comparer.Equals(comparisonOperator, "occurredMoreThan"))
            {
                return CreateItemWithOccurredMoreThan(attrName, context);
            }

            if (CriteriaOperators.Comparer.Equals(comparisonOperator, "occurredAgo"))
            {
                return CreateItemWithOperatorOccurredAgo(attrName, context);
            }

            if (CriteriaOperators.Comparer.Equals(comparisonOperator, "occurredLessThan"))
            {
                return CreateItemWithOperatorOccurredLessThan(attrName, context);
            }

            if (CriteriaOperators.Comparer.Equals(comparisonOperator, "willOccurInLessThan"))
            {
                return CreateItemWithOperatorWillOccurInLessThan(attrName, context);
            }

            if (CriteriaOperators.Comparer.Equals(comparisonOperator, "willOccurIn"))
            {
                return CreateItemWithOperatorWillOccurIn(attrName, context);
            }

            if (CriteriaOperators.Comparer.Equals(comparisonOperator, "willOccurInMoreThan"))
            {
                return CreateItemWithWillOccurInMoreThan(attrName, context);
            }

            return null;
        }

        /// <summary>
        /// Matches a filter attr &lt;= now + N days with no time set and N &lt; 0. Example: AddDays
        /// -30 gives occurredMoreThan 30. Zero or positive offsets are rejected, so the stored
        /// count is always positive.
        /// </summary>
        private SimpleCriteriaItem CreateItemWithOccurredMoreThan(string attrName, DetectPatternContext context)
        {
            if (!context.TryGetParameterAsValueReference(ValueParamName, out ValueReference valueReference) || !string.Equals(valueReference.ResolvedPropertyName, "adm-CurrentDateTime", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            if (!TryExtractDayNumber(valueReference, false, out int number) || number >= 0)
            {
                return null;
            }
            return new SimpleCriteriaItem
            {
                Property = attrName,
                Operator = "occurredMoreThan",
                Values = { Math.Abs(number) }
            };
        }

        /// <summary>
        /// Matches a range where both bounds are set to midnight, MinValue is N days back (N &lt;
        /// 0) and MaxValue is N+1 days (at most 0). Example: Min -3 and Max -2 give occurredAgo 3;
        /// Min -1 and Max 0 give occurredAgo 1. Any gap other than one day is rejected.
        /// </summary>
        private SimpleCriteriaItem CreateItemWithOperatorOccurredAgo(string attrName, DetectPatternContext context)
        {
            if (!context.TryGetParameterAsValueReference(MinValueParamName, out ValueReference valueReferenceMin) || !string.Equals(valueReferenceMin.ResolvedPropertyName, "adm-CurrentDateTime", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            if (!TryExtractDayNumber(valueReferenceMin, true, out int numberMin) || numberMin >= 0)
            {
                return null;
            }

            if (!context.TryGetParameterAsValueReference(MaxValueParamName, out ValueReference valueReferenceMax) || !string.Equals(valueReferenceMax.ResolvedPropertyName, "adm-CurrentDateTime", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            if (!TryExtractDayNumber(valueReferenceMax, true, out int numberMax) || numberMax > 0)
            {
                return null;
            }

            if (numberMax - numberMin != 1)
            {
                return null;
            }

            return new SimpleCriteriaItem
            {
                Property = attrName,
                Operator = "occurredAgo",
                Values = { Math.Abs(numberMin) }
            };
        }

        /// <summary>
        /// Matches a range from N days back (N &lt; 0) up to now (offset 0), with no time set on
        /// either bound. Example: Min -7 and Max 0 give occurredLessThan 7. Bounds set to midnight
        /// fail here, which separates this case from occurredAgo.
        /// </summary>
        private SimpleCriteriaItem CreateItemWithOperatorOccurredLessThan(string attrName, DetectPatternContext context)
        {
            if (!context.TryGetParameterAsValueReference(MinValueParamName, out ValueReference valueReferenceMin) || !string.Equals(valueReferenceMin.ResolvedPropertyName, "adm-CurrentDateTime", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            if (!TryExtractDayNumber(valueReferenceMin, false, out int numberMin) || numberMin >= 0)
            {
                return null;
            }

            if (!context.TryGetParameterAsValueReference(MaxValueParamName, out ValueReference valueReferenceMax) || !string.Equals(valueReferenceMax.ResolvedPropertyName, "adm-CurrentDateTime", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            if (!TryExtractDayNumber(valueReferenceMax, false, out int numberMax) || numberMax != 0)
            {
                return null;
            }

            return new SimpleCriteriaItem
            {
                Property = attrName,
                Operator = "occurredLessThan",
                Values = { Math.Abs(numberMin) }
            };
        }

        /// <summary>
        /// Matches a range from now (offset 0) to N days ahead (N &gt; 0), with no time set on
        /// either bound. Example: Min 0 and Max 14 give willOccurInLessThan 14; the stored value is
        /// the MaxValue offset.
        /// </summary>
        private SimpleCriteriaItem CreateItemWithOperatorWillOccurInLessThan(string attrName, DetectPatternContext context)
        {
            if (!context.TryGetParameterAsValueReference(MinValueParamName, out ValueReference valueReferenceMin) || !string.Equals(valueReferenceMin.ResolvedPropertyName, "adm-CurrentDateTime", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            if (!TryExtractDayNumber(valueReferenceMin, false, out int numberMin) || numberMin != 0)
            {
                return null;
            }

            if (!context.TryGetParameterAsValueReference(MaxValueParamName, out ValueReference valueReferenceMax) || !string.Equals(valueReferenceMax.ResolvedPropertyName, "adm-CurrentDateTime", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            if (!TryExtractDayNumber(valueReferenceMax, false, out int numberMax) || numberMax <= 0)
            {
                return null;
            }

            return new SimpleCriteriaItem
            {
                Property = attrName,
                Operator = "willOccurInLessThan",
                Values = { numberMax }
            };
        }

        /// <summary>
        /// Matches midnight bounds N and N+1 days ahead, with N &gt; 0. Example: Min 5 and Max 6
        /// give willOccurIn 5. Requiring Min &gt; 0 keeps the range (0, 1) out of this operator.
        /// </summary>
        private SimpleCriteriaItem CreateItemWithOperatorWillOccurIn(string attrName, DetectPatternContext context)
        {
            if (!context.TryGetParameterAsValueReference(MinValueParamName, out ValueReference valueReferenceMin) || !string.Equals(valueReferenceMin.ResolvedPropertyName, "adm-CurrentDateTime", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            if (!TryExtractDayNumber(valueReferenceMin, true, out int numberMin) || numberMin <= 0)
            {
                return null;
            }

            if (!context.TryGetParameterAsValueReference(MaxValueParamName, out ValueReference valueReferenceMax) || !string.Equals(valueReferenceMax.ResolvedPropertyName, "adm-CurrentDateTime", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            if (!TryExtractDayNumber(valueReferenceMax, true, out int numberMax) || numberMax <= 0)
            {
                return null;
            }

            if (numberMax - numberMin != 1)
            {
                return null;
            }

            return new SimpleCriteriaItem
            {
                Property = attrName,
                Operator = "willOccurIn",
                Values = { numberMin }
            };
        }

        /// <summary>
        /// Matches a filter attr &gt;= now + N days with N &gt; 0 and no time set. Example: AddDays
        /// 10 gives willOccurInMoreThan 10; an offset of 0 is rejected.
        /// </summary>
        private SimpleCriteriaItem CreateItemWithWillOccurInMoreThan(string attrName, DetectPatternContext context)
        {
            if (!context.TryGetParameterAsValueReference(ValueParamName, out ValueReference valueReference) || !string.Equals(valueReference.ResolvedPropertyName, "adm-CurrentDateTime", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            if (!TryExtractDayNumber(valueReference, false, out int number) || number <= 0)
            {
                return null;
            }
            return new SimpleCriteriaItem
            {
                Property = attrName,
                Operator = "willOccurInMoreThan",
                Values = { number }
            };
        }

        /// <summary>
        /// Returns null or empty when no usable name is bound; TryCreateCriteria then returns null.
        /// </summary>
        protected abstract string GetAttributeName(DetectPatternContext context);

        protected abstract bool IsAttributeApplicable(string attributeName, DetectPatternContext context);

        /// <summary>
        /// Sets result to the day offset when the reference is a pure day shift. isMidnightRequired
        /// is true only for occurredAgo and willOccurIn, and false for the other relative
        /// operators.
        /// </summary>
        protected abstract bool TryExtractDayNumber(ValueReference valueReference, bool isMidnightRequired, out int result);

        /// <summary>
        /// Set once in the constructor; it selects the branch taken in CreateCriteriaItem.
        /// </summary>
        private readonly string comparisonOperator;
    }
}
