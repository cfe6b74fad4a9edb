using Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Web.Core.Export;

/// <summary>
/// Parameters for exporting a report generated with the given arguments.
/// </summary>
public class ReportExportOperationParams : ExportOperationParams
{
    public Guid ReportId { get; set; }

    public ReportArgumentsDto ReportArguments { get; set; }
}
