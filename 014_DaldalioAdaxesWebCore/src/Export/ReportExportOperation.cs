/*
 * Exports a report's items. GetListItems looks up the report, turns the export's columns into the
 * data fields the report must fetch, and generates the report. CreateDocument and
 * GenerateDocumentAsync then use the report stored in a field. That field is set only by
 * GetListItems, so GetListItems must run first; otherwise both later methods see null. The report
 * arguments are changed in place, and that same object goes to generation and to the document.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.App.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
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
    /// <summary>
    /// Called once per GetListItems to get a fresh provider, on which the report's custom column
    /// factory is then registered.
    /// </summary>
    private readonly Func<IListViewColumnAdapterProvider> columnAdapterProviderFactory;
    /// <summary>
    /// Builds the factory that makes adapters for the columns configured on the report.
    /// </summary>
    private readonly Func<ReportColumns, ReportListViewCustomColumnAdapterFactory> reportColumnAdapterFactoryCreator;
    private readonly CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory;
    private IReport report;

    public ReportExportOperation(ReportExportOperationParams parameters,
                                 IDirectoryObjectProvider objectProvider,
                                 IDirectorySearcherFactory searcherFactory,
                                 ILocalizationContextInitializer localizationContextInitializer,
                                 IBlobPublisher blobPublisher,
                                 Func<IListViewColumnAdapterProvider> columnAdapterProviderFactory,
                                 Func<ReportColumns, ReportListViewCustomColumnAdapterFactory> reportColumnAdapterFactoryCreator,
                                 CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory) :
        base(parameters, objectProvider, searcherFactory, localizationContextInitializer, blobPublisher)
    {
        this.columnAdapterProviderFactory = columnAdapterProviderFactory;
        this.reportColumnAdapterFactoryCreator = reportColumnAdapterFactoryCreator;
        this.createDirectoryObjectParamsFactory = createDirectoryObjectParamsFactory;
    }

    /// <summary>
    /// Looks the report up through the well-known reports object and starts its generation with
    /// the columns added to the arguments and mapped, as report generation maps them, through the
    /// report's column adapters into the data fields to fetch.
    /// </summary>
    protected override async Task<IListItems> GetListItems()
    {
        // Parameters must be of this type; any other type throws InvalidCastException.
        var operationParams = (ReportExportOperationParams)Parameters;

        var reportQueries = (await ObjectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.Reports).ConfigureAwait(false))
            .As<IReportQueries>();
        this.report = reportQueries.GetReport(operationParams.ReportId);

        var reportArgs = operationParams.ReportArguments;
        // Columns is a set, so a column that was already requested is not added twice. This
        // changes the caller's own arguments object.
        reportArgs.Columns.UnionWith(GetAllColumns());
        var columnAdapterProvider = this.columnAdapterProviderFactory();
        columnAdapterProvider.RegisterCustomColumnFactory(
            this.reportColumnAdapterFactoryCreator(this.report.GetConfiguration().GetColumns()));
        var columnAdapters = new ListViewItemFetchInfoBuilder();
        foreach (var column in reportArgs.Columns)
        {
            // Each column's adapter adds the fields and flags it needs to one shared builder. The
            // purpose passed is always Unknown.
            columnAdapterProvider.GetAdapter(column).AddRequiredFetchInfo(columnAdapters, AddRequiredFetchInfoPurpose.Unknown);
        }
        var columnAdaptersResult = columnAdapters.GetResult();
        // From here on, Columns holds fetch names rather than column names. For example, columns
        // {A, B} whose adapters ask for fields {x, y} and no items end up as {x, y}. If any
        // adapter asks for items, every property that the directory object parameters would fetch
        // is added as well.
        reportArgs.Columns.Clear();
        if (columnAdaptersResult.FetchItems)
        {
            reportArgs.Columns.UnionWith(this.createDirectoryObjectParamsFactory(Array.Empty<string>(), false).BuildAllPropertiesToFetch());
        }
        reportArgs.Columns.UnionWith(columnAdaptersResult.DataFieldNames);
        // ReportArguments is the same object as reportArgs, so generation receives the rewritten
        // Columns.
        return this.report.Generate(operationParams.ReportArguments).GetListItems();
    }

    protected override IReportDocument CreateDocument(IReportDocumentFactory documentFactory)
    {
        // The document kind comes from the export's document settings, and the document is made
        // for this report.
        return documentFactory.CreateDocument(Parameters.Document.Type, this.report);
    }

    protected override Task<OperationResult> GenerateDocumentAsync(IReportDocument document, IListItems listItems)
    {
        var operationParams = (ReportExportOperationParams)Parameters;
        return document.GenerateDocumentAsync(listItems, this.report, operationParams.ReportArguments, Parameters.Title);
    }
}
