using System;
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Mime;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	/// <summary>
	/// Converts binary property values from LDAP representation to view representation.
	/// </summary>
	[ServiceRegistration(typeof(IBinaryPropertyViewValueConverter))]
	public class BinaryPropertyViewValueConverter : IBinaryPropertyViewValueConverter
	{
		/// <summary>
		/// Held as an array because string.Split takes a string array; index 0 is the same
		/// separator used when adding the prefix.
		/// </summary>
		private static readonly string[] mimeTypeBinarySeparator = { ";;" };

		private IBlobStorage blobStorage;

		private IMimeParser mimeParser;

		private IImageResizer imageResizer;

		private const string routeCreateBlobUrl = "api/directoryObjects/properties/exportToBlob?key={0}&property={1}&index={2}";

		/// <summary>
		/// Preview box size in pixels; images already within 64 by 64 are returned unchanged by the
		/// resizer.
		/// </summary>
		private const int CLIENT_PREVIEW_IMAGE_WIDTH = 64;

		private const int CLIENT_PREVIEW_IMAGE_HEIGHT = 64;

		/// <summary>
		/// Initializes a new instance of the <see cref="BinaryPropertyViewValueConverter"/> class.
		/// </summary>
		/// <param name="imageResizer">Service to resize images in the property value.</param>
		/// <param name="mimeParser">Service that is used to detect raw value MIME-type.</param>
		/// <param name="blobStorage">Service that is used to store raw data on the server.</param>
		public BinaryPropertyViewValueConverter(IImageResizer imageResizer, IMimeParser mimeParser, IBlobStorage blobStorage)
		{
			if (mimeParser == null)
			{
				throw new ArgumentNullException(nameof(mimeParser));
			}

			if (imageResizer == null)
			{
				throw new ArgumentNullException(nameof(imageResizer));
			}

			if (blobStorage == null)
			{
				throw new ArgumentNullException(nameof(blobStorage));
			}

			this.mimeParser = mimeParser;
			this.imageResizer = imageResizer;
			this.blobStorage = blobStorage;
		}

		/// <summary>
		/// Converts given multiple values from LDAP representation to view representation.
		/// </summary>
		/// <param name="values">Values to convert in LDAP representation.</param>
		/// <param name="key">Unique identifier of the object that value's, which is converted, owned to.</param>
		/// <param name="propertyName">Name of the property, which holds converted value.</param>
		/// <returns>Returns an array of converted values, which are in view representation.</returns>
		public BinaryClientValue[] ConvertToViewValues(byte[][] values, DirectoryObjectKey key, string propertyName)
		{
			// Null yields an empty array, while a null element inside the array yields a null
			// entry at the same index.
			if (values == null)
			{
				return Array.Empty<BinaryClientValue>();
			}

			// Output keeps input order, so each index matches the index placed in that value's
			// download URL.
			List<BinaryClientValue> valuesList = new List<BinaryClientValue>(values.Length);

			for (int i = 0; i < values.Length; ++i)
			{
				valuesList.Add(ConvertToViewValue(values[i], key, propertyName, i));
			}

			return valuesList.ToArray();
		}

		/// <summary>
		/// Converts given multiple values from view representation to LDAP representation.
		/// </summary>
		/// <param name="valueIds">Identifiers of the values in view representation.</param>
		public byte[][] ConvertFromViewValues(string[] valueIds)
		{
			if (valueIds == null)
			{
				throw new ArgumentNullException(nameof(valueIds));
			}

			List<byte[]> values = new List<byte[]>(valueIds.Length);

			foreach (string valueId in valueIds)
			{
				values.Add(ConvertFromViewValue(valueId));
			}

			return values.ToArray();
		}

		/// <summary>
		/// Converts given value from view representation to LDAP representation.
		/// </summary>
		/// <param name="valueId">Identifier of the value, which is converted, in view representation.</param>
		public byte[] ConvertFromViewValue(string valueId)
		{
			// Reads the whole blob into memory and then deletes it, so each value id can be
			// converted only once.
			var content = blobStorage.LoadBlob(valueId);

			byte[] snap = new byte[content.Length];

			// A single Read call is relied on to fill the buffer; the cast to int limits blobs to
			// int.MaxValue bytes.
			content.Read(snap, 0, (int)content.Length);

			blobStorage.RemoveBlob(valueId);

			return snap;
		}

		/// <summary>
		/// Converts given value from LDAP representation to view representation.
		/// </summary>
		/// <param name="value">Value which is converted in LDAP representation.</param>
		/// <param name="key">Unique identifier of the object that value's, which is converted, owned to.</param>
		/// <param name="propertyName">Name of the property, which holds converted value.</param>
		/// <param name="index">Index of the processed value.</param>
		/// <returns>Returns the converted value in view representation.</returns>
		public BinaryClientValue ConvertToViewValue(byte[] value, DirectoryObjectKey key, string propertyName, int index)
		{
			if (value == null)
			{
				return null;
			}

			var mimeType = mimeParser.Detect(value);

			// Image types get a preview; everything else gets only its size and, when a key is
			// known, a download link.
			if (mimeType != MimeTypeEnum.Unknown && RequiredPreviewData(mimeType))
			{
 				// Cursors are sent whole instead of as a resized preview.
 				if (RequiredFullData(mimeType))
				{
					return new BinaryClientValue(MimeTypes.ConvertToString(mimeType), value);
				}

				// The resizer returns null when the image cannot be decoded, and this constructor
				// throws on null or empty data.
				return new BinaryClientValue(MimeTypes.ConvertToString(mimeType), value.Length, BuildProviderURL(key, propertyName, index), imageResizer.Resize(value, CLIENT_PREVIEW_IMAGE_WIDTH, CLIENT_PREVIEW_IMAGE_HEIGHT));
			}

			var providerUrl = BuildProviderURL(key, propertyName, index);

			// An empty URL means the key was null, so no download link can be built.
			if (string.IsNullOrEmpty(providerUrl))
			{
				return new BinaryClientValue(MimeTypes.ConvertToString(mimeType), value.Length);
			}

			return new BinaryClientValue(MimeTypes.ConvertToString(mimeType), value.Length, providerUrl);
		}

		/// <summary>
		/// Gets binary client value with full data that encapsulates given raw value.
		/// </summary>
		/// <param name="value">The raw value.</param>
		public BinaryClientValue ConvertToFullViewValue(byte[] value)
		{
			// Unlike ConvertToViewValue, null is not handled here; the constructor throws on null
			// or empty data.
			return new BinaryClientValue(MimeTypes.ConvertToString(mimeParser.Detect(value)), value);
		}

		/// <summary>
		/// Adds the MIME-Type detected by the parser as a suffix to the HEX string value.
		/// </summary>
		/// <param name="value">The HEX string, which should be completed by the suffix.</param>
		/// <returns>The HEX string completed by the MIME-Type detected.</returns>
		public string AddMimeTypeToHexStringValue(string value)
		{
			try
			{
				var builder = new StringBuilder();
				// The result reads "mime;;hex". An ArgumentException from decoding leaves the
				// input unchanged.
				builder.Append(MimeTypes.ConvertToString(mimeParser.Detect(Transform.FromHexString(value))));
				builder.Append(mimeTypeBinarySeparator[0]);
				builder.Append(value);
				return builder.ToString();
			}
			catch (ArgumentException)
			{
				return value;
			}
		}

		/// <summary>
		/// Removes the MIME-Type added as the suffix for the HEX string
		/// </summary>
		/// <param name="value">The HEX string, completed by the Mime-Type.</param>
		/// <returns>HEX string clear from the MimeType sufix.</returns>
		public string RemoveMimeTypeToHexStringValue(string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(value));
			}

			// Splits only at the first separator, so later separators stay in the hex part. Input
			// without one is returned as is.
			string[] split = value.Split(mimeTypeBinarySeparator, 2, StringSplitOptions.None);
			if (split.Length < 2)
			{
				return value;
			}

			return split[1];
		}

		private static string BuildProviderURL(DirectoryObjectKey key, string propertyName, int index)
		{
			var sb = new StringBuilder();

			if (key != null)
			{
				// Invariant culture keeps the index formatted as plain digits. The key and
				// property are inserted unescaped.
				sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, routeCreateBlobUrl, key.ToString(), propertyName, index);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Only cursors are sent whole; this must stay a subset of the types in RequiredPreviewData
		/// to be reached.
		/// </summary>
		private static bool RequiredFullData(MimeTypeEnum mimeType)
		{
			switch (mimeType) 
			{
				case MimeTypeEnum.WindowsCursor:
					return true;
				default:
					return false;
			}
		}

		private static bool RequiredPreviewData(MimeTypeEnum mimeType)
		{
			switch (mimeType)
			{
				case MimeTypeEnum.WindowsBitmap:
				case MimeTypeEnum.WindowsIcon:
				case MimeTypeEnum.CompuserveGif:
				case MimeTypeEnum.PortableNetworkGraphic:
				case MimeTypeEnum.TagImageFile:
				case MimeTypeEnum.WindowsCursor:
					return true;
				default:
					return false;
			}
		}
	}
}
