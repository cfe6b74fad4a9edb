using System;
using System.Text;

namespace Daldalio.Adaxes.Web.UI.Utils
{
    public static class JavaScriptUtils
    {
        public static string EscapeString(string str, bool addQuotes)
        {
            // Null and empty input return an empty string even when addQuotes is true, so no
            // quotes are added.
            if (String.IsNullOrEmpty(str))
            {
                return String.Empty;
            }

            char c;
            int x;
            var sb = new StringBuilder();

            if (addQuotes)
            {
                sb.Append("\"");
            }

            for (int i = 0; i < str.Length; i++)
            {
                c = str[i];

                switch (c)
                {
                case '"':
                    sb.Append("\\\"");
                    break;

                case '\\':
                    sb.Append("\\\\");
                    break;

                case '\b':
                    sb.Append("\\b");
                    break;

                case '\f':
                    sb.Append("\\f");
                    break;

                case '\n':
                    sb.Append("\\n");
                    break;

                case '\r':
                    sb.Append("\\r");
                    break;

                case '\t':
                    sb.Append("\\t");
                    break;

                default:
                    x = c;
                    if ((x < 32) || (x > 127))
                    {
                        sb.AppendFormat("\\u{0:X04}", x);
                    }
                    else
                    {
                        sb.Append(c);
                    }
                    break;
                }
            }

            if (addQuotes)
            {
                sb.Append("\"");
            }

            return sb.ToString();
        }
    }
}
