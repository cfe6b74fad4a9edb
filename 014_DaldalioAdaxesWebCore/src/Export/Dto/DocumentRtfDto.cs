namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
    /// <summary>
    /// Settings of a RTF document.
    /// </summary>
    public class DocumentRtfDto : DocumentExtendedDto
    {
        public DocumentRtfDto()
        {
            Type = DocumentType.Rtf;
        }
    }
}
