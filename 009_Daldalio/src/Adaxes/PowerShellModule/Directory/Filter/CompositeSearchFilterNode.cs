/*
 * Renders And, Or and Not as LDAP prefix filters: "(", then "&", "|" or "!", then each child's
 * filter in list order, then ")". The constructor checks the operator and the number of children,
 * and it copies the children into a list of its own.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Daldalio.Adaxes.PowerShellModule.Directory.Filter;

/// <summary>
/// Joins conditions with And or Or, or negates one condition with Not.
/// </summary>
class CompositeSearchFilterNode : SearchFilterNode
{
    private readonly List<SearchFilterNode> nodes;

    public CompositeSearchFilterNode(SearchFilterOperator searchFilterOperator, params SearchFilterNode[] nodes)
        : this(searchFilterOperator, (IEnumerable<SearchFilterNode>)nodes)
    {
    }

    public CompositeSearchFilterNode(SearchFilterOperator searchFilterOperator, IEnumerable<SearchFilterNode> nodes)
    {
        // This check runs before anything is stored, so an unsupported operator never produces a
        // half-built node.
        if (searchFilterOperator != SearchFilterOperator.And &&
            searchFilterOperator != SearchFilterOperator.Or &&
            searchFilterOperator != SearchFilterOperator.Not)
        {
            throw new ArgumentOutOfRangeException(nameof(searchFilterOperator));
        }

        Operator = searchFilterOperator;
        // Later changes to the caller's array do not reach this node, but edits made through Nodes
        // do, because Nodes exposes this same list.
        this.nodes = new List<SearchFilterNode>(nodes);
        // LDAP "!" takes exactly one filter. And and Or have no such check and accept zero
        // children; an empty And renders as "(&)".
        if (searchFilterOperator == SearchFilterOperator.Not && this.nodes.Count != 1)
        {
            throw new ArgumentException("Not takes exactly one condition.", nameof(nodes));
        }
    }

    public SearchFilterOperator Operator { get; }

    public IList<SearchFilterNode> Nodes => nodes;

    public override string BuildLdapFilter(BuildLdapFilterContext context)
    {
        var result = new StringBuilder("(");
        // The constructor allows only three operators, so the final '!' is Not. For example, Or
        // with "(a=1)" and "(b=2)" gives "(|(a=1)(b=2))".
        result.Append(Operator == SearchFilterOperator.And ? '&' : Operator == SearchFilterOperator.Or ? '|' : '!');
        foreach (SearchFilterNode node in nodes)
        {
            result.Append(node.BuildLdapFilter(context));
        }
        result.Append(')');
        return result.ToString();
    }
}
