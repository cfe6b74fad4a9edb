namespace Daldalio.Adaxes.Interop.Adsi.Reports.Document
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Settings of a report document in CSV format.
    /// </summary>
    [Guid("E4BC6B0A-91E8-46A4-AE84-4CB8C0B9C268")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmReportDocumentCSV : IAdmReportDocument
    {
        /// <summary>
        /// The line break that separates records.
        /// </summary>
        ADM_LINEBREAK_ENUM LineBreak { get; set; }

        string ColumnSeparator { get; set; }

        /// <summary>
        /// Separates the values of a multi-valued property within one cell.
        /// </summary>
        string MultiValueSeparator { get; set; }
    }
}
