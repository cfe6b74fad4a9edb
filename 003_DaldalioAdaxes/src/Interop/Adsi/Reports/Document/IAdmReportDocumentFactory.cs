namespace Daldalio.Adaxes.Interop.Adsi.Reports.Document
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Creates report documents.
    /// </summary>
    [Guid("470BF0A7-49F7-404B-9439-B6B58FAB6D99")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmReportDocumentFactory
    {
        /// <summary>
        /// Creates a document of the given type; the report (may be null) gives its default settings.
        /// </summary>
        IAdmReportDocument CreateDocument(ADM_REPORTDOCUMENTTYPE_ENUM documentTypeArg, IAdmReport reportArg);
    }
}
