/*
 * Captures the culture name, the two-letter language and the short date and time patterns for one
 * culture. The constructor reads these from a CultureInfo and passes both patterns through
 * ConvertFormatToJsLike, which rewrites some .NET format tokens. Resources starts as an empty
 * dictionary and is filled elsewhere.
 */
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.App.Common.Dto
{
	public class PssWinLogonClientLocaleInfoDto
	{
		public string CultureName { get; } // e.g. "en-US"

		public string LanguageName { get; } // e.g. "en"

		public IDictionary<string, string> Resources { get; } = new Dictionary<string, string>();

		public string ShortDatePattern { get; } // 'dd.MM.yyyy'

		public string ShortTimePattern { get; } // 'HH:mm'

		public PssWinLogonClientLocaleInfoDto(CultureInfo cultureInfo)
		{
			ExceptionHelper.ThrowIfNull(cultureInfo, nameof(cultureInfo));

			this.CultureName = cultureInfo.Name;
			this.LanguageName = cultureInfo.TwoLetterISOLanguageName;

			this.ShortDatePattern =
				ConvertFormatToJsLike(cultureInfo.DateTimeFormat.ShortDatePattern);

			this.ShortTimePattern =
				ConvertFormatToJsLike(cultureInfo.DateTimeFormat.ShortTimePattern);
		}

		/// <summary>
		/// Splits the format into runs of one repeated character, such as "dddd", ":" and "mm", and
		/// swaps a run only when the whole run is a key in the table. For example, "dddd, h:mm tt"
		/// becomes "EEEE, h:mm a". A run with no entry, such as "ddddd" or "MM", is copied
		/// unchanged.
		/// </summary>
		private static string ConvertFormatToJsLike(string netFormat)
		{
			var replacements = new Dictionary<string, string>(StringComparer.Ordinal)
			{
				{ "dddd", "EEEE" },
				{ "ddd", "EEE" },
				{ "fff", "sss" },
				{ "gg", "GG" },
				{ "g", "G" },
				{ "tt", "a" },
			};

			var builder = new StringBuilder(netFormat.Length + 1);

			for (int i = 0; i < netFormat.Length; i++)
			{
				char ch = netFormat[i];
				var token = new StringBuilder(4);
				token.Append(ch);

				// This loop moves i to the last character of the run, so the outer i++ steps past
				// the whole run.
				for (; i < netFormat.Length - 1; i++)
				{
					char next = netFormat[i + 1];

					if (next != ch)
						break;

					token.Append(next);
				}

				string tokenString = token.ToString();

				if (replacements.TryGetValue(tokenString, out string replacement))
				{
					builder.Append(replacement);
				}
				else
				{
					builder.Append(tokenString);
				}
			}

			return builder.ToString();
		}
	}
}
