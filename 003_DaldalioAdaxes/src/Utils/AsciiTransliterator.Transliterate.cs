using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Supports transliteration of non-ASCII Unicode characters into their approximate ASCII equivalents.
    /// </summary>
    public static partial class AsciiTransliterator
    {
        /// <summary>
        /// Replaces non-ASCII characters in a string with their ASCII equivalents.
        /// </summary>
        /// <param name="input">A string to transliterate.</param>
        /// <returns>The transliterated string.</returns>
        public static string Transliterate(string input)
        {
            // Null input yields an empty string, not null.
            if (String.IsNullOrEmpty(input))
            {
                return String.Empty;
            }

            // All-ASCII input is returned as the same instance without building a copy.
            if (input.All(x => x < 128))
            {
                return input;
            }

            var result = new StringBuilder(input.Length);

            foreach (char ch in input)
            {
                if (ch >= 128)
                {
                    // The low byte picks the entry within a 256-character block and the high byte
                    // picks the block, e.g. U+00E9 gives block 0x00, index 0xE9.
                    var chlo = (byte)ch;
                    var chhi = ch >> 8;

                    string[] transliterations = GetTransliterations(chhi);
                    // A null table leaves the character unchanged, so code points without a table
                    // pass through as-is.
                    if (transliterations != null)
                    {
                        result.Append(transliterations[chlo]);
                        continue;
                    }
                }

                result.Append(ch);
            }

            return result.ToString();
        }
    }
}
