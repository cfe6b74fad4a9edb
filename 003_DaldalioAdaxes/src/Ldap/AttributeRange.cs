namespace Daldalio.Adaxes.Ldap
{
	using System;

	/// <summary>
	/// Attribute range behaviour.
	/// </summary>
	public static class AttributeRange
	{
		/// <summary>
		/// Extracts attribute name for specified attribute (which can contain range).
		/// </summary>
		/// <param name="attrWithRange">Attribute name with or without range.
		/// For example, 'attr' or 'attr;range=765-1500'.</param>
		/// <returns>Attribute name without range. For example, for 'attr;range=765-1500' it will be 'attr'.
		/// </returns>
		public static string ExtractAttributeName(string attrWithRange)
		{
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(attrWithRange, "attrWithRange");

			// Everything from the first semicolon on is dropped, so 'attr;range=765-1500' gives
			// 'attr'. A name with no semicolon comes back unchanged.
			int rangeStart = attrWithRange.IndexOf(';');
			if (rangeStart == -1)
			{
				return attrWithRange;
			}

			return attrWithRange.Substring(0, rangeStart);
		}

		private const string rangeFormat = "{0};range={1}-{2}";

		/// <summary>
		/// Format attribute name with specified range.
		/// </summary>
		/// <param name="attributeName">The attribute name.</param>
		/// <param name="minRange">Min value.</param>
		/// <param name="maxRange">Max value.</param>
		/// <returns>Attribute name with formatted range.</returns>
		public static string Format(string attributeName, int minRange, int maxRange)
		{
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(attributeName, "attributeName");

			// Invariant culture keeps both bounds as plain ASCII digits, so Format("member", 0,
			// 1499) yields "member;range=0-1499".
			return string.Format(System.Globalization.CultureInfo.InvariantCulture,
								 rangeFormat,
								 attributeName,
								 minRange,
								 maxRange);
		}
	}
}
