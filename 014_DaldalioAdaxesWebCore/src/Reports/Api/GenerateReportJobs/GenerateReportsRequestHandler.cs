/*
 * Handles the lifecycle of background report generation jobs as MediatR requests: create, read
 * result, renew, stop and delete. Creation checks that generation is allowed, then builds a
 * cross-request lifetime scope that loads the report, rejects disabled or changed reports, starts
 * generation and puts the result in the scope's GenerateReportResultHolder. The scope is added to
 * job storage under a Guid together with the current principal. Later requests fetch the scope by
 * that id and principal. When a job turns out detached or the service is unavailable, the job is
 * removed and the failure is reported as ItemNotFoundException.
 */
using Autofac;
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.App.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Reports.Dto;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.GenerateReportJobs
{
    [ServiceRegistration(typeof(IRequestHandler<CreateGenerateReportJobRequest, Guid>))]
    [ServiceRegistration(typeof(IRequestHandler<GetGenerateReportJobResultRequest, GenerateReportResultDto>))]
    [ServiceRegistration(typeof(IRequestHandler<RenewGenerateReportJobRequest>))]
    [ServiceRegistration(typeof(IRequestHandler<StopGenerateReportJobRequest>))]
    [ServiceRegistration(typeof(IRequestHandler<DeleteGenerateReportJobRequest>))]
    public class GenerateReportsRequestHandler : ReportsBaseRequestHandler,
        IRequestHandler<CreateGenerateReportJobRequest, Guid>,
        IRequestHandler<GetGenerateReportJobResultRequest, GenerateReportResultDto>,
        IRequestHandler<RenewGenerateReportJobRequest>,
        IRequestHandler<StopGenerateReportJobRequest>,
        IRequestHandler<DeleteGenerateReportJobRequest>
    {
        private readonly ICrossRequestScopeFactory jobScopeFactory;
        private readonly ICrossRequestScopeStorage jobStorage;
        private readonly HttpRequestState requestState;

        private readonly IResourceProvider resourceProvider;

        private readonly Func<IListViewColumnAdapterProvider> columnAdapterProviderFactory;
        private readonly Func<ReportColumns, ReportListViewCustomColumnAdapterFactory> reportColumnAdapterFactoryCreator;
        private readonly CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory;

        public GenerateReportsRequestHandler(
            IDirectoryObjectProvider objectProvider,
            IHostAppOperationsSettings hostAppSettings,
            ICrossRequestScopeFactory jobScopeFactory,
            ICrossRequestScopeStorage jobStorage,
            HttpRequestState requestState,
            IResourceProvider resourceProvider,
            Func<IListViewColumnAdapterProvider> columnAdapterProviderFactory,
            Func<ReportColumns, ReportListViewCustomColumnAdapterFactory> reportColumnAdapterFactoryCreator,
            CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory)
            : base(objectProvider, hostAppSettings)
        {
            this.jobScopeFactory = jobScopeFactory;
            this.jobStorage = jobStorage;
            this.requestState = requestState;
            this.resourceProvider = resourceProvider;
            this.columnAdapterProviderFactory = columnAdapterProviderFactory;
            this.reportColumnAdapterFactoryCreator = reportColumnAdapterFactoryCreator;
            this.createDirectoryObjectParamsFactory = createDirectoryObjectParamsFactory;
        }

        public async Task<Guid> Handle(CreateGenerateReportJobRequest request, CancellationToken cancellationToken)
        {
            // The check runs before any scope is created, so a rejected request leaves nothing in
            // job storage.
            this.EnsureReportGenerationAllowed(request.ReportId);

            var newLifetimeScope = await this.jobScopeFactory.CreateCrossRequestScope<
                IGenerateReportResult, GenerateReportResultHolder>(this.requestState, scope =>
                {
                    var objectProvider = scope.Resolve<IDirectoryObjectProvider>();

                    var containerSetings = objectProvider.GetWellKnownObject(
                        WellKnownDirectoryObject.Reports).As<IReportQueries>();
                    var report = containerSetings.GetReport(request.ReportId);

                    // Disabled reports are refused with status 405.
                    if (report.Disabled)
                    {
                        throw new WebApiException(resourceProvider.GetString("Reports.ReportsCannotBeGeneratedDisabled_Srv"),
                            HttpStatusCode.MethodNotAllowed);
                    }

                    // Optional concurrency check: when the client sends the UsnChanged it last saw
                    // and the report's current value differs, the request fails with status 410. A
                    // null value skips the check.
                    if (request.LastKnownUsnChanged != null)
                    {
                        var reportInfo = report.GetReportInfo(FetchReportInfoOptions.None);
                        if (reportInfo.UsnChanged != request.LastKnownUsnChanged.Value)
                        {
                            throw new WebApiException(Resources.Strings.ErrorReportHasBeenChanged,
                                HttpStatusCode.Gone);
                        }
                    }

                    // PrepareReportArguments rewrites request.ReportArgs.Columns in place.
                    var reportGenerationArgs = this.PrepareReportArguments(request.ReportArgs, report);

                    var generateReportResultHolder = scope.Resolve<GenerateReportResultHolder>();
                    generateReportResultHolder.Instance = report.Generate(reportGenerationArgs);
                    // Reads the columns after PrepareReportArguments has rewritten them; an empty
                    // set marks a chart-only job, for which reading the result skips building the
                    // log.
                    generateReportResultHolder.IsForChartOnly = request.ReportArgs.Columns.Count == 0;

                    return Task.CompletedTask;
                });

            // The returned Guid is the job id that every later request uses together with the same
            // principal.
            return this.jobStorage.Add(newLifetimeScope, this.requestState.Principal);
        }

        /// <summary>
        /// Returns null while the job is not ready. Once it is ready, returns the chart data, plus
        /// the log for jobs that are not chart-only.
        /// </summary>
        public Task<GenerateReportResultDto> Handle(GetGenerateReportJobResultRequest request, CancellationToken cancellationToken)
        {
            var generateReportResultHolder = this.GetGenerateReportResultHolder(request.Id);

            try
            {
                if (generateReportResultHolder.Instance.IsReady)
                {
                    var chartData = generateReportResultHolder.Instance.GetChartData();
                    OperationResultMessageDto[] logAsJson = null;
                    if (!generateReportResultHolder.IsForChartOnly)
                    {
                        var reportLog = new ReportLogBuilder();
                        generateReportResultHolder.Instance.BuildLog(reportLog);
                        logAsJson = reportLog.GetResult();
                    }

                    return Task.FromResult(new GenerateReportResultDto(chartData, logAsJson));
                }
                return Task.FromResult<GenerateReportResultDto>(null);
            }
            catch (RemoteObjectDetachedException e)
            {
                // The job is removed before rethrowing, so later requests for this id get
                // not-found from the lookup.
                this.RemoveGenerateReportJob(request.Id);

                throw new ItemNotFoundException(e.Message, e.InnerException);
            }
            catch (Adaxes.Adsi.Exceptions.ServiceUnavailableException e)
            {
                this.RemoveGenerateReportJob(request.Id);

                throw new ItemNotFoundException(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Uses the current principal in the call, as every job storage call in this class does.
        /// </summary>
        public Task Handle(RenewGenerateReportJobRequest request, CancellationToken cancellationToken)
        {
            this.jobStorage.Renew(request.Id, this.requestState.Principal);
            return Task.CompletedTask;
        }

        public Task Handle(StopGenerateReportJobRequest request, CancellationToken cancellationToken)
        {
            try
            {
                GenerateReportResultHolder generateReportResultHolder = this.GetGenerateReportResultHolder(request.Id);
                // Stop is only requested here; the job stays in storage until it is deleted.
                generateReportResultHolder.Instance.Stop();
            }
            catch (RemoteObjectDetachedException e)
            {
                this.RemoveGenerateReportJob(request.Id);

                throw new ItemNotFoundException(e.Message, e.InnerException);
            }
            catch (Daldalio.Adaxes.Adsi.Exceptions.ServiceUnavailableException e)
            {
                this.RemoveGenerateReportJob(request.Id);

                throw new ItemNotFoundException(e.Message, e.InnerException);
            }

            return Task.CompletedTask;
        }

        public Task Handle(DeleteGenerateReportJobRequest request, CancellationToken cancellationToken)
        {
            this.RemoveGenerateReportJob(request.Id);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Turns requested column ids into the data fields to fetch. An empty set is returned
        /// unchanged. Otherwise the report's custom column factory is registered, each column's
        /// adapter adds its fetch needs, and the columns are replaced by the adapters' data field
        /// names, plus all object DTO properties when any adapter needs items fetched. Union calls
        /// merge duplicates.
        /// </summary>
        private ReportArgumentsDto PrepareReportArguments(ReportArgumentsDto reportArgs, IReport report)
        {
            if (reportArgs.Columns.Count == 0)
            {
                return reportArgs;
            }
            var columnAdapterProvider = this.columnAdapterProviderFactory();
            var reportConfig = report.GetConfiguration();
            var customColumnAdapterFactory =
                this.reportColumnAdapterFactoryCreator(reportConfig.GetColumns());
            columnAdapterProvider.RegisterCustomColumnFactory(customColumnAdapterFactory);

            var customColumnAdapters = new ListViewItemFetchInfoBuilder();
            foreach (var column in reportArgs.Columns)
            {
                columnAdapterProvider.GetAdapter(column).AddRequiredFetchInfo(
                    customColumnAdapters,
                    AddRequiredFetchInfoPurpose.Unknown);
            }
            var customColumnAdaptersResult = customColumnAdapters.GetResult();

            // Columns are cleared only after the loop above has finished reading them.
            reportArgs.Columns.Clear();
            if (customColumnAdaptersResult.FetchItems)
            {
                var parameters = this.createDirectoryObjectParamsFactory(Array.Empty<string>(), false);
                reportArgs.Columns.UnionWith(parameters.BuildAllPropertiesToFetch());
            }
            reportArgs.Columns.UnionWith(customColumnAdaptersResult.DataFieldNames);

            return reportArgs;
        }

        private void RemoveGenerateReportJob(Guid id)
        {
            this.jobStorage.Remove(id, this.requestState.Principal);
        }

        /// <summary>
        /// Looks up the job scope for this id and principal; a missing scope becomes
        /// ItemNotFoundException with the default KeyNotFoundException message.
        /// </summary>
        private GenerateReportResultHolder GetGenerateReportResultHolder(Guid id)
        {
            try
            {
                return this.jobStorage.Get(id, this.requestState.Principal)
                    .Resolve<GenerateReportResultHolder>();
            }
            catch (CrossRequestScopeNotFoundException)
            {
                throw new ItemNotFoundException(new KeyNotFoundException().Message);
            }
        }
    }
}
