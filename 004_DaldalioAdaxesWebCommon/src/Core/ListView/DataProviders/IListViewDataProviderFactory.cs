/*
 * Declares asynchronous creation of a list-view data provider from CreateListViewDataProviderInfo,
 * next to an enum that tells approvals views from requests views, with Approvals implicitly 0 and
 * Requests 1.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Core.ListView.Export;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Core.ListView.Selection;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders
{
    public enum ApprovalRequestsListViewType
    {
        Approvals, Requests
    }

    public interface IListViewDataProviderFactory
    {
        Task<IListViewDataProvider> CreateAsync(
            CreateListViewDataProviderInfo createInfo);
    }
}
