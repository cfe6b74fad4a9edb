using System;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Defines default formatter to convert a value of a property to a string. Uses the syntax detection
	/// provided in the context and the current localization context associated with a thread.
	/// </summary>
	public class PropertyValueFormatter : IPropertyValueFormatter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyValueFormatter"/> class.
		/// </summary>
		public PropertyValueFormatter()
		{
		}

		/// <summary>
		/// Provides the default property value formatter.
		/// </summary>
		public static readonly PropertyValueFormatter Default = new PropertyValueFormatter();

		#region IPropertyValueFormatter overrides

		/// <summary>
		/// Converts <paramref name="val"/> to its equivalent string representation.
		/// </summary>
		/// <param name="propertyName">The name of a directory property. Cannot be empty.</param>
		/// <param name="val">Property value to convert.</param>
		/// <param name="syntaxDetector">Instance of <see cref="IPropertySyntaxDetector"/>.</param>
		/// <returns>
		/// <see cref="Syntax"/> of the <paramref name="propertyName"/>'s string representation of <paramref name="val"/> that
		/// uses the <see cref="IFormatProvider"/> of the current localization context to format the result.
		/// It can be null if <paramref name="val"/> is null.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="propertyName"/> is empty. The <paramref name="syntaxDetector"/> is <see langword="null"/>.
		/// </exception>
		/// <exception cref="DirectorySchemaItemNotFoundException">
		/// The <paramref name="propertyName"/> is not found in the directory schema.
		/// </exception>
		public virtual string ConvertToString(string propertyName, object val, IPropertySyntaxDetector syntaxDetector)
		{
			// A null value returns null before the detector is checked, so a null detector is not
			// reported when there is no value.
			if (val == null)
			{
				return null;
			}

			ExceptionHelper.ThrowIfNull(syntaxDetector, "syntaxDetector");

			// The call throws for a property that is not in the schema. No formatting fallback is
			// attempted.
			Syntax syntax = syntaxDetector.DetectSyntax(propertyName);
			string strVal = syntax.ToString(val, LocalizationContext.Current);

			return strVal;
		}

		#endregion IPropertyValueFormatter overrides
	}
}
