/*
 * Maps scheduled report column names to list view column adapters, creating each one through an
 * injected creator delegate. Names are matched case-insensitively with ordinal comparison. The
 * task column gets the custom scheduled report adapter, and the two delivery columns get link
 * adapters described by ColumnLinkInfo strings. The document type column gets a directory property
 * adapter with enumeration syntax. Any other name returns null.
 */
using System;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.ScheduleReports
{
  [ServiceRegistration]
  public class ScheduledReportsListViewColumnAdapterFactory : ListViewColumnAdapterFactory
  {
    private readonly Func<ListViewScheduledReportColumnAdapter> scheduledReportTaskColumnAdapterCreator;
    private readonly Func<string, SyntaxType, ListViewDirectoryPropertyColumnAdapter> directoryPropertyAdapterCreator;
    private readonly Func<string, ColumnLinkInfo, ListViewLinkColumnAdapter> linkColumnAdapterCreator;

    /// <summary>
    /// All three creators are required. A null one throws ArgumentNullException before any field is
    /// set.
    /// </summary>
    public ScheduledReportsListViewColumnAdapterFactory(Func<ListViewScheduledReportColumnAdapter> scheduledReportTaskColumnAdapterCreator,
      Func<string, SyntaxType, ListViewDirectoryPropertyColumnAdapter> directoryPropertyAdapterCreator,
      Func<string, ColumnLinkInfo, ListViewLinkColumnAdapter> linkColumnAdapterCreator)
    {
      if (scheduledReportTaskColumnAdapterCreator == null)
      {
        throw new ArgumentNullException("scheduledReportTaskColumnAdapterCreator");
      }

      if (directoryPropertyAdapterCreator == null)
      {
        throw new ArgumentNullException("directoryPropertyAdapterCreator");
      }

      if (linkColumnAdapterCreator == null)
      {
        throw new ArgumentNullException("linkColumnAdapterCreator");
      }

      this.scheduledReportTaskColumnAdapterCreator = scheduledReportTaskColumnAdapterCreator;
      this.directoryPropertyAdapterCreator = directoryPropertyAdapterCreator;
      this.linkColumnAdapterCreator = linkColumnAdapterCreator;
    }

    public override IListViewColumnAdapter Create(string columnName)
    {
      // Example: "ScheduledReportTaskNameColumn" matches the constant
      // "scheduledReportTaskNameColumn" here, because case is ignored.
      if (StringComparer.OrdinalIgnoreCase.Equals(columnName, ListViewScheduledReportColumnAdapter.ScheduledReportTaskColumnName))
      {
        // Each match invokes the creator again, so every call returns whatever new adapter the
        // delegate produces.
        return scheduledReportTaskColumnAdapterCreator();
      }

      if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "scheduledReportDeliveryEmailColumn"))
      {
        return linkColumnAdapterCreator(columnName, new ColumnLinkInfo("ScheduledReportDeliveryEmail",
          "ScheduledReportDeliveryEmailDisplayName", "ScheduledReportDeliveryEmailWarning", "ScheduledReportDeliveryEmailEmptyMessage"));
      }

      if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "scheduledReportDeliveryShareColumn"))
      {
        // The share column's link info passes null for the first and last strings, where the email
        // column supplies values.
        return linkColumnAdapterCreator(columnName, new ColumnLinkInfo((string)null,
          "ScheduledReportDeliveryShareDisplayName", "ScheduledReportDeliveryShareWarning", (string)null));
      }

      if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "scheduledReportDocumentTypeColumn"))
      {
        // The document type column is the only one handled by the directory property adapter. It
        // passes its own name and enumeration syntax.
        return directoryPropertyAdapterCreator(columnName, SyntaxType.Enumeration);
      }

      // Unknown names, including null, return null instead of throwing, since none of the
      // comparisons match.
      return null;
    }
  }
}
