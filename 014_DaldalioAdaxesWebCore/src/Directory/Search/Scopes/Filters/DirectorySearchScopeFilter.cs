namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;

/// <summary>
/// Represents a directory search filter with an LDAP filter template.
/// </summary>
public abstract class DirectorySearchScopeFilter
{
    /// <summary>
    /// Gets or sets the LDAP filter template.
    /// </summary>
    /// <value>
    /// The LDAP filter template.
    /// </value>
    public string? LdapFilterTemplate { get; set; }
}
