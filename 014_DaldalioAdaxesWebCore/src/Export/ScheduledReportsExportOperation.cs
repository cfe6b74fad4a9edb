/*
 * Gets the export's items ready-built from the injected list builder and returns them as they are.
 * No column or scope from the parameters reaches the builder.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Reports;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Export;

/// <summary>
/// Exports the reports the current user scheduled, as the MyScheduledReports list shows them.
/// </summary>
[ServiceRegistration]
public class ScheduledReportsExportOperation : ExportOperation
{
    /// <summary>
    /// Supplies every exported item; nothing in this class filters or reorders them.
    /// </summary>
    private readonly ISelfScheduledReportListItemsBuilder itemsBuilder;

    public ScheduledReportsExportOperation(ExportOperationParams parameters,
                                           ISelfScheduledReportListItemsBuilder itemsBuilder,
                                           IDirectoryObjectProvider objectProvider,
                                           IDirectorySearcherFactory searcherFactory,
                                           ILocalizationContextInitializer localizationContextInitializer,
                                           IBlobPublisher blobPublisher) :
        base(parameters, objectProvider, searcherFactory, localizationContextInitializer, blobPublisher)
    {
        this.itemsBuilder = itemsBuilder;
    }

    protected override Task<IListItems> GetListItems()
    {
        // The builder's task is returned as is, so any failure surfaces when the caller awaits it.
        return itemsBuilder.BuildListItems();
    }
}
