/*
 * Turns report list-view requests into provider creation parameters. A request carries either a
 * stored generation id or a report id. A generation id is resolved to a result kept in
 * cross-request storage for the current user. A report id causes the report to be generated now
 * with the supplied arguments. In both cases the report's column configuration is registered as a
 * custom column factory before the parameters are returned.
 */
using System;
using System.Threading.Tasks;

using Autofac;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Reports;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Reports
{
    [ServiceRegistration(typeof(IListViewDataProviderFactory))]
    public class ReportListViewDataProviderFactory
        : ListViewDataProviderFactory<ReportDataProviderCreateParams, ReportListViewDataProvider>
    {
        public ReportListViewDataProviderFactory(
            IAuthenticatedUserInfoProvider authUserInfoProvider,
            ICrossRequestScopeStorage jobStorage,
            IDirectoryObjectProvider admObjectProvider,
            Func<ReportColumns, ReportListViewCustomColumnAdapterFactory> columnAdapterFactoryCreator,
            ListViewDataProviderFactoryContext context)
            : base(context)
        {
            this.authUserInfoProvider = authUserInfoProvider;
            this.jobStorage = jobStorage;
            this.admObjectProvider = admObjectProvider;
            this.columnAdapterFactoryCreator = columnAdapterFactoryCreator;
        }


        /// <summary>
        /// Returns null when the request's parameters are not ReportDataProviderParamsDto.
        /// </summary>
        protected override async Task<ReportDataProviderCreateParams> GetCreateProviderParams(
            CreateDataSourceRequest request,
            IListViewColumnAdapterProvider columnProvider)
        {
            ExceptionHelper.ThrowIfNull(request, "request");
            ExceptionHelper.ThrowIfNull(columnProvider, "columnProvider");
            var reportProviderParams = request.DataProvider as ReportDataProviderParamsDto;
            if (reportProviderParams == null)
            {
                return null;
            }

            // Report lookups go through the backend root DSE object, cast to IReportQueries.
            var reportQueries = (await this.admObjectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.BackendRootDse)).As<IReportQueries>();

            IReport report;
            IGenerateReportResult generateResult;
            // GenerationId takes precedence. A request that carries both ids reuses the stored
            // result and ignores ReportId and ReportArgs.
            if (reportProviderParams.GenerationId != null)
            {
                AuthenticatedUserAccountInfo userInfo = this.authUserInfoProvider.GetAuthUserInfo();
                GenerateReportResultHolder resultHolder;
                try
                {
                    // The storage lookup is keyed by both the generation id and the authenticated
                    // user.
                    resultHolder = this.jobStorage.Get(reportProviderParams.GenerationId.Value, userInfo).Resolve<GenerateReportResultHolder>();
                }
                catch (CrossRequestScopeNotFoundException)
                {
                    // An unknown or expired generation is reported as a missing data source, not
                    // as a storage error.
                    throw new ItemNotFoundException(Strings.ErrorDataSourceNotFound);
                }

                generateResult = resultHolder.Instance;
                // The report is loaded again from the result's own ReportId so that its columns
                // match the stored data.
                report = reportQueries.GetReport(generateResult.ReportId);
            }
            else if (reportProviderParams.ReportId != null)
            {
                report = reportQueries.GetReport(reportProviderParams.ReportId.Value);
                generateResult = report.Generate(reportProviderParams.ReportArgs);
            }
            else
            {
                // A request with neither id set is rejected as invalid.
                throw new InvalidRequestException();
            }

            var columns = report.GetConfiguration().GetColumns();
            var customColumnFactory = this.columnAdapterFactoryCreator(columns);
            // The factory must be registered on the column provider before the parameters go back,
            // so the report's custom columns can be resolved.
            columnProvider.RegisterCustomColumnFactory(customColumnFactory);

            var createParams = new ReportDataProviderCreateParams(generateResult, columns);
            return createParams;
        }


        private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;
        private readonly ICrossRequestScopeStorage jobStorage;
        private readonly IDirectoryObjectProvider admObjectProvider;
        private readonly Func<ReportColumns, ReportListViewCustomColumnAdapterFactory> columnAdapterFactoryCreator;
    }
}
