/*
 * Answers four mediator requests about reports: the browsable report tree, one report's
 * configuration, chart info for a batch of reports, and resolution of value references in report
 * arguments. It builds on ReportsBaseRequestHandler for permission checks, for report lookup that
 * maps not-found to 404, and for removing links to reports the user may not browse. Single-report
 * requests throw when generation is not allowed, while the chart batch skips such reports without
 * throwing.
 */
namespace Daldalio.Adaxes.Web.Core.Reports.Api.Reports;

using MediatR;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Models.WebApp;
using System;
using System.Threading;
using System.Threading.Tasks;

[ServiceRegistration(typeof(IRequestHandler<GetEmptyRequest<ReportItemsGroup<ReportInfoDto>>, ReportItemsGroup<ReportInfoDto>>))]
[ServiceRegistration(typeof(IRequestHandler<GetReportConfigRequest, ReportConfigurationDto>))]
[ServiceRegistration(typeof(IRequestHandler<GetReportChartsRequest, ReportChartInfo?[]>))]
[ServiceRegistration(typeof(IRequestHandler<ResolveReportValRefsRequest, ReportArgumentsDto>))]
public class ReportsRequestHandler :
    ReportsBaseRequestHandler,
    IRequestHandler<GetEmptyRequest<ReportItemsGroup<ReportInfoDto>>, ReportItemsGroup<ReportInfoDto>>,
    IRequestHandler<GetReportConfigRequest, ReportConfigurationDto>,
    IRequestHandler<GetReportChartsRequest, ReportChartInfo?[]>,
    IRequestHandler<ResolveReportValRefsRequest, ReportArgumentsDto>
{
    public ReportsRequestHandler(IDirectoryObjectProvider objectProvider,
        IHostAppOperationsSettings hostAppSettings) :
        base(objectProvider, hostAppSettings)
    {
    }

    public Task<ReportItemsGroup<ReportInfoDto>> Handle(
        GetEmptyRequest<ReportItemsGroup<ReportInfoDto>> request,
        CancellationToken cancellationToken)
    {
        // The query itself drops denied and disabled reports, and the host settings then filter
        // the tree further.
        ReportItemsGroup<ReportInfoDto> result = ReportRootContainer.As<IReportQueries>()
            .GetReportsTree(skipDenied: true, skipDisabled: true,
                fetchInfoOptions: FetchReportInfoOptions.None);

        return Task.FromResult(HostAppSettings.ReportsSettings.FilterReports(result));
    }

    public Task<ReportConfigurationDto> Handle(GetReportConfigRequest request,
        CancellationToken cancellationToken)
    {
        EnsureReportGenerationAllowed(request.Id);

        IReport report = GetReport(request.Id);

        // With OnlyBrowsableReports set, chart links and related reports are pruned through a
        // fresh predicate; otherwise the configuration is returned unfiltered.
        if (request.OnlyBrowsableReports)
        {
            return Task.FromResult(GetConfiguration(report, request.ResolveValueRefs,
                browsableReportPredicate: null));
        }

        return Task.FromResult(
            report.GetConfiguration().ToDto(request.ResolveValueRefs));
    }

    public Task<ReportChartInfo?[]> Handle(GetReportChartsRequest request,
        CancellationToken cancellationToken)
    {
        // Result slots line up with request.ReportIds by index, and a slot stays null when its
        // report is not allowed, not found or has no chart, so ids [a, b] with b missing give
        // [chartA, null].
        var result = new ReportChartInfo?[request.ReportIds.Length];

        IReportQueries reportQueries = ReportRootContainer.As<IReportQueries>();

        for (int i = 0; i < request.ReportIds.Length; ++i)
        {
            Guid reportId = request.ReportIds[i];

            // do not throw!
            if (!HostAppSettings.ReportsSettings.IsReportGenerationAllowed(reportId))
            {
                continue;
            }

            IReport report;
            try
            {
                report = reportQueries.GetReport(reportId);
            }
            catch (Adaxes.Adsi.Exceptions.DirectoryObjectNotFoundException)
            {
                continue;
            }

            IReportChart? chart = report.GetConfiguration().Chart;
            if (chart != null)
            {
                // Each chart gets a new predicate, so the allowed-id set may be loaded once per
                // chart rather than once per request.
                result[i] = RemoveNotBrowsableReports(chart.GetChartInfo(),
                    new BrowsableReportPredicate(this));
            }
        }

        return Task.FromResult(result);
    }

    public Task<ReportArgumentsDto> Handle(ResolveReportValRefsRequest request,
        CancellationToken cancellationToken)
    {
        EnsureReportGenerationAllowed(request.Id);
        // The permission check runs before the null check, so a disallowed report fails as not
        // allowed even when arguments are missing; the null-forgiving operator below relies on
        // this check.
        EnsureThatNotNull(request.ReportArgs, "reportArgs");

        IReport report = GetReport(request.Id);

        return Task.FromResult(report.ResolveValueReferences(request.ReportArgs!));
    }
}
