namespace Daldalio.Adaxes.Utils
{
	using Daldalio.Adaxes.Directory.Schema;
	using System;

	/// <summary>
	/// Provides methods to format a property value in a form suitable for display.
	/// </summary>
	public static class PropertyValueFormatter
	{
		/// <summary>
		/// Converts a property value into the string in a form suitable for display.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		/// <param name="propertyValue">The property value. Can be <see langword="null"/>.</param>
		/// <param name="propertySyntaxDetector">
		/// The <see cref="IPropertySyntaxDetector"/> object to detect the value's syntax. Must not be <see langword="null"/>.
		/// </param>
		/// <returns>A string containing the <paramref name="propertyValue"/>, formatted in the manner specified by <paramref name="propertyName"/>.</returns>
		/// <exception cref="ArgumentNullException">The value of <paramref name="propertySyntaxDetector"/> is <see langword="null"/>.</exception>
		public static string ConvertValueToString(string propertyName, object propertyValue, IPropertySyntaxDetector propertySyntaxDetector)
		{
			// A null value gives an empty string before arguments are checked, so a null detector
			// is only rejected for non-null values.
			if (propertyValue == null)
			{
				return string.Empty;
			}

			// Without a property name no syntax can be found, so plain ToString is used.
			if (string.IsNullOrEmpty(propertyName))
			{
				return propertyValue.ToString();
			}

			if (propertySyntaxDetector == null)
			{
				throw new ArgumentNullException(nameof(propertySyntaxDetector));
			}

			Syntax syntax = propertySyntaxDetector.DetectSyntax(propertyName);
			return ConvertValueToString(propertyValue, syntax);
		}

		/// <summary>
		/// Converts a property value into the string in a form suitable for display.
		/// </summary>
		/// <param name="propertyValue">The property value. Can be <see langword="null"/>.</param>
		/// <param name="syntax">The <see cref="Syntax"/> object describing the value. Must not be <see langword="null"/>.</param>
		/// <returns>A string containing the <paramref name="propertyValue"/> in the form suitable for display.</returns>
		/// <exception cref="ArgumentNullException">The value of <paramref name="syntax"/> is <see langword="null"/>.</exception>
		public static string ConvertValueToString(object propertyValue, Syntax syntax)
		{
			if (propertyValue == null)
			{
				return string.Empty;
			}

			if (syntax == null)
			{
				throw new ArgumentNullException(nameof(syntax));
			}

			try
			{
				// On failure, the syntax inferred from the value's runtime type is tried, then
				// ToString as a last resort.
				return syntax.ToDisplayString(propertyValue, LocalizationContext.Current);
			}
			catch (Exception)
			{
				try
				{
					Syntax syntaxForValue = Syntax.GetSyntaxForValue(propertyValue, false);
					// Unknown inferred syntax is skipped, since it would not format better than
					// ToString.
					if (syntaxForValue.Type != SyntaxType.Unknown)
					{
						return syntaxForValue.ToDisplayString(propertyValue, LocalizationContext.Current);
					}
				}
				catch (Exception)
				{
				}
				return propertyValue.ToString();
			}
		}
	}
}
