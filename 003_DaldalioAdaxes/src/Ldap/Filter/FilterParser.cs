/*
 * Turns an LDAP search filter string into a tree of FilterComponent nodes in a single forward pass
 * over the characters. Parse creates a FilterParserImpl, whose constructor does the whole parse,
 * and wraps any exception other than LdapFilterParseException in one. Inside, ParseComponent looks
 * at the next character and either builds And, Or or Not nodes or calls ParseComponentParts for a
 * single attribute test. ParseList reads the children of And and Or. All of these methods share
 * one read position and one running count of open parentheses, and each node is attached to its
 * parent as it is created.
 */
using System;
using System.Linq;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Ldap.Filter
{
    public static class FilterParser
    {
        /// <summary>
        /// Parses the filter string.
        /// </summary>
        /// <param name="filter">The filter string.</param>
        /// <returns>An root of <see cref="FilterComponent"/> tree.</returns>
        /// <exception cref="LdapFilterParseException">If any error occurs during parsing.</exception>
        public static TreeNode<FilterComponent> Parse(string filter)
        {
            // Syntax errors surface here as InvalidOperationException carrying the prebuilt
            // message, so the wrapped exception keeps that text; a null filter fails on its first
            // length read with NullReferenceException and is wrapped the same way.
            try
            {
                var parser = new FilterParserImpl(filter);
                return parser.RootNode;
            }
            catch (LdapFilterParseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new LdapFilterParseException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Holds the state of one parse; an instance serves a single filter, since the constructor
        /// runs the parse and the position only moves forward.
        /// </summary>
        private class FilterParserImpl
        {
            private const char leftParenthesis = '(';
            private const char rightParenthesis = ')';
            private const char andOperator = '&';
            private const char orOperator = '|';
            private const char notOperator = '!';
            private enum State
            {
                ReadAttributeName,
                ReadExtensibleMatchingRule,
                ReadValue
            }
            private readonly string errorMessage;
            private readonly string filter;
            private readonly TreeNode<FilterComponent> rootNode;
            /// <summary>
            /// Index of the next unread character in filter.
            /// </summary>
            private int position;
            /// <summary>
            /// Raised for each '(' opened and lowered when one is closed; methods compare it with
            /// the value they saw on entry to tell whether a ')' closes their own group.
            /// </summary>
            private int parenthesesBalance;

            public FilterParserImpl(string filter)
            {
                this.filter = filter;
                // The message is built once and reused by every error in the parse, so all syntax
                // errors report the same text.
                var errorCode = ComHresult.FromWin32(8254);
                errorMessage = ComExceptionBuilder.GetErrorMessage(errorCode);
                // A filter without outer parentheses, such as cn=a, is accepted:
                // ParseComponentParts reads to the end with the balance at zero and returns the
                // node.
                rootNode = ParseComponent(null);
                // Any character left after the root component fails the parse, including a
                // trailing space; in (cn=a)(sn=b) the second group remains and is rejected.
                if (!IsEndOfFilter())
                {
                    throw new InvalidOperationException(errorMessage);
                }
            }

            public TreeNode<FilterComponent> RootNode
            {
                get { return rootNode; }
            }

            private TreeNode<FilterComponent> ParseComponent(TreeNode<FilterComponent> parent)
            {
                // An empty filter fails here.
                if (IsEndOfFilter())
                {
                    throw new InvalidOperationException(errorMessage);
                }
                SkipWhitespaces();

                var character = GetCharacter();
                TreeNode<FilterComponent> result;

                switch (character)
                {
                    case leftParenthesis:
                        // The group itself makes no node: the inner component is attached to the
                        // same parent, so (cn=a) and ((cn=a)) give the same tree.
                        var initialBalance = parenthesesBalance;
                        AddLeftParenthesis();
                        MovePosition();
                        result = ParseComponent(parent);
                        // If balance was changed, assume that we read one part in parentheses
                        // Check that there is a right parenthesis after it
                        // Otherwise, do not actually read a parenthesis
                        if (parenthesesBalance != initialBalance)
                        {
                            // For (cn=a), ParseComponentParts stops before the ')' and leaves the
                            // balance one higher, so the ')' is consumed here; for (&(a=1)),
                            // ParseList has already consumed the ')' and restored the balance, so
                            // this branch is skipped.
                            SkipWhitespaces();
                            character = GetCharacter();
                            if (character == rightParenthesis)
                            {
                                AddRightParenthesis();
                                MovePosition();
                            }
                            else
                            {
                                throw new InvalidOperationException(errorMessage);
                            }
                        }
                        break;

                    case andOperator:
                        // And and Or nodes are created before their children, which ParseList
                        // attaches to them.
                        result = CreateNode(FilterComponent.CreateAndComponent(), parent);
                        MovePosition();
                        ParseList(result);
                        break;

                    case orOperator:
                        result = CreateNode(FilterComponent.CreateOrComponent(), parent);
                        MovePosition();
                        ParseList(result);
                        break;

                    case notOperator:
                        // A second '!' right after a Not's own '!' is read as plain text, not as a
                        // new operator.
                        if (parent != null && parent.Data.ComponentType == FilterComponentType.Not && GetCharacter(-1) == notOperator)
                        {
                            // If the author of LDAP filter does not use parentheses for !-operators
                            // he creates invalid LDAP filters
                            // like (!cn=Name) or (!!cn=Name) or (!!(cn=Name))
                            // (instead of (!(cn=Name)), (!(!cn=Name)), (!(!(cn=Name))))
                            result = ParseComponentParts(parent);
                        }
                        else
                        {
                            // Not takes exactly one child. The return value of the call below is
                            // ignored because CreateNode has already attached the child. In
                            // (!(cn=a)) the child comes from the '(' case, and in (!cn=a) it comes
                            // from ParseComponentParts.
                            result = CreateNode(FilterComponent.CreateNotComponent(), parent);
                            MovePosition();
                            ParseComponent(result);
                        }
                        break;

                    default:
                        result = ParseComponentParts(parent);
                        break;
                }
                return result;
            }

            /// <summary>
            /// Reads one simple test such as cn=a, cn&gt;=5 or cn:dn:rule:=x, starting in the
            /// attribute-name state and switching state on the first operator. It stops before the
            /// ')' that closes the enclosing group, without consuming it, or at the end of the
            /// filter, and adds the built node to parent.
            /// </summary>
            private TreeNode<FilterComponent> ParseComponentParts(TreeNode<FilterComponent> parent)
            {
                var attributeNameBuilder = new StringBuilder();
                // Stays -1 until an operator is read; with no operator the value is also empty, so
                // BuildComponent rejects the test.
                var matchingType = (MatchingType)(-1);
                var matchingRuleBuilder = new StringBuilder();
                var valueBuilder = new StringBuilder();
                // Balance on entry. A ')' ends this test only when the balance is back to this
                // value, so balanced parentheses inside the value stay in it.
                var initialParenthesesBalance = parenthesesBalance;
                var state = State.ReadAttributeName;
                // Leading whitespace of the value is dropped until the first other character; the
                // extensible form turns this off, so its value keeps leading spaces.
                var readWhitespaces = true;
                while (!IsEndOfFilter())
                {
                    var character = GetCharacter();

                    // Operators are recognised only before the value starts; in ReadValue, '=' and
                    // the others are ordinary characters, so cn=a=b has the value a=b.
                    if (state == State.ReadAttributeName || state == State.ReadExtensibleMatchingRule)
                    {
                        // '=' is tested first, and the two-character operators need
                        // CompareSubstring to see the '=', so a lone '<', '>' or '~' falls through
                        // and is kept in the name or rule.
                        if (character == '=')
                        {
                            matchingType = MatchingType.EqualityMatch;
                            state = State.ReadValue;
                            MovePosition();
                            continue;
                        }
                        else if (character == '<' && CompareSubstring("<="))
                        {
                            matchingType = MatchingType.LessOrEqual;
                            state = State.ReadValue;
                            MovePosition(2);
                            continue;
                        }
                        else if (character == '>' && CompareSubstring(">="))
                        {
                            matchingType = MatchingType.GreaterOrEqual;
                            state = State.ReadValue;
                            MovePosition(2);
                            continue;
                        }
                        else if (character == '~' && CompareSubstring("~="))
                        {
                            matchingType = MatchingType.ApproximateMatch;
                            state = State.ReadValue;
                            MovePosition(2);
                            continue;
                        }
                        else if (character == ':' && CompareSubstring(":="))
                        {
                            matchingType = MatchingType.ExtensibleMatch;
                            readWhitespaces = false;
                            state = State.ReadValue;
                            MovePosition(2);
                            continue;
                        }
                    }

                    var isEscaped = false;
                    if (character == leftParenthesis || character == rightParenthesis)
                    {
                        // A parenthesis preceded by a backslash counts as escaped: it is kept in
                        // the value and is neither counted in the balance nor taken as the end.
                        // Only the single preceding character is looked at.
                        isEscaped = GetCharacter(-1) == '\\';
                    }

                    switch (state)
                    {
                        case State.ReadAttributeName:
                            // The first ':' in the name starts the matching rule, and later colons
                            // are kept in the rule, so cn:dn:rule gives the rule dn:rule; a ':'
                            // followed by '=' has already been taken as the extensible operator
                            // above.
                            if (character == ':')
                            {
                                state = State.ReadExtensibleMatchingRule;
                                MovePosition();
                            }
                            else
                            {
                                attributeNameBuilder.Append(character);
                                MovePosition();
                            }
                            break;

                        case State.ReadExtensibleMatchingRule:
                            matchingRuleBuilder.Append(character);
                            MovePosition();
                            break;

                        case State.ReadValue:
                            if (readWhitespaces && char.IsWhiteSpace(character))
                            {
                                MovePosition();
                            }
                            else
                            {
                                readWhitespaces = false;
                                // Example (cn=a(b)): the inner '(' is appended and raises the
                                // balance, the first ')' is appended and lowers it back, and the
                                // last ')' ends the value a(b) without being consumed.
                                if (character == rightParenthesis && !isEscaped && parenthesesBalance == initialParenthesesBalance)
                                {
                                    var component1 = BuildComponent(matchingType, attributeNameBuilder.ToString(), matchingRuleBuilder.ToString(), valueBuilder.ToString());
                                    return CreateNode(component1, parent);
                                }
                                valueBuilder.Append(character);
                                MovePosition();
                            }
                            break;
                    }
                    // The balance is updated after the character is handled, so the checks above
                    // still see the balance as it was before this character.
                    if (character == leftParenthesis && !isEscaped)
                    {
                        AddLeftParenthesis();
                    }
                    if (character == rightParenthesis && !isEscaped)
                    {
                        // Reached only in the name or rule state, because ReadValue returned
                        // above; the value is then empty and BuildComponent rejects it, as happens
                        // for (&).
                        if (parenthesesBalance == initialParenthesesBalance)
                        {
                            var component2 = BuildComponent(matchingType, attributeNameBuilder.ToString(), matchingRuleBuilder.ToString(), valueBuilder.ToString());
                            return CreateNode(component2, parent);
                        }
                        AddRightParenthesis();
                    }
                }
                // At the end of the filter, every '(' opened inside this test must have been
                // closed.
                if (parenthesesBalance != initialParenthesesBalance)
                {
                    throw new InvalidOperationException(errorMessage);
                }
                var component3 = BuildComponent(matchingType, attributeNameBuilder.ToString(), matchingRuleBuilder.ToString(), valueBuilder.ToString());
                return CreateNode(component3, parent);
            }

            /// <summary>
            /// Reads one or more children of an And or Or up to the ')' that closes the group, then
            /// consumes that ')' and lowers the balance, which tells the '(' case in ParseComponent
            /// not to look for it again. Children may be parenthesised or bare, as in (&amp;a=1).
            /// </summary>
            private void ParseList(TreeNode<FilterComponent> parent)
            {
                SkipWhitespaces();
                do
                {
                    var character = GetCharacter();
                    // A child may not start with '|', '&' or '='; a nested And or Or needs its own
                    // parentheses, as in (&(|(a=1)(b=2))(c=3)).
                    if (character == orOperator || character == andOperator || character == '=')
                    {
                        throw new InvalidOperationException(errorMessage);
                    }
                    if (character == leftParenthesis)
                    {
                        ParseComponent(parent);
                    }
                    else
                    {
                        ParseComponentParts(parent);
                    }
                    SkipWhitespaces();
                }
                while (IsEndOfFilter() == false && GetCharacter() != rightParenthesis);

                // A group still open at the end fails here, or earlier in SkipWhitespaces, which
                // throws when it reads past the end.
                if (IsEndOfFilter())
                {
                    throw new InvalidOperationException(errorMessage);
                }

                AddRightParenthesis();
                MovePosition();
            }

            /// <summary>
            /// Reads before the start or at or after the end throw the parse error rather than an
            /// index exception; SkipWhitespaces and the escape check rely on this.
            /// </summary>
            private char GetCharacter(int offset = 0)
            {
                var newPosition = position + offset;
                if (newPosition < 0 || newPosition >= filter.Length)
                {
                    throw new InvalidOperationException(errorMessage);
                }
                return filter[newPosition];
            }

            private void MovePosition(int offset = 1)
            {
                position += offset;
            }

            private bool CompareSubstring(string substring)
            {
                // Example: with length 5, position 4 and "<=", 4 > 3 leaves no room, so the result
                // is false instead of a read past the end.
                if (position > (filter.Length - substring.Length))
                {
                    return false;
                }
                for (var index = position; index < (position + substring.Length); index++)
                {
                    if (filter[index] != substring[index - position])
                    {
                        return false;
                    }
                }
                return true;
            }

            private bool IsEndOfFilter()
            {
                return position >= filter.Length;
            }

            private void SkipWhitespaces()
            {
                // Throws the parse error if only whitespace remains, because GetCharacter rejects
                // the end position.
                while (char.IsWhiteSpace(GetCharacter()))
                {
                    MovePosition();
                }
            }

            private void AddLeftParenthesis()
            {
                parenthesesBalance++;
            }

            private void AddRightParenthesis()
            {
                parenthesesBalance--;
            }

            /// <summary>
            /// Turns the collected name, rule and value into a component according to the operator;
            /// an empty value is rejected for every operator.
            /// </summary>
            private FilterComponent BuildComponent(MatchingType matchingType, string attributeName, string matchingRule, string value)
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new InvalidOperationException(errorMessage);
                }

                switch (matchingType)
                {
                    case MatchingType.GreaterOrEqual:
                    case MatchingType.LessOrEqual:
                    case MatchingType.ApproximateMatch:
                        {
                            // Any rule read after ':' is joined back into the name, so cn:x>=1
                            // gives the name cn:x.
                            var name = RestoreLeftPartOfComponent(attributeName, matchingRule);
                            return FilterComponent.CreateMatchingComponent(name, matchingType, value);
                        }

                    case MatchingType.EqualityMatch:
                        {
                            var name = RestoreLeftPartOfComponent(attributeName, matchingRule);
                            if (string.IsNullOrEmpty(name))
                            {
                                throw new InvalidOperationException(errorMessage);
                            }
                            // A value of exactly * is a presence test.
                            if (StringComparer.OrdinalIgnoreCase.Equals(value, "*"))
                            {
                                return FilterComponent.CreatePresentComponent(name);
                            }
                            // Example: a*b* splits into a, b and an empty string, giving a
                            // substring test; ** splits into three empty strings and is rejected;
                            // a value with no * stays an equality test.
                            var substrings = value.Split('*');
                            if (substrings.Length > 1)
                            {
                                if (substrings.All(string.IsNullOrEmpty))
                                {
                                    throw new InvalidOperationException(errorMessage);
                                }
                                return FilterComponent.CreateSubstringComponent(name, substrings);
                            }
                            return FilterComponent.CreateMatchingComponent(name, MatchingType.EqualityMatch, value);
                        }

                    case MatchingType.ExtensibleMatch:
                        {
                            var rule = RestoreMatchingRule(matchingRule, out bool dnFlag);
                            // An extensible test needs at least an attribute, a rule or the dn
                            // flag, so :=x on its own fails.
                            if (string.IsNullOrEmpty(attributeName) && string.IsNullOrEmpty(rule) && !dnFlag)
                            {
                                throw new InvalidOperationException(errorMessage);
                            }
                            return FilterComponent.CreateExtensibleMatchComponent(attributeName, dnFlag, rule, value);
                        }

                    default:
                        throw new InvalidOperationException(errorMessage);
                }
            }

            private static string RestoreLeftPartOfComponent(string attributeName, string matchingRule)
            {
                return string.IsNullOrEmpty(matchingRule) ? attributeName : attributeName + ":" + matchingRule;
            }

            /// <summary>
            /// Examples: an empty rule gives empty with no flag, dn in any case gives empty with
            /// the flag, dn:rule gives rule with the flag, and anything else is returned unchanged
            /// with no flag.
            /// </summary>
            private static string RestoreMatchingRule(string matchingRule, out bool dnFlag)
            {
                dnFlag = false;
                if (string.IsNullOrEmpty(matchingRule))
                {
                    return string.Empty;
                }
                if (string.Equals(matchingRule, "dn", StringComparison.OrdinalIgnoreCase))
                {
                    dnFlag = true;
                    return string.Empty;
                }
                dnFlag = matchingRule.StartsWith("dn:", StringComparison.OrdinalIgnoreCase);
                return dnFlag
                    ? matchingRule.Substring(3)
                    : matchingRule;
            }

            /// <summary>
            /// Nodes are attached when they are created, so callers adding children can ignore the
            /// returned node; a null parent makes a root.
            /// </summary>
            private static TreeNode<FilterComponent> CreateNode(FilterComponent component, TreeNode<FilterComponent> parent)
            {
                return parent == null
                    ? TreeNode<FilterComponent>.CreateRootNode(component)
                    : parent.CreateAndAddAsChild(component);
            }
        }
    }
}
