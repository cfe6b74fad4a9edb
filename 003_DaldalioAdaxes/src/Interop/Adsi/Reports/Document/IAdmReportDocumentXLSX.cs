namespace Daldalio.Adaxes.Interop.Adsi.Reports.Document
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Settings of a report document in XLSX format.
    /// </summary>
    [Guid("44C0CA11-CBC0-4223-9654-1762E1F240BB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmReportDocumentXLSX : IAdmReportDocumentExtended
    {
        /// <summary>
        /// Whether the scope and parameters rows are collapsed.
        /// </summary>
        bool CollapseScopeAndParameters { get; set; }
    }
}
