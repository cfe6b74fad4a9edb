namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
    /// <summary>
    /// Settings of a PDF document.
    /// </summary>
    public class DocumentPdfDto : DocumentExtendedDto
    {
        public DocumentPdfDto()
        {
            Type = DocumentType.Pdf;
        }
    }
}
