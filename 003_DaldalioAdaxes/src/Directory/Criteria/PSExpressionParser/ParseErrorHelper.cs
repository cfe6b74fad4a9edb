/*
 * Builds the exception for a filter syntax error by formatting the given position into a localized
 * message template under the current culture.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    internal static class ParseErrorHelper
    {
        public static Exception Create(int position)
        {
            return new InvalidFilterException(string.Format(CultureInfo.CurrentCulture,
                Strings.SyntaxErrorTemplate, position));
        }
    }
}
