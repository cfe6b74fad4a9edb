/*
 * Describes a directory search for a list view data provider: a scope, an object name and an LDAP
 * filter. They are set once in the constructor and read through properties.
 */
using Daldalio.Adaxes.Web.Common.Directory.Search;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders
{
public class DirectrorySearchListViewDataProviderParams : ListViewDataProviderParams
{
/// <summary>
/// No argument is checked, so null strings are kept as given.
/// </summary>
public DirectrorySearchListViewDataProviderParams(DirectorySearchScope scope, string objectName, string ldapFilter)
{
this.scope = scope;
this.objectName = objectName;
this.ldapFilter = ldapFilter;
}

#region Public methods


public override ListViewDataProviderType ProviderType
{
get
{
return ListViewDataProviderType.DirectorySearch;
}
}


public DirectorySearchScope Scope
{
get
{
return this.scope;
}
}

public string LdapFilter
{
get
{
return this.ldapFilter;
}
}

public string ObjectName
{
get
{
return this.objectName;
}
}

#endregion

#region Private members

private DirectorySearchScope scope;
private string objectName;
private string ldapFilter;
#endregion
}
}
