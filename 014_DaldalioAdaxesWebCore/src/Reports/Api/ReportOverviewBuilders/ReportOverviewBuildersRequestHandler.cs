/*
 * Manages overview builders that outlive a single HTTP request. Create checks that overviews are
 * enabled and that this overview may be generated. It then opens a cross-request scope whose
 * initializer loads the overview from the report root and wraps it in BuildReportOverviewInfo,
 * stores the scope and returns its id. Later requests look the scope up by that id together with
 * the caller's principal, and then ask it for one item's chart data, renew it or remove it. If the
 * service becomes unavailable during a fetch, the builder is removed and the error surfaces as
 * ItemNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.ReportOverviewBuilders;

[ServiceRegistration(typeof(IRequestHandler<CreateOverviewBuilderRequest, Guid>))]
[ServiceRegistration(typeof(IRequestHandler<GetOverviewBuilderResultRequest, ReportChartData>))]
[ServiceRegistration(typeof(IRequestHandler<RenewOverviewBuilderRequest>))]
[ServiceRegistration(typeof(IRequestHandler<DeleteOverviewBuilderRequest>))]
public class ReportOverviewBuildersRequestHandler : ReportsBaseRequestHandler,
    IRequestHandler<CreateOverviewBuilderRequest, Guid>,
    IRequestHandler<GetOverviewBuilderResultRequest, ReportChartData>,
    IRequestHandler<RenewOverviewBuilderRequest>,
    IRequestHandler<DeleteOverviewBuilderRequest>
{
    /// <summary>
    /// Creates the cross-request scopes that hold a builder between requests.
    /// </summary>
    private readonly ICrossRequestScopeFactory _jobScopeFactory;
    /// <summary>
    /// Keeps the created scopes by id; every call passes the current request's principal along with
    /// the id.
    /// </summary>
    private readonly ICrossRequestScopeStorage _builderStorage;
    private readonly HttpRequestState _requestState;
    private readonly IResourceProvider _resourceProvider;

    public ReportOverviewBuildersRequestHandler(IDirectoryObjectProvider objectProvider, IHostAppOperationsSettings hostAppSettings, ICrossRequestScopeFactory jobScopeFactory, ICrossRequestScopeStorage builderStorage, HttpRequestState requestState , IResourceProvider resourceProvider)
        : base(objectProvider, hostAppSettings)
    {
        _jobScopeFactory = jobScopeFactory;
        _builderStorage = builderStorage;
        _requestState = requestState;
        _resourceProvider = resourceProvider;
    }

    public async Task<Guid> Handle(CreateOverviewBuilderRequest request, CancellationToken cancellationToken)
    {
        this.EnsureOverviewsEnabled();
        this.EnsureOverviewGenerationAllowed(request.OverviewId);

        // The initializer resolves the directory provider from the new scope, not the handler's
        // own, so the overview is loaded through that scope's services.
        var jobScope = await this._jobScopeFactory.CreateCrossRequestScope(_requestState, scope =>
        {
            var objProvider = scope.Resolve<IDirectoryObjectProvider>();
            var reportRoot = objProvider.GetWellKnownObject(WellKnownDirectoryObject.ReportRoot);
            var overviewObj = reportRoot.As<IReportOverviewQueries>().GetOverview(request.OverviewId);
            return Task.FromResult(new BuildReportOverviewInfo(overviewObj));
        });

        // Get, Renew and Delete requests later send this id back as their route Id.
        var builderId = this._builderStorage.Add(jobScope, _requestState.Principal);

        return builderId;
    }

    public Task<ReportChartData> Handle(GetOverviewBuilderResultRequest request, CancellationToken cancellationToken)
    {
        // Throws ItemNotFoundException if the storage reports no scope for this id.
        var dataHolder = GetBuilderInfoHolder(request.Id);
        try
        {
            // Item builders are created on each call from the stored info; ItemIndex picks the
            // item within the chosen section.
            var itemBuilder = request.ItemLocation == ReportOverviewItemLocation.Main ?
                dataHolder.Instance.CreateMainSectionItemBuilder(request.ItemIndex) :
                dataHolder.Instance.CreateSidebarItemBuilder(request.ItemIndex);

            // Stays null until the item has finished building, so a request made while the item is
            // still in progress gets a null result instead of an error.
            ReportChartData? chartData = null;
            if(itemBuilder.State == Interop.Adsi.Reports.Overviews.ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM.ADM_BUILDREPORTOVERVIEWITEMSTATUS_COMPLETED)
            {
                // A completed item without a chart fails with a localized message, rather than
                // returning null, which would look like an unfinished item.
                if (itemBuilder.Chart == null)
                    throw new InvalidOperationException(this._resourceProvider.GetString("Reports.ReportChartDisabledErrorMessage_Srv"));

                chartData = itemBuilder.Chart.CalculateChartData(itemBuilder);
            }

            return Task.FromResult(chartData);
        }
        catch (ServiceUnavailableException exc)
        {
            // The stored builder is dropped before the error is reported as not found; the new
            // exception keeps the original message and its inner exception.
            RemoveJob(request.Id);
            throw new ItemNotFoundException(exc.Message, exc.InnerException);
        }
        catch (RemoteObjectUnavailableException exc)
        {
            // Handled the same way as an unavailable service.
            RemoveJob(request.Id);
            throw new ItemNotFoundException(exc.Message, exc.InnerException);
        }
    }

    public Task Handle(RenewOverviewBuilderRequest request, CancellationToken cancellationToken)
    {
        // Renews the stored scope under the caller's principal; no result is returned.
        this._builderStorage.Renew(request.Id, this._requestState.Principal);
        return Task.CompletedTask;
    }
    public Task Handle(DeleteOverviewBuilderRequest request, CancellationToken cancellationToken)
    {
        // Uses the same helper that runs when a fetch hits an unavailable service.
        RemoveJob(request.Id);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Looks up the stored scope and resolves from it the data holder whose Instance creates the
    /// item builders.
    /// </summary>
    private CrossRequestDataHolder<BuildReportOverviewInfo> GetBuilderInfoHolder(Guid id)
    {
        try
        {
            var jobScope = _builderStorage.Get(id, _requestState.Principal);

            return jobScope.Resolve<CrossRequestDataHolder<BuildReportOverviewInfo>>();
        }
        catch (CrossRequestScopeNotFoundException)
        {
            // A missing scope becomes an ItemNotFoundException that carries the default
            // KeyNotFoundException message.
            throw new ItemNotFoundException(new KeyNotFoundException().Message);
        }
    }

    private void RemoveJob(Guid id)
    {
        _builderStorage.Remove(id, _requestState.Principal);
    }
}
