/*
 * Shows an Int32 attribute stored in seconds as a localized count of whole days. A count of
 * exactly one uses its own resource string, and every other count goes through the days template.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate", Justification = "Internal fields caching")]
	internal class Int32PeriodDaysSyntax : Int32Syntax
	{
		public override SyntaxType Type
		{
			get
			{
				return SyntaxType.Int32PeriodDays;
			}
		}

		protected override string ToDisplayStringCore(object value, LocalizationContext context)
		{
			// Integer division truncates: 172800 gives 2 days, and 86399 gives 0 days. A null
			// value or a non-int value fails at this cast.
			int daysCount = (int)value / 86400;

			// Exactly one day takes a separate resource, so the template only has to handle other
			// counts such as 0 or 2.
			if (daysCount == 1)
			{
				return context.GetString(InjectableResourceId.OneDay);
			}

			return string.Format(
				LocalizationContext.Current.CultureInfo,
				context.GetString(InjectableResourceId.DaysTemplate),
				daysCount);
		}
	}
}
