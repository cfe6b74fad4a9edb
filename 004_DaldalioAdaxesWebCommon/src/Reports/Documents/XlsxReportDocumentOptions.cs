/*
 * Options for XLSX output: the shared content switches plus a flag to collapse the scope and
 * parameters section, with DocumentType reporting ADM_RES_XLSX. ReportDocument sets
 * CollapseScopeAndParameters on the raw XLSX document after the shared switches.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;

namespace Daldalio.Adaxes.Web.Common.Reports.Documents
{
    public class XlsxReportDocumentOptions : ExtendedReportDocumentOptions
    {
        private bool collapseScopeAndParameters;

        /// <summary>
        /// Here collapseScopeAndParameters is the second parameter, placed before includeChart,
        /// unlike the base order; positional callers must follow this order.
        /// </summary>
        public XlsxReportDocumentOptions(
            bool includeScopeAndParameters,
            bool collapseScopeAndParameters,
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
        {
            this.collapseScopeAndParameters = collapseScopeAndParameters;
        }

        public override ADM_REPORTDOCUMENTTYPE_ENUM DocumentType
        {
            get { return ADM_REPORTDOCUMENTTYPE_ENUM.ADM_RES_XLSX; }
        }

        public bool CollapseScopeAndParameters
        {
            get { return collapseScopeAndParameters; }
        }
    }
}
