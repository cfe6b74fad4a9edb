using Daldalio.Adaxes.Interop.Adsi.Reports.Document;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents
{
	/// <summary>
	/// Represents html report extended options.
	/// </summary>
	public class HtmlReportDocumentOptions : ExtendedReportDocumentOptions
	{
		/// <summary>
		/// Initializes a new instance of the HtmlReportDocumentOptions class.
		/// </summary>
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
			    includeScopeAndParameters: includeScopeAndParameters,
				includeChart: includeChart,
				includeTable: includeTable,
				includeTotalCount: includeTotalCount,
				includeReportDescription: includeReportDescription,
				includeGenerationDate: includeGenerationDate,
				enableObjectLinks: enableObjectLinks,
				multipleTables: multipleTables)
		{
		}

		/// <summary>
		/// Get value indicating the desired document type.
		/// </summary>
		public override ADM_REPORTDOCUMENTTYPE_ENUM DocumentType => ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_HTML;
	}
}
