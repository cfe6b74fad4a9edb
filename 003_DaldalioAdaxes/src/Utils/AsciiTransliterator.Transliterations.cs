using System.Collections.Concurrent;
using System.Globalization;
using System.Text;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// The transliteration tables: one array of 256 ASCII approximations per block of 256 code points,
	/// built on first use from the compatibility decomposition of each character.
	/// </summary>
	public static partial class AsciiTransliterator
	{
		private static readonly ConcurrentDictionary<int, string[]> transliterationBlocks =
			new ConcurrentDictionary<int, string[]>();

		/// <summary>
		/// Letters that have no decomposition into ASCII letters.
		/// </summary>
		private static readonly string[,] specialLetters =
		{
			{ "\u00C6", "AE" }, { "\u00E6", "ae" }, { "\u00D8", "O" }, { "\u00F8", "o" }, { "\u00DF", "ss" },
			{ "\u00D0", "D" }, { "\u00F0", "d" }, { "\u00DE", "Th" }, { "\u00FE", "th" }, { "\u0110", "D" },
			{ "\u0111", "d" }, { "\u0126", "H" }, { "\u0127", "h" }, { "\u0131", "i" }, { "\u0141", "L" },
			{ "\u0142", "l" }, { "\u0152", "OE" }, { "\u0153", "oe" }, { "\u0166", "T" }, { "\u0167", "t" },
		};

		/// <summary>
		/// Returns the ASCII approximations of the 256 characters of the given block, or null for the
		/// surrogate blocks, whose characters are left as they are.
		/// </summary>
		private static string[] GetTransliterations(int block)
		{
			if (block >= 0xD8 && block <= 0xDF)
			{
				return null;
			}

			return transliterationBlocks.GetOrAdd(block, BuildTransliterations);
		}

		private static string[] BuildTransliterations(int block)
		{
			var result = new string[256];
			for (int i = 0; i < 256; i++)
			{
				char ch = (char)((block << 8) | i);
				result[i] = TransliterateChar(ch);
			}

			return result;
		}

		private static string TransliterateChar(char ch)
		{
			if (ch < 128)
			{
				return ch.ToString();
			}

			for (int i = 0; i < specialLetters.GetLength(0); i++)
			{
				if (specialLetters[i, 0][0] == ch)
				{
					return specialLetters[i, 1];
				}
			}

			string decomposed = ch.ToString().Normalize(NormalizationForm.FormKD);
			var builder = new StringBuilder(decomposed.Length);
			foreach (char part in decomposed)
			{
				if (part < 128 && CharUnicodeInfo.GetUnicodeCategory(part) != UnicodeCategory.Control)
				{
					builder.Append(part);
				}
			}

			return builder.ToString();
		}
	}
}
