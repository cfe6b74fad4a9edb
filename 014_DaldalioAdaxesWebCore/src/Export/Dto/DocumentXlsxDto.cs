namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
    /// <summary>
    /// Settings of an Excel (XLSX) document.
    /// </summary>
    public class DocumentXlsxDto : DocumentExtendedDto
    {
        public DocumentXlsxDto()
        {
            Type = DocumentType.Xlsx;
        }

        /// <summary>
        /// Whether the scope and parameters rows are grouped so that they show collapsed.
        /// </summary>
        public bool CollapseScopeAndParameters { get; set; }
    }
}
