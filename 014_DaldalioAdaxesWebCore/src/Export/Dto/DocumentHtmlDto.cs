namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
    /// <summary>
    /// Settings of a HTML document.
    /// </summary>
    public class DocumentHtmlDto : DocumentExtendedDto
    {
        public DocumentHtmlDto()
        {
            Type = DocumentType.Html;
        }
    }
}
