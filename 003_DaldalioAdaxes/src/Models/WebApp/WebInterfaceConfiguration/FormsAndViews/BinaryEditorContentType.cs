/*
 * Content kinds for the binary editor, from Any at 0 to ZipArchive at 6.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews
{
	public enum BinaryEditorContentType // WI_BINARYEDITORCONTENTTYPE
	{
		Any = 0,
		Image,
		WordDocument,
		ExcelDocument,
		PdfDocument,
		Csv,
		ZipArchive,
	}
}
