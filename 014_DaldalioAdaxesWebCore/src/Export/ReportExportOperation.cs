using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Export;

/// <summary>
/// Generates a report and exports its items into a document made for that report.
/// </summary>
[ServiceRegistration]
public class ReportExportOperation : ExportOperation
{
    private IReport report;

    public ReportExportOperation(ReportExportOperationParams parameters,
                                 IDirectoryObjectProvider objectProvider,
                                 IDirectorySearcherFactory searcherFactory,
                                 ILocalizationContextInitializer localizationContextInitializer,
                                 IBlobPublisher blobPublisher) :
        base(parameters, objectProvider, searcherFactory, localizationContextInitializer, blobPublisher)
    {
    }

    /// <summary>
    /// Looks the report up through the well-known reports object and starts its generation with
    /// the properties behind the columns added to the arguments.
    /// </summary>
    protected override async Task<IListItems> GetListItems()
    {
        var operationParams = (ReportExportOperationParams)Parameters;

        var reportQueries = (await ObjectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.Reports).ConfigureAwait(false))
            .As<IReportQueries>();
        this.report = reportQueries.GetReport(operationParams.ReportId);

        operationParams.ReportArguments.Columns.UnionWith(GetPropertiesToFetch(GetAllColumns()));
        return this.report.Generate(operationParams.ReportArguments).GetListItems();
    }

    protected override IReportDocument CreateDocument(IReportDocumentFactory documentFactory)
    {
        return documentFactory.CreateDocument(Parameters.Document.Type, this.report);
    }

    protected override Task<OperationResult> GenerateDocumentAsync(IReportDocument document, IListItems listItems)
    {
        var operationParams = (ReportExportOperationParams)Parameters;
        return document.GenerateDocumentAsync(listItems, this.report, operationParams.ReportArguments, Parameters.Title);
    }
}
