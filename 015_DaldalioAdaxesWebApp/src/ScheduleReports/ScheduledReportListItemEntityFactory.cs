/*
 * Builds ScheduledReportListItemEntity instances from list item column values, declaring the nine
 * column names it reads. String values are cast directly from the columns. The two flags default
 * to false when their value is null. The schedule info is parsed only from a non-empty string.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.ScheduleReports
{
  [ServiceRegistration]
  public class ScheduledReportListItemEntityFactory : ListItemCustomEntityFactory
  {
    public override string[] GetRequiredColumnNames()
    {
      // These names must match the keys read in CreateEntity. A name used there but missing here
      // would not be declared as required.
      return new[]
      {
        "scheduledTaskId",
        "scheduledReportName",
        "scheduledReportId",
        "scheduledReportDataId",
        "scheduledReportCustomTitle",
        "scheduledTaskInfo",
        "scheduledReportAllowed",
        "scheduledReportSelfScheduled",
        "scheduledReportPath"
      };
    }

    public override CustomListItemEntity CreateEntity(int icon, IListItemValues itemValues)
    {
      if (itemValues == null)
      {
        throw new ArgumentNullException("itemValues");
      }

      // Direct casts: a null column value gives a null string, but a value of another type throws
      // InvalidCastException.
      string displayName = (string)itemValues.GetColumnValue("scheduledReportName");
      string customTitle = (string)itemValues.GetColumnValue("scheduledReportCustomTitle");
      string reportId = (string)itemValues.GetColumnValue("scheduledReportId");
      string reportDataId = (string)itemValues.GetColumnValue("scheduledReportDataId");
      string taskId = (string)itemValues.GetColumnValue("scheduledTaskId");
      string reportPath = (string)itemValues.GetColumnValue("scheduledReportPath");

      // A missing value counts as not allowed. A non-bool value makes the unboxing cast throw.
      bool isAllowed = false;
      var resultAllowed = itemValues.GetColumnValue("scheduledReportAllowed");
      if (resultAllowed != null)
      {
        isAllowed = (bool)resultAllowed;
      }

      bool selfScheduled = false;
      var selfScheduledResult = itemValues.GetColumnValue("scheduledReportSelfScheduled");
      if (selfScheduledResult != null)
      {
        selfScheduled = (bool)selfScheduledResult;
      }

      string taskInfoString = (string)itemValues.GetColumnValue("scheduledTaskInfo");
      ReportScheduledTaskInfo taskInfo = null;
      // Null or empty text leaves taskInfo null instead of calling Parse. The column adapter then
      // returns a null sort key and a null group for that row.
      if (!String.IsNullOrEmpty(taskInfoString))
      {
        taskInfo = ReportScheduledTaskInfo.Parse(taskInfoString);
      }

      return new ScheduledReportListItemEntity(icon, displayName, customTitle, taskId, reportId, reportDataId, isAllowed,
        selfScheduled, taskInfo, reportPath);
    }
  }
}
