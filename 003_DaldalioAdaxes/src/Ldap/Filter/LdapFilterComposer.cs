/*
 * Turns a tree of filter components into LDAP filter text by a depth-first walk that appends to
 * one shared StringBuilder. The public Compose checks the root and passes a fresh builder to the
 * node overload. That overload wraps And, Or and Not nodes in parentheses with their operator and
 * recurses into children in order. Match nodes go to the component overload, which writes
 * attribute name, operator and value. Values are appended exactly as stored, with no escaping
 * here.
 */
using System.Text;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Ldap.Filter
{
    /// <summary>
    /// Converts LDAP filter to string.
    /// </summary>
    internal static class LdapFilterComposer
    {
        private const char leftParenthesis = '(';
        private const char rightParenthesis = ')';
        private const char andOperator = '&';
        private const char orOperator = '|';
        private const char notOperator = '!';
        private const string equalityOperator = "=";
        private const string approximateOperator = "~=";
        private const string greaterOrEqualOperator = ">=";
        private const string lessOrEqualOperator = "<=";
        private const string colonLiteral = ":";
        private const string asteriskLiteral = "*";
        private const string dnLiteral = "dn";
        
        /// <summary>
        /// Converts LDAP filter to string.
        /// </summary>
        /// <param name="filterRoot">Root tree node, representing LDAP filter syntax.</param>
        /// <returns>Composed LDAP filter.</returns>
        public static string Compose(TreeNode<LdapFilterComponent> filterRoot)
        {
            // A null root throws before any builder is created.
            ExceptionHelper.ThrowIfNull(filterRoot, "filterRoot");

            StringBuilder builder = new StringBuilder();
            Compose(filterRoot, builder);
            return builder.ToString();
        }

        /// <summary>
        /// Writes one node and its subtree into the builder and returns nothing. A component type
        /// outside the four cases below appends nothing at all.
        /// </summary>
        private static void Compose(TreeNode<LdapFilterComponent> ldapNode, StringBuilder builder)
        {
            var componentType = ldapNode.Data.ComponentType;
            switch (componentType)
            {
                case LdapFilterComponentType.And:
                    {
                        builder.Append(leftParenthesis);
                        builder.Append(andOperator);
                        // Children are written in list order with no separator, since each brings
                        // its own parentheses; an And over (a=1) and (b=2) yields (&(a=1)(b=2)),
                        // and one with no children yields (&).
                        for (var i = 0; i < ldapNode.Children.Count; i++)
                        {
                            Compose(ldapNode.Children[i], builder);
                        }
                        builder.Append(rightParenthesis);
                    }
                    break;
                case LdapFilterComponentType.Or:
                    {
                        builder.Append(leftParenthesis);
                        builder.Append(orOperator);
                        for (var i = 0; i < ldapNode.Children.Count; i++)
                        {
                            Compose(ldapNode.Children[i], builder);
                        }
                        builder.Append(rightParenthesis);
                    }
                    break;
                case LdapFilterComponentType.Not:
                    {
                        builder.Append(leftParenthesis);
                        builder.Append(notOperator);
                        // Only the first child is composed; any later children are ignored, and a
                        // Not node with no children fails at this index.
                        Compose(ldapNode.Children[0], builder);
                        builder.Append(rightParenthesis);
                    }
                    break;
                case LdapFilterComponentType.Match:
                    {
                        builder.Append(leftParenthesis);
                        Compose(ldapNode.Data, builder);
                        builder.Append(rightParenthesis);
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the inside of a match item, between the parentheses the caller has already added.
        /// </summary>
        private static void Compose(LdapFilterComponent matchComponent, StringBuilder builder)
        {
            builder.Append(matchComponent.AttributeName);

            // Reading Value on a null nullable throws, so every Match component must carry a
            // matching type; the factory-built And, Or and Not components have none but never
            // reach this method.
            switch (matchComponent.MatchingType.Value)
            {
                case LdapMatchingType.EqualityMatch:
                    builder.Append(equalityOperator);
                    builder.Append(matchComponent.Value);
                    break;

                case LdapMatchingType.GreaterOrEqual:
                    builder.Append(greaterOrEqualOperator);
                    builder.Append(matchComponent.Value);
                    break;

                case LdapMatchingType.LessOrEqual:
                    builder.Append(lessOrEqualOperator);
                    builder.Append(matchComponent.Value);
                    break;

                // A literal asterisk is written here; any stored values are ignored.
                case LdapMatchingType.Present:
                    builder.Append(equalityOperator);
                    builder.Append(asteriskLiteral);
                    break;

                case LdapMatchingType.Substring:
                    builder.Append(equalityOperator);
                    // The substring parts are joined with the asterisk literal, so the wildcards
                    // come from the list of values rather than from the strings themselves.
                    builder.Append(matchComponent.Values.Join(asteriskLiteral, false));
                    break;

                case LdapMatchingType.ApproximateMatch:
                    builder.Append(approximateOperator);
                    builder.Append(matchComponent.Value);
                    break;

                // Produces attr[:dn][:rule]:=value; for example, a bit-and component on
                // userAccountControl with value 2 gives
                // userAccountControl:1.2.840.113556.1.4.803:=2. The dn segment appears only when
                // Dn is set, and the rule segment only when the rule is non-empty.
                case LdapMatchingType.ExtensibleMatch:
                    builder.Append(colonLiteral);
                    if (matchComponent.Dn)
                    {
                        builder.Append(dnLiteral);
                        builder.Append(colonLiteral);
                    }
                    if (!matchComponent.MatchingRule.IsNullOrEmpty())
                    {
                        builder.Append(matchComponent.MatchingRule);
                        builder.Append(colonLiteral);
                    }
                    builder.Append(equalityOperator);
                    builder.Append(matchComponent.Value);
                    break;
            }
        }
    }
}
