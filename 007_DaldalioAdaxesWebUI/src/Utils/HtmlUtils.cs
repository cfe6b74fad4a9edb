/*
 * Static string helpers for HTML and CSS output. They pad blank text with non-breaking spaces,
 * backslash-escape CSS URI characters and add a version parameter to URLs.
 */
using System;
using System.Reflection;
using System.Text;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Utils
{
    internal static class HtmlUtils
    {
        /// <summary>
        /// Text with any non-whitespace character comes back unchanged. Otherwise each space
        /// becomes &amp;nbsp;: "  " gives "&amp;nbsp;&amp;nbsp;". Other whitespace such as tabs is
        /// kept, and an empty string stays empty.
        /// </summary>
        public static string EnsureStringIsNotOnlySpaces(string str)
        {
            if (!String.IsNullOrEmpty(str.Trim()))
            {
                return str;
            }

            var sb = new StringBuilder();
            foreach (char c in str)
            {
                if (c != ' ')
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append("&nbsp;");
                }
            }

            return sb.ToString();
        }

        // See http://www.w3.org/TR/CSS21/syndata.html#characters
        public static string EncodeCssUri(string str)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(str, "str");

            var sb = new StringBuilder(str.Length);

            foreach (char c in str)
            {
                // Each ( ) , space ' and " gets a backslash in front, so "a b(1).png" becomes "a\
                // b\(1\).png".
                if (c == '(' || c == ')' || c == ',' || c == ' ' ||
                    c == '\'' || c == '"')
                {
                    sb.Append('\\');
                }

                sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Appends the assembly version as a query parameter ("v=..."), so browsers fetch script
        /// and style files again after an upgrade.
        /// </summary>
        public static string CreateVersionedUrl(string url)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(url, "url");

            string versionParameter = "v=" + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // Uses & when the URL already has a query and ? otherwise, so "x.js?a=1" gets "&v="
            // followed by the version.
            return url + (url.IndexOf('?') >= 0 ? "&" : "?") + versionParameter;
        }
    }
}
