using System;
using Microsoft.AspNetCore.Routing;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Mime;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Utils.Binary.Api;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary
{
	/// <summary>
	/// Provides various binary-related methods.
	/// </summary>
	[ServiceRegistration(typeof(IBinaryUtils))]
	public class BinaryUtils : IBinaryUtils
	{
		/// <summary>
		/// Bounds passed to Resize for image thumbnails in previews.
		/// </summary>
		private const int PreviewWidth = 64;
		private const int PreviewHeight = 64;

		private LinkGenerator linkGenerator;
		
		public BinaryUtils(LinkGenerator linkGenerator)
		{
			this.linkGenerator = linkGenerator;
		}
		
		/// <summary>
		/// Delegates to AdsiConvert.ResizeImage with the given bounds.
		/// </summary>
		public byte[] Resize(byte[] source, int width, int height)
		{
			return AdsiConvert.ResizeImage(source, width, height);
		}

		/// <inheritdoc />
		public BinaryBlobPreviewDto CreateBlobPreview(
			byte[] value, DirectoryObjectKey key, string propertyName)
		{
			ExceptionHelper.ThrowIfNull(value, nameof(value));
			ExceptionHelper.ThrowIfNull(key, nameof(key));
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));
			
			// The preview id points at this exact value through its hash, so
			// BinaryDataSourceDirectoryObjectValue can find it again among the property's values.
			var dataProviderId = BinaryDataSourceDirectoryObjectValue
				.CreateProviderId(key, propertyName, CalculateValueHash(value));
			
			var type = MimeParser.Detect(value);
			var preview = new BinaryBlobPreviewDto
			{
				Id = dataProviderId.ToString(),
				Size = value.Length,
				Type = MimeTypes.ConvertToString(type),
			};

			// Generic Office content keeps its raw data and returns early, so it gets no export
			// link.
			if (type == MimeTypeEnum.GenericOffice)
			{
				preview.Data = value;
				return preview;
			}
			
			// The export URL is built from the ExportBlobValueRequest route values carrying the
			// provider id.
			preview.DataUrl = linkGenerator.GetRelativePathByName(
				"BlobsController.ExportBlob",
				new ExportBlobValueRequest
				{
					Id = dataProviderId,
				});
			
			// Only these raster types get a resized thumbnail; other types leave Data unset and
			// rely on DataUrl.
			if (type == MimeTypeEnum.Bmp ||
				type == MimeTypeEnum.Gif ||
				type == MimeTypeEnum.Jpeg ||
				type == MimeTypeEnum.Png ||
				type == MimeTypeEnum.Tiff)
			{
				preview.Data = Resize(value, PreviewWidth, PreviewHeight);
			}
			
			return preview;
		}

		/// <summary>
		/// Wraps an already loaded blob DTO, copying its fields without resizing and pointing
		/// DataUrl at the export route for the given id.
		/// </summary>
		public BinaryBlobPreviewDto CreateBlobPreview(
			Models.Directory.BinaryBlobDto value, BinaryDataProviderId dataProviderId)
		{
			ArgumentNullException.ThrowIfNull(value, nameof(value));
			
			return new BinaryBlobPreviewDto
			{
				Id = dataProviderId.ToString(),
				Data = value.Data,
				Size = value.Size,
				Type = value.Type,
				DataUrl = linkGenerator.GetRelativePathByName(
					"BlobsController.ExportBlob",
					new ExportBlobValueRequest
					{
						Id = dataProviderId,
					}),
			};
		}

		/// <summary>
		/// Null hashes to 0 instead of throwing.
		/// </summary>
		public int CalculateValueHash(byte[] value) => 
			value == null ? 0 : Fnv32.GetHash(value);
	}
}
