/*
 * Returns the tree of report overviews that the host settings let this user see, after checking
 * that overviews are enabled. The tree comes from the overview queries of the report root
 * container and passes through the reports settings' overview filter before it is returned.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.ReportOverviews
{
    /// <summary>
    /// Registered only for the empty request type that yields a ReportItemsGroup of overview info.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetEmptyRequest<ReportItemsGroup<ReportOverviewInfo>>, ReportItemsGroup<ReportOverviewInfo>>))]
    public class ReportOverviewsRequestHandler : ReportsBaseRequestHandler, IRequestHandler<GetEmptyRequest<ReportItemsGroup<ReportOverviewInfo>>, ReportItemsGroup<ReportOverviewInfo>>
    {
        public ReportOverviewsRequestHandler(IDirectoryObjectProvider objectProvider, IHostAppOperationsSettings hostAppSettings)
            : base(objectProvider, hostAppSettings)
        {
        }

        public Task<ReportItemsGroup<ReportOverviewInfo>> Handle(GetEmptyRequest<ReportItemsGroup<ReportOverviewInfo>> request, CancellationToken cancellationToken)
        {
            this.EnsureOverviewsEnabled();

            // The two flags are passed as false and true with no extra fetch options; the whole
            // tree is built before any filtering.
            ReportItemsGroup<ReportOverviewInfo> overviewGroupDto =
                this.ReportRootContainer.As<IReportOverviewQueries>()
                    .GetOverviewsTree(false, true, FetchReportOverviewInfoOptions.None);

            // The host settings decide which overviews stay in the returned group.
            return Task.FromResult(this.HostAppSettings.ReportsSettings.FilterOverviews(overviewGroupDto));
        }

    }
}
