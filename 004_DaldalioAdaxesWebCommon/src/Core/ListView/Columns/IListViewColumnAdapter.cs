/*
 * Describes one list-view column as an adapter: its name and ListViewColumnType, what it adds to a
 * ListViewItemFetchInfoBuilder, and how an item with its ListItemValues becomes a client field
 * value, a filter match, a sort key, or a ListViewGroup through the provider that
 * CreateGroupProvider builds for a given mode. CompareValues is generic over the compared type.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{
    /// <summary>
    /// Members after Unknown = 0 are numbered implicitly, so String is 6 and DirectoryObject is 13;
    /// inserting a member renumbers every member after it.
    /// </summary>
    public enum ListViewColumnType
    {
        Unknown = 0,
        Int32,
        Int64,
        DateTime,
        Timestamp,
        Boolean,
        String,
        Url,
        DnWithBinary,
        DnWithString,
        SecurityDescriptor,
        Sid,
        Binary,
        DirectoryObject
    }


    public interface IListViewColumnAdapter
    {
        string ColumnName { get; }
        ListViewColumnType ColumnType { get; }

        void AddRequiredFetchInfo(ListViewItemFetchInfoBuilder fetchInfoBuilder);

        object GetClientDataFieldValue(
            ListItem item, ListItemValues itemValues);

        IListViewColumnGroupProvider CreateGroupProvider(string mode);

        /// <summary>
        /// Проверить значения конкретного элемента списка на соответствие строке фильтра.
        /// </summary>
        bool DoValuesMatchFilter(
            ListItem item, ListItemValues itemValues, string filterTerm);

        object GetValueForSort(
            ListItem item, ListItemValues itemValues);

        int CompareValues<T>(T x, T y);
    }

    public interface IListViewColumnGroupProvider
    {
        ListViewGroup GetGroup(ListItem item, ListItemValues itemValues);
    }
}
