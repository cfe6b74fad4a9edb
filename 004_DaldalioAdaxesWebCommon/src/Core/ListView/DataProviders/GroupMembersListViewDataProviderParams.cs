/*
 * Describes which members of a directory group a list view data provider should list: the group
 * key, whether indirect members are included, and a descriptor that limits member types. All three
 * values are fixed at construction and only read back afterwards.
 */
using Daldalio.Adaxes.Web.Common.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Directory.Search;

using System;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders
{
public class GroupMembersListViewDataProviderParams : ListViewDataProviderParams
{
/// <summary>
/// Only group is required and throws ArgumentNullException when null; includeOnly may be null.
/// </summary>
public GroupMembersListViewDataProviderParams(DirectoryObjectKey group, bool indirectMembers, GroupMemberTypesSearchScopeDescriptor includeOnly)
{
if (group == null)
{
throw new System.ArgumentNullException("group");
}
this.group = group;
this.indirectMembers = indirectMembers;
this.includeOnly = includeOnly;
}


public override ListViewDataProviderType ProviderType
{
get
{
return ListViewDataProviderType.GroupMembers;
}
}

public DirectoryObjectKey Group
{
get
{
return this.group;
}
}

public bool IndirectMembers
{
get
{
return this.indirectMembers;
}
}

public GroupMemberTypesSearchScopeDescriptor IncludeOnly
{
get
{
return this.includeOnly;
}
}


private DirectoryObjectKey group;
private bool indirectMembers;
private GroupMemberTypesSearchScopeDescriptor includeOnly;
}
}
