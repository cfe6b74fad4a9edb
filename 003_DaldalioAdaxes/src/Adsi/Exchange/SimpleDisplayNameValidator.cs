using System;
using System.Globalization;
using System.Text;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// Checks the simple display name of a recipient (displayNamePrintable), which may hold only
	/// printable ASCII characters.
	/// </summary>
	internal static class SimpleDisplayNameValidator
	{
		private const string InvalidSimpleDisplayNameTemplate =
			"The simple display name '{0}' contains characters other than printable ASCII characters.";

		/// <summary>
		/// Throws <see cref="FormatException"/> if the name holds a character that is not printable ASCII.
		/// A null or empty name is valid.
		/// </summary>
		public static void Validate(string simpleDisplayName)
		{
			if (string.IsNullOrEmpty(simpleDisplayName))
			{
				return;
			}

			foreach (char ch in simpleDisplayName)
			{
				if (!IsValidChar(ch))
				{
					throw new FormatException(
						string.Format(CultureInfo.CurrentCulture, InvalidSimpleDisplayNameTemplate, simpleDisplayName));
				}
			}
		}

		/// <summary>
		/// Returns the name without the characters that are not printable ASCII.
		/// </summary>
		public static string RemoveInvalidChars(string simpleDisplayName)
		{
			var sb = new StringBuilder(simpleDisplayName.Length);
			foreach (char ch in simpleDisplayName)
			{
				if (IsValidChar(ch))
				{
					sb.Append(ch);
				}
			}

			return sb.ToString();
		}

		private static bool IsValidChar(char ch)
		{
			return ch >= 0x20 && ch <= 0x7E;
		}
	}
}
