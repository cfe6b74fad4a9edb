/*
 * Parses a string of plain text mixed with %name% value references and produces two results. The
 * first is one classification entry per input character. The second is a list of consecutive
 * items, each either a text run or a whole reference with a validity flag. ParseExpression clears
 * both lists and runs a fresh nested parser, which walks the string once as a state machine. Each
 * state's reader returns the chunk type for the current character, may change the state, and may
 * look ahead to check a whole option at its first character. A reference may carry ':'-separated
 * lower/upper and format[...] options, then after ',' either a padding length and padding
 * character, or date offsets such as +3d, a set time H:M and the utc zone; bad input marks the
 * item invalid instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Interop.Adsi.ValueReferences;

// ReSharper disable ArrangeRedundantParentheses

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    // ReSharper disable RedundantJumpStatement
    // ReSharper disable ReturnValueOfPureMethodIsNotUsed

    internal class LowLevelValueReferenceExpression
    {
        /// <summary>
        /// One entry per input character, in input order; the parser's main loop adds exactly one
        /// per iteration.
        /// </summary>
        private readonly List<LowLevelValueReferenceExpressionCharInfo> chars =
            new List<LowLevelValueReferenceExpressionCharInfo>();

        /// <summary>
        /// Consecutive spans of the input that together cover the whole string without gaps or
        /// overlaps, because each commit starts the next span right after the last character it
        /// emitted.
        /// </summary>
        private readonly List<LowLevelValueReferenceExpressionItem> items =
            new List<LowLevelValueReferenceExpressionItem>();

        public LowLevelValueReferenceExpression()
        {
        }

        public LowLevelValueReferenceExpression(string stringValue)
        {
            ParseExpression(stringValue);
        }

        public void ParseExpression(string stringValue)
        {
            if (stringValue == null)
            {
                throw new ArgumentNullException(nameof(stringValue));
            }

            // Clearing first makes a repeat call replace the previous result instead of appending
            // to it.
            chars.Clear();
            items.Clear();
            ParseExpressionCore(stringValue);
        }

        /// <summary>
        /// ToArray returns a new array on each call, so changes to it don't reach the stored list.
        /// </summary>
        public LowLevelValueReferenceExpressionCharInfo[] GetCharsInfo()
        {
            return chars.ToArray();
        }

        public LowLevelValueReferenceExpressionItem[] GetItems()
        {
            return items.ToArray();
        }

        private void ParseExpressionCore(string stringValue)
        {
            // A new parser per call, so its flags and open item never carry over between parses;
            // being nested, it writes straight into this instance's private lists.
            var parser = new LowLevelValueReferenceExpressionParser(this, stringValue);
            parser.Parse();
        }

        private class LowLevelValueReferenceExpressionParser
        {
            private readonly string stringValue;
            private readonly LowLevelValueReferenceExpression expression;

            /// <summary>
            /// Index of the character being read; the look-ahead helpers and every commit measure
            /// from it.
            /// </summary>
            private int currentCharIndex;
            /// <summary>
            /// A mutable struct held in a field, so assignments to its members change the field in
            /// place; it describes the item that began at StartIndex and is still open.
            /// </summary>
            private LowLevelValueReferenceExpressionItemBuilder currentItemBuilder;
            private ValueReferenceParserState state;

            /// <summary>
            /// Each flag is set once its option has been read in the current reference, so a second
            /// text case or a second format is refused; ReadTextChar resets both when a new
            /// reference opens.
            /// </summary>
            private bool textCaseRead;
            private bool formatRead;

            public LowLevelValueReferenceExpressionParser(LowLevelValueReferenceExpression expression,
                string stringValue)
            {
                this.expression = expression;
                this.stringValue = stringValue;
            }

            public void Parse()
            {
                // Starts in Text with an open item at index 0 that is not a reference.
                state = ValueReferenceParserState.Text;

                currentItemBuilder = new LowLevelValueReferenceExpressionItemBuilder
                {
                    IsValid = true,
                };
                currentCharIndex = 0;
                // An empty string skips the loop, so both lists stay empty: the final commit finds
                // StartIndex 0 past the last index -1 and emits nothing.
                while (currentCharIndex < stringValue.Length)
                {
                    var currentChar = GetCurrentChar();
                    ValueReferenceChunkType chunkType;

                    switch (state)
                    {
                        case ValueReferenceParserState.Text:
                            chunkType = ReadTextChar(currentChar);
                            break;

                        case ValueReferenceParserState.WaitPropertyName:
                            chunkType = ReadWaitPropertyNameChar(currentChar);
                            break;

                        case ValueReferenceParserState.PropertyName:
                            chunkType = ReadPropertyNameChar(currentChar);
                            break;

                        // These three waiting states share one reader, which checks the current
                        // state to decide whether text case, format, or either may start here.
                        case ValueReferenceParserState.WaitTextCaseOrFormat:
                        case ValueReferenceParserState.WaitTextCase:
                        case ValueReferenceParserState.WaitFormat:
                            chunkType = ReadWaitTextCaseOrFormat(currentChar);
                            break;

                        case ValueReferenceParserState.TextCase:
                            chunkType = ReadTextCaseChar(currentChar);
                            break;

                        case ValueReferenceParserState.WaitFormatOperator:
                            chunkType = ReadWaitFormatOperatorChar(currentChar);
                            break;

                        case ValueReferenceParserState.Format:
                            chunkType = ReadFormatValueChar(currentChar);
                            break;

                        case ValueReferenceParserState.WaitTextModification:
                            chunkType = ReadWaitForModificationChar(currentChar);
                            break;

                        case ValueReferenceParserState.TextModificationLength:
                            chunkType = ReadStringModificationLengthChar(currentChar);
                            break;

                        case ValueReferenceParserState.TextModificationPaddingChar:
                            chunkType = ReadStringModificationPaddingChar(currentChar);
                            break;

                        case ValueReferenceParserState.WaitPaddingCharEscaping:
                            chunkType = ReadWaitStringModificationPaddingEscapeChar(currentChar);
                            break;

                        case ValueReferenceParserState.WaitDateModificationOperator:
                            chunkType = ReadWaitDateModificationOperatorChar(currentChar);
                            break;

                        case ValueReferenceParserState.WaitDateModificationValue:
                            chunkType = ReadWaitDateModificationValueChar(currentChar);
                            break;

                        case ValueReferenceParserState.DateModificationValue:
                            chunkType = ReadDateModificationValueChar(currentChar);
                            break;

                        case ValueReferenceParserState.WaitDateModificationSetTime:
                            chunkType = ReadWaitDateModificationSetTimeChar(currentChar);
                            break;

                        case ValueReferenceParserState.DateModificationSetTime:
                            chunkType = ReadDateModificationSetTimeChar(currentChar);
                            break;

                        case ValueReferenceParserState.WaitDateModificationTimeZone:
                            chunkType = ReadWaitDateModificationTimeZoneChar(currentChar);
                            break;

                        case ValueReferenceParserState.DateModificationTimeZone:
                            chunkType = ReadDateModificationTimeZoneChar(currentChar);
                            break;

                        case ValueReferenceParserState.WaitEnd:
                            chunkType = ReadWaitValueReferenceEndChar(currentChar);
                            break;

                        default:
                            chunkType = ValueReferenceChunkType.Error;
                            break;
                    }

                    // state is read after the reader has run, so each entry records the state the
                    // next character will be read in, e.g. WaitPropertyName for an opening '%'.
                    var charInfo = new LowLevelValueReferenceExpressionCharInfo(currentChar, chunkType, state);
                    expression.chars.Add(charInfo);

                    currentCharIndex++;
                }

                // Input that ends inside a reference (no closing '%') leaves the open item marked
                // as a reference, and it is reported invalid; "ab%name" yields "ab" and an invalid
                // "%name".
                if (currentItemBuilder.IsValueReference)
                {
                    currentItemBuilder.IsValid = false;
                }

                // currentCharIndex now equals the length, so this emits the remaining span up to
                // the last character.
                CommitCurrentItemIfExist();
            }

            /// <summary>
            /// In text, a '%' followed by another '%' is an escaped percent and stays text; any
            /// other '%' opens a reference.
            /// </summary>
            private ValueReferenceChunkType ReadTextChar(char currentChar)
            {
                if (currentChar == '%')
                {
                    state = ValueReferenceParserState.WaitPropertyName;

                    // GetNextChar returns null at the end of the string, so a trailing '%' also
                    // opens a reference, which then ends unclosed.
                    if (GetNextChar() != '%')
                    {
                        // Commits the text before this '%' (current char excluded) and starts the
                        // reference item at the '%' itself; in "ab%x%" this emits "ab".
                        CommitCurrentItemIfExist(false, true);
                        currentItemBuilder.IsValueReference = true;
                        currentItemBuilder.IsValid = true;
                        textCaseRead = false;
                        formatRead = false;
                        return ValueReferenceChunkType.StartEndChar;
                    }
                }

                return ValueReferenceChunkType.Text;
            }

            /// <summary>
            /// Follows an opening '%' or the first half of an escaped "%%". A name character starts
            /// the name. Any other character is an error and leaves the state unchanged, so the
            /// next character is tried again as a name start.
            /// </summary>
            private ValueReferenceChunkType ReadWaitPropertyNameChar(char currentChar)
            {
                if (IsAttrNameChar(currentChar))
                {
                    state = ValueReferenceParserState.PropertyName;
                    return ValueReferenceChunkType.PropertyName;
                }

                if (currentChar == '%')
                {
                    state = ValueReferenceParserState.Text;
                    // Second half of an escaped "%%": back to text, with both characters kept
                    // inside the current text item.
                    if (GetPrevChar() == '%')
                    {
                        return ValueReferenceChunkType.Text;
                    }

                    currentItemBuilder.IsValid = false;
                    CommitCurrentItemIfExist(true);
                    return ValueReferenceChunkType.StartEndChar;
                }

                currentItemBuilder.IsValid = false;
                return ValueReferenceChunkType.Error;
            }

            /// <summary>
            /// Name characters continue the name; ':' starts an option, ',' a modification, and '%'
            /// closes the reference, committing it with the '%' included.
            /// </summary>
            private ValueReferenceChunkType ReadPropertyNameChar(char currentChar)
            {
                if (IsAttrNameChar(currentChar))
                {
                    return ValueReferenceChunkType.PropertyName;
                }

                if (currentChar == ':')
                {
                    state = ValueReferenceParserState.WaitTextCaseOrFormat;
                    return ValueReferenceChunkType.FormatDelimiter;
                }

                if (currentChar == ',')
                {
                    state = ValueReferenceParserState.WaitTextModification;
                    return ValueReferenceChunkType.TextModificationDelimiter;
                }

                if (currentChar == '%')
                {
                    CommitCurrentItemIfExist(true);
                    state = ValueReferenceParserState.Text;
                    return ValueReferenceChunkType.StartEndChar;
                }

                currentItemBuilder.IsValid = false;
                return ValueReferenceChunkType.Error;
            }

            // ReSharper disable once CyclomaticComplexity
            private ValueReferenceChunkType ReadWaitTextCaseOrFormat(char currentChar)
            {
                // Reads the first character of an option after ':'. The whole option is checked
                // here by looking ahead, and the state chosen here then accepts its remaining
                // characters without checking them again. WaitTextCase allows only lower/upper,
                // WaitFormat only format[...], and WaitTextCaseOrFormat either.
                if (currentChar == ',')
                {
                    state = ValueReferenceParserState.WaitTextModification;
                    return ValueReferenceChunkType.TextModificationDelimiter;
                }

                // A ':' directly followed by '%' is an empty option, so the reference closes as
                // invalid.
                if (currentChar == '%')
                {
                    currentItemBuilder.IsValid = false;
                    CommitCurrentItemIfExist(true);
                    state = ValueReferenceParserState.Text;
                    return ValueReferenceChunkType.StartEndChar;
                }

                if (
                    !formatRead
                    && (state == ValueReferenceParserState.WaitTextCaseOrFormat
                        || state == ValueReferenceParserState.WaitFormat)
                    )
                {
                    // The text from here up to the next '[' must be exactly "format", ignoring
                    // case; delimiterIndex > 0 also excludes -1 when no '[' follows.
                    var delimiterIndex = stringValue.IndexOf('[', currentCharIndex);
                    if (delimiterIndex > 0)
                    {
                        var format = stringValue.Substring(currentCharIndex, delimiterIndex - currentCharIndex);
                        if (StringComparer.OrdinalIgnoreCase.Equals(format, "format"))
                        {
                            formatRead = true;
                            state = ValueReferenceParserState.WaitFormatOperator;
                            // The 'f' goes through the format operator reader, so it is tagged
                            // FormatDelimiter like the rest of the keyword until '[' opens the
                            // value.
                            return ReadWaitFormatOperatorChar(currentChar);
                        }
                    }
                }

                if (
                    !textCaseRead
                    && (state == ValueReferenceParserState.WaitTextCaseOrFormat
                        || state == ValueReferenceParserState.WaitTextCase)
                    )
                {
                    // The option runs up to the next ',', '%' or ':' (or the end of the string)
                    // and must be lower or upper, ignoring case; in "%n:Upper,5%" the token is
                    // "Upper".
                    var delimiterIndex = stringValue.IndexOfAny(new[] { ',', '%', ':' },
                        currentCharIndex);
                    string textCaseName;
                    if (delimiterIndex == -1)
                    {
                        textCaseName = stringValue.Substring(currentCharIndex);
                    }
                    else
                    {
                        textCaseName = stringValue.Substring(currentCharIndex, delimiterIndex - currentCharIndex);
                    }

                    if (
                        StringComparer.OrdinalIgnoreCase.Equals(textCaseName, "lower")
                        || StringComparer.OrdinalIgnoreCase.Equals(textCaseName, "upper")
                        )
                    {
                        textCaseRead = true;
                        state = ValueReferenceParserState.TextCase;
                        return ValueReferenceChunkType.TextCase;
                    }
                }

                // The state is left unchanged, so each following character is tried again as the
                // start of an option; in "%n:xlower%" the 'x' is an error and 'l' then matches
                // "lower", but the item stays invalid.
                currentItemBuilder.IsValid = false;
                return ValueReferenceChunkType.Error;
            }

            /// <summary>
            /// The remaining letters of lower/upper, already checked by look-ahead, are accepted
            /// until a delimiter. A ':' here opens a format option only if none was read yet.
            /// Otherwise the item becomes invalid, and back in option waiting every further option
            /// character is an error, since both flags are set.
            /// </summary>
            private ValueReferenceChunkType ReadTextCaseChar(char currentChar)
            {
                if (currentChar == ',')
                {
                    state = ValueReferenceParserState.WaitTextModification;
                    return ValueReferenceChunkType.TextModificationDelimiter;
                }

                if (currentChar == ':')
                {
                    if (!formatRead)
                    {
                        state = ValueReferenceParserState.WaitFormat;
                        return ValueReferenceChunkType.FormatDelimiter;
                    }

                    currentItemBuilder.IsValid = false;
                    state = ValueReferenceParserState.WaitTextCaseOrFormat;
                    return ValueReferenceChunkType.Error;
                }

                if (currentChar == '%')
                {
                    CommitCurrentItemIfExist(true);
                    state = ValueReferenceParserState.Text;
                    return ValueReferenceChunkType.StartEndChar;
                }

                return ValueReferenceChunkType.TextCase;
            }

            /// <summary>
            /// Runs after the ',' that ends the name or options. A digit starts a padding length,
            /// '+' or '-' a date offset, and another ',' skips the offsets and goes to the set
            /// time. A '%' here is an empty modification and closes the reference as invalid.
            /// </summary>
            private ValueReferenceChunkType ReadWaitForModificationChar(char currentChar)
            {
                if (currentChar == '%')
                {
                    currentItemBuilder.IsValid = false;
                    CommitCurrentItemIfExist(true);
                    state = ValueReferenceParserState.Text;
                    return ValueReferenceChunkType.StartEndChar;
                }

                if (char.IsDigit(currentChar))
                {
                    state = ValueReferenceParserState.TextModificationLength;
                    // Delegating lets the state that this character starts classify it too; the
                    // offset branch below does the same.
                    return ReadStringModificationLengthChar(currentChar);
                }

                if (currentChar == '+' || currentChar == '-')
                {
                    state = ValueReferenceParserState.WaitDateModificationOperator;
                    return ReadWaitDateModificationOperatorChar(currentChar);
                }

                if (currentChar == ',')
                {
                    state = ValueReferenceParserState.WaitDateModificationSetTime;
                    return ValueReferenceChunkType.TextModificationDelimiter;
                }

                currentItemBuilder.IsValid = false;
                return ValueReferenceChunkType.Error;
            }

            /// <summary>
            /// Digits of the padding length. A '%' ends a valid reference such as "%n,10%", and ','
            /// moves on to the padding character.
            /// </summary>
            private ValueReferenceChunkType ReadStringModificationLengthChar(char currentChar)
            {
                if (char.IsDigit(currentChar))
                {
                    return ValueReferenceChunkType.TextModificationLength;
                }

                if (currentChar == '%')
                {
                    CommitCurrentItemIfExist(true);
                    state = ValueReferenceParserState.Text;
                    return ValueReferenceChunkType.StartEndChar;
                }

                if (currentChar == ',')
                {
                    state = ValueReferenceParserState.TextModificationPaddingChar;
                    return ValueReferenceChunkType.TextModificationDelimiter;
                }

                currentItemBuilder.IsValid = false;
                return ValueReferenceChunkType.Error;
            }

            /// <summary>
            /// Exactly one padding character follows, then only the closing '%' may come. A padding
            /// '%' must be doubled, so "%n,10,%%%" pads with '%': the first two '%' are the escaped
            /// padding and the third closes the reference. A lone '%' means no padding character
            /// and closes the reference as invalid.
            /// </summary>
            private ValueReferenceChunkType ReadStringModificationPaddingChar(char currentChar)
            {
                if (currentChar == '%' && GetNextChar() == '%' && GetAfterNextChar() == '%')
                {
                    state = ValueReferenceParserState.WaitPaddingCharEscaping;
                    return ValueReferenceChunkType.TextModificationPaddingChar;
                }

                if (currentChar == '%')
                {
                    currentItemBuilder.IsValid = false;
                    CommitCurrentItemIfExist(true);
                    state = ValueReferenceParserState.Text;
                    return ValueReferenceChunkType.StartEndChar;
                }

                state = ValueReferenceParserState.WaitEnd;
                return ValueReferenceChunkType.TextModificationPaddingChar;
            }

            /// <summary>
            /// Reads the second '%' of an escaped padding character, which the look-ahead in
            /// ReadStringModificationPaddingChar has already seen.
            /// </summary>
            private ValueReferenceChunkType ReadWaitStringModificationPaddingEscapeChar(char currentChar)
            {
                if (currentChar == '%')
                {
                    state = ValueReferenceParserState.WaitEnd;
                    return ValueReferenceChunkType.TextModificationPaddingChar;
                }

                currentItemBuilder.IsValid = false;
                CommitCurrentItemIfExist(true);
                state = ValueReferenceParserState.Text;
                return ValueReferenceChunkType.Error;
            }

            /// <summary>
            /// Characters of the format keyword up to '[' are tagged FormatDelimiter; '[' opens the
            /// format value, and a '%' before it closes the reference as invalid.
            /// </summary>
            private ValueReferenceChunkType ReadWaitFormatOperatorChar(char currentChar)
            {
                if (currentChar == '[')
                {
                    state = ValueReferenceParserState.Format;
                    return ValueReferenceChunkType.FormatValueStart;
                }

                if (currentChar == '%')
                {
                    currentItemBuilder.IsValid = false;
                    CommitCurrentItemIfExist(true);
                    state = ValueReferenceParserState.Text;
                    return ValueReferenceChunkType.StartEndChar;
                }

                return ValueReferenceChunkType.FormatDelimiter;
            }

            // ReSharper disable once CyclomaticComplexity
            private ValueReferenceChunkType ReadFormatValueChar(char currentChar)
            {
                // The previous character was the closing ']' of the value, so this character
                // follows the format option. ',' or ':' starts the next part (':' only if no text
                // case was read yet), '%' closes the reference, and anything else is an error.
                if (IsLastNotEscapedChar(currentCharIndex - 1, ']'))
                {
                    if (currentChar == ',')
                    {
                        state = ValueReferenceParserState.WaitTextModification;
                        return ValueReferenceChunkType.TextModificationDelimiter;
                    }

                    if (currentChar == ':')
                    {
                        if (!textCaseRead)
                        {
                            state = ValueReferenceParserState.WaitTextCase;
                            return ValueReferenceChunkType.FormatDelimiter;
                        }

                        currentItemBuilder.IsValid = false;
                        state = ValueReferenceParserState.WaitTextCaseOrFormat;
                        return ValueReferenceChunkType.Error;
                    }

                    if (currentChar == '%')
                    {
                        CommitCurrentItemIfExist(true);
                        state = ValueReferenceParserState.Text;
                        return ValueReferenceChunkType.StartEndChar;
                    }

                    // Stays in Format; for the next character the previous one is no longer ']',
                    // so it is read as format value again.
                    state = ValueReferenceParserState.Format;
                    return ValueReferenceChunkType.Error;
                }

                // A doubled ']' inside the value is a literal, and IsLastNotEscapedChar tells a
                // real closing bracket from an escaped one; in "%x:format[a]]b]%" the "]]" pair is
                // value text and the final ']' ends the value.
                if (IsLastNotEscapedChar(currentCharIndex, ']'))
                {
                    return ValueReferenceChunkType.FormatValueEnd;
                }

                // An unescaped '%' before the closing ']' ends the reference as invalid.
                if (IsLastNotEscapedChar(currentCharIndex, '%'))
                {
                    currentItemBuilder.IsValid = false;
                    CommitCurrentItemIfExist(true);
                    state = ValueReferenceParserState.Text;
                    return ValueReferenceChunkType.StartEndChar;
                }

                return ValueReferenceChunkType.FormatValue;
            }

            // ReSharper disable once CyclomaticComplexity
            private ValueReferenceChunkType ReadWaitDateModificationOperatorChar(char currentChar)
            {
                // Start of each date offset. Offsets can be chained, e.g. "+1d-2h", because a unit
                // letter returns to this state. A ',' after the offsets moves on to the set time,
                // and '%' closes the reference.
                if (currentChar == '+' || currentChar == '-')
                {
                    state = ValueReferenceParserState.WaitDateModificationValue;
                    return ValueReferenceChunkType.DateModificationOperator;
                }

                if (currentChar == '%')
                {
                    if (GetPrevChar() == ',')
                    {
                        currentItemBuilder.IsValid = false;
                    }

                    CommitCurrentItemIfExist(true);
                    state = ValueReferenceParserState.Text;
                    return ValueReferenceChunkType.StartEndChar;
                }

                if (currentChar == ',')
                {
                    if (GetPrevChar() == ',')
                    {
                        currentItemBuilder.IsValid = false;
                    }

                    state = ValueReferenceParserState.WaitDateModificationSetTime;
                    return ValueReferenceChunkType.TextModificationDelimiter;
                }

                currentItemBuilder.IsValid = false;
                return ValueReferenceChunkType.Error;
            }

            /// <summary>
            /// After '+' or '-' a digit is required. A '%' or ',' right after the sign makes the
            /// item invalid, though ',' still proceeds to the set time so the rest is classified.
            /// </summary>
            private ValueReferenceChunkType ReadWaitDateModificationValueChar(char currentChar)
            {
                if (char.IsDigit(currentChar))
                {
                    state = ValueReferenceParserState.DateModificationValue;
                    return ValueReferenceChunkType.DateModificationValue;
                }

                if (currentChar == '%')
                {
                    currentItemBuilder.IsValid = false;
                    CommitCurrentItemIfExist(true);
                    state = ValueReferenceParserState.Text;
                    return ValueReferenceChunkType.StartEndChar;
                }

                if (currentChar == ',')
                {
                    currentItemBuilder.IsValid = false;
                    state = ValueReferenceParserState.WaitDateModificationSetTime;
                    return ValueReferenceChunkType.TextModificationDelimiter;
                }

                currentItemBuilder.IsValid = false;
                return ValueReferenceChunkType.Error;
            }

            /// <summary>
            /// Digits continue the number, and the first non-digit must be a unit y, M, d, h, m or
            /// s, compared case-sensitively so 'M' and 'm' differ. A '%' or ',' before any unit
            /// makes the item invalid, e.g. "%d,+3%".
            /// </summary>
            private ValueReferenceChunkType ReadDateModificationValueChar(char currentChar)
            {
                if (char.IsDigit(currentChar))
                {
                    return ValueReferenceChunkType.DateModificationValue;
                }

                if (currentChar == '%')
                {
                    currentItemBuilder.IsValid = false;
                    CommitCurrentItemIfExist(true);
                    state = ValueReferenceParserState.Text;
                    return ValueReferenceChunkType.StartEndChar;
                }

                if (currentChar == ',')
                {
                    currentItemBuilder.IsValid = false;
                    state = ValueReferenceParserState.WaitDateModificationSetTime;
                    return ValueReferenceChunkType.TextModificationDelimiter;
                }

                // The state returns to the operator wait before the unit is checked, so after a
                // wrong unit the next character is read as the start of a new offset.
                state = ValueReferenceParserState.WaitDateModificationOperator;
                if (
                    currentChar == 'y'
                    || currentChar == 'M'
                    || currentChar == 'd'
                    || currentChar == 'h'
                    || currentChar == 'm'
                    || currentChar == 's'
                )
                {
                    return ValueReferenceChunkType.DateModificationValueType;
                }

                currentItemBuilder.IsValid = false;
                return ValueReferenceChunkType.Error;
            }

            /// <summary>
            /// First character after the ',' that opens the set time. The whole time up to the next
            /// '%' or ',' is validated here at once, and the result is kept in SetTimeIsInvalid for
            /// tagging the following characters. It must be H:M with hour 0 to 23 and minute 0 to
            /// 59: "9:05" or "23:59" pass, "24:00" or "9" fail.
            /// </summary>
            private ValueReferenceChunkType ReadWaitDateModificationSetTimeChar(char currentChar)
            {
                if (currentChar == '%')
                {
                    currentItemBuilder.IsValid = false;
                    CommitCurrentItemIfExist(true);
                    state = ValueReferenceParserState.Text;
                    return ValueReferenceChunkType.StartEndChar;
                }

                // The nearer of the two delimiters ends the time; IndexOf returns -1 for a
                // delimiter that is absent.
                var percentCharIndex = stringValue.IndexOf('%', currentCharIndex);
                var commaCharIndex = stringValue.IndexOf(',', currentCharIndex);

                int delimiterIndex;
                if (percentCharIndex == -1)
                {
                    delimiterIndex = commaCharIndex;
                }
                else if (commaCharIndex == -1)
                {
                    delimiterIndex = percentCharIndex;
                }
                else
                {
                    delimiterIndex = Math.Min(percentCharIndex, commaCharIndex);
                }

                string setTimeString;
                if (delimiterIndex == -1)
                {
                    setTimeString = stringValue.Substring(currentCharIndex);
                }
                else
                {
                    setTimeString = stringValue.Substring(currentCharIndex, delimiterIndex - currentCharIndex);
                }

                var timeIsValid = false;
                if (!string.IsNullOrEmpty(setTimeString))
                {
                    // NumberStyles.Integer also allows surrounding white space and a leading sign,
                    // so " 9:05" and "+9:05" pass as well.
                    var values = setTimeString.Split(new[] { ':' });
                    // It's OK not to check values.Length for null because the string has beep validated by
                    // the previous condition (!string.IsNullOrEmpty(...))
                    if (
                        values.Length == 2
                        && int.TryParse(values[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var hour)
                        && hour >= 0
                        && hour <= 23
                        && int.TryParse(values[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var minute)
                        && minute >= 0
                        && minute <= 59
                    )
                    {
                        timeIsValid = true;
                    }

                    // Only a non-empty time enters DateModificationSetTime; an empty one keeps the
                    // state, and the ',' is handled by the delegated call below.
                    state = ValueReferenceParserState.DateModificationSetTime;
                }
                else
                {
                    // An empty time means the current character is itself a ','; this counts as
                    // valid and skips straight to the zone. In "%d,,,utc%" the first ',' opens the
                    // modification, the second skips the offsets and the third skips the time.
                    timeIsValid = delimiterIndex > 0;
                }

                if (!timeIsValid)
                {
                    currentItemBuilder.IsValid = false;
                    currentItemBuilder.SetTimeIsInvalid = true;
                }

                // Delegating classifies this first character by the same rules as the rest of the
                // time, including the ',' that skips it.
                return ReadDateModificationSetTimeChar(currentChar);
            }

            /// <summary>
            /// A '%' commits with the validity already decided on the time's first character;
            /// "%d,,25:00%" closes as an invalid item with each time character tagged Error.
            /// </summary>
            private ValueReferenceChunkType ReadDateModificationSetTimeChar(char currentChar)
            {
                if (currentChar == ',')
                {
                    state = ValueReferenceParserState.WaitDateModificationTimeZone;
                    return ValueReferenceChunkType.TextModificationDelimiter;
                }

                if (currentChar == '%')
                {
                    CommitCurrentItemIfExist(true);
                    state = ValueReferenceParserState.Text;
                    return ValueReferenceChunkType.StartEndChar;
                }

                if (currentItemBuilder.SetTimeIsInvalid)
                {
                    return ValueReferenceChunkType.Error;
                }

                return ValueReferenceChunkType.DateModificationTime;
            }

            /// <summary>
            /// The zone is everything from here up to the next '%', commas included, and must be
            /// "utc" ignoring case. A ',' directly followed by '%' makes the item invalid.
            /// </summary>
            private ValueReferenceChunkType ReadWaitDateModificationTimeZoneChar(char currentChar)
            {
                if (currentChar == '%')
                {
                    currentItemBuilder.IsValid = false;
                    CommitCurrentItemIfExist(true);
                    state = ValueReferenceParserState.Text;
                    return ValueReferenceChunkType.StartEndChar;
                }

                var percentCharIndex = stringValue.IndexOf('%', currentCharIndex);

                string dateZoneString;
                if (percentCharIndex == -1)
                {
                    dateZoneString = stringValue.Substring(currentCharIndex);
                }
                else
                {
                    dateZoneString = stringValue.Substring(currentCharIndex, percentCharIndex - currentCharIndex);
                }

                var dateZoneIsValid = StringComparer.OrdinalIgnoreCase.Equals(dateZoneString, "utc");

                state = ValueReferenceParserState.DateModificationTimeZone;

                if (!dateZoneIsValid)
                {
                    currentItemBuilder.IsValid = false;
                    currentItemBuilder.TimeZoneIsInvalid = true;
                }

                return ReadDateModificationTimeZoneChar(currentChar);
            }

            /// <summary>
            /// As with the set time, the zone's validity was fixed on its first character, and
            /// later characters are tagged from the flag.
            /// </summary>
            private ValueReferenceChunkType ReadDateModificationTimeZoneChar(char currentChar)
            {
                if (currentChar == '%')
                {
                    CommitCurrentItemIfExist(true);
                    state = ValueReferenceParserState.Text;
                    return ValueReferenceChunkType.StartEndChar;
                }

                if (currentItemBuilder.TimeZoneIsInvalid)
                {
                    return ValueReferenceChunkType.Error;
                }

                return ValueReferenceChunkType.DateTimeZone;
            }

            /// <summary>
            /// After the padding character only the closing '%' is allowed. Any other character is
            /// an error and the state stays, so the reference can still close later.
            /// </summary>
            private ValueReferenceChunkType ReadWaitValueReferenceEndChar(char currentChar)
            {
                if (currentChar == '%')
                {
                    CommitCurrentItemIfExist(true);
                    state = ValueReferenceParserState.Text;
                    return ValueReferenceChunkType.StartEndChar;
                }

                currentItemBuilder.IsValid = false;
                return ValueReferenceChunkType.Error;
            }

            /// <summary>
            /// Ends the open item at the current character (includeCurrentChar, for a closing '%')
            /// or just before it (for an opening '%'). The item is added only if it spans at least
            /// one character, and the next item starts right after. In "ab%x%", index 2 emits "ab"
            /// (start 0, length 2) and index 4 emits "%x%" (start 2, length 3).
            /// </summary>
            private void CommitCurrentItemIfExist(bool includeCurrentChar = false, bool isNextItemValueReference = false)
            {
                var lastItemIndex = includeCurrentChar ? currentCharIndex : currentCharIndex - 1;

                if (currentItemBuilder.StartIndex <= lastItemIndex)
                {
                    currentItemBuilder.Length = lastItemIndex + 1 - currentItemBuilder.StartIndex;
                    var item = currentItemBuilder.CreateItem();
                    expression.items.Add(item);
                }

                // IsValid is reset to true here, so a reader must mark the item invalid before
                // calling, as the readers above do.
                currentItemBuilder.StartIndex = lastItemIndex + 1;
                currentItemBuilder.Length = 0;
                currentItemBuilder.IsValueReference = isNextItemValueReference;
                currentItemBuilder.IsValid = true;
                currentItemBuilder.SetTimeIsInvalid = false;
                currentItemBuilder.TimeZoneIsInvalid = false;
            }

            private char GetCurrentChar()
            {
                return stringValue[currentCharIndex];
            }

            /// <summary>
            /// These neighbour helpers return null past either end of the string, so comparing the
            /// result with a char is simply false there.
            /// </summary>
            private char? GetPrevChar()
            {
                if (currentCharIndex > 0)
                {
                    return stringValue[currentCharIndex - 1];
                }

                return null;
            }

            private char? GetNextChar()
            {
                if (currentCharIndex < stringValue.Length - 1)
                {
                    return stringValue[currentCharIndex + 1];
                }

                return null;
            }

            private char? GetAfterNextChar()
            {
                if (currentCharIndex < stringValue.Length - 2)
                {
                    return stringValue[currentCharIndex + 2];
                }

                return null;
            }

            /// <summary>
            /// True when charIndex holds ch as a real, unescaped occurrence. A doubled character is
            /// a literal, so a character followed by the same one never qualifies. Otherwise the
            /// run of ch before it is counted, and zero or an even count means it stands alone
            /// after literal pairs. The third ']' in "]]]" has two before it and qualifies; the
            /// second in "]]" has one and does not.
            /// </summary>
            private bool IsLastNotEscapedChar(int charIndex, char ch)
            {
                // for charIndex == 0 is always false
                if (charIndex <= 0)
                {
                    return false;
                }

                if (stringValue[charIndex] != ch)
                {
                    return false;
                }

                if (charIndex < stringValue.Length - 1 && stringValue[charIndex + 1] == ch)
                {
                    return false;
                }

                var preEscapeCount = 0;
                for (var index = charIndex - 1; index > 0; index--)
                {
                    if (stringValue[index] != ch)
                    {
                        break;
                    }

                    preEscapeCount++;
                }

                if (preEscapeCount == 0)
                {
                    return true;
                }

                return preEscapeCount % 2 == 0;
            }

            /// <summary>
            /// Name characters are letters, digits and '-'; char.IsLetterOrDigit accepts Unicode
            /// letters and digits, not only ASCII.
            /// </summary>
            private static bool IsAttrNameChar(char c)
            {
                return char.IsLetterOrDigit(c) || c == '-';
            }
        }

        /// <summary>
        /// Describes the open item. SetTimeIsInvalid and TimeZoneIsInvalid only steer how later
        /// characters are tagged and are not passed to the created item.
        /// </summary>
        private struct LowLevelValueReferenceExpressionItemBuilder
        {
            public int StartIndex;
            public int Length;
            public bool IsValueReference;
            public bool IsValid;
            public bool SetTimeIsInvalid;
            public bool TimeZoneIsInvalid;

            public LowLevelValueReferenceExpressionItem CreateItem()
            {
                return new LowLevelValueReferenceExpressionItem(this.StartIndex, this.Length, this.IsValueReference,
                    this.IsValid);
            }
        }
    }
}
