/*
 * Options for RTF output, with the same shape as the PDF options: the shared content switches plus
 * a page orientation, with DocumentType reporting ADM_RES_RTF. ReportDocument sets Orientation by
 * casting the raw document to its page-layout interface after the shared switches.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;

namespace Daldalio.Adaxes.Web.Common.Reports.Documents
{
    public class RtfReportDocumentOptions : ExtendedReportDocumentOptions
    {
        private ADM_DOCUMENTORIENTATION_ENUM orientation;

        public RtfReportDocumentOptions(
            bool includeScopeAndParameters,
            bool includeChart,
            bool includeTable,
            bool includeTotalCount,
            bool includeReportDescription,
            bool includeGenerationDate,
            bool enableObjectLinks,
            bool multipleTables,
            ADM_DOCUMENTORIENTATION_ENUM orientation)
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
            // Stored without validation and copied to the raw document unchanged.
            this.orientation = orientation;
        }

        public override ADM_REPORTDOCUMENTTYPE_ENUM DocumentType
        {
            get { return ADM_REPORTDOCUMENTTYPE_ENUM.ADM_RES_RTF; }
        }

        public ADM_DOCUMENTORIENTATION_ENUM Orientation
        {
            get { return orientation; }
        }
    }
}
