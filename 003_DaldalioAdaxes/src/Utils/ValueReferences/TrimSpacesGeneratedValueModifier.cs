using System;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Removes the leading and trailing whitespace from the modified value.
	/// If the value is not a <see cref="String"/>, returns the value without modifying it.
	/// </summary>
	public class TrimSpacesGeneratedValueModifier : IGeneratedValueModifier
	{
		#region IGeneratedValueModifier members

		/// <summary>
		/// Removes the leading and trailing whitespace in the modified value.
		/// </summary>
		/// <param name="value">Value to modify. If not a <see cref="String"/>, returns <paramref name="value"/> without modifying it.</param>
		/// <returns>The modified value.</returns>
		public object Modify(object value)
		{
			string stringValue = value as string;
			if (stringValue == null)
			{
				return value;
			}

			// Trim removes all Unicode whitespace from both ends, not only the space character.
			stringValue = stringValue.Trim();
			
			// Returns null instead of an empty string when the value is blank or contains only
			// whitespace.
			if (string.IsNullOrEmpty(stringValue))
			{
				return null;
			}
			
			return stringValue;
		}
		#endregion

		
	}
}
