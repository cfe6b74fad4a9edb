/*
 * Turns the text given to Initialize into tokens, one per NextToken call. Initialize must run
 * first, and it resets the index. NextToken skips whitespace and picks a scanner by the first
 * character. Each scanner moves currentIndex past what it consumed, and the token's extent runs
 * from its start to that point. Malformed literals, unclosed strings and stray characters become
 * Unknown tokens instead of exceptions. Once the text is used up, every further call returns
 * EndOfInput.
 */
using System;
using System.Globalization;
using System.Text;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser.Tokenization
{
    /// <summary>
    /// Splits a criteria expression such as <c>name -eq 'John' -and $u.Manager -ne $null</c> into
    /// tokens: property names, variables, quoted strings, numbers, parentheses, dots, comparison
    /// operators and -and/-or. Text it cannot read becomes an Unknown token, which the parser
    /// reports as a syntax error at its column.
    /// </summary>
    internal class Tokenizer
    {
        private string script;
        /// <summary>
        /// Initialize replaces this helper, so tokens read from an earlier input still report
        /// positions against their own text.
        /// </summary>
        private PositionHelper positionHelper;
        private int currentIndex;

        public void Initialize(string input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            script = input;
            positionHelper = new PositionHelper(input);
            // Resetting the index lets one Tokenizer be reused for a new input.
            currentIndex = 0;
        }

        public Token NextToken()
        {
            SkipWhitespace();

            int start = currentIndex;
            // Nothing is consumed here, so later calls keep returning EndOfInput with an empty
            // extent at the end of the text.
            if (AtEnd)
                return new Token(NewExtent(start), TokenKind.EndOfInput, TokenFlags.None);

            // The first character is consumed before the switch. Each path either scans on from
            // here or returns a one-character token, so every call except at the end advances by
            // at least one character.
            char c = GetChar();
            switch (c)
            {
                case '(':
                    return new Token(NewExtent(start), TokenKind.LParen, TokenFlags.None);
                case ')':
                    return new Token(NewExtent(start), TokenKind.RParen, TokenFlags.None);
                case '.':
                    // ".5" is read as a number. A dot followed by anything else is the
                    // member-access dot, as in $u.Manager.
                    if (!AtEnd && IsDigit(PeekChar()))
                        return ScanNumber(start);
                    return new Token(NewExtent(start), TokenKind.Dot, TokenFlags.None);
                case '$':
                    return ScanVariable(start);
                // Curly typographic quotes open strings just like the ASCII quotes.
                case '\'':
                case '\u2018':
                case '\u2019':
                    return ScanSingleQuotedString(start);
                case '"':
                case '\u201C':
                case '\u201D':
                    return ScanDoubleQuotedString(start);
                // En and em dashes act as '-'. A following letter makes an operator ("-eq"), and a
                // following digit or dot makes a signed number ("-5", "-.5"). Anything else falls
                // through to Unknown.
                case '-':
                case '\u2013':
                case '\u2014':
                    if (!AtEnd && char.IsLetter(PeekChar()))
                        return ScanOperator(start);
                    if (!AtEnd && (IsDigit(PeekChar()) || PeekChar() == '.'))
                        return ScanNumber(start);
                    break;
                case '+':
                    if (!AtEnd && (IsDigit(PeekChar()) || PeekChar() == '.'))
                        return ScanNumber(start);
                    break;
                default:
                    // Digits are tested before identifier starts, so "5abc" goes to ScanNumber and
                    // comes back Unknown, not as an identifier.
                    if (IsDigit(c))
                        return ScanNumber(start);
                    if (IsIdentifierStart(c))
                        return ScanIdentifier(start);
                    break;
            }

            // A character that no case accepts becomes a one-character Unknown token.
            return new Token(NewExtent(start), TokenKind.Unknown, TokenFlags.None);
        }

        private bool AtEnd => currentIndex >= script.Length;

        private char GetChar()
        {
            // GetChar and PeekChar do no bounds check, so callers test AtEnd first.
            return script[currentIndex++];
        }

        private char PeekChar()
        {
            return script[currentIndex];
        }

        private InternalScriptExtent NewExtent(int start)
        {
            // The extent ends at the current index, so it must be built only after the token has
            // been consumed.
            return new InternalScriptExtent(positionHelper, start, currentIndex);
        }

        private void SkipWhitespace()
        {
            while (!AtEnd && char.IsWhiteSpace(PeekChar()))
                currentIndex++;
        }

        private static bool IsDigit(char c)
        {
            // Only ASCII digits count here, unlike char.IsDigit, so digits from other scripts
            // never start a number.
            return c >= '0' && c <= '9';
        }

        private static bool IsIdentifierStart(char c)
        {
            return char.IsLetter(c) || c == '_';
        }

        /// <summary>
        /// Property names may hold letters, digits, '_' and '-' (for example
        /// "adm-CustomAttributeText1" or "msDS-PrincipalName").
        /// </summary>
        private static bool IsIdentifierChar(char c)
        {
            // Because '-' is an identifier character, "name-eq" is read as a single identifier. An
            // operator needs whitespace or another separator before its dash.
            return char.IsLetterOrDigit(c) || c == '_' || c == '-';
        }

        private Token ScanIdentifier(int start)
        {
            while (!AtEnd && IsIdentifierChar(PeekChar()))
                currentIndex++;
            return new Token(NewExtent(start), TokenKind.Identifier, TokenFlags.None);
        }

        /// <summary>
        /// "-and" and "-or" (in any case) are the logical operators; any other "-word" is a
        /// comparison operator named by the word.
        /// </summary>
        private Token ScanOperator(int start)
        {
            int nameStart = currentIndex;
            // Only letters form the name, so "-eq5" gives the operator "eq" and then the number 5.
            // The name is never empty because NextToken saw a letter after the dash.
            while (!AtEnd && char.IsLetter(PeekChar()))
                currentIndex++;
            string name = script.Substring(nameStart, currentIndex - nameStart);

            if (string.Equals(name, "and", StringComparison.OrdinalIgnoreCase))
                return new Token(NewExtent(start), TokenKind.And, TokenFlags.BinaryOperator);
            if (string.Equals(name, "or", StringComparison.OrdinalIgnoreCase))
                return new Token(NewExtent(start), TokenKind.Or, TokenFlags.BinaryOperator);
            // Any other word, such as "-foo", becomes a comparison operator; its name is not
            // checked here.
            return new CompareOperatorToken(NewExtent(start), name);
        }

        /// <summary>
        /// "$name", "$scope:name" or "${any name}". A '$' not followed by a name is Unknown.
        /// </summary>
        private Token ScanVariable(int start)
        {
            string path;
            if (!AtEnd && PeekChar() == '{')
            {
                // "${...}" takes everything up to the next '}' literally, spaces included. Without
                // a closing brace, the rest of the text is swallowed into one Unknown token.
                int closing = script.IndexOf('}', currentIndex + 1);
                if (closing < 0)
                {
                    currentIndex = script.Length;
                    return new Token(NewExtent(start), TokenKind.Unknown, TokenFlags.None);
                }
                path = script.Substring(currentIndex + 1, closing - currentIndex - 1);
                currentIndex = closing + 1;
            }
            else
            {
                int nameStart = currentIndex;
                // A ':' joins the name only after at least one character and only before a letter,
                // digit or '_'. So "$env:x" is one variable, while "$x:" stops before the colon.
                // '?' is allowed, so "$?" is a variable.
                while (!AtEnd && (char.IsLetterOrDigit(PeekChar()) || PeekChar() == '_' || PeekChar() == '?' ||
                    (PeekChar() == ':' && currentIndex + 1 < script.Length && currentIndex > nameStart &&
                     (char.IsLetterOrDigit(script[currentIndex + 1]) || script[currentIndex + 1] == '_'))))
                {
                    currentIndex++;
                }
                path = script.Substring(nameStart, currentIndex - nameStart);
            }

            // A bare "$" or "${}" leaves the path empty.
            if (path.Length == 0)
                return new Token(NewExtent(start), TokenKind.Unknown, TokenFlags.None);

            return new VariableToken(NewExtent(start), new VariablePath(path), TokenFlags.None);
        }

        /// <summary>
        /// A single-quoted string takes its text literally; two quotes in a row stand for one.
        /// </summary>
        private Token ScanSingleQuotedString(int start)
        {
            StringBuilder value = new StringBuilder();
            while (true)
            {
                // Running out of text before the closing quote turns everything from the opening
                // quote on into one Unknown token.
                if (AtEnd)
                    return new Token(NewExtent(start), TokenKind.Unknown, TokenFlags.None);

                char c = GetChar();
                // Any single-quote form closes the string, whichever form opened it. A doubled
                // quote adds one quote, so 'it''s' gives it's.
                if (IsSingleQuote(c))
                {
                    if (!AtEnd && IsSingleQuote(PeekChar()))
                    {
                        value.Append(GetChar());
                        continue;
                    }
                    break;
                }
                value.Append(c);
            }
            return new StringToken(NewExtent(start), value.ToString(), TokenFlags.None);
        }

        /// <summary>
        /// A double-quoted string takes backtick escapes (`n, `t, `0, `" ...) and two double quotes
        /// in a row for one; variables in it are not expanded.
        /// </summary>
        private Token ScanDoubleQuotedString(int start)
        {
            StringBuilder value = new StringBuilder();
            while (true)
            {
                if (AtEnd)
                    return new Token(NewExtent(start), TokenKind.Unknown, TokenFlags.None);

                char c = GetChar();
                if (c == '`')
                {
                    // A backtick as the last character leaves the string unterminated.
                    if (AtEnd)
                        return new Token(NewExtent(start), TokenKind.Unknown, TokenFlags.None);
                    // "a`tb" gives a, a tab, then b. "`"" gives one double quote and does not
                    // close the string.
                    value.Append(Backtick(GetChar()));
                    continue;
                }
                if (IsDoubleQuote(c))
                {
                    if (!AtEnd && IsDoubleQuote(PeekChar()))
                    {
                        value.Append(GetChar());
                        continue;
                    }
                    break;
                }
                value.Append(c);
            }
            return new StringToken(NewExtent(start), value.ToString(), TokenFlags.None);
        }

        private static bool IsSingleQuote(char c)
        {
            return c == '\'' || c == '\u2018' || c == '\u2019' || c == '\u201A' || c == '\u201B';
        }

        private static bool IsDoubleQuote(char c)
        {
            return c == '"' || c == '\u201C' || c == '\u201D' || c == '\u201E';
        }

        private static char Backtick(char c)
        {
            switch (c)
            {
                case '0': return '\0';
                case 'a': return '\a';
                case 'b': return '\b';
                case 'e': return '\u001b';
                case 'f': return '\f';
                case 'n': return '\n';
                case 'r': return '\r';
                case 't': return '\t';
                case 'v': return '\v';
                // Unlisted characters stand for themselves, which covers `", `' and `` (a
                // backtick).
                default: return c;
            }
        }

        /// <summary>
        /// Decimal integers (int, else long, else decimal), real numbers with a fraction or an
        /// exponent (double) and hexadecimal integers (0x...), each optionally signed and followed
        /// by a multiplier kb, mb, gb, tb or pb.
        /// </summary>
        private Token ScanNumber(int start)
        {
            // Rewinds to the token start so that a sign or leading dot already consumed by
            // NextToken is read again here.
            currentIndex = start;
            bool negative = false;
            if (PeekChar() == '-' || PeekChar() == '+' || PeekChar() == '\u2013' || PeekChar() == '\u2014')
            {
                // An en or em dash means minus, just like '-'.
                negative = PeekChar() != '+';
                currentIndex++;
            }

            int digitsStart = currentIndex;
            bool hex = false;
            bool real = false;
            // Hex is recognized only right after the optional sign, and it takes no fraction or
            // exponent. "0x" with no hex digits leaves the digits empty, which makes the token
            // Unknown.
            if (currentIndex + 1 < script.Length && script[currentIndex] == '0' &&
                (script[currentIndex + 1] == 'x' || script[currentIndex + 1] == 'X'))
            {
                hex = true;
                currentIndex += 2;
                digitsStart = currentIndex;
                while (!AtEnd && Uri.IsHexDigit(PeekChar()))
                    currentIndex++;
            }
            else
            {
                while (!AtEnd && IsDigit(PeekChar()))
                    currentIndex++;
                // A dot is a decimal point only when a digit follows. In "5.Length" the number
                // stays the integer 5, followed by a Dot token.
                if (!AtEnd && PeekChar() == '.' && currentIndex + 1 < script.Length && IsDigit(script[currentIndex + 1]))
                {
                    real = true;
                    currentIndex++;
                    while (!AtEnd && IsDigit(PeekChar()))
                        currentIndex++;
                }
                // An 'e' not followed by digits, after an optional sign, is rolled back to save.
                // In "1e" the digits end before the 'e', and the end check then makes the token
                // Unknown.
                if (!AtEnd && (PeekChar() == 'e' || PeekChar() == 'E'))
                {
                    int save = currentIndex;
                    currentIndex++;
                    if (!AtEnd && (PeekChar() == '+' || PeekChar() == '-'))
                        currentIndex++;
                    if (!AtEnd && IsDigit(PeekChar()))
                    {
                        real = true;
                        while (!AtEnd && IsDigit(PeekChar()))
                            currentIndex++;
                    }
                    else
                    {
                        currentIndex = save;
                    }
                }
            }

            // The sign and "0x" are left out, but for reals the fraction and exponent are kept,
            // for example "2.5e3".
            string digits = script.Substring(digitsStart, currentIndex - digitsStart);
            // The suffix is consumed before the end check, so "10kb" ends cleanly after "kb"
            // instead of failing on the 'k'.
            long multiplier = ScanMultiplier();

            // A number must end where a token may end.
            if (digits.Length == 0 || (!AtEnd && (char.IsLetterOrDigit(PeekChar()) || PeekChar() == '_')))
            {
                // The trailing run of letters, digits and '_' is swallowed into the Unknown token,
                // so "12abc" is one bad token and not a number followed by an identifier.
                while (!AtEnd && (char.IsLetterOrDigit(PeekChar()) || PeekChar() == '_'))
                    currentIndex++;
                return new Token(NewExtent(start), TokenKind.Unknown, TokenFlags.None);
            }

            object value;
            try
            {
                // Any overflow, whether parsing an oversized literal or scaling by the multiplier,
                // yields an Unknown token instead of an exception.
                value = hex
                    ? ParseHex(digits, negative, multiplier)
                    : ParseDecimal(digits, real, negative, multiplier);
            }
            catch (OverflowException)
            {
                return new Token(NewExtent(start), TokenKind.Unknown, TokenFlags.None);
            }

            return new NumberToken(NewExtent(start), value, TokenFlags.None);
        }

        private long ScanMultiplier()
        {
            // Fewer than two characters left means there is no suffix.
            if (currentIndex + 1 >= script.Length)
                return 1;

            // Only the next two characters are tested, in any case. "5KB" gives 5120, while "5k"
            // keeps a multiplier of 1 and then fails the end check.
            string suffix = script.Substring(currentIndex, 2).ToLowerInvariant();
            long multiplier;
            switch (suffix)
            {
                case "kb": multiplier = 1L << 10; break;
                case "mb": multiplier = 1L << 20; break;
                case "gb": multiplier = 1L << 30; break;
                case "tb": multiplier = 1L << 40; break;
                case "pb": multiplier = 1L << 50; break;
                default: return 1;
            }
            currentIndex += 2;
            return multiplier;
        }

        private static object ParseHex(string digits, bool negative, long multiplier)
        {
            // Up to 8 hex digits are read as a 32-bit pattern, so 0xFFFFFFFF becomes int -1 rather
            // than 4294967295. Longer values are 64-bit.
            long value = long.Parse(digits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
            if (digits.Length <= 8)
                value = (int)value;
            // The scaling is checked, so a product past long's range throws OverflowException,
            // which ScanNumber catches.
            value = checked(value * multiplier);
            if (negative)
                value = -value;
            return Narrow(value);
        }

        private static object ParseDecimal(string digits, bool real, bool negative, long multiplier)
        {
            if (real)
            {
                // Reals become double and are still scaled, so "1.5kb" is 1536.0.
                double d = double.Parse(digits, NumberStyles.Float, CultureInfo.InvariantCulture) * multiplier;
                return negative ? -d : d;
            }

            // NumberStyles.None accepts the bare digits that are all ScanNumber puts here. Going
            // through decimal lets 9223372036854775808 survive as a decimal instead of
            // overflowing.
            decimal value = decimal.Parse(digits, NumberStyles.None, CultureInfo.InvariantCulture) * multiplier;
            if (negative)
                value = -value;
            // Whole values in long's range are narrowed. "5" gives int 5, "3gb" gives long
            // 3221225472, and "-9223372036854775808" gives long.MinValue.
            if (value >= long.MinValue && value <= long.MaxValue)
                return Narrow((long)value);
            return value;
        }

        private static object Narrow(long value)
        {
            // int is tried first, so the smaller of int and long that holds the value is returned.
            if (value >= int.MinValue && value <= int.MaxValue)
                return (int)value;
            return value;
        }
    }
}
