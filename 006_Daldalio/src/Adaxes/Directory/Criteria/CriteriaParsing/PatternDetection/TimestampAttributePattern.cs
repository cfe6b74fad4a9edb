/*
 * A timestamp pattern limited to certain attribute names. An optional allow-list and deny-list,
 * both case-insensitive, are checked first, and then the schema must report timestamp syntax for
 * the attribute. The attribute name comes from the pattern's matched parameters, and a missing or
 * empty value counts as no match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection;

internal class TimestampAttributePattern : TimestampAttributePatternBase
{
    private readonly HashSet<string> applicableFor;
    private readonly HashSet<string> notApplicableFor;

    public TimestampAttributePattern(PatternInfo patternInfo, string comparisonOperator, string[] applicableFor = null,  string[] notApplicableFor = null)
        : base(patternInfo, comparisonOperator)
    {
        if (applicableFor != null)
        {
            // With an allow-list, only attributes named in it pass. With neither list, any
            // timestamp attribute passes.
            this.applicableFor = new HashSet<string>(applicableFor, StringComparer.OrdinalIgnoreCase);
        }

        if (notApplicableFor != null)
        {
            this.notApplicableFor = new HashSet<string>(notApplicableFor, StringComparer.OrdinalIgnoreCase);
        }
    }

    protected override string GetAttributeName(DetectPatternContext context)
    {
        string attributeName;

        // A null return signals that no attribute name was captured for this match.
        if (!context.TryGetParameter(AttributeParamName, out attributeName) || string.IsNullOrEmpty(attributeName))
        {
            return null;
        }

        return attributeName;
    }

    protected override bool IsAttributeApplicable(string attributeName, DetectPatternContext context)
    {
        if (applicableFor != null && !applicableFor.Contains(attributeName))
        {
            return false;
        }

        if (notApplicableFor != null && notApplicableFor.Contains(attributeName))
        {
            return false;
        }

        // Checked after the name lists, so an attribute can be named in a list and still be
        // refused when its syntax is not timestamp.
        if (context.ParsingContext.Context.Schema.GetAttributeSyntax(attributeName).Type !=
            SyntaxType.Timestamp)
        {
            return false;
        }

        return true;
    }
}
