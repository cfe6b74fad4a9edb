/*
 * Builds list-view provider parameters for the current user's scheduled reports. It handles only
 * requests that carry ScheduledReportsDataProviderParamsDto. For those it has
 * ISelfScheduledReportListItemsBuilder produce the complete item list and wraps that list in
 * PlainListViewDataProviderCreateParams.
 */
using System;
using System.Threading.Tasks;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Reports
{
    [ServiceRegistration(typeof(IListViewDataProviderFactory))]
    public class SelfScheduledReportsDataProviderFactory 
        : ListViewDataProviderFactory<PlainListViewDataProviderCreateParams, PlainListViewDataProvider>
    {
        public SelfScheduledReportsDataProviderFactory(
            ISelfScheduledReportListItemsBuilder itemsBuilder,
            ListViewDataProviderFactoryContext context)
            : base(context)
        {
            this.itemsBuilder = itemsBuilder;
        }


        /// <summary>
        /// Returns null for any other parameter type. For a matching request the whole list is
        /// built again on every call, with no reuse between requests.
        /// </summary>
        protected override async Task<PlainListViewDataProviderCreateParams> GetCreateProviderParams(
            CreateDataSourceRequest request, 
            IListViewColumnAdapterProvider columnProvider)
        {
            ExceptionHelper.ThrowIfNull(request, "request");
            ExceptionHelper.ThrowIfNull(columnProvider, "columnProvider");
            var dataProviderParams = request.DataProvider as ScheduledReportsDataProviderParamsDto;
            if (dataProviderParams == null)
            {
                return null;
            }

            var items = await this.itemsBuilder.BuildListItems();
            var createParams = new PlainListViewDataProviderCreateParams(items);
            return createParams;
        }


        private readonly ISelfScheduledReportListItemsBuilder itemsBuilder;
    }
}
