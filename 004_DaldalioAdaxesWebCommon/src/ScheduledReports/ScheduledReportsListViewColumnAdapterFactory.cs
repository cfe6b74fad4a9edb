/*
 * Turns a list-view column name into a column adapter for scheduled reports, building each adapter
 * through one of three creator delegates supplied at construction. Create compares the name
 * ordinally and case-insensitively against four known names. The task-name column calls the
 * parameterless creator, and the two delivery columns call the link creator with fixed
 * ColumnLinkInfo keys. The document-type column calls the directory-property creator with integer
 * syntax, and any other name yields null.
 */
namespace Daldalio.Adaxes.Web.Common.ScheduledReports
{
    using System;
    using Daldalio.Adaxes.Directory.ServerInfo;
    using Daldalio.Adaxes.Web.Common.Core.ListView.Columns;

    public class ScheduledReportsListViewColumnAdapterFactory : ListViewColumnAdapterFactory
    {
        /// <summary>
        /// Each delegate is stored once and invoked on every matching Create call, so the adapter
        /// returned is whatever the delegate produces at that moment.
        /// </summary>
        private Func<ListViewScheduledReportColumnAdapter> scheduledReportTaskColumnAdapterCreator;
        private Func<string, NtdsSyntax, ListViewDirectoryPropertyColumnAdapter> directoryPropertyAdapterCreator;
        private Func<string, ColumnLinkInfo, ListViewLinkColumnAdapter> linkColumnAdapterCreator;

        public ScheduledReportsListViewColumnAdapterFactory(
            Func<ListViewScheduledReportColumnAdapter> scheduledReportTaskColumnAdapterCreator,
            Func<string, NtdsSyntax, ListViewDirectoryPropertyColumnAdapter> directoryPropertyAdapterCreator,
            Func<
            string,
            ColumnLinkInfo,
            ListViewLinkColumnAdapter> linkColumnAdapterCreator)
        {
            // All three delegates are checked up front so Create can invoke them without null
            // checks; the first null one in parameter order is the one reported.
            if (scheduledReportTaskColumnAdapterCreator == null)
            {
                throw new ArgumentNullException(nameof(scheduledReportTaskColumnAdapterCreator));
            }

            if (directoryPropertyAdapterCreator == null)
            {
                throw new ArgumentNullException(nameof(directoryPropertyAdapterCreator));
            }

            if (linkColumnAdapterCreator == null)
            {
                throw new ArgumentNullException(nameof(linkColumnAdapterCreator));
            }

            this.scheduledReportTaskColumnAdapterCreator = scheduledReportTaskColumnAdapterCreator;
            this.directoryPropertyAdapterCreator = directoryPropertyAdapterCreator;
            this.linkColumnAdapterCreator = linkColumnAdapterCreator;
        }

        public override IListViewColumnAdapter Create(string columnName)
        {
            // A null columnName matches none of the names and falls through to null, while a value
            // such as "SCHEDULEDREPORTTASKNAMECOLUMN" still matches here.
            if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "scheduledReportTaskNameColumn"))
            {
                return scheduledReportTaskColumnAdapterCreator();
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "scheduledReportDeliveryEmailColumn"))
            {
                // email delivery options
                var emailLinkInfo = new ColumnLinkInfo(
                    "ScheduledReportDeliveryEmail", 
                    "ScheduledReportDeliveryEmailDisplayName", 
                    "ScheduledReportDeliveryEmailWarning", 
                    "ScheduledReportDeliveryEmailEmptyMessage");
                // The caller's columnName is passed on as given, casing included, not the literal
                // it was matched against.
                return linkColumnAdapterCreator(columnName, emailLinkInfo);
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "scheduledReportDeliveryShareColumn"))
            {
                // network share delivery options
                var emailLinkInfo = new ColumnLinkInfo(null,
                    "ScheduledReportDeliveryShareDisplayName",
                    "ScheduledReportDeliveryShareWarning",
                    null);
                // Unlike the email column, the share column's link info has null for its first and
                // fourth arguments.
                return linkColumnAdapterCreator(columnName, emailLinkInfo);
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "scheduledReportDocumentTypeColumn"))
            {
                return directoryPropertyAdapterCreator(columnName, NtdsSyntax.NTDSSYNTAX_INTEGER);
            }

            // Unknown names return null rather than throwing, so callers must handle a missing
            // adapter.
            return null;
        }
    }
}
