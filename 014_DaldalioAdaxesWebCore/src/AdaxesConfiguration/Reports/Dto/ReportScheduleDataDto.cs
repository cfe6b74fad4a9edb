using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.Export.Dto;
using ColumnsDto = Daldalio.Adaxes.Models.Common.ColumnsDto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;

/// <summary>
/// Represents report schedule settings.
/// </summary>
public class ReportScheduleDataDto
{
    /// <summary>
    /// Gets or sets the unique identifier of the schedule record.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the report display name.
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// Gets or sets the report arguments.
    /// </summary>
    public ReportArgumentsDto Arguments { get; set; }

    /// <summary>
    /// Gets or sets options that define the format of the report file.
    /// </summary>
    [Required]
    public DocumentDto Document { get; set; }

    /// <summary>
    /// Gets or sets options that define how to deliver a report.
    /// </summary>
    [Required]
    public ReportDeliveryDto Delivery { get; set; }

    /// <summary>
    /// Gets or sets the optional report columns.
    /// </summary>
    public ColumnsDto Columns { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating whether the current schedule configuration belongs to the report itself.
    /// </summary>
    public bool SelfScheduled { get; set; }
}
