/*
 * Adapter for binary directory attributes. Values go to the client as blob previews made by
 * IBinaryUtils, keyed by the object's GUID when the item is a directory object. Filtering and
 * sorting use the MIME type detected from the bytes rather than the bytes themselves. Empty or
 * non-byte values produce no preview and are dropped from the client list.
 */
using System;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Utils.Mime;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
    [ServiceRegistration]
    public class ListViewBinaryColumnAdapter : ListViewDirectoryPropertyColumnAdapter
    {
        /// <summary>
        /// Creates the blob previews sent to the client.
        /// </summary>
        private readonly IBinaryUtils binaryUtils;

        public ListViewBinaryColumnAdapter(string columnName, IBinaryUtils binaryUtils, ListViewColumnAdapterContext context)
            : base(columnName, SyntaxType.Binary, context)
        {
            if (binaryUtils == null)
                throw new ArgumentNullException(nameof(binaryUtils));
            this.binaryUtils = binaryUtils;
        }

        public override ListViewColumnType ColumnType => ListViewColumnType.Binary;

        public override void AddRequiredFetchInfo(ListViewItemFetchInfoBuilder fetchInfoBuilder, AddRequiredFetchInfoPurpose purpose)
        {
            if (fetchInfoBuilder == null)
                throw new ArgumentNullException(nameof(fetchInfoBuilder));

            // Items are requested for every purpose, while the column value is added for every
            // purpose except prefetching visible columns.
            fetchInfoBuilder.SetFetchItems();

            // No need to request value when just prefetching - it should be retrieved by SetFetchItems()
            if (purpose != AddRequiredFetchInfoPurpose.PrefetchVisibleColumns)
                fetchInfoBuilder.AddDataField(ColumnName);
        }

        protected override object[] GetClientValuesCore(ListItem item, IListItemValues itemValues)
        {
            ExceptionHelper.ThrowIfNull(item, nameof(item));
            ExceptionHelper.ThrowIfNull(itemValues, nameof(itemValues));

            var values = itemValues.GetColumnValues(ColumnName);
            if (values.IsNullOrEmpty())
                return null;

            DirectoryObjectDto directoryObject = null;
            if (item.EntityType == ListItemEntityType.DirectoryObject)
            {
                directoryObject = item.Entity as DirectoryObjectDto;
            }

            // Conversion drops values that yield no preview, so a column holding only empty arrays
            // reaches the client with no values.
            return ConvertToClientValues(values, v => CreateClientValue(v, directoryObject));
        }

        /// <summary>
        /// BinaryBlob replaces the base Binary mapping, matching the preview objects returned
        /// above.
        /// </summary>
        protected override DirectoryValueType GetClientValuesType()
        {
            return DirectoryValueType.BinaryBlob;
        }

        /// <summary>
        /// Goes through GetAllClientValues, so values beyond the partial result limit may be reread
        /// from the directory before previews are built.
        /// </summary>
        public override object[] GetAllClientDataFieldValues(ListItem item, IListItemValues itemValues)
        {
            ExceptionHelper.ThrowIfNull(item, nameof(item));
            ExceptionHelper.ThrowIfNull(itemValues, nameof(itemValues));

            DirectoryObjectDto directoryObject = null;
            if (item.EntityType == ListItemEntityType.DirectoryObject)
            {
                directoryObject = item.Entity as DirectoryObjectDto;
            }

            object[] values = itemValues.GetColumnValues(ColumnName);
            Func<object, object> convert = value => CreateClientValue(value, directoryObject);

            return GetAllClientValues(item, values, convert);
        }

        public override bool DoValuesMatchFilter(ListItem item, IListItemValues itemValues, string filterTerm)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));
            if (itemValues == null)
                throw new ArgumentNullException(nameof(itemValues));

            var values = itemValues.GetColumnValues(ColumnName);
            if (values.IsNullOrEmpty())
                return false;

            // An item matches if any value's MIME type string contains the term; values that are
            // not byte arrays are skipped.
            foreach (var value in values)
            {
                string mime = GetValueMimeType(value);
                if (mime != null && ListViewColumnAdapter.DoesValueMatchFilter(mime, filterTerm))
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

            // Only the first value counts, and items sort by its MIME type string rather than by
            // content; non-byte values sort as null.
            return GetValueMimeType(value);
        }

        private static string GetValueMimeType(object value)
        {
            byte[] binaryData = value as byte[];
            if (binaryData == null)
                return null;

            // The MIME type is detected from the bytes themselves, not from the column or the
            // object.
            var mimeType = MimeParser.Detect(binaryData);
            return MimeTypes.ConvertToString(mimeType);
        }

        private BinaryBlobPreviewDto CreateClientValue(object value, DirectoryObjectDto directoryObject)
        {
            byte[] bytes = value as byte[];
            if (bytes == null)
                return null;

            if (bytes.Length == 0)
                return null;

            // Without a directory object, the preview is created with a null key.
            DirectoryObjectKey objectKey = null;
            if (directoryObject != null)
            {
                objectKey = new GuidDirectoryObjectKey(directoryObject.Guid);
            }

            var blobPreview = binaryUtils.CreateBlobPreview(bytes, objectKey, ColumnName);
            return blobPreview;
        }
    }
}
