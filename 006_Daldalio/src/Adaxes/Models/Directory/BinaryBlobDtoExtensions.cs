using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Mime;

namespace Daldalio.Adaxes.Models.Directory
{
	/// <summary>
	/// The preview form of a binary value that the service hands to clients in place of the
	/// full bytes (edit sessions, operation display data).
	/// </summary>
	internal static class BinaryBlobDtoExtensions
	{
		/// <summary>
		/// Thumbnail size for image previews.
		/// </summary>
		private const int PreviewWidth = 64;
		private const int PreviewHeight = 64;

		/// <summary>
		/// Returns a copy with the same id, size and type. Of the bytes it keeps only what a client
		/// shows: a 64x64 thumbnail of a raster image; any other content is left out (the client
		/// fetches it by id).
		/// </summary>
		public static BinaryBlobDto ToPreview(this BinaryBlobDto value)
		{
			ExceptionHelper.ThrowIfNull(value, nameof(value));

			var preview = new BinaryBlobDto
			{
				Id = value.Id,
				Size = value.Size,
				Type = value.Type,
			};

			if (value.Data == null)
			{
				return preview;
			}

			// The type is detected from content, not taken from the stored MIME type.
			MimeTypeEnum type = MimeParser.Detect(value.Data);
			if (type == MimeTypeEnum.Bmp ||
				type == MimeTypeEnum.Gif ||
				type == MimeTypeEnum.Jpeg ||
				type == MimeTypeEnum.Png ||
				type == MimeTypeEnum.Tiff)
			{
				preview.Data = AdsiConvert.ResizeImage(value.Data, PreviewWidth, PreviewHeight);
			}

			return preview;
		}
	}
}
