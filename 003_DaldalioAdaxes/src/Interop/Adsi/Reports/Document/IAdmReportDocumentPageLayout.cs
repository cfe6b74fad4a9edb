namespace Daldalio.Adaxes.Interop.Adsi.Reports.Document
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Page layout of report documents that are printed on pages (PDF, RTF).
    /// </summary>
    [Guid("6C124AD5-97C3-4E26-AD17-A7889042E30D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmReportDocumentPageLayout
    {
        ADM_DOCUMENTORIENTATION_ENUM Orientation { get; set; }
    }
}
