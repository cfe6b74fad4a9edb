/*
 * Turns one comparison in a search filter tree into LDAP filter text. For a directory attribute,
 * the node renders its two operands with their own BuildLdapFilter and wraps them in the syntax of
 * the operator. For a module property, it finds the property's descriptor in the context, asks the
 * descriptor's value processor for a new node tree that expresses the condition on the attributes
 * behind the property, and renders that tree with the same context.
 */
using System;
using System.Globalization;

namespace Daldalio.Adaxes.PowerShellModule.Directory.Filter;

/// <summary>
/// Compares an attribute or property with a value. A directory attribute is written into the
/// LDAP filter directly; a property of the module's objects is handed to the value processor of
/// its descriptor, which builds the condition on the attributes behind it.
/// </summary>
class BinarySearchFilterNode : SearchFilterNode
{
    /// <summary>
    /// Each matching rule is written in extensible-match form, "(attribute:rule:=value)", for the
    /// operator the constant is named after.
    /// </summary>
    private const string MatchingRuleBitAnd = "1.2.840.113556.1.4.803";
    private const string MatchingRuleBitOr = "1.2.840.113556.1.4.804";
    private const string MatchingRuleInChain = "1.2.840.113556.1.4.1941";

    public BinarySearchFilterNode(SearchFilterNode left, SearchFilterOperator searchFilterOperator,
        SearchFilterNode right, bool isDirectoryAttribute)
    {
        Left = left ?? throw new ArgumentNullException(nameof(left));
        Operator = searchFilterOperator;
        Right = right ?? throw new ArgumentNullException(nameof(right));
        IsDirectoryAttribute = isDirectoryAttribute;
    }

    /// <summary>
    /// The name becomes the left operand and the value becomes an ObjectSearchFilterNode created
    /// with escapeAsterisk set, so a "*" in a text value is escaped and not kept as a wildcard.
    /// </summary>
    public BinarySearchFilterNode(string name, SearchFilterOperator searchFilterOperator,
        object value, bool isDirectoryAttribute)
        : this(new PropertySearchFilterNode(name), searchFilterOperator,
            new ObjectSearchFilterNode(value, true), isDirectoryAttribute)
    {
    }

    public SearchFilterNode Left { get; }

    public SearchFilterOperator Operator { get; }

    public SearchFilterNode Right { get; }

    public bool IsDirectoryAttribute { get; }

    public override string BuildLdapFilter(BuildLdapFilterContext context)
    {
        if (!IsDirectoryAttribute)
        {
            return BuildPropertyFilter(context);
        }

        // The left operand yields the attribute name as it is, and the right operand yields the
        // value text already escaped.
        string attribute = Left.BuildLdapFilter(context);
        string value = Right.BuildLdapFilter(context);
        switch (Operator)
        {
            case SearchFilterOperator.Eq:
            // Eq and Like give the same text; only the escaping of "*" in the value decides
            // whether it acts as a wildcard.
            case SearchFilterOperator.Like:
                return "(" + attribute + "=" + value + ")";
            case SearchFilterOperator.Ne:
            case SearchFilterOperator.NotLike:
                return "(!(" + attribute + "=" + value + "))";
            case SearchFilterOperator.Le:
                return "(" + attribute + "<=" + value + ")";
            case SearchFilterOperator.Ge:
                return "(" + attribute + ">=" + value + ")";
            // LDAP has only <= and >=, so a strict comparison adds a negated equality; for
            // example, Lt 5 on "x" gives "(&(x<=5)(!(x=5)))".
            case SearchFilterOperator.Lt:
                return "(&(" + attribute + "<=" + value + ")(!(" + attribute + "=" + value + ")))";
            case SearchFilterOperator.Gt:
                return "(&(" + attribute + ">=" + value + ")(!(" + attribute + "=" + value + ")))";
            case SearchFilterOperator.Approx:
                return "(" + attribute + "~=" + value + ")";
            case SearchFilterOperator.Band:
                return "(" + attribute + ":" + MatchingRuleBitAnd + ":=" + value + ")";
            case SearchFilterOperator.Bor:
                return "(" + attribute + ":" + MatchingRuleBitOr + ":=" + value + ")";
            case SearchFilterOperator.RecursiveMatch:
                return "(" + attribute + ":" + MatchingRuleInChain + ":=" + value + ")";
            // Operators such as And, Or and Not belong to CompositeSearchFilterNode and end up
            // here; the message names them in filter form, for example "-and".
            default:
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture,
                    "Operator {0} does not compare a property with a value.", ConvertOperatorToString(Operator)));
        }
    }

    /// <summary>
    /// The casts expect a PropertySearchFilterNode on the left and an object or text node on the
    /// right; any other node type throws InvalidCastException.
    /// </summary>
    private string BuildPropertyFilter(BuildLdapFilterContext context)
    {
        string propertyName = ((PropertySearchFilterNode)Left).Name;
        // The raw value is passed on, not the escaped text, because the value processor builds its
        // own value nodes.
        object value = Right is ObjectSearchFilterNode objectNode
            ? objectNode.Value
            : ((TextSearchFilterNode)Right).Text;

        ADPropertyDescriptor descriptor;
        // A missing dictionary or an unlisted name falls back to the descriptor for an unknown
        // property instead of failing the lookup.
        if (context.Properties == null || !context.Properties.TryGetValue(propertyName, out descriptor))
        {
            descriptor = ADPropertyDescriptor.GetDescriptorForUnknownProperty(propertyName);
        }

        // The processor returns another node, and its LDAP text, rendered with the same context,
        // is this node's result.
        return descriptor.ValueProcessor
            .BuildSearchFilter(Operator, value, context.Connection)
            .BuildLdapFilter(context);
    }
}
