namespace Daldalio.Adaxes.Interop.Adsi.Reports.Document
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Settings of report documents that hold more than a table (PDF, HTML, XLSX, RTF).
    /// </summary>
    [Guid("A7507543-7E3F-47F2-96D5-6FBC3DED73D5")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmReportDocumentExtended : IAdmReportDocument
    {
        /// <summary>
        /// The parts of the report the document holds.
        /// </summary>
        ADM_REPORTDOCUMENTCONTENT_ENUM Content { get; set; }

        /// <summary>
        /// Whether grouped records go to separate tables.
        /// </summary>
        bool MultipleTables { get; set; }

        /// <summary>
        /// Whether object names are rendered as links.
        /// </summary>
        bool EnableObjectLinks { get; set; }
    }
}
