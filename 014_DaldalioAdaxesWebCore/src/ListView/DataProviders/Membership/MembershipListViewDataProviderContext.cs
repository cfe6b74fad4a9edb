/*
 * Membership provider context that adds FetchTaskFactory, which the provider calls with its create
 * parameters to build its fetch task.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership
{
    public class MembershipListViewDataProviderContext<TFetchTask> : ListViewDataProviderContext
        where TFetchTask : IFetchMembershipListItemTask
    {
        public required Func<MembershipListViewDataProviderCreateParams, TFetchTask> FetchTaskFactory { get; init; }
    }
}
