/*
 * Options for HTML output that add nothing to the shared content switches, with DocumentType
 * reporting ADM_RES_HTML. The HTML case in ReportDocument.Init therefore applies only the shared
 * extended settings.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;

namespace Daldalio.Adaxes.Web.Common.Reports.Documents
{
    public class HtmlReportDocumentOptions : ExtendedReportDocumentOptions
    {
        public HtmlReportDocumentOptions(
            bool includeScopeAndParameters,
            bool includeChart,
            bool includeTable,
            bool includeTotalCount,
            bool includeReportDescription,
            bool includeGenerationDate,
            bool enableObjectLinks,
            bool multipleTables)
            : base(
                includeScopeAndParameters,
                includeChart,
                includeTable,
                includeTotalCount,
                includeReportDescription,
                includeGenerationDate,
                enableObjectLinks,
                multipleTables)
        { }


        /// <summary>
        /// ReportDocumentOptionsConverter picks this class when documentType deserializes to
        /// ADM_RES_HTML.
        /// </summary>
        public override ADM_REPORTDOCUMENTTYPE_ENUM DocumentType
        {
            get { return ADM_REPORTDOCUMENTTYPE_ENUM.ADM_RES_HTML; }
        }
    }
}
