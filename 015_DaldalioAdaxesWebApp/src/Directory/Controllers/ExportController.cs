/*
 * Exports one directory object into a report document whose type, options, title and columns the
 * client chooses. After the export restriction passes, the object is resolved and a document
 * factory is taken from the well-known report service. The document is created and initialized
 * with the options and the requested fields as columns. A search for the object itself supplies
 * the list items that the document is generated from.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors.Reports;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Restrictors;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    public class ExportController : DirectoryObjectOperationsController
    {
        public ExportController(IDirectoryObjectProvider directoryObjectProvider, IAppConfigurationRestrictor configurationRestrictor,
            IDirectoryOperationExecutor operationExecutor)
            : base(directoryObjectProvider, configurationRestrictor, operationExecutor) { }
        [HttpPost]
        public async Task<OperationResult> Export(ExportDirectoryObjectRequest request)
        {
            DirectoryControllerBase.EnsureThatNotNull(request, "request");

            // The restriction is checked before any directory lookup, so a disallowed export does
            // no directory work.
            EnsureOperationIsAllowed(ConfigurationRestrictor.Export);

            var directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject);

            var reportDocumentFactory = (await DirectoryObjectProvider.GetWellKnownObjectAsync(
                    WellKnownDirectoryObject.ReportService))
                .As<IReportDocumentFactory>();

            var exportDocument = reportDocumentFactory.CreateDocument(request.DocumentOptions.DocumentType,
                request.Title);

            // The requested field names become the report's columns through a list-view column
            // DTO.
            var reportColumns = new ReportColumns(new ListViewColumnsDto(request.Fields));
            var reportInfo = new ReportDocumentInitInfo(
                request.DocumentOptions,
                reportColumns);

            // Initialization with options and columns happens before any items are handed to the
            // document.
            exportDocument.Init(reportInfo);

            // The search targets only the object itself. The creation parameters are set before
            // Execute2 runs.
            IDirectorySearcher searcher = directoryObject.FindSelf();
            searcher.CreateObjectParameters = new Daldalio.Adaxes.Web.Core.Common.Dto.CreateDirectoryObjectDtoParameters();

            IListItems items = searcher.Execute2();

            // The loop keeps fetching ID batches until GetNextIDs returns null and waits 100 ms
            // after each one. For example, three batches add about 300 ms before generation
            // starts.
            while (items.GetNextIDs() != null)
            {
                // Force loading of the all objects in advance
                await Task.Delay(100);
            };

            // The generated document is returned to the client as the operation result.
            return await exportDocument.GenerateDocumentAsync(items);
        }
    }
}
