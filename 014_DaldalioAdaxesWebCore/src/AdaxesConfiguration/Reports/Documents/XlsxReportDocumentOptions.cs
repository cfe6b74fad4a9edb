using Daldalio.Adaxes.Interop.Adsi.Reports.Document;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents
{
    /// <summary>
    /// Provides structured representation of the options that can be specified for 
    /// XLSX report documents.
    /// </summary>
    public class XlsxReportDocumentOptions : ExtendedReportDocumentOptions
    {
        /// <summary>
        /// Kept apart from the base options because only the XLSX layout can move scope and
        /// parameters onto their own worksheet.
        /// </summary>
        private readonly bool collapseScopeAndParameters;

        /// <summary>
        /// Initializes a new instance of <see cref="XlsxReportDocumentOptions"/> with the
        /// specified parameters.
        /// </summary>
        public XlsxReportDocumentOptions(bool includeScopeAndParameters, bool collapseScopeAndParameters,
            bool includeChart, bool includeTable, bool includeTotalCount, bool includeReportDescription,
            bool includeGenerationDate, bool enableObjectLinks, bool multipleTables) : 
            base(includeScopeAndParameters,
            includeChart, includeTable, includeTotalCount, includeReportDescription,
            includeGenerationDate, enableObjectLinks, multipleTables)
        {
            // Stored as given; it has no effect unless the base option to include scope and
            // parameters is also set by the caller.
            this.collapseScopeAndParameters = collapseScopeAndParameters;
        }

        /// <summary>
        /// Gets the type of report document described by current instance.
        /// For <see cref="XlsxReportDocumentOptions"/> it is always 
        /// <see cref="ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_XLSX"/>.
        /// </summary>
        public override ADM_REPORTDOCUMENTTYPE_ENUM DocumentType
        {
            // Fixed per subclass so that code choosing a document type needs no type checks on the
            // options object.
            get { return ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_XLSX; }
        }

        /// <summary>
        /// Gets the value indicating whether scope and parameters need be grouped
        /// on a separate worksheet or printed on the same worksheet with results.
        /// </summary>
        public bool CollapseScopeAndParameters
        {
            get { return collapseScopeAndParameters; }
        }
    }
}
