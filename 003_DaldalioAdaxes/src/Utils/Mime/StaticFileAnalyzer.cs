/*
 * Identifies a file by comparing its bytes at a fixed offset with a table of known byte patterns.
 * The constructor builds one StaticFileType per pattern and registers them with the base class.
 * Detect returns the first registered type whose pattern matches, or null if none does. Patterns
 * hold nullable bytes, so a null position matches any byte.
 */
using System.Linq;

namespace Daldalio.Adaxes.Utils.Mime
{
	public class StaticFileAnalyzer : FileAnalyzer
	{
		public StaticFileAnalyzer()
		{

			// This is the same eight-byte sequence that McdfHeader requires as its signature. One
			// type stands for all three extensions, so this match alone does not tell them apart.
			var doc = new StaticFileType("doc,ppt,xls", MimeTypeEnum.GenericOffice, new byte?[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 });
			var rtf = new StaticFileType("rtf", MimeTypeEnum.Rtf, new byte?[] { 0x7B, 0x5C, 0x72, 0x74, 0x66, 0x31 });
			var pdf = new StaticFileType("pdf", MimeTypeEnum.Pdf, new byte?[] { 0x25, 0x50, 0x44, 0x46 });
			// Uses the same pattern as pdf, but it is checked 0x47 (71) bytes into the file, so a
			// file needs at least 75 bytes to match it.
			var pdfX = new StaticFileType("pdf", MimeTypeEnum.Pdf, new byte?[] { 0x25, 0x50, 0x44, 0x46 }, 0x47);
			// These types share an extension and differ only in their last pattern byte; each is a
			// separate registration carrying the same extension and MimeTypeEnum value.
			var jpeg_1 = new StaticFileType("jpg", MimeTypeEnum.Jpeg, new byte?[] { 0xFF, 0xD8, 0xFF, 0xDB });
			var jpeg_2 = new StaticFileType("jpg", MimeTypeEnum.Jpeg, new byte?[] { 0xFF, 0xD8, 0xFF, 0xE0 });
			var jpeg_3 = new StaticFileType("jpg", MimeTypeEnum.Jpeg, new byte?[] { 0xFF, 0xD8, 0xFF, 0xE1 });
			var jpeg_4 = new StaticFileType("jpg", MimeTypeEnum.Jpeg, new byte?[] { 0xFF, 0xD8, 0xFF, 0xE2 });
			var jpeg_5 = new StaticFileType("jpg", MimeTypeEnum.Jpeg, new byte?[] { 0xFF, 0xD8, 0xFF, 0xE3 });
			var png = new StaticFileType("png", MimeTypeEnum.Png, new byte?[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			var gif_1 = new StaticFileType("gif", MimeTypeEnum.Gif, new byte?[] { 0x47, 0x49, 0x46, 0x38, 0x37, 0x61 });
			var gif_2 = new StaticFileType("gif", MimeTypeEnum.Gif, new byte?[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 });
			var bmp = new StaticFileType("bmp", MimeTypeEnum.Bmp, new byte?[] { 0x42, 0x4D });
			var ico = new StaticFileType("ico", MimeTypeEnum.Ico, new byte?[] { 0x00, 0x00, 0x01, 0x00 });
			var tiff_1 = new StaticFileType("tiff", MimeTypeEnum.Tiff, new byte?[] { 0x49, 0x20, 0x49 });
			var tiff_2 = new StaticFileType("tiff", MimeTypeEnum.Tiff, new byte?[] { 0x49, 0x49, 0x2A, 0x00 });
			var tiff_3 = new StaticFileType("tiff", MimeTypeEnum.Tiff, new byte?[] { 0x4D, 0x4D, 0x00, 0x2A });
			var tiff_4 = new StaticFileType("tiff", MimeTypeEnum.Tiff, new byte?[] { 0x4D, 0x4D, 0x00, 0x2B });
			var zip_1 = new StaticFileType("7z", MimeTypeEnum.Zip7Z, new byte?[] { 0x37, 0x7A, 0xBC, 0xAF, 0x27, 0x1C });
			var zip_2 = new StaticFileType("zip", MimeTypeEnum.Zip, new byte?[] { 0x50, 0x4B, 0x03, 0x04 });
			var zip_3 = new StaticFileType("zip", MimeTypeEnum.Zip, new byte?[] { 0x50, 0x4B, 0x05, 0x06 });
			var zip_4 = new StaticFileType("zip", MimeTypeEnum.Zip, new byte?[] { 0x50, 0x4B, 0x07, 0x08 });
			var rar = new StaticFileType("rar", MimeTypeEnum.Rar, new byte?[] { 0x52, 0x61, 0x72, 0x21 });

			// One file can match more than one entry, for example both pdf patterns at offsets 0
			// and 71. In that case the type reported depends on the order in which FileTypes
			// yields them.
			var files = new FileType[] {
				doc, rtf, pdf, pdfX,
				jpeg_1, jpeg_2, jpeg_3, jpeg_4, jpeg_5, png, gif_1, gif_2, bmp, ico, tiff_1, tiff_2, tiff_3, tiff_4,
				zip_1, zip_2, zip_3, zip_4, rar
			};

			RegisterFileTypes(files);
		}

		public override FileType Detect(byte[] fileBytes)
		{
			foreach (var type in FileTypes)
			{
				// The cast holds because this constructor registers only StaticFileType instances;
				// any other registered FileType would throw InvalidCastException here.
				if (HeaderEqual(fileBytes, (StaticFileType)type))
				{
					return type;
				}
			}

			return null;
		}

		private static bool HeaderEqual(byte[] fileBytes, StaticFileType type)
		{
			if (fileBytes == null)
			{
				return false;
			}

			// Too-short input counts as a mismatch rather than an index error: a 4-byte pattern at
			// offset 0 needs at least 4 bytes.
			if (fileBytes.Length < type.Header.Length + type.Offset)
			{
				return false;
			}

			var offset = type.Offset;
			for (var i = 0; i < type.Header.Length; i++, offset++)
			{
				if (type.Header[i] == null)
				{
					continue;
				}

				// Comparing a byte with a byte? lifts the comparison; the pattern value is
				// non-null here because of the check above.
				if (fileBytes[offset] != type.Header[i])
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Pairs a header pattern with the offset where it must appear; the offset defaults to 0.
		/// </summary>
		private class StaticFileType : FileType
		{
			private readonly byte?[] header;
			private readonly int offset;

			public StaticFileType(string extenstion, MimeTypeEnum mimeType, byte?[] header, int offset = 0) : base(extenstion, mimeType)
			{
				this.header = header;
				this.offset = offset;
			}

			public byte?[] Header { get { return header; } }
			public int Offset { get { return offset; } }
		}
	}
}
