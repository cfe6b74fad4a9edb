/*
 * CSV export settings. The constructor sets Type to Csv, which is the value the document
 * converters use to pick this class.
 */
namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
    /// <summary>
    /// Settings of a CSV document.
    /// </summary>
    public class DocumentCsvDto : DocumentDto
    {
        public DocumentCsvDto()
        {
            Type = DocumentType.Csv;
        }

        public LineBreak LineBreak { get; set; }

        public string ColumnSeparator { get; set; }

        public string MultiValueSeparator { get; set; }
    }
}
