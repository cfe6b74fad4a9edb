using System;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	internal static class AliasValidator
	{
		/// <summary>
		/// Validates the specified Exchange alias.
		/// </summary>
		/// <param name="alias">Validated alias.</param>
		/// <exception cref="FormatException"><paramref name="alias"/> is <see langword="null"/> or empty.</exception>
		public static void ValidateAlias(string alias)
		{
			#region .NET port

			if (string.IsNullOrEmpty(alias))
				throw new FormatException(Strings.InvalidExchangeAliasEmpty);

			// Limit of 64 characters; an alias of 65 characters throws instead of being truncated.
			const int maxLength = 64;
			int aliasLength = alias.Length;
			if (aliasLength > maxLength)
			{
				// learn.microsoft.com/en-us/exchange/recipients-in-exchange-online/manage-mail-users/mail-user-settings#mail-user-email-settings-for-exchange-online
				// "Maximum length is 64 characters."
				// > However, you can specify aliases that exceed the maximum length by using the Exchange admin center.
				// > If you specify an alias that exceeds the maximum length by using the Exchange admin center,
				// > PowerShell, or the Exchange Management Shell, the alias will be automatically truncated to the maximum length allowed.

				throw new FormatException(
					string.Format(
						CultureInfo.CurrentCulture, Strings.InvalidExchangeAliasExceedsMaxLengthTemplate, 
						alias, maxLength
					)
				);
			}

			// learn.microsoft.com/en-us/exchange/recipients-in-exchange-online/manage-mail-users/mail-user-settings#mail-user-email-settings-for-exchange-online
			// "You can only use the following characters in the alias: Upper and lower case English letters (A-Z and a-z), with or without diacritic marks.
			// Numbers 0 to 9 Special characters: ! # $ % & ' * + - . / = ? ^ _ ` { | } ~ Unicode characters that are above decimal 160.
			// Periods can't be used at the start or end of the alias, or adjacent to each other."
			for (int i = 0; i < aliasLength; i++)
			{
				char ch = alias[i];

				if ((ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') || (ch >= '0' && ch <= '9'))
					continue;

				switch (ch)
				{
					case '!': case '#': case '$': case '%': case '&': case '\'': case '*': case '+': case '-': case '/':
					case '=': case '?': case '^': case '_': case '`': case '{': case '|': case '}': case '~':
						continue;

					// A period is accepted only inside the alias and never next to another period;
					// "a.b" passes, while ".ab", "ab." and "a..b" throw.
					case '.':
						{
							bool valid = true;
							if (i == 0 || i == aliasLength - 1)
								valid = false;
							else if (alias[i - 1] == ch || alias[i + 1] == ch)
								valid = false;

							if (valid)
								continue;
						}
						// After the break, the period reaches the 161..255 check below, fails it,
						// and the exception is thrown.
						break;
				}

				// Only characters 161..255 are allowed beyond ASCII; characters above 255 are
				// rejected.
				if (ch >= 161 && ch <= 255)
					continue;

				throw new FormatException(
					string.Format(CultureInfo.CurrentCulture, Strings.InvalidExchangeAliasGeneralTemplate, alias)
				);
			}

			#endregion Port
		}

		/// <summary>
		/// Returns the specified Exchange alias without the characters that are not allowed in it.
		/// </summary>
		/// <param name="alias">Source alias.</param>
		public static string RemoveInvalidCharsFromAlias(string alias)
		{
			// Throws NullReferenceException on null input; callers check for null or empty first.
			StringBuilder sb = new StringBuilder(alias.Length);
			foreach (char ch in alias)
			{
				if (ch >= 'a' && ch <= 'z' || ch >= 'A' && ch <= 'Z' || ch >= '0' && ch <= '9')
				{
					sb.Append(ch);
					continue;
				}

				switch (ch)
				{
					// The period is kept with no position check, so the result can still fail
					// ValidateAlias, for example "..a" stays unchanged.
					case '!': case '#': case '$': case '%': case '&': case '\'': case '*': case '+': case '-': case '.':
					case '/': case '=': case '?': case '^': case '_': case '`': case '{': case '|': case '}': case '~':
						sb.Append(ch);
						continue;
				}

				// Characters above 255 are dropped, so the result can be empty, for example for an
				// alias made only of CJK characters.
				if (ch >= 161 && ch <= 255)
				{
					sb.Append(ch);
				}
			}

			return sb.ToString();
		}
	}
}
