namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
    /// <summary>
    /// Settings shared by the laid-out formats (PDF, HTML, RTF, XLSX): what the document holds,
    /// its page orientation, object links and one table per object type.
    /// </summary>
    public class DocumentExtendedDto : DocumentDto
    {
        public DocumentContent Content { get; set; }

        public DocumentOrientation Orientation { get; set; }

        public bool EnableObjectLinks { get; set; }

        public bool MultipleTables { get; set; }
    }
}
