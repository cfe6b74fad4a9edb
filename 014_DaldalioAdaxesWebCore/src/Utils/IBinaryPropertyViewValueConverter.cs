/*
 * Maps raw binary directory property values to client view values and back through string value
 * ids, and adds or strips a MIME type on hex-string values.
 */
using System.Drawing.Imaging;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	public interface IBinaryPropertyViewValueConverter
	{
        BinaryClientValue[] ConvertToViewValues(byte[][] values, DirectoryObjectKey key, string propertyName);
        /// <summary>
        /// The single-value form also takes the value's index within the property, next to the
        /// object key and property name.
        /// </summary>
        BinaryClientValue ConvertToViewValue(byte[] value, DirectoryObjectKey key, string propertyName, int index);
        BinaryClientValue ConvertToFullViewValue(byte[] value);

        byte[][] ConvertFromViewValues(string[] valueIds);
        byte[] ConvertFromViewValue(string valueId);

        string AddMimeTypeToHexStringValue(string value);
        string RemoveMimeTypeToHexStringValue(string value);
	}
}
