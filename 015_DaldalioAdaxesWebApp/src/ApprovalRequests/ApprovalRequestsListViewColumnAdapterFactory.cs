/*
 * Maps approval request list view column names to the adapters that render them. Creation and
 * processing time go to the date adapter, approval state to the status adapter, and the processor
 * and requestor columns to the user adapter. Each adapter comes from a creator delegate supplied
 * to the constructor, so this class never builds adapters itself and a new instance comes back on
 * every call.
 */
using System;
using Daldalio.Adaxes.Web.Core.ListView.Columns;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
    public class ApprovalRequestsListViewColumnAdapterFactory : ListViewColumnAdapterFactory
    {
        /// <summary>
        /// All three creators are required; a null one throws at construction instead of at the
        /// first Create call.
        /// </summary>
        public ApprovalRequestsListViewColumnAdapterFactory(
            Func<string, ListViewApprovalRequestDateColumnAdapter> listViewDateColumnAdapterCreator,
            Func<string, ListViewApprovalRequestStatusColumnAdapter> listViewStatusColumnAdapterCreator,
            Func<string, ListViewApprovalRequestUserColumnAdapter> userColumnAdapterCreator)
        {
            this.listViewDateColumnAdapterCreator = listViewDateColumnAdapterCreator ?? throw new ArgumentNullException(nameof(listViewDateColumnAdapterCreator));
            this.listViewStatusColumnAdapterCreator = listViewStatusColumnAdapterCreator ?? throw new ArgumentNullException(nameof(listViewStatusColumnAdapterCreator));
            this.userColumnAdapterCreator = userColumnAdapterCreator ?? throw new ArgumentNullException(nameof(userColumnAdapterCreator));
        }

        /// <summary>
        /// Names are compared case-insensitively, but the creator receives the canonical spelling,
        /// so for example "ADM-APPROVALSTATE" yields a status adapter built for
        /// "adm-ApprovalState". Any name not listed here returns null.
        /// </summary>
        public override IListViewColumnAdapter Create(string columnName)
        {
            if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "adm-ApprovalRequestCreationTime"))
            {
                return this.listViewDateColumnAdapterCreator("adm-ApprovalRequestCreationTime");
            }
            if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "adm-ApprovalRequestProcessingTime"))
            {
                return this.listViewDateColumnAdapterCreator("adm-ApprovalRequestProcessingTime");
            }
            if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "adm-ApprovalState"))
            {
                return this.listViewStatusColumnAdapterCreator("adm-ApprovalState");
            }
            if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "adm-ProcessedByGuid"))
            {
                // Both user columns share one creator; only the column name passed in tells the
                // two resulting adapters apart.
                return this.userColumnAdapterCreator("adm-ProcessedByGuid");
            }
            if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "adm-ApprovalRequestorGuid"))
            {
                return this.userColumnAdapterCreator("adm-ApprovalRequestorGuid");
            }
            return null;
        }

        private readonly Func<string, ListViewApprovalRequestDateColumnAdapter> listViewDateColumnAdapterCreator;
        private readonly Func<string, ListViewApprovalRequestStatusColumnAdapter> listViewStatusColumnAdapterCreator;
        private readonly Func<string, ListViewApprovalRequestUserColumnAdapter> userColumnAdapterCreator;
    }
}
