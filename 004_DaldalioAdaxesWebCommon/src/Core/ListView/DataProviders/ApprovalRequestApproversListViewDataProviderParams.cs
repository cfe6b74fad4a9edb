/*
 * Carries the approval request identifier for the list view data provider of type
 * ApprovalRequestApprovers; the identifier is stored and returned as set, with no validation.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders
{
public class ApprovalRequestApproversListViewDataProviderParams : ListViewDataProviderParams
{
#region Public members

public override ListViewDataProviderType ProviderType
{
get
{
return ListViewDataProviderType.ApprovalRequestApprovers;
}
}

public Guid ApprovalRequestId
{
get
{
return this.approvalRequestId;
}
set
{
this.approvalRequestId = value;
}
}

#endregion


#region Private members
private Guid approvalRequestId;
#endregion
}
}
