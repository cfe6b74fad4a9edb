using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Parses template that needs expading a directory object's property references 
    /// and obtains <see cref="PropertyValueTemplate"/>.
    /// </summary>
    /// <remarks>
    /// This parser implements classical recurcive descent parser.
    /// It is isolated in a separate class to allow parsing the template once for one or more substutinions,
    /// rather than reparsing it each time before an expansion.
    /// </remarks>
    public class PropertyValueTemplateParser
    {
        /// <summary>
        /// Percentage sign that is used to enclose property value references.
        /// </summary>
        public const char ClosureSign = '%';
        /// <summary>
        /// Delimeter sign, used to divide parts of property value reference
        /// </summary>
        public const char DelimiterSign = ',';
        /// <summary>
        /// This is the value IndexOf and IndexOfAny return when nothing matches.
        /// </summary>
        private const int notFoundIndex = -1;

        private string stringToParse;
        private int currentPosition;
        private PropertyValueTemplate resultTemplate;
        /// <summary>
        /// Each Parse call clears this list, so it reflects only the most recent input.
        /// </summary>
        private List<string> invalidReferences;
        private IPropertyAliasResolver propertyAliasResolver;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyValueTemplateParser"/> class.
        /// </summary>
        /// <param name="propertyAliasResolver">The <see cref="IPropertyAliasResolver"/> to use for resolving property aliases.</param>
        public PropertyValueTemplateParser(IPropertyAliasResolver propertyAliasResolver)
        {
            if (propertyAliasResolver == null)
            {
                throw new ArgumentNullException("propertyAliasResolver");
            }

            invalidReferences = new List<string>();
            this.propertyAliasResolver = propertyAliasResolver;
        }

        /// <summary>
        /// Gets the collection of invalid references found in the last parsed input.
        /// </summary>
        /// <remarks>
        /// This collection is cleared when parsing starts and filled during parsing.
        /// </remarks>
        public IList<string> InvalidReferences
        {
            get
            {
                // A read-only wrapper is returned, but it still shows later changes from the next
                // parse.
                return invalidReferences.AsReadOnly();
            }
        }

        /// <summary>
        /// Parses the specified template.
        /// </summary>
        /// <param name="input">Template to parse.</param>
        /// <returns>Result of parsing. This method can never return <c>null</c>.</returns>
        /// <remarks>
        /// If some parts of the input were unable to parse correctly, 
        /// they are silently discarded from the result,
        /// but all such malformed referneces can be obtained from <see cref="InvalidReferences"/> property.
        /// </remarks>
        public PropertyValueTemplate Parse(string input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // The parser keeps its state in fields, so a single instance must not parse two inputs
            // at the same time.
            stringToParse = input;
            resultTemplate = new PropertyValueTemplate();
            invalidReferences.Clear();
            currentPosition = 0;

            while (currentPosition < stringToParse.Length)
            {
                // A single percent sign starts a reference, while a doubled one is an escaped
                // literal handled as plain text.
                if (stringToParse[currentPosition] == ClosureSign && 
                    !(stringToParse.Length > currentPosition + 1 && 
                    stringToParse[currentPosition + 1] == ClosureSign))
                {
                    // A malformed reference is dropped from the template, but its text is recorded
                    // in InvalidReferences.
                    PropertyValueReference valueReference = ReadValueReference();
                    if (valueReference != null)
                    {
                        resultTemplate.Chunks.Add(new PropertyValueTemplateChunk(valueReference));
                    }
                }
                else
                {
                    // ReadPlainString always moves past at least one character or stops at a
                    // reference, so the loop keeps making progress.
                    string plainString = ReadPlainString();
                    if (plainString != null)
                    {
                        resultTemplate.Chunks.Add(new PropertyValueTemplateChunk(plainString));
                    }
                }
            }
            return resultTemplate;
        }

        private string ReadPlainString()
        {
            StringBuilder resultBuilder = new StringBuilder();
            while (currentPosition < stringToParse.Length)
            {
                if (stringToParse[currentPosition] != ClosureSign)
                {
                    resultBuilder.Append(stringToParse[currentPosition]);
                    currentPosition++;
                    continue;
                }

                // A trailing lone percent sign ends plain text; the outer loop then tries to read
                // it as a reference and records it as invalid.
                if (currentPosition >= stringToParse.Length - 1)
                {
                    break;
                }

                if (stringToParse[currentPosition + 1] != ClosureSign)
                {
                    break;
                }

                // A doubled "%%" becomes one literal percent sign; for example "50%%" yields
                // "50%".
                resultBuilder.Append(ClosureSign);
                currentPosition += 2;
            }
            return resultBuilder.ToString();
        }

        private PropertyValueReference ReadValueReference()
        {
            if (stringToParse[currentPosition] != ClosureSign)
            {
                return null;
            }

            int originalStart = currentPosition;

            // [ref] ::= "%" [ref-name] ([delimiter] [length] ([delimiter] [padding_char])?)? "%"
            currentPosition++;

            // The name and length parts end at whichever comes first, the closing percent sign or
            // a comma.
            int getDelimiterIndex()
            {
                return stringToParse.IndexOfAny(
                    new[] { PropertyValueTemplateParser.ClosureSign, PropertyValueTemplateParser.DelimiterSign },
                    currentPosition);
            }

            int delimiterIndex = getDelimiterIndex();
            if (delimiterIndex == notFoundIndex)
            {
                // An unterminated reference consumes the rest of the input, so parsing ends after
                // recording it.
                invalidReferences.Add(stringToParse.Substring(originalStart));
                currentPosition = stringToParse.Length;
                return null;
            }

            string originalPropertyOrAlias = stringToParse.Substring(currentPosition, delimiterIndex - currentPosition);
            
            currentPosition = delimiterIndex + 1;
            if (stringToParse[delimiterIndex] == ClosureSign)
            {
                // A plain "%name%" has neither a length nor padding.
                return CreateValueReference(originalPropertyOrAlias, null, null);
            }

            delimiterIndex = getDelimiterIndex();
            if (delimiterIndex == notFoundIndex)
            {
                invalidReferences.Add(stringToParse.Substring(originalStart));
                currentPosition = stringToParse.Length;
                return null;
            }
            string lengthString = stringToParse.Substring(currentPosition, delimiterIndex - currentPosition);
            
            currentPosition = delimiterIndex + 1;
            string paddingString = null;

            // A second comma means a padding part follows, which ends only at a percent sign, so
            // the padding may itself be a comma.
            if (stringToParse[delimiterIndex] == DelimiterSign)
            {
                const int specialCaseLength1 = 1;
                const int specialCaseLength2 = 2;

                delimiterIndex = stringToParse.IndexOf(ClosureSign, currentPosition);
                if (delimiterIndex == notFoundIndex)
                {
                    invalidReferences.Add(stringToParse.Substring(originalStart));
                    currentPosition = stringToParse.Length;
                    return null;
                }
                // This code detects if closing "%" is actually a padding character.
                // Additionally, if this is the case, current position is adjusted accordingly.
                if (!(stringToParse[delimiterIndex - specialCaseLength1] == DelimiterSign &&
                    delimiterIndex + specialCaseLength2 < stringToParse.Length &&
                    stringToParse[delimiterIndex + specialCaseLength1] == ClosureSign &&
                    stringToParse[delimiterIndex + specialCaseLength2] == ClosureSign))
                {
                    paddingString = stringToParse.Substring(currentPosition, delimiterIndex - currentPosition);
                    currentPosition = delimiterIndex + 1;
                }
                else
                {
                    paddingString = ClosureSign.ToString();
                    // This skips the padding percent sign, its escaping partner and the closing
                    // sign.
                    currentPosition = delimiterIndex + 3;
                }
            }
            // This is the reference text without its closing percent sign, kept only for reporting
            // errors.
            var reference = stringToParse.Substring(originalStart, currentPosition - originalStart - 1);
            int? length = null;
            if (lengthString != null)
            {
                // Any integer is accepted, including a negative one, which would make
                // NormalizeValue throw when it cuts or pads the value.
                if (!int.TryParse(lengthString, NumberStyles.Integer, CultureInfo.InvariantCulture, out int lengthValue))
                {
                    invalidReferences.Add(reference);
                    return null;
                }
                length = lengthValue;
            }

            char? paddingChar = null;

            if (paddingString != null)
            {
                // An empty or multi-character padding part is reported as invalid instead of being
                // truncated.
                if (paddingString.Length != 1)
                {
                    invalidReferences.Add(reference);
                    return null;
                }
                paddingChar = paddingString[0];
            }

            return CreateValueReference(originalPropertyOrAlias, length, paddingChar);
        }

        private PropertyValueReference CreateValueReference(string propertyOrAlias, int? length, char? paddingChar)
        {
            // The resolved name is stored alongside the text as written, so ToString can reproduce
            // the alias.
            string resolvedPropertyName = propertyAliasResolver.Resolve(propertyOrAlias);
            return new PropertyValueReference(resolvedPropertyName, propertyOrAlias, length, paddingChar);
        }
    }
}
