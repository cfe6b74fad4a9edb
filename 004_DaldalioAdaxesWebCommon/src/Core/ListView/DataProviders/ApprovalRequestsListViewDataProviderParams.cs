/*
 * Holds an approval state and a list view type for the list view data provider of type
 * ApprovalRequests; both are plain properties stored as given.
 */
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders
{
public class ApprovalRequestsListViewDataProviderParams : ListViewDataProviderParams
{
#region Public members

public override ListViewDataProviderType ProviderType
{
get
{
return ListViewDataProviderType.ApprovalRequests;
}
}

public ADM_APPROVALSTATE_ENUM State
{
get
{
return this.state;
}
set
{
this.state = value;
}
}

public ApprovalRequestsListViewType ListViewType
{
get
{
return this.listViewType;
}
set
{
this.listViewType = value;
}
}
#endregion

#region Private members

/// <summary>
/// Defaults to the enum's zero value until State is assigned.
/// </summary>
private ADM_APPROVALSTATE_ENUM state;
private ApprovalRequestsListViewType listViewType;
#endregion
}
}
