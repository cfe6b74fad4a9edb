/*
 * Immutable pair of Guids: a scheduled report data identifier and a RescheduleFrom identifier.
 * Both are fixed at construction and never validated, so Guid.Empty passes through unchanged.
 */
using System;

namespace Daldalio.Adaxes.Web.App.ScheduleReports
{
  public class RescheduleReportModel
  {
    private readonly Guid scheduledReportDataId;
    private readonly Guid rescheduleFrom;

    public RescheduleReportModel(Guid scheduledReportDataId, Guid rescheduleFrom)
    {
      this.scheduledReportDataId = scheduledReportDataId;
      this.rescheduleFrom = rescheduleFrom;
    }

    public Guid ScheduledReportDataId
    {
      get { return scheduledReportDataId; }
    }

    public Guid RescheduleFrom
    {
      get { return rescheduleFrom; }
    }
  }
}
