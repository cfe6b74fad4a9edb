/*
 * Concrete date/time pattern. It reads the attribute name from the bound parameters and accepts it
 * only if the schema gives it DateTime syntax. It turns a date value reference into a whole-day
 * offset taken from the reference's modifier.
 */
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection
{
    internal class DateTimeAttributePattern : DateTimeAttributePatternBase
    {
        public DateTimeAttributePattern(PatternInfo patternInfo, string comparisonOperator) : base(patternInfo, comparisonOperator)
        {
        }

        protected override string GetAttributeName(DetectPatternContext context)
        {
            // A missing or empty parameter gives null, which TryCreateCriteria treats as no match.
            if (!context.TryGetParameter(AttributeParamName, out string attributeName) || string.IsNullOrEmpty(attributeName))
            {
                return null;
            }
            return attributeName;
        }

        protected override bool IsAttributeApplicable(string attributeName, DetectPatternContext context)
        {
            return context.ParsingContext.Context.Schema.GetAttributeSyntax(attributeName).Type == SyntaxType.DateTime;
        }

        /// <summary>
        /// Accepts only a DateValueReferenceModifier that converts to UTC and shifts purely by
        /// days; any hour, minute, second, month or year offset fails. With isMidnightRequired the
        /// time must be set to exactly 00:00; otherwise no time may be set at all. Example: AddDays
        /// -7 with no SetTimeSpan and isMidnightRequired false gives result -7.
        /// </summary>
        protected override bool TryExtractDayNumber(ValueReference valueReference, bool isMidnightRequired, out int result)
        {
            result = 0;
            if (!(valueReference.Modifier is DateValueReferenceModifier modifier))
            {
                return false;
            }
            if (!modifier.ConvertToUtc)
            {
                return false;
            }
            if (modifier.AddHours != 0 || modifier.AddMinutes != 0 || modifier.AddSeconds != 0 || modifier.AddMonths != 0 || modifier.AddYears != 0)
            {
                return false;
            }
            if (isMidnightRequired)
            {
                if (!modifier.SetTimeSpan.HasValue || modifier.SetTimeSpan.Value != System.TimeSpan.Zero)
                {
                    return false;
                }
            }
            else
            {
                if (modifier.SetTimeSpan.HasValue)
                {
                    return false;
                }
            }
            result = modifier.AddDays;
            return true;
        }
    }
}
