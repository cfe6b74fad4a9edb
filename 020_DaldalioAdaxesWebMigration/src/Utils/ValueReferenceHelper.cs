using System;
using System.Text;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Migration.Utils
{
    /// <summary>
    /// Helpers for legacy strings, where % starts a value reference and %% is a literal percent
    /// sign.
    /// </summary>
    public static class ValueReferenceHelper
    {
        /// <summary>
        /// Return true if specified string contains value refrences(e.g. %cn).
        /// String may have escaped '%' characters(%%). Escaped '%' characters are not recognized as value references.
        /// </summary>
        public static bool ContainsValueReferences(string str)
        {
            if (string.IsNullOrEmpty(str))
                return false;

            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] != '%')
                    continue;

                // A trailing lone % counts as a reference.
                if (i == (str.Length - 1))
                    // last char
                    return true;

                if (str[i + 1] != '%')
                    // not escaped
                    return true;

                // escaped '%' character
                i++;
            }
            return false;
        }

        /// <summary>
        /// Reduces each %% to %. A lone % is kept unchanged, so "a%%b%c" becomes "a%b%c". Null or
        /// empty input throws.
        /// </summary>
        public static string Unescape(string str)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(str, "str");

            StringBuilder sb = new StringBuilder(str.Length);

            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                sb.Append(c);

                // unescape
                if (c == '%'
                    && (i < str.Length - 1) // not last char
                    && str[i + 1] == '%'    // '%' is escaped 
                    )
                    i++;
            }

            return sb.ToString();
        }
    }
}
