using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Models.ServiceConfiguration.Reports;
using Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;

/// <summary>
/// Represents the configuration of a report.
/// </summary>
public class ReportConfigurationDto
{
    /// <summary>
    /// Gets or sets the scopes of the report.
    /// </summary>
    public ReportScopeDto[] Scopes { get; set; }

    /// <summary>
    /// Gets or sets the configuration of the report parameters.
    /// </summary>
    public ParameterInfoDtoBase[] Parameters { get; set; }

    /// <summary>
    /// Gets or sets the desired column set for displaying query results.
    /// </summary>
    public ReportColumns Columns { get; set; }

    /// <summary>
    /// Gets or sets the details of the report chart.
    /// </summary>
    public ReportChartInfo Chart { get; set; }

    /// <summary>
    /// Gets or sets the information about related reports.
    /// </summary>
    public ReportInfoDto[] RelatedReports { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating whether the report should be generated when opened.
    /// </summary>
    /// <remarks>
    /// <see langword="true"/> if the report should be immediately generated;
    /// <see langword="false"/> if user should click the <em>Run</em> button first.
    /// </remarks>
    public bool GenerateOnOpen { get; set; }

    /// <summary>
    /// Gets or sets an externally specified unique identifier of the current report configuration.
    /// </summary>
    /// <remarks>
    /// The identifier could be, for example, a serialized file hash code for the report definition file storage case.
    /// The identifier can be used by the web client application to detect changes of the report configuration
    /// and consequently render a report on the client side in the appropriate way.
    /// </remarks>
    public string TagHash { get; set; }
}
