/*
 * Exports list view items. When the parameters carry a report id, it builds and fills the document
 * from that stored report. Otherwise it falls back to the base export behavior. The report and its
 * arguments are captured in GetListItems. So the report path takes effect in CreateDocument and
 * GenerateDocumentAsync only if GetListItems has run before them on the same instance.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Export;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;

using System;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
    /// <summary>
    /// Reads directory object data for a list view data provider (using IListViewDataProvider methods)
    /// and generates an exporting report.
    /// </summary>
    [ServiceRegistration]
    public class ListViewExportOperation : ExportOperation
    {
        /// <summary>
        /// Stays null unless GetListItems found a ReportId; null makes CreateDocument and
        /// GenerateDocumentAsync use the base implementations.
        /// </summary>
        private AdaxesConfiguration.Reports.IReport report;
        private ReportArgumentsDto reportArgs;

        /// <summary>
        /// Initializes an instance of an export operation.
        /// </summary>
        public ListViewExportOperation(
            ListViewExportOperationParams parameters,
            IDirectoryObjectProvider objectProvider,
            IDirectorySearcherFactory searcherFactory,
            ILocalizationContextInitializer localizationContextInitializer,
            IBlobPublisher blobPublisher
        )
            : base(parameters, objectProvider, searcherFactory, localizationContextInitializer, blobPublisher)
        { }

        protected override async Task<IListItems> GetListItems()
        {
            var parameters = (ListViewExportOperationParams)Parameters;

            if (parameters.ReportId.HasValue)
            {
                // The well-known Reports directory object is resolved and viewed as IReportQueries
                // so the report can be looked up by its id.
                var reportQueries = (await ObjectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.Reports))
                    .As<IReportQueries>();

                this.report = reportQueries.GetReport(parameters.ReportId.Value);
                this.reportArgs = parameters.ReportArguments;
            }

            // The items come from the parameters unchanged, with or without a report.
            return parameters.Items;
        }

        protected override IReportDocument CreateDocument(IReportDocumentFactory documentFactory)
        {
            if (this.report == null)
            {
                return base.CreateDocument(documentFactory);
            }
            else
            {
                // The document type still comes from the export parameters; only the report
                // definition is added.
                return documentFactory.CreateDocument(Parameters.Document.Type, this.report);
            }
        }

        protected override Task<OperationResult> GenerateDocumentAsync(IReportDocument document, IListItems listItems)
        {
            if (this.report == null)
            {
                return base.GenerateDocumentAsync(document, listItems);
            }
            else
            {
                // Uses the report arguments captured in GetListItems and the export title from the
                // parameters.
                return document.GenerateDocumentAsync(listItems, this.report, this.reportArgs, Parameters.Title);
            }
        }
    }
}
