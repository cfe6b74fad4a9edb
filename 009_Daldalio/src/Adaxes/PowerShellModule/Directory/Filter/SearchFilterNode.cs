using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.PowerShellModule.Directory.Filter;

/// <summary>
/// A node of a search filter tree that the module builds for a search and turns into an LDAP
/// filter.
/// </summary>
abstract class SearchFilterNode
{
    /// <summary>
    /// Gives the LDAP text of this node: a whole filter for condition nodes, the attribute name
    /// or the value text for the operands of a <see cref="BinarySearchFilterNode"/>.
    /// </summary>
    public abstract string BuildLdapFilter(BuildLdapFilterContext context);

    /// <summary>
    /// Gives the operator as it is written in a PowerShell filter, for example "-eq".
    /// </summary>
    public static string ConvertOperatorToString(SearchFilterOperator searchFilterOperator)
    {
        return "-" + searchFilterOperator.ToString().ToLowerInvariant();
    }

    /// <summary>
    /// Gives the operators as a comma-separated list, for messages that name the allowed ones.
    /// </summary>
    public static string ConvertOperatorsToString(IEnumerable<SearchFilterOperator> searchFilterOperators)
    {
        return string.Join(", ", searchFilterOperators.Select(ConvertOperatorToString));
    }
}
