/*
 * Shows a 32-bit period as a localized day count, reading the value as seconds or as days
 * depending on the syntax type given at construction.
 */
using Daldalio.Adaxes.Utils;
using System.Globalization;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes;

internal class Int32PeriodAsDaysSyntax : Int32Syntax
{
    private readonly SyntaxType type;

    public Int32PeriodAsDaysSyntax(SyntaxType type)
    {
        this.type = type;
    }

    public override SyntaxType Type => type;

    protected override string ToDisplayStringCore(object value, LocalizationContext context)
    {
        int intValue = (int)value;
        int days;
        if (type == SyntaxType.Int32PeriodSecondsAsDays)
        {
            // Integer division truncates, so 172800 seconds is 2 days and 100000 seconds is 1 day.
            days = intValue / (24 * 60 * 60);
        }
        else
        {
            days = intValue;
        }
        if (days == 1)
        {
            return context.GetString(InjectableResourceId.OneDay);
        }
        else
        {
            // The number is formatted with the culture of LocalizationContext.Current, not that of
            // context.
            return string.Format(LocalizationContext.Current.CultureInfo,
                context.GetString(InjectableResourceId.DaysTemplate),
                days);
        }
    }
}
