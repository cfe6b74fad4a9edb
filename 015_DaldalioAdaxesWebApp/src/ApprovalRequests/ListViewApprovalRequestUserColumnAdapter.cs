/*
 * Handles the list view columns that hold a user linked to an approval request, such as its
 * requestor or processor. The fetched column value goes to the client unchanged. Filtering,
 * sorting and grouping read that value as an ApprovalRequestUserClientValue and use its display
 * name, and filtering also uses the logon name. Filtering and sorting treat a missing or
 * differently typed value as no match or as no sort key.
 */
using System;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
    [ServiceRegistration]
    public class ListViewApprovalRequestUserColumnAdapter : ListViewDirectoryPropertyColumnAdapter
    {
        public ListViewApprovalRequestUserColumnAdapter(
            string columnName,
            ListViewColumnAdapterContext context)
            :
            base(columnName, SyntaxType.ADSTYPE_DN_STRING, context)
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
            // Only the column's own data field is requested; display and logon names come from the
            // value stored in that field.
            fetchInfoBuilder.AddDataField(this.ColumnName);
        }

        public override object GetClientDataFieldValue(ListItem item, IListItemValues itemValues)
        {
            if (itemValues == null)
            {
                throw new ArgumentNullException(nameof(itemValues));
            }
            // Unlike the status column, the value is passed to the client without conversion, so
            // the client receives the whole user value object.
            return itemValues.GetColumnValue(this.ColumnName);
        }

        public override bool DoValuesMatchFilter(ListItem item, IListItemValues itemValues, string filterTerm)
        {
            if (itemValues == null)
            {
                throw new ArgumentNullException(nameof(itemValues));
            }
            ExceptionHelper.ThrowIfNullOrEmpty(filterTerm, "filterTerm");

            // A value of another type makes the cast fail; such rows, like rows with a missing value,
            // simply fail to match instead of breaking the filter.
            ApprovalRequestUserClientValue userClientValue = null;
            try
            {
                userClientValue = (ApprovalRequestUserClientValue)itemValues.GetColumnValue(this.ColumnName);
            }
            catch
            {
                return false;
            }
            if (userClientValue == null)
            {
                return false;
            }
            // Display name and logon name are joined with no separator before matching, so one
            // term is checked against both at once; a null part counts as empty in the
            // concatenation.
            return ListViewColumnAdapter.DoesValueMatchFilter(userClientValue.DisplayName + userClientValue.UserLogonName, filterTerm);
        }

        public override object GetValueForSort(ListItem item, IListItemValues itemValues)
        {
            if (itemValues == null)
            {
                throw new ArgumentNullException(nameof(itemValues));
            }
            ApprovalRequestUserClientValue userClientValue = null;
            try
            {
                userClientValue = (ApprovalRequestUserClientValue)itemValues.GetColumnValue(this.ColumnName);
            }
            catch (Exception)
            {
                // A value of another type sorts as null, just as a missing value does.
                return null;
            }
            // Only the display name is the sort key, so two users with the same display name sort
            // as equal even when their logon names differ.
            return userClientValue == null ? null : userClientValue.DisplayName;
        }

        public override IListViewColumnGroupProvider CreateGroupProvider(string mode)
        {
            // The mode is ignored; every mode groups by display name.
            return new ApprovalRequestUserColumnGroupProvider(this);
        }

        private class ApprovalRequestUserColumnGroupProvider : ListViewColumnGroupProvider
        {
            private readonly ListViewApprovalRequestUserColumnAdapter adapter;

            public ApprovalRequestUserColumnGroupProvider(ListViewApprovalRequestUserColumnAdapter adapter)
            {
                this.adapter = adapter;
            }

            public override ListViewGroup GetGroup(ListItem item, IListItemValues itemValues)
            {
                ApprovalRequestUserClientValue userClientValue = (ApprovalRequestUserClientValue)itemValues.GetColumnValue(adapter.ColumnName);
                // Grouping uses the display name alone, so users who share a display name end up
                // in one group.
                return new ListViewGroup(userClientValue.DisplayName);
            }
        }
    }
}
