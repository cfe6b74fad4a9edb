namespace Daldalio.Adaxes.PowerShellModule.Directory.Filter;

/// <summary>
/// A condition that is already an LDAP filter and goes into the result as it is.
/// </summary>
class LdapSearchFilterNode : SearchFilterNode
{
    public LdapSearchFilterNode(string ldapFilter)
    {
        LdapFilter = ldapFilter;
    }

    public string LdapFilter { get; }

    public override string BuildLdapFilter(BuildLdapFilterContext context)
    {
        return LdapFilter;
    }
}
