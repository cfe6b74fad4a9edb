using System;

namespace Daldalio.Adaxes.Utils.Mime
{
	/// <summary>
	/// Known mime types. Each element of the enumeration corresonds a single Mime type.
	/// </summary>
	public enum MIME_TYPE_ENUM
	{
  	/// <summary>
		/// The file type is unknown
		/// </summary>
		NONE,

		/// <summary>
		/// Any file type that should be treated as a general binary file
		/// </summary>
		GENERIC_BINARY,
		
		/// <summary>
		/// Any file that should be treated as generic text file
		/// </summary>
		GENERIC_TEXT,

		/// <summary>
		/// Type to define Microsoft's Bitmap File format
		/// </summary>
		BMP,

		/// <summary>
		/// File type for Unix compression program 'BZip2'
		/// </summary>
		BZ2,

		/// <summary>
		/// Comma Seperated Values (CSV) file
		/// </summary>
		CSV,

		/// <summary>
		/// Variation of the 'generic office' type, for Microsoft Word documents (doc)
		/// </summary>
		DOC,

		/// <summary>
		/// Variation of the 'generic office' type, for Microsoft Word 2007 documents (docx)
		/// </summary>
		DOCX,

		/// <summary>
		/// Gzip compressed file
		/// </summary>
		GZ,

		/// <summary>
		/// Compressed bitmap image format invented by CompuServe Incorporated
		/// </summary>
		GIF,

		/// <summary>
		/// Icon file
		/// </summary>
		ICO,

		/// <summary>
		/// Joint Photographic Experts Group (JPEG) graphics file
		/// </summary>
		JPEG,

		/// <summary>
		/// OpenDocument Graphics
		/// </summary>
		ODG,

		/// <summary>
		/// OpenDocument Presentation
		/// </summary>
		ODP,

		/// <summary>
		/// OpenDocument spreadsheet
		/// </summary>
		ODS,

		/// <summary>
		/// OpenDocument text
		/// </summary>
		ODT,
		
		/// <summary>
		/// Portable Network Graphics (PNG) graphics file
		/// </summary>
		PNG,
		
		/// <summary>
		/// Portable Document File (PDF)
		/// </summary>
		PDF,

		/// <summary>
		/// Variation of the 'generic office' type, for Microsoft PowerPoint documents (ppt)
		/// </summary>
		PPT,

		/// <summary>
		/// Variation of the 'generic office' type, for Microsoft PowerPoint 2007 documents (pptx)
		/// </summary>
		PPTX,

		/// <summary>
		/// WinRAR compression file type
		/// </summary>
		RAR,
		
		/// <summary>
		/// Rich Text File (RTF)
		/// </summary>
		RTF,

		/// <summary>
		/// Scalable Vector Graphics (SVG)
		/// </summary>
		SVG,

		/// <summary>
		/// Non compressed UNIX package file
		/// </summary>
		TAR,

		/// <summary>
		/// Tagged Image File Format (TIFF)
		/// </summary>
		TIFF,

		/// <summary>
		/// Variation of the 'generic office' type, for Microsoft Excel documents (xls)
		/// </summary>
		XLS,
		
		/// <summary>
		/// Variation of the 'generic office' type, for Microsoft Excel 2007 documents (xlsx)
		/// </summary>
		XLSX,

		/// <summary>
		/// eXtensible Markup Language (xml) document
		/// </summary>
		XML,

		/// <summary>
		/// Compressed zip file (zip)
		/// </summary>
		/// <remarks>
		/// Applies to also archives/packages, which are essentially zip files wrappers, with a different mime type (!)
		/// - Microsoft 2007 document files (ppts, docs, xlsx)
		/// - OpenDocument 2005 document files (odt, ots, otg, otp)
		/// - UnZip command line utility files (uz, xz, exz)
		/// - Compressed ZIP64 file
		/// </remarks>
		ZIP,

		/// <summary>
		/// Compressed 7-zip file (zip)
		/// </summary>
		ZIP_7Z,

		/// <summary>
		/// Any file that should be treated as a generic Microsoft office documment format (element is currently unused and specified only for reservation)
		/// </summary>
		GENERIC_OFFICE,
	}
}
