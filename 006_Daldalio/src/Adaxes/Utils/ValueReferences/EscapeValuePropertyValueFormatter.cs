/*
 * Wraps the base formatter and puts an escape character before each listed character in its
 * output. ForPowerShell uses a backtick to escape double quotes, the dollar sign, the backtick
 * itself and three typographic quote marks.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Escape characters in property values
	/// </summary>
	public class EscapeValuePropertyValueFormatter : PropertyValueFormatter
	{
		public static readonly EscapeValuePropertyValueFormatter ForPowerShell =
			new EscapeValuePropertyValueFormatter(new char[] { '"', '$', '`', '“', '”', '„' }, '`');

		#region Constructors

		/// <summary>
		/// Creates the instance of the class.
		/// </summary>
		public EscapeValuePropertyValueFormatter(IEnumerable<char> charsToEscape, char escapeChar)
		{
			if (charsToEscape == null)
				throw new ArgumentNullException(nameof(charsToEscape));
			this.charsToEscape = new HashSet<char>(charsToEscape);
			this.escapeChar = escapeChar;
		}

		#endregion

		public override string ConvertToString(string propertyName, object val, IPropertySyntaxDetector syntaxDetector)
		{
			var res = base.ConvertToString(propertyName, val, syntaxDetector);

			if (string.IsNullOrEmpty(res))
				return res;

			var resBuilder = new StringBuilder(res.Length);

			// Example with ForPowerShell: the text a"$b becomes a`"`$b. The escape character is
			// escaped only when it is in the set, as the backtick is here.
			foreach (var c in res)
			{
				if (charsToEscape.Contains(c))
					resBuilder.Append(escapeChar);

				resBuilder.Append(c);
			}

			return resBuilder.ToString();
		}

		readonly HashSet<char> charsToEscape;
		readonly char escapeChar;
	}
}
