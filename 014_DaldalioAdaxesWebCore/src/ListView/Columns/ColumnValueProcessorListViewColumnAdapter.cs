/*
 * Base adapter for list-view columns whose values are read, formatted, grouped and compared
 * through ColumnValueProcessor, using a ColumnInfo that each subclass builds once on demand. Every
 * operation starts from ExtractValues. It reads the column's values and, when the column treats an
 * empty value as meaningful, substitutes one synthetic empty value chosen by the item's object
 * type. That object type comes from the last objectClass value, which is why AddRequiredFetchInfo
 * also requests objectClass in that case. Filtering and the fallback string comparison both go
 * through FormatValue, so they work on the same display text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
    public abstract class ColumnValueProcessorListViewColumnAdapter : ListViewColumnAdapter
    {
        private ColumnInfo columnInfo;

        protected ColumnValueProcessorListViewColumnAdapter(string columnName, ListViewColumnAdapterContext context)
            : base(columnName, context) { }

        /// <summary>
        /// Built by CreateColumnInfo on first access and cached in columnInfo; if the subclass
        /// returns null, it is requested again on every access.
        /// </summary>
        protected ColumnInfo ColumnInfo => columnInfo ?? (columnInfo = CreateColumnInfo());

        protected abstract Daldalio.Adaxes.Utils.ColumnValues.ColumnInfo CreateColumnInfo();

        /// <summary>
        /// Asks for the column itself, plus objectClass when an empty value is significant, because
        /// ExtractValues and the group provider read objectClass to pick the empty value. Only the
        /// FetchAllValues purpose also requests the items themselves.
        /// </summary>
        public override void AddRequiredFetchInfo(ListViewItemFetchInfoBuilder fetchInfoBuilder, AddRequiredFetchInfoPurpose purpose)
        {
            if (fetchInfoBuilder == null)
                throw new ArgumentNullException(nameof(fetchInfoBuilder));

            fetchInfoBuilder.AddDataField(ColumnName);
            if (ColumnValueProcessor.IsEmptyValueSignificant(ColumnInfo))
                fetchInfoBuilder.AddDataField("objectClass");
            
            if (purpose == AddRequiredFetchInfoPurpose.FetchAllValues)
                fetchInfoBuilder.SetFetchItems();
        }

        protected override object[] GetClientValuesCore(ListItem item, IListItemValues itemValues)
        {
            var values = ExtractValues(itemValues);
            // ColumnInfo.Syntax is passed so the DTO conversion uses the column's own syntax
            // rather than one derived from ColumnType.
            return ConvertClientValuesToDto(values, ColumnInfo.Syntax);
        }

        public override object[] GetAllClientDataFieldValues(ListItem item, IListItemValues itemValues)
        {
            ExceptionHelper.ThrowIfNull(item, nameof(item));
            ExceptionHelper.ThrowIfNull(itemValues, nameof(itemValues));
            var values = ExtractValues(itemValues);
            // FormatValue is the converter, so the full list returned here holds display strings,
            // not raw directory values.
            return GetAllClientValues(item, values, FormatValue);
        }

        public override IListViewColumnGroupProvider CreateGroupProvider(string mode)
        {
            return new ColumnValueProcessorListViewColumnGroupProvider(this);
        }

        private class ColumnValueProcessorListViewColumnGroupProvider : ListViewColumnGroupProvider
        {
            private readonly ColumnValueProcessorListViewColumnAdapter columnAdapter;

            public ColumnValueProcessorListViewColumnGroupProvider(ColumnValueProcessorListViewColumnAdapter columnAdapter)
            {
                this.columnAdapter = columnAdapter;
            }

            public override ListViewGroup GetGroup(ListItem item, IListItemValues itemValues)
            {
                if (itemValues == null)
                    throw new ArgumentNullException(nameof(itemValues));

                var values = columnAdapter.ExtractValues(itemValues);
                string objectType = GetObjectType(itemValues);
                // Uses the same extracted values as display does, so an item with no value still
                // falls into the group of its synthetic empty value.
                var groupValue = ColumnValueProcessor.GetValuesGroup(columnAdapter.ColumnInfo, values,
                    objectType, columnAdapter.Context.AdaxesService.ServiceContext);

                return ToListViewGroup(groupValue);
            }
        }

        public override bool DoValuesMatchFilter(ListItem item, IListItemValues itemValues, string filterTerm)
        {
            if (itemValues == null)
                throw new ArgumentNullException(nameof(itemValues));
            ExceptionHelper.ThrowIfNullOrEmpty(filterTerm, nameof(filterTerm));

            var values = ExtractValues(itemValues);
            // With no value and no synthetic empty value, the item never matches; otherwise one
            // formatted value containing the term is enough.
            if (values.IsNullOrEmpty())
                return false;

            foreach (var value in values)
            {
                string formattedValue = FormatValue(value);
                if (ListViewColumnAdapter.DoesValueMatchFilter(formattedValue, filterTerm))
                    return true;
            }

            return false;
        }

        public override object GetValueForSort(ListItem item, IListItemValues itemValues)
        {
            if (itemValues == null)
                throw new ArgumentNullException(nameof(itemValues));

            object value = itemValues.GetColumnValue(ColumnName);
            if (value == null)
                return null;

            // Convert IADsLargeInteger to a more easily comparable type for sorting
            if (ColumnType == ListViewColumnType.Timestamp)
            {
                var largeIntValue = value as IADsLargeInteger;
                // A Timestamp value that is neither a large integer nor a long is returned
                // unchanged.
                if (largeIntValue == null && value.GetType() != typeof(long))
                    return value;

                long longValue = largeIntValue != null ? AdsLargeInteger.ToInt64(largeIntValue)
                    : ((long)value);
                // COM large integers and plain longs both end up as the same TimestampValue type,
                // so values from either source compare alike.
                return new TimestampValue(longValue);
            }
            else if (ColumnType == ListViewColumnType.Int64)
            {
                if (value is IADsLargeInteger largeIntValue)
                    return AdsLargeInteger.ToInt64(largeIntValue);
            }

            return value;
        }

        /// <summary>
        /// Checks run in order. Value types implementing IComparable&lt;T&gt; use the default
        /// comparer. Then nulls sort before non-nulls: x null and y not gives -1, and both null
        /// gives 0. Then a virtual column's own comparer is used. Then String columns use
        /// culture-aware string comparison. Otherwise the display texts of both values are
        /// compared.
        /// </summary>
        public sealed override int CompareValues<T>(T x, T y)
        {
            if (typeof(T).IsValueType && x is IComparable<T>)
                return Comparer<T>.Default.Compare(x, y);

            if (x == null || y == null)
            {
                return x == null && y == null ? 0 : (x != null ? 1 : -1);
            }

            if (ColumnInfo.VirtualColumn?.ValueComparer != null)
                return ColumnInfo.VirtualColumn.ValueComparer.Compare(x, y);

            if (ColumnType == ListViewColumnType.String)
                return StringComparer.CurrentCulture.Compare(x, y);

            string displayX = ColumnValueProcessor.GetValueDisplayText(ColumnInfo, x, Context.AdaxesService.ServiceContext);
            string displayY = ColumnValueProcessor.GetValueDisplayText(ColumnInfo, y, Context.AdaxesService.ServiceContext);
            return StringComparer.CurrentCulture.Compare(displayX, displayY);
        }

        protected object[] ExtractValues(IListItemValues itemValues)
        {
            var values = itemValues.GetColumnValues(ColumnName);
            // For example, an item with no objectClass gets the empty value looked up for object
            // type "top".
            if (values.IsNullOrEmpty() && ColumnValueProcessor.IsEmptyValueSignificant(ColumnInfo))
            {
                string objectType = GetObjectType(itemValues);
                values = new object[]
                {
                    ColumnValueProcessor.GetEmptyValue(ColumnInfo, objectType ?? "top")
                };
            }

            return values;
        }

        private static string GetObjectType(IListItemValues itemValues)
        {
            var objectClasses = itemValues.GetColumnValues("objectClass");
            string objectType = null;
            if (objectClasses != null && objectClasses.Length > 0)
            {
                // The last objectClass value is used as the object type; a non-string last value
                // gives null.
                objectType = objectClasses[objectClasses.Length - 1] as string;
            }

            return objectType;
        }

        protected string FormatValue(object value)
        {
            return ColumnValueProcessor.GetValueDisplayText(ColumnInfo, value, Context.AdaxesService.ServiceContext);
        }
    }
}
