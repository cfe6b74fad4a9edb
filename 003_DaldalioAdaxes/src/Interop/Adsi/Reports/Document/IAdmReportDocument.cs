/*
 * Declares the COM-visible contract for turning a report's results into a file. It covers which
 * content parts to include, which output format to use, and a single CreateDocument call that
 * returns the finished file as bytes. Type is read-only, so the format is fixed for a given
 * object. Column and raw-value settings are plain properties, and Log exposes execution log
 * entries.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Reports.Document
{
    using System;
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Interop.Adsi.ListItems;

    /// <summary>
    /// Bit flags combined with OR: TABLE | CHART | TOTALCOUNT gives 1 + 2 + 16 = 19. NONE is zero,
    /// so a bit test can never detect it.
    /// </summary>
    [Flags]
    [ComVisible(true)]
    public enum ADM_REPORTDOCUMENTCONTENT_ENUM
    {
        ADM_REPORTDOCUMENTCONTENT_NONE = 0,
        ADM_REPORTDOCUMENTCONTENT_TABLE = 1,
        ADM_REPORTDOCUMENTCONTENT_CHART = 2,
        ADM_REPORTDOCUMENTCONTENT_GENERATIONDATE = 4,
        ADM_REPORTDOCUMENTCONTENT_SCOPEANDPARAMETERS = 8,
        ADM_REPORTDOCUMENTCONTENT_TOTALCOUNT = 16, // 0x10
        ADM_REPORTDOCUMENTCONTENT_REPORTDESCRIPTION = 32, // 0x20
    }

    [ComVisible(true)]
    public enum ADM_REPORTDOCUMENTTYPE_ENUM
    {
        ADM_REPORTDOCUMENTTYPE_UNDEFINED,
        ADM_REPORTDOCUMENTTYPE_PDF,
        ADM_REPORTDOCUMENTTYPE_CSV,
        ADM_REPORTDOCUMENTTYPE_HTML,
        ADM_REPORTDOCUMENTTYPE_XLSX,
        ADM_REPORTDOCUMENTTYPE_RTF
    }

    [Guid("183ECBDB-E7D4-40EA-ACC0-BD9594DC3877")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmReportDocument
    {
        ADM_REPORTDOCUMENTTYPE_ENUM Type { get; }
        bool UseCustomColumnSettings { get; set; }
        IAdmReportColumns Columns { get; }
        bool UseRawValues { get; set; }
        IAdmExecutionLogEntryCollection Log { get; }

        /// <summary>
        /// Takes the report, its arguments, the items and a title as separate inputs, and returns
        /// the output as a byte array rather than writing a file.
        /// </summary>
        byte[] CreateDocument(
            IAdmReport reportArg,
            IAdmReportArguments argumentsArg,
            IAdmListItems itemsArg,
            string customTitleArg);
    }
}
