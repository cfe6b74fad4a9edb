/*
 * Holds the parameter bindings collected while a placeholder pattern tree is matched against a
 * parsed filter, plus helpers for the {Name} placeholder syntax. Bindings are stored in a
 * dictionary whose keys ignore case. A name can be bound again only to a value equal to the first,
 * ignoring case, so repeated placeholders must agree. A stored string is read back either raw or
 * converted into an attribute value through the schema syntax of a named attribute.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection
{
	internal partial class DetectPatternContext
	{
        /// <summary>
        /// A valid placeholder has braces at both ends and only letters or digits between them.
        /// Example: '{MinValue}' gives MinValue, while '{}', '{Min Value}' and 'Value' give false
        /// with paramName null.
        /// </summary>
        public static bool IsParameterPlaceholder(string str, out string paramName)
        {
            paramName = null;
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            if (str[0] != startPlaceholderChar || str[str.Length - 1] != endPlaceholderChar)
            {
                return false;
            }

            for (int i = 1; i < str.Length - 1; i++)
            {
                if (!char.IsLetterOrDigit(str[i]))
                {
                    return false;
                }
            }

            paramName = str.Substring(1, str.Length - 2);
            if (paramName.Length == 0)
            {
                paramName = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inverse of IsParameterPlaceholder for letter-or-digit names: 'Value' becomes '{Value}'.
        /// </summary>
        public static string BuildPlaceholder(string name)
        {
            return startPlaceholderChar + name + endPlaceholderChar;
        }

        public static string UnescapeString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            // This check uses &&, so a string is passed unchanged only when neither end is a
            // brace. Otherwise the loop reduces each doubled brace to a single one.
            if (str[0] != startPlaceholderChar && str[str.Length - 1] != endPlaceholderChar)
            {
                return str;
            }

            // Example: '{{Value}}' becomes '{Value}', while a lone brace, as in '{x', is kept as
            // it is.
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                builder.Append(str[i]);
                if ((str[i] == startPlaceholderChar || str[i] == endPlaceholderChar) && i + 1 < str.Length && str[i + 1] == str[i])
                {
                    i++;
                }
            }
            return builder.ToString();
        }

        public DetectPatternContext(CriteriaParsingContext parsingContext)
        {
            this.parsingContext = parsingContext;
        }

        public CriteriaParsingContext ParsingContext => parsingContext;

        /// <summary>
        /// Returns true when the name is new or already holds the same value ignoring case, and
        /// false on a conflicting value; a stored value is never replaced.
        /// </summary>
        public bool TryAddParameter(string name, string value)
        {
            if (!parameters.TryGetValue(name, out string existingValue))
            {
                parameters.Add(name, value);
                return true;
            }

            if (string.Equals(existingValue, value, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stops at the first conflict and returns false; entries copied before that conflict stay
        /// in this context.
        /// </summary>
        public bool TryAddParametersFrom(DetectPatternContext other)
        {
            foreach (var kvp in other.parameters)
            {
                if (!TryAddParameter(kvp.Key, kvp.Value))
                {
                    return false;
                }
            }
            return true;
        }

        public bool HasParameter(string name)
        {
            return parameters.ContainsKey(name);
        }

        public bool TryGetParameter(string name, out string value)
        {
            return parameters.TryGetValue(name, out value);
        }

        /// <summary>
        /// A missing parameter gives false; a parameter bound to null gives true with a null value.
        /// </summary>
        public bool TryGetParameterAsAttrValue(string paramName, string attributeName, out object value)
        {
            if (!TryGetParameter(paramName, out string strValue))
            {
                value = null;
                return false;
            }

            if (strValue == null)
            {
                value = null;
                return true;
            }

            // When value references are allowed and the text contains a value-reference delimiter,
            // the text is read with string syntax instead of the attribute's own syntax.
            if (parsingContext.ValueReferencesAllowed && ValueReferenceExpression.ContainsValueReferencesDelimiter(strValue))
            {
                value = Syntax.String.FromLdapFilter(strValue);
                return true;
            }

            Syntax syntax = parsingContext.Context.Schema.GetAttributeSyntax(attributeName);
            try
            {
                // A long result is wrapped in AdsLargeInteger. Any exception thrown while parsing
                // is caught and yields false with a null value.
                value = syntax.FromLdapFilter(strValue);
                if (value is long tempValue)
                {
                    value = new Adaxes.Adsi.AdsLargeInteger(tempValue);
                }

                return true;
            }
            catch (Exception)
            {
                value = null;
                return false;
            }
        }

        private const char startPlaceholderChar = '{';
        private const char endPlaceholderChar = '}';

        private readonly CriteriaParsingContext parsingContext;
        /// <summary>
        /// Keys ignore case, so {value} and {Value} name the same parameter.
        /// </summary>
        private readonly Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }
}
