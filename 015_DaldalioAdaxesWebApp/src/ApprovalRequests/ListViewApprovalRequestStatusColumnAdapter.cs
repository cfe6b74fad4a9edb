/*
 * Shows the integer approval-state column of the approval request list as localized text. The
 * stored value is cast to ADM_APPROVALSTATE_ENUM and mapped to a resource string for pending,
 * approved, denied or cancelled; any other value becomes an empty string. Display, text filtering
 * and grouping all go through that one mapping, so they agree with each other, and fetching needs
 * only the column's own data field.
 */
using System;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
    [ServiceRegistration]
    public class ListViewApprovalRequestStatusColumnAdapter : ListViewDirectoryPropertyColumnAdapter
    {
        public ListViewApprovalRequestStatusColumnAdapter(
            string columnName,
            ListViewColumnAdapterContext context)
            :
            base(columnName, SyntaxType.ADSTYPE_INTEGER, context)
        {
        }

        public override ListViewColumnType ColumnType
        {
            get
            {
                return ListViewColumnType.ApprovalRequestStatus;
            }
        }

        public override void AddRequiredFetchInfo(
            ListViewItemFetchInfoBuilder fetchInfoBuilder, AddRequiredFetchInfoPurpose purpose)
        {
            if (fetchInfoBuilder == null)
            {
                throw new ArgumentNullException(nameof(fetchInfoBuilder));
            }
            fetchInfoBuilder.AddDataField(this.ColumnName);
        }

        public override object GetClientDataFieldValue(ListItem item, IListItemValues itemValues)
        {
            if (itemValues == null)
            {
                throw new ArgumentNullException(nameof(itemValues));
            }
            // The client receives the localized label, not the raw state number.
            return this.GetClientValue(itemValues);
        }

        public override bool DoValuesMatchFilter(ListItem item, IListItemValues itemValues, string filterTerm)
        {
            if (itemValues == null)
            {
                throw new ArgumentNullException(nameof(itemValues));
            }
            ExceptionHelper.ThrowIfNullOrEmpty(filterTerm, "filterTerm");

            string value = this.GetClientValue(itemValues);
            // Filtering compares the term with the localized label, so the term has to be written
            // in the user's language; the raw number is not compared.
            return ListViewColumnAdapter.DoesValueMatchFilter(value, filterTerm);
        }

        /// <summary>
        /// The mode is ignored; every mode groups by the same label.
        /// </summary>
        public override IListViewColumnGroupProvider CreateGroupProvider(string mode)
        {
            return new ApprovalRequestStatusColumnGroupProvider(this);
        }

        private string GetClientValue(IListItemValues itemValues)
        {
            // The unboxing cast needs the stored value boxed as the enum or its underlying integer
            // type; a null value throws NullReferenceException.
            ADM_APPROVALSTATE_ENUM status = (ADM_APPROVALSTATE_ENUM)itemValues.GetColumnValue(this.ColumnName);
            switch (status)
            {
                case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING:
                    return base.Context.ResourceProvider.GetString("ApprovalRequests.Pending");
                case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED:
                    return base.Context.ResourceProvider.GetString("ApprovalRequests.Approved");
                case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED:
                    return base.Context.ResourceProvider.GetString("ApprovalRequests.Denied");
                case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELLED:
                    return base.Context.ResourceProvider.GetString("ApprovalRequests.Cancelled");
                // States not listed above all get an empty label, so they fall into one group
                // whose name is empty.
                default:
                    return string.Empty;
            }
        }

        private class ApprovalRequestStatusColumnGroupProvider : ListViewColumnGroupProvider
        {
            private readonly ListViewApprovalRequestStatusColumnAdapter adapter;

            public ApprovalRequestStatusColumnGroupProvider(ListViewApprovalRequestStatusColumnAdapter adapter)
            {
                this.adapter = adapter;
            }

            public override ListViewGroup GetGroup(ListItem item, IListItemValues itemValues)
            {
                // Each distinct label becomes a group, giving at most one group per listed state
                // plus the empty one.
                return new ListViewGroup(adapter.GetClientValue(itemValues));
            }
        }
    }
}
