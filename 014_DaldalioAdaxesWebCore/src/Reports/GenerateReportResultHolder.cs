using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.Reports;

/// <summary>
/// Generate report result holder.
/// </summary>
public class GenerateReportResultHolder : CrossRequestDataHolder<IGenerateReportResult>
{
    private bool isForChartOnly;

    /// <summary>
    /// Gets or sets flag indicating that generate report result holder must be used to create chart.
    /// </summary>
    public bool IsForChartOnly
    {
        get => isForChartOnly;
        set => isForChartOnly = value;
    }
}
