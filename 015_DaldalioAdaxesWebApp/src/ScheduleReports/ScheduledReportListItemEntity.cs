/*
 * List item entity for one scheduled report. It holds the identifiers, access flags, parsed
 * schedule info and report path that ScheduledReportListItemEntityFactory reads from list columns.
 * Its string value combines the display name with the custom title when a title is set. The
 * scheduled report column adapter reads ScheduledTaskInfo to sort and group rows, and that
 * property may be null.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.App.ScheduleReports
{
  public class ScheduledReportListItemEntity : CustomListItemEntity
  {
    private readonly string customTitle;
    private readonly string taskId;
    private readonly string reportId;
    private readonly string reportDataId;
    
    private readonly bool isAllowed;
    private readonly bool selfScheduled;
    private readonly ReportScheduledTaskInfo scheduledTaskInfo;
    private readonly string reportPath;

    public ScheduledReportListItemEntity(int icon, string displayName, string customTitle, string taskId,
      string reportId, string reportDataId, bool isAllowed, bool selfScheduled, ReportScheduledTaskInfo scheduledTaskInfo,
      string reportPath)
      : base(icon, displayName)
    {
      this.customTitle = customTitle;
      this.taskId = taskId;
      this.reportId = reportId;
      this.reportDataId = reportDataId;
      this.isAllowed = isAllowed;
      this.selfScheduled = selfScheduled;
      this.scheduledTaskInfo = scheduledTaskInfo;
      this.reportPath = reportPath;
    }

    /// <summary>
    /// Example: display name "Users" with custom title "Weekly" gives "Users (Weekly)". A null or
    /// empty title returns the display name alone. The format uses the current culture.
    /// </summary>
    public override string GetValue()
    {
      if (!String.IsNullOrEmpty(CustomTitle))
      {
        return String.Format(CultureInfo.CurrentCulture, "{0} ({1})", DisplayName, CustomTitle);
      }

      return DisplayName;
    }

    public string CustomTitle
    {
      get { return customTitle; }
    }

    public string TaskId
    {
      get { return taskId; }
    }

    public string ReportId
    {
      get { return reportId; }
    }

    public string ReportDataId
    {
      get { return reportDataId; }
    }

    public bool IsAllowed
    {
      get { return isAllowed; }
    }

    public bool SelfScheduled
    {
      get { return selfScheduled; }
    }

    /// <summary>
    /// Null when the source column was empty, because the factory then skips parsing.
    /// </summary>
    public ReportScheduledTaskInfo ScheduledTaskInfo
    {
      get { return scheduledTaskInfo; }
    }

    public string ReportPath
    {
      get { return reportPath; }
    }
  }
}
