using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// The transliteration tables of <see cref="AsciiTransliterator"/>: one table of 256 entries per
	/// block of 256 code points, built on first use. A letter maps to the ASCII letters of its canonical
	/// decomposition (diacritics dropped), a few letters without one and the Cyrillic alphabet map by
	/// the table below, and anything else in a block maps to an empty string. A block where nothing
	/// maps has no table (null), so its characters pass through unchanged.
	/// </summary>
	public static partial class AsciiTransliterator
	{
		private static readonly ConcurrentDictionary<int, string[]> transliterationTables =
			new ConcurrentDictionary<int, string[]>();

		private static readonly Dictionary<char, string> specialTransliterations = new Dictionary<char, string>
		{
			{ '\u00DF', "ss" }, { '\u00C6', "AE" }, { '\u00E6', "ae" }, { '\u00D8', "O" }, { '\u00F8', "o" },
			{ '\u00D0', "D" }, { '\u00F0', "d" }, { '\u00DE', "Th" }, { '\u00FE', "th" }, { '\u0110', "D" },
			{ '\u0111', "d" }, { '\u0126', "H" }, { '\u0127', "h" }, { '\u0131', "i" }, { '\u0141', "L" },
			{ '\u0142', "l" }, { '\u0152', "OE" }, { '\u0153', "oe" }, { '\u0166', "T" }, { '\u0167', "t" },
			{ '\u00AB', "<<" }, { '\u00BB', ">>" }, { '\u2013', "-" }, { '\u2014', "-" }, { '\u2018', "'" },
			{ '\u2019', "'" }, { '\u201C', "\"" }, { '\u201D', "\"" }, { '\u2026', "..." }, { '\u00A0', " " },
		};

		// Cyrillic U+0410..U+044F (А..я), then Ё/ё.
		private static readonly string[] cyrillicUpper =
		{
			"A", "B", "V", "G", "D", "E", "Zh", "Z", "I", "Y", "K", "L", "M", "N", "O", "P",
			"R", "S", "T", "U", "F", "Kh", "Ts", "Ch", "Sh", "Shch", "", "Y", "", "E", "Yu", "Ya",
		};

		private static string[] GetTransliterations(int block)
		{
			var table = transliterationTables.GetOrAdd(block, BuildTransliterations);
			return table.Length == 0 ? null : table;
		}

		private static string[] BuildTransliterations(int block)
		{
			var table = new string[256];
			var anyMapped = false;
			for (var i = 0; i < 256; i++)
			{
				var ch = (char)((block << 8) | i);
				var mapped = TransliterateChar(ch);
				table[i] = mapped ?? string.Empty;
				anyMapped |= mapped != null;
			}

			return anyMapped ? table : new string[0];
		}

		private static string TransliterateChar(char ch)
		{
			if (ch < 128)
			{
				return ch.ToString();
			}

			string special;
			if (specialTransliterations.TryGetValue(ch, out special))
			{
				return special;
			}

			if (ch >= '\u0410' && ch <= '\u044F')
			{
				var upper = cyrillicUpper[(ch - 0x0410) % 32];
				return ch >= '\u0430' ? upper.ToLowerInvariant() : upper;
			}

			if (ch == '\u0401')
			{
				return "E";
			}

			if (ch == '\u0451')
			{
				return "e";
			}

			if (char.IsSurrogate(ch))
			{
				return null;
			}

			string decomposed;
			try
			{
				decomposed = ch.ToString().Normalize(NormalizationForm.FormKD);
			}
			catch (ArgumentException)
			{
				return null;
			}

			var result = new StringBuilder();
			foreach (var c in decomposed)
			{
				if (c < 128)
				{
					result.Append(c);
				}
				else if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
				{
					return null;
				}
			}

			return result.Length > 0 ? result.ToString() : null;
		}
	}
}
