using System;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	/// <summary>
	/// Represents country identifier syntax.
	/// </summary>
	internal class CountrySyntax : StringBaseSyntax
	{
		/// <summary>
		/// Gets the type of the syntax.
		/// </summary>
		/// <value>Syntax type.</value>
		public override SyntaxType Type => SyntaxType.Country;

		/// <summary>
		/// Gets ADSI equivalent type.
		/// </summary>
		/// <returns>Corresponding ADSI type</returns>
		protected override ADSTYPEENUM GetAdsTypeEnum()
		{
			// Some attributes are not stored as strings and this can lead to an error. 
			// Using ADSTYPE_CASE_IGNORE_STRING solves the problem.
			return ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
		}

		/// <summary>
		/// Converts an adsi value to display string.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <param name="context">Localization context.</param>
		/// <returns>Result of the conversion</returns>
		protected override string ToDisplayStringCore(object value, LocalizationContext context)
		{
			// The context is checked first because both branches need it.
			ExceptionHelper.ThrowIfNull(context, nameof(context));

			var countryCode = value as string;

			// Non-string values skip the country-name lookup and use the base formatting.
			if (countryCode == null)
				return base.ToDisplayStringCore(value, context);

			// The display name follows the context culture, so the same code can read differently
			// per user.
			return CountryDisplayNames.GetDisplayName(countryCode, context.CultureInfo);
		}
	}
}
