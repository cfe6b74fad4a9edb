/*
 * Common base for list-view column adapters. It keeps the column name and shared context, turns
 * fetched directory values into client DTOs, and maps directory syntaxes to column types and
 * column types to client value types. Subclasses supply fetch requirements, grouping, filtering
 * and sorting, and may override how raw values become client values. GetClientValues wraps
 * GetClientValuesCore into a ListViewColumnValuesDto whose type comes from GetClientValuesType.
 * GetAllClientDataFieldValues returns every value, and subclasses using GetAllClientValues can
 * reread large multi-valued attributes.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Dto;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
    public abstract class ListViewColumnAdapter : IListViewColumnAdapter
    {
        /// <summary>
        /// Value count above which GetAllClientValues treats a fetched list as possibly incomplete
        /// and rereads the object.
        /// </summary>
        internal const int PartialResultLimit = 1000;

        private readonly string columnName;
        private readonly ListViewColumnAdapterContext context;

        protected ListViewColumnAdapter(string columnName, ListViewColumnAdapterContext context)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(columnName, nameof(columnName));
            ExceptionHelper.ThrowIfNull(context, nameof(context));

            this.columnName = columnName;
            this.context = context;
        }

        public string ColumnName => columnName;

        public abstract ListViewColumnType ColumnType { get; }

        public abstract void AddRequiredFetchInfo(ListViewItemFetchInfoBuilder fetchInfoBuilder,
            AddRequiredFetchInfoPurpose purpose);

        public ListViewColumnValuesDto GetClientValues(ListItem item, IListItemValues itemValues)
        {
            // A null result from the core method becomes an empty array, so the DTO never carries
            // null Values.
            object[] values = GetClientValuesCore(item, itemValues) ?? Array.Empty<object>();
            return new ListViewColumnValuesDto
            {
                Name = ColumnName,
                Type = GetClientValuesType(),
                Values = values
            };
        }

        /// <summary>
        /// Default mapping from ColumnType to client value type: Url shares String, and any type
        /// not listed, including Unknown, gives Unknown.
        /// </summary>
        protected virtual DirectoryValueType GetClientValuesType()
        {
            switch (ColumnType)
            {
                case ListViewColumnType.Int32:
                    return DirectoryValueType.Integer;

                case ListViewColumnType.Int64:
                    return DirectoryValueType.LargeInteger;

                case ListViewColumnType.DateTime:
                    return DirectoryValueType.DateTime;

                case ListViewColumnType.Timestamp:
                    return DirectoryValueType.Timestamp;

                case ListViewColumnType.Boolean:
                    return DirectoryValueType.Boolean;

                case ListViewColumnType.String:
                case ListViewColumnType.Url:
                    return DirectoryValueType.String;

                case ListViewColumnType.Sid:
                    return DirectoryValueType.Sid;

                case ListViewColumnType.Binary:
                    return DirectoryValueType.Binary;

                case ListViewColumnType.DirectoryObject:
                    return DirectoryValueType.DN;

                case ListViewColumnType.Guid:
                    return DirectoryValueType.Guid;

                default:
                    return DirectoryValueType.Unknown;
            }
        }

        protected virtual object[] GetClientValuesCore(ListItem item, IListItemValues itemValues)
        {
            ExceptionHelper.ThrowIfNull(itemValues, nameof(itemValues));

            object[] values = itemValues.GetColumnValues(ColumnName);
            return ConvertClientValuesToDto(values);
        }

        /// <summary>
        /// When no syntax is passed, it is derived from the client value type; for example an Int64
        /// column maps to LargeInteger and then to the converter's syntax for that. Null input
        /// gives an empty array, while null elements are passed to ToDtoValue as they are.
        /// </summary>
        protected object[] ConvertClientValuesToDto(object[] values, SyntaxType syntax = SyntaxType.Unknown)
        {
            if (values == null)
                return Array.Empty<object>();

            if (syntax == SyntaxType.Unknown)
            {
                var clientValueType = GetClientValuesType();
                syntax = DirectoryPropertyValueConverter.GetSyntaxForValueType(clientValueType);
            }

            return Array.ConvertAll(values, v => DirectoryPropertyValueConverter.ToDtoValue(v, syntax));
        }

        public abstract IListViewColumnGroupProvider CreateGroupProvider(string mode);

        public abstract bool DoValuesMatchFilter(ListItem item, IListItemValues itemValues, string filterTerm);
        
        public abstract object GetValueForSort(ListItem item, IListItemValues itemValues);

        public abstract int CompareValues<T>(T x, T y);

        /// <summary>
        /// The default has no reread step and returns the same values the core conversion produces.
        /// </summary>
        public virtual object[] GetAllClientDataFieldValues(ListItem item, IListItemValues itemValues)
        {
            return GetClientValuesCore(item, itemValues) ?? Array.Empty<object>();
        }

        // Protected members

        protected ListViewColumnAdapterContext Context => context;

        /// <summary>
        /// Culture-aware, case-insensitive substring test; for example "Smith" matches the term
        /// "MI". A null or empty value never matches, while an empty term throws.
        /// </summary>
        protected static bool DoesValueMatchFilter(string value, string filterTerm)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(filterTerm, nameof(filterTerm));

            if (string.IsNullOrEmpty(value))
                return false;

            return value.Contains(filterTerm, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Maps a directory syntax to the column type that adapters report.
        /// </summary>
        protected static ListViewColumnType ToColumnType(SyntaxType syntaxType)
        {
            switch (syntaxType)
            {
                // These exact syntaxes are mapped before the base-syntax switch. Otherwise Timestamp
                // and AccountExpires would resolve through their base syntax Int64 instead of Timestamp.
                case SyntaxType.Guid:
                    return ListViewColumnType.Guid;

                case SyntaxType.String:
                    return ListViewColumnType.String;

                case SyntaxType.Timestamp:
                case SyntaxType.AccountExpires:
                    return ListViewColumnType.Timestamp;
            }

            // The remaining syntaxes are classified by their base syntax, so any syntax whose base
            // is not listed maps to Unknown.
            switch (syntaxType.GetBaseSyntax())
            {
                case SyntaxType.DN:
                    return ListViewColumnType.DirectoryObject;

                case SyntaxType.String:
                case SyntaxType.PrintableString:
                case SyntaxType.NumericString:
                    return ListViewColumnType.String;

                case SyntaxType.Boolean:
                    return ListViewColumnType.Boolean;

                case SyntaxType.Int32:
                    return ListViewColumnType.Int32;

                case SyntaxType.Binary:
                    return ListViewColumnType.Binary;

                case SyntaxType.DateTime:
                    return ListViewColumnType.DateTime;

                case SyntaxType.Int64:
                    return ListViewColumnType.Int64;

                default:
                    return ListViewColumnType.Unknown;
            }
        }

        /// <summary>
        /// Converts each value and drops null results, keeping order. For example, three values
        /// whose second converts to null give a two-element array, and null, empty or all-null
        /// input gives an empty array.
        /// </summary>
        protected static object[] ConvertToClientValues(object[] values, Func<object, object> converter)
        {
            if (values == null || values.Length == 0)
                return Array.Empty<object>();

            object[] clientValues = new object[values.Length];
            int nullCount = 0;
            for (int i = 0; i < values.Length; i++)
            {
                clientValues[i] = converter(values[i]);
                if (clientValues[i] == null)
                    nullCount++;
            }

            if (nullCount == 0)
                return clientValues;

            // all nulls, no values
            if (values.Length == nullCount)
                return Array.Empty<object>();

            // remove nulls
            var result = new object[values.Length - nullCount];
            int pos = 0;
            foreach (object v in clientValues)
            {
                if (v != null)
                    result[pos++] = v;
            }

            return result;
        }

        protected object[] GetAllClientValues(ListItem item, object[] fetchedValues, Func<object, object> converter)
        {
            ExceptionHelper.ThrowIfNull(item, nameof(item));

            // Null or empty fetched values give an empty array without any reread.
            if (fetchedValues.IsNullOrEmpty())
                return Array.Empty<object>();

            // If the number of fetched values is less than or equal the limit
            // it means that the value is not truncated in searcher object 
            // and does not need to be refreshed with GetObjectFast()
            if (fetchedValues.Length <= PartialResultLimit)
                return ConvertClientValues(fetchedValues, converter);

            // These checks fall back to the fetched values when a reread cannot apply:
            // non-directory items, names the schema does not know, or entities that are not
            // DirectoryObjectDto.
            if (item.EntityType != ListItemEntityType.DirectoryObject)
                return ConvertClientValues(fetchedValues, converter);

            if (!Context.Schema.HasAttribute(ColumnName))
                return ConvertClientValues(fetchedValues, converter);

            var directoryObject = item.Entity as DirectoryObjectDto;
            if (directoryObject == null)
                return ConvertClientValues(fetchedValues, converter);

            try
            {
                // Rereads the object by DN to get this attribute's complete value list.
                var getterObject = Context.DirectoryObjectProvider.GetObjectFast(
                    new DNDirectoryObjectKey(directoryObject.DN));

                var freshValues = getterObject.GetAllPropertyValues<object>(ColumnName);
                // Fresh values are used only when there are at least as many as were fetched; a
                // missing or shorter result keeps the fetched ones.
                if (freshValues == null || fetchedValues.Length > freshValues.Length)
                    return ConvertClientValues(fetchedValues, converter);

                return ConvertClientValues(freshValues, converter);
            }
            catch (Exception)
            {
                // Any failure of the reread is swallowed and the fetched values are used instead.
                return ConvertClientValues(fetchedValues, converter);
            }
        }

        /// <summary>
        /// With no converter the fetched array itself is returned. Otherwise null conversions are
        /// dropped and a new array is built, even when nothing was removed.
        /// </summary>
        private static object[] ConvertClientValues(object[] fetchedValues, Func<object, object> converter)
        {
            if (converter == null)
                return fetchedValues;

            var clientValues = new List<object>(fetchedValues.Length);
            foreach (object v in fetchedValues)
            {
                var clientValue = converter(v);
                if (clientValue != null)
                    clientValues.Add(clientValue);
            }
            return clientValues.ToArray();
        }
    }
}
