/*
 * Abstract base for the formats that share content switches (HTML, PDF, RTF and XLSX in this
 * code). The switches say which report sections to include and whether object links and multiple
 * tables are enabled. ReportDocument.InitExtendedDocumentOptions turns the six Include flags into
 * one ADM_REPORTDOCUMENTCONTENT_ENUM bit mask and copies the other two flags directly.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;

namespace Daldalio.Adaxes.Web.Common.Reports.Documents
{
    public abstract class ExtendedReportDocumentOptions : ReportDocumentOptions
    {
        private bool includeScopeAndParameters;
        private bool includeChart;
        private bool includeTable;
        private bool includeTotalCount;
        private bool includeReportDescription;
        private bool includeGenerationDate;
        private bool enableObjectLinks;
        private bool multipleTables;

        /// <summary>
        /// Subclasses pass all eight flags positionally, so the argument order here must match each
        /// subclass call; none of the flags are checked or combined at this point.
        /// </summary>
        protected ExtendedReportDocumentOptions(
            bool includeScopeAndParameters,
            bool includeChart,
            bool includeTable,
            bool includeTotalCount,
            bool includeReportDescription,
            bool includeGenerationDate,
            bool enableObjectLinks,
            bool multipleTables)
        {
            this.includeScopeAndParameters = includeScopeAndParameters;
            this.includeChart = includeChart;
            this.includeTable = includeTable;
            this.includeTotalCount = includeTotalCount;
            this.includeReportDescription = includeReportDescription;
            this.includeGenerationDate = includeGenerationDate;
            this.enableObjectLinks = enableObjectLinks;
            this.multipleTables = multipleTables;
        }

        public bool IncludeScopeAndParameters
        {
            get { return includeScopeAndParameters; }
        }

        public bool IncludeChart
        {
            get { return includeChart; }
        }

        public bool IncludeTable
        {
            get { return includeTable; }
        }

        public bool IncludeTotalCount
        {
            get { return includeTotalCount; }
        }

        public bool IncludeReportDescription
        {
            get { return includeReportDescription; }
        }

        public bool IncludeGenerationDate
        {
            get { return includeGenerationDate; }
        }

        /// <summary>
        /// Unlike the Include flags, this and MultipleTables are not part of the content mask; they
        /// are set as separate properties on the raw document.
        /// </summary>
        public bool EnableObjectLinks
        {
            get { return enableObjectLinks; }
        }

        public bool MultipleTables
        {
            get { return multipleTables; }
        }
    }
}
