/*
 * Options for PDF output: the shared content switches plus a page orientation, with DocumentType
 * reporting ADM_RES_PDF. ReportDocument applies the shared switches first and then sets
 * Orientation through the page-layout interface of the raw document.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;

namespace Daldalio.Adaxes.Web.Common.Reports.Documents
{
    public class PdfReportDocumentOptions : ExtendedReportDocumentOptions
    {
        private ADM_DOCUMENTORIENTATION_ENUM orientation;

        public PdfReportDocumentOptions(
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
            // Not validated; any enum value is stored and later written to the raw document's
            // Orientation unchanged.
            this.orientation = orientation;
        }

        public override ADM_REPORTDOCUMENTTYPE_ENUM DocumentType
        {
            get { return ADM_REPORTDOCUMENTTYPE_ENUM.ADM_RES_PDF; }
        }

        public ADM_DOCUMENTORIENTATION_ENUM Orientation
        {
            get { return orientation; }
        }
    }
}
