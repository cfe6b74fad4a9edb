using System;

namespace Daldalio.Adaxes.Utils.Mime
{
    /// <summary>
    /// MimeType extensions.
    /// </summary>
    public static class MimeTypeExtensions
    {
        /// <summary>
        /// Check whether the type of document is image.
        /// </summary>
        /// <param name="mimeType">MIME type</param>
        /// <returns>True/False.</returns>
        public static bool IsImage( this MimeTypeEnum mimeType )
        {
            // Tiff is not counted as an image here, although MimeTypes defines a Tiff string for
            // it.
            switch ( mimeType )
            {
                case MimeTypeEnum.Jpeg:
                case MimeTypeEnum.Png:
                case MimeTypeEnum.Gif:
                case MimeTypeEnum.Svg:
                case MimeTypeEnum.Ico:
                case MimeTypeEnum.Bmp: return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Mime types
    /// </summary>
    public static class MimeTypes
    {
        /// <summary>
        /// Generic binary.
        /// </summary>
        public const string GenericBinary = "application/octet-stream";
        /// <summary>
        /// Generic image.
        /// </summary>
        public const string GenericImage = "image/";
        /// <summary>
        /// Generic text.
        /// </summary>
        public const string GenericText = "text/plain";
        /// <summary>
        /// Bmp.
        /// </summary>
        public const string Bmp = "image/bmp";
        /// <summary>
        /// Bz2.
        /// </summary>
        public const string Bz2 = "application/x-bzip2";
        /// <summary>
        /// Csv.
        /// </summary>
        public const string Csv = "text/csv";
        /// <summary>
        /// Doc.
        /// </summary>
        public const string Doc = "application/msword";
        /// <summary>
        /// Docx.
        /// </summary>
        public const string Docx = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
        /// <summary>
        /// Gz.
        /// </summary>
        public const string Gz = "application/gzip";
        /// <summary>
        /// Gif.
        /// </summary>
        public const string Gif = "image/gif";
        /// <summary>
        /// Ico.
        /// </summary>
        public const string Ico = "image/x-icon";
        /// <summary>
        /// Jpeg.
        /// </summary>
        public const string Jpeg = "image/jpeg";
        /// <summary>
        /// Odg.
        /// </summary>
        public const string Odg = "application/vnd.oasis.opendocument.graphics";
        /// <summary>
        /// Odp.
        /// </summary>
        public const string Odp = "application/vnd.oasis.opendocument.presentation";
        /// <summary>
        /// Ods.
        /// </summary>
        public const string Ods = "application/vnd.oasis.opendocument.spreadsheet";
        /// <summary>
        /// Odt.
        /// </summary>
        public const string Odt = "application/vnd.oasis.opendocument.text";
        /// <summary>
        /// Png.
        /// </summary>
        public const string Png = "image/png";
        /// <summary>
        /// Pdf.
        /// </summary>
        public const string Pdf = "application/pdf";
        /// <summary>
        /// Ppt.
        /// </summary>
        public const string Ppt = "application/mspowerpoint";
        /// <summary>
        /// Pptx.
        /// </summary>
        public const string Pptx = "application/vnd.openxmlformats-officedocument.presentationml.presentation";
        /// <summary>
        /// Rar.
        /// </summary>
        public const string Rar = "application/vnd.rar";
        /// <summary>
        /// Rtf.
        /// </summary>
        public const string Rtf = "application/rtf";
        /// <summary>
        /// Svg.
        /// </summary>
        public const string Svg = "image/svg+xml";
        /// <summary>
        /// Tar.
        /// </summary>
        public const string Tar = "application/x-tar";
        /// <summary>
        /// Tiff.
        /// </summary>
        public const string Tiff = "image/tiff";
        /// <summary>
        /// Vsd.
        /// </summary>
        public const string Vsd = "application/vnd.ms-visio";
        /// <summary>
        /// Xls.
        /// </summary>
        public const string Xls = "application/vnd.ms-excel";
        /// <summary>
        /// Xlsx.
        /// </summary>
        public const string Xlsx = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        /// <summary>
        /// Xml.
        /// </summary>
        public const string Xml = "text/xml";
        /// <summary>
        /// Zip.
        /// </summary>
        public const string Zip = "application/zip";
        /// <summary>
        /// Zip 7z.
        /// </summary>
        public const string Zip7Z = "application/x-7z-compressed";

        /// <summary>
        /// Converts mime type from enumeration to string.
        /// </summary>
        /// <param name="mimeType"></param>
        /// <returns></returns>
        public static string ConvertToString( MimeTypeEnum mimeType )
        {
            switch ( mimeType )
            {
                // GenericImage and GenericOffice have no case here, so they fall through to the
                // empty string, the same result as None.
                case MimeTypeEnum.GenericBinary: return GenericBinary;
                case MimeTypeEnum.GenericText: return GenericText;
                case MimeTypeEnum.Bmp: return Bmp;
                case MimeTypeEnum.Bz2: return Bz2;
                case MimeTypeEnum.Csv: return Csv;
                case MimeTypeEnum.Doc: return Doc;
                case MimeTypeEnum.Docx: return Docx;
                case MimeTypeEnum.Gz: return Gz;
                case MimeTypeEnum.Gif: return Gif;
                case MimeTypeEnum.Ico: return Ico;
                case MimeTypeEnum.Jpeg: return Jpeg;
                case MimeTypeEnum.Odg: return Odg;
                case MimeTypeEnum.Odp: return Odp;
                case MimeTypeEnum.Ods: return Ods;
                case MimeTypeEnum.Odt: return Odt;
                case MimeTypeEnum.Png: return Png;
                case MimeTypeEnum.Pdf: return Pdf;
                case MimeTypeEnum.Ppt: return Ppt;
                case MimeTypeEnum.Pptx: return Pptx;
                case MimeTypeEnum.Rar: return Rar;
                case MimeTypeEnum.Rtf: return Rtf;
                case MimeTypeEnum.Svg: return Svg;
                case MimeTypeEnum.Tar: return Tar;
                case MimeTypeEnum.Tiff: return Tiff;
                case MimeTypeEnum.Vsd: return Vsd;
                case MimeTypeEnum.Xls: return Xls;
                case MimeTypeEnum.Xlsx: return Xlsx;
                case MimeTypeEnum.Xml: return Xml;
                case MimeTypeEnum.Zip: return Zip;
                case MimeTypeEnum.Zip7Z: return Zip7Z;
                case MimeTypeEnum.None: return "";
            }
            // Any enum value without a case maps to the empty string, not to GenericBinary.
            return "";
        }

        /// <summary>
        /// Detects is mime type refer to image.
        /// </summary>
        /// <param name="mimeType">Mime type</param>
        /// <returns>True/False whether the mime type is image.</returns>
        public static bool IsImage( String mimeType )
        {
            StringComparer ordinalIgnoreCase = StringComparer.OrdinalIgnoreCase;
            // StringComparer.Equals returns false for a null mimeType instead of throwing, so null
            // is accepted here.
            return ordinalIgnoreCase.Equals( mimeType, Jpeg ) ||
                   ordinalIgnoreCase.Equals( mimeType, Png ) ||
                   ordinalIgnoreCase.Equals( mimeType, Gif ) ||
                   ordinalIgnoreCase.Equals( mimeType, Svg ) ||
                   ordinalIgnoreCase.Equals( mimeType, Ico ) ||
                   ordinalIgnoreCase.Equals( mimeType, Bmp );
        }
    }
}
