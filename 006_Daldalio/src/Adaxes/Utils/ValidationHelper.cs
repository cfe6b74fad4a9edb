using System;
using System.Text;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Cleans values built from value references before they are written.
	/// </summary>
	internal static class ValidationHelper
	{
		private const string LocalPartSpecialChars = "!#$%&'*+-/=?^_`{|}~.";

		/// <summary>
		/// Removes from an SMTP address the characters that an address cannot hold: letters are
		/// transliterated to ASCII first; the local part keeps letters, digits and the RFC 5322
		/// atext specials, the domain part keeps letters, digits, '-' and '.'; only the last '@'
		/// separates the two. Null stays null.
		/// </summary>
		public static string RemoveInvalidCharsFromSmtpAddress(string address)
		{
			if (address == null)
				return null;

			address = AsciiTransliterator.Transliterate(address);

			int at = address.LastIndexOf('@');
			string localPart = at < 0 ? address : address.Substring(0, at);
			string domainPart = at < 0 ? null : address.Substring(at + 1);

			var sb = new StringBuilder(address.Length);
			foreach (char c in localPart)
			{
				if (IsAsciiLetterOrDigit(c) || LocalPartSpecialChars.IndexOf(c) >= 0)
					sb.Append(c);
			}

			if (domainPart != null)
			{
				sb.Append('@');
				foreach (char c in domainPart)
				{
					if (IsAsciiLetterOrDigit(c) || c == '-' || c == '.')
						sb.Append(c);
				}
			}

			return sb.ToString();
		}

		private static bool IsAsciiLetterOrDigit(char c)
		{
			return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');
		}
	}
}
