/*
 * Builds a single link cell from up to four item properties whose names come from ColumnLinkInfo:
 * link, display name, warning and empty message. AddRequiredFetchInfo requests only the properties
 * that are named. GetClientValuesCore reads them back into one LinkColumnClientValue, and
 * GetValueForSort uses the display name, then the empty message. The column offers no group
 * provider, and its filter check always returns false.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;

namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
    /// <exclude/>
    [ServiceRegistration]
    public class ListViewLinkColumnAdapter : ListViewColumnAdapter
    {
        /// <summary>
        /// Holds the property names. Any of them may be null or empty, which means that part of the
        /// link is absent.
        /// </summary>
        private readonly ColumnLinkInfo linkInfo;

        public ListViewLinkColumnAdapter(
            string columnName, ColumnLinkInfo linkInfo, ListViewColumnAdapterContext context)
            : base(columnName, context)
        {
            if (linkInfo == null)
            {
                throw new ArgumentNullException("linkInfo");
            }

            this.linkInfo = linkInfo;
        }

        #region ListViewColumnAdapter Members

        public override ListViewColumnType ColumnType
        {
            get { return ListViewColumnType.Unknown; }
        }

        public override void AddRequiredFetchInfo(
            ListViewItemFetchInfoBuilder fetchInfoBuilder, AddRequiredFetchInfoPurpose purpose)
        {
            #region Parameters validation

            if (fetchInfoBuilder == null)
            {
                throw new ArgumentNullException("fetchInfoBuilder");
            }

            #endregion Parameters validation

            // Unnamed properties are skipped, so nothing is fetched for them and GetPropertyValue
            // later returns null.
            if (!string.IsNullOrEmpty(this.linkInfo.LinkPropertyName))
            {
                fetchInfoBuilder.AddDataField(this.linkInfo.LinkPropertyName);
            }

            if (!string.IsNullOrEmpty(this.linkInfo.DisplayNamePropertyName))
            {
                fetchInfoBuilder.AddDataField(this.linkInfo.DisplayNamePropertyName);
            }

            if (!string.IsNullOrEmpty(this.linkInfo.WarningPropertyName))
            {
                fetchInfoBuilder.AddDataField(this.linkInfo.WarningPropertyName);
            }

            if (!string.IsNullOrEmpty(this.linkInfo.EmptyMessagePropertyName))
            {
                fetchInfoBuilder.AddDataField(this.linkInfo.EmptyMessagePropertyName);
            }
        }

        protected override object[] GetClientValuesCore(ListItem item, IListItemValues itemValues)
        {
            if (itemValues == null)
            {
                // A null itemValues gives null here, where other adapters throw.
                return null;
            }

            string link = GetPropertyValue(itemValues, this.linkInfo.LinkPropertyName);
            string displayName = GetPropertyValue(itemValues, this.linkInfo.DisplayNamePropertyName);
            string warning = GetPropertyValue(itemValues, this.linkInfo.WarningPropertyName);
            string emptyMessage = GetPropertyValue(itemValues, this.linkInfo.EmptyMessagePropertyName);

            // Always exactly one value per item, even when every property is null.
            return new object[] { new LinkColumnClientValue(link, displayName, warning, emptyMessage) };
        }

        public override IListViewColumnGroupProvider CreateGroupProvider(string mode)
        {
            return null;
        }

        public override bool DoValuesMatchFilter(ListItem item, IListItemValues itemValues, string filterTerm)
        {
            return false;
        }

        public override object GetValueForSort(ListItem item, IListItemValues itemValues)
        {
            if (itemValues == null)
            {
                return null;
            }

            // For example, with no display name but an empty message of "None", the sort key is
            // "None"; with neither, it is null.
            string displayName = GetPropertyValue(itemValues, this.linkInfo.DisplayNamePropertyName);
            if (!string.IsNullOrEmpty(displayName))
            {
                return displayName;
            }

            if (!string.IsNullOrEmpty(this.linkInfo.EmptyMessagePropertyName))
            {
                string emptyMessage = GetPropertyValue(itemValues, this.linkInfo.EmptyMessagePropertyName);
                if (!string.IsNullOrEmpty(emptyMessage))
                {
                    return emptyMessage;
                }
            }

            return null;
        }

        public override int CompareValues<T>(T x, T y)
        {
            // A culture-aware comparison of the string sort keys.
            return StringComparer.CurrentCulture.Compare(x, y);
        }

        #endregion ListViewColumnAdapter Members

        /// <summary>
        /// Returns null for an unnamed property or a missing value.
        /// </summary>
        private static string GetPropertyValue(IListItemValues itemValues, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            object rawPropertyValue = itemValues.GetColumnValue(propertyName);
            // Non-string values are treated as missing and give null.
            return rawPropertyValue == null ? null : rawPropertyValue as string;
        }
    }
}
