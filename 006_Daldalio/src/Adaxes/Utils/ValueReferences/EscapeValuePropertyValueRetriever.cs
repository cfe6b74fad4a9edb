using System;
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Provides "escaping" of value's symbols which have to be escaped (like quotes in PowerShell) - otherwise
    /// script, which will use such a value, will break.
    /// </summary>
    public class EscapeValuePropertyValueRetriever : PropertyValueRetriever
    {
        /// <summary>
        /// Supplies the raw values and their string form; only ConvertToString output is escaped.
        /// </summary>
        readonly IPropertyValueRetriever origRetriever;

        /// <summary>
        /// Symbols, which must be escaped.
        /// </summary>
        readonly HashSet<char> charsToEscape;

        /// <summary>
        /// Symbol, which escape characters.
        /// </summary>
        readonly char escapeChar;

        /// <summary>
        /// Initializes a new instance of the <see cref="EscapeValuePropertyValueRetriever"/> class.
        /// </summary>
        /// <param name="origRetriever">Resolver, whose results are escaped.</param>
        /// <param name="charsToEscape">A set of characters, which must be escaped.</param>
        /// <param name="escapeChar">A character, which escape others.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="origRetriever"/> or <paramref name="charsToEscape"/> is <c>null</c>.</exception>
        public EscapeValuePropertyValueRetriever(IPropertyValueRetriever origRetriever, IEnumerable<char> charsToEscape, char escapeChar)
        {
            if (charsToEscape == null)
                throw new ArgumentNullException("charsToEscape");

            this.origRetriever = origRetriever
                ?? throw new ArgumentNullException(nameof(origRetriever));
            // Copied into a set so later changes to the caller's sequence have no effect and
            // lookups are constant time.
            this.charsToEscape = new HashSet<char>(charsToEscape);
            // The escape character is not added to the set automatically; it is escaped only when
            // the caller lists it, as CreateForPowerShell does with the backtick.
            this.escapeChar = escapeChar;
        }

        public override object[] GetPropertyValues(string propertyName)
        {
            // Raw values pass through unescaped; escaping applies only to their string form.
            return origRetriever.GetPropertyValues(propertyName);
        }

        public override string ConvertToString(string propertyName, object val, IPropertySyntaxDetector syntaxDetector)
        {
            string originalValueAsStr = origRetriever.ConvertToString(propertyName, val, syntaxDetector);

            // Null or empty strings are returned unchanged, so null is never turned into an empty
            // string.
            if (string.IsNullOrEmpty(originalValueAsStr))
                return originalValueAsStr;

            StringBuilder sb = new StringBuilder(originalValueAsStr.Length);

            // Each matching character gets one escape char before it, e.g. a"b$c becomes a`"b`$c
            // for PowerShell.
            foreach (char ch in originalValueAsStr)
            {
                if (charsToEscape.Contains(ch))
                    sb.Append(escapeChar);

                sb.Append(ch);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Helper method for getting <see cref="EscapeValuePropertyValueRetriever"/>, preconfigured to escape
        /// characters, significant for PowerShell.
        /// </summary>
        /// <param name="origRetriever">The resolver, whose results will be escaped.</param>
        /// <returns>
        /// A [new] instance of the <see cref="EscapeValuePropertyValueRetriever"/> class.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="origRetriever"/> is <c>null</c>.</exception>
        public static EscapeValuePropertyValueRetriever CreateForPowerShell(IPropertyValueRetriever origRetriever)
        {
            if (origRetriever == null)
                throw new ArgumentNullException("origRetriever");

            // The backtick is both escaped and the escape char, so an existing backtick doubles
            // rather than escaping the character after it. The typographic quotes are listed with
            // the straight double quote.
            return new EscapeValuePropertyValueRetriever(origRetriever, new char[] { '\"', '$', '`', '“', '”', '„' }, '`');
        }
    }
}
