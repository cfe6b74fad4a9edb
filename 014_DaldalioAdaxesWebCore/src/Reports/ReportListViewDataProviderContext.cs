using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Reports;

/// <summary>
/// Contains parameters for the instance of the <see cref="ReportListViewDataProvider"/> class.
/// </summary>
[ServiceRegistration]
public class ReportListViewDataProviderContext : ListViewDataProviderContext
{
    /// <summary>
    /// Function delegate for creating a lazy instance of the <see cref="IListItems"/>.
    /// </summary>
    public required ListItemsViaReportResult ListItemsCreator { get; set; }

    /// <summary>
    /// Gets or sets configuration restrictor.
    /// </summary>
    public required IHostAppOperationsSettings ConfigurationRestrictor { get; set; }
}
