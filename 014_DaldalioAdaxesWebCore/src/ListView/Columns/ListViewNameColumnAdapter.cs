/*
 * Column adapter for the fixed "name" column, whose text comes from the list item's entity rather
 * than from fetched values. GetValue picks the text by entity type: the display name for directory
 * objects and approval requests, the description for log records, and the value of a custom
 * entity. Filtering and sorting use that text. Grouping either uses the shared column value
 * processing for a string column or, in firstLetter mode, groups by the upper-cased first
 * character.
 */
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
    /// <exclude/>
    [ServiceRegistration]
    public class ListViewNameColumnAdapter : ListViewColumnAdapter
    {
        /// <summary>
        /// A fixed string-typed description of this column, used by the default group provider.
        /// </summary>
        private static readonly ColumnInfo ColumnInfo = new ColumnInfo("name", SyntaxType.String);
        private const string FirstLetterGroupByMode = "firstLetter";

        public ListViewNameColumnAdapter(ListViewColumnAdapterContext context)
            : base("name", context)
        {
        }

        #region ListViewColumnAdapter Members

        public override ListViewColumnType ColumnType
        {
            get { return ListViewColumnType.String; }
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

            // No data field is added, because the name is read from the entity and not from item
            // values.
            fetchInfoBuilder.SetFetchItems();
        }

        public override IListViewColumnGroupProvider CreateGroupProvider(string mode)
        {
            // The mode is matched case-insensitively. Any other mode, including null, gets the
            // default grouping.
            if (StringComparer.OrdinalIgnoreCase.Equals(FirstLetterGroupByMode, mode))
            {
                return new FirstLetterListViewColumnGroupProvider(this);
            }
            else
            {
                return new DefaultListViewColumnGroupProvider(this.Context.AdaxesService.ServiceContext);
            }
        }

        public override bool DoValuesMatchFilter(ListItem item, IListItemValues itemValues, string filterTerm)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Unlike the other adapters here, an empty filter term throws.
            ExceptionHelper.ThrowIfNullOrEmpty(filterTerm, "filterTerm");

            return DoesValueMatchFilter(GetValue(item), filterTerm);
        }

        public override object GetValueForSort(ListItem item, IListItemValues itemValues)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            return GetValue(item);
        }

        public override int CompareValues<T>(T x, T y)
        {
            return StringComparer.CurrentCulture.Compare(x, y);
        }

        #endregion ListViewColumnAdapter Members

        /// <summary>
        /// Each cast follows the entity type; other entity types give null.
        /// </summary>
        private static string GetValue(ListItem item)
        {
            switch (item.EntityType)
            {
            case ListItemEntityType.DirectoryObject:
            case ListItemEntityType.ApprovalRequest:
                // Directory objects and approval requests both carry a DirectoryObjectDto entity.
                return ((Daldalio.Adaxes.Models.Directory.DirectoryObjectDto)item.Entity).DisplayName;

            case ListItemEntityType.LogRecord:
                return ((LogRecordListItemEntity)item.Entity).Description;

            case ListItemEntityType.Custom:
                return ((CustomListItemEntity)item.Entity).GetValue();

            default:
                return null;
            }
        }

        /// <exclude/>
        private class DefaultListViewColumnGroupProvider : ListViewColumnGroupProvider
        {
            private IAdmServiceContext ctx;

            public DefaultListViewColumnGroupProvider(IAdmServiceContext ctx)
            {
                this.ctx = ctx;
            }

            #region IListViewColumnGroupProvider Members

            public override ListViewGroup GetGroup(ListItem item, IListItemValues itemValues)
            {
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }

                string value = GetValue(item);
                // Grouping goes through the shared processor with the fixed string ColumnInfo, so
                // names group like any other string column.
                var group = ColumnValueProcessor.GetValueGroup(ColumnInfo, value, null, this.ctx);
                return ToListViewGroup(group);
            }

            #endregion IListViewColumnGroupProvider Members
        }

        /// <exclude/>
        private class FirstLetterListViewColumnGroupProvider : ListViewColumnGroupProvider
        {
            private readonly ListViewNameColumnAdapter columnAdapter;

            public FirstLetterListViewColumnGroupProvider(ListViewNameColumnAdapter columnAdapter)
            {
                this.columnAdapter = columnAdapter;
            }

            #region IListViewColumnGroupProvider Members

            public override ListViewGroup GetGroup(ListItem item, IListItemValues itemValues)
            {
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }

                string value = GetValue(item);
                // Null or empty names go to Unspecified with weight 1, rather than the weight 0 of
                // the letter groups.
                if (string.IsNullOrEmpty(value))
                {
                    return new ListViewGroup(this.columnAdapter.Context.ResourceProvider.GetString(
                        "Common.Unspecified"), 1);
                }
                else
                {
                    // For example, "alice" and "Adam" both land in group "A" under the current
                    // culture's upper-casing.
                    return new ListViewGroup(
                        value.Substring(0, 1).ToUpper(CultureInfo.CurrentCulture),
                        0);
                }
            }

            #endregion IListViewColumnGroupProvider Members
        }
    }
}
