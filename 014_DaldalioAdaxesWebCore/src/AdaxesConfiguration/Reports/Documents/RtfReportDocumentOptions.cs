using Daldalio.Adaxes.Interop.Adsi.Reports.Document;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents
{
	/// <summary>
	/// Represents RTF report extended options.
	/// </summary>
	public class RtfReportDocumentOptions : ExtendedReportDocumentOptions
	{
		/// <summary>
		/// Orientation is stored without validation; any enum value passed in is returned by
		/// Orientation. This type differs from PdfReportDocumentOptions only in its DocumentType
		/// value.
		/// </summary>
		private readonly ADM_DOCUMENTORIENTATION_ENUM orientation;

		/// <summary>
		/// Initializes a new instance of the RtfReportDocumentOptions class.
		/// </summary>
		/// <param name="includeScopeAndParameters">A value indicating whether scopes and parameters will be included in the document</param>
		/// <param name="includeChart">indicating whether the chart will be included in the document (true) or not (false).</param>
		/// <param name="includeTable">A value indicating whether the report table will be included in the document (true) or not (false).</param>
		/// <param name="includeTotalCount">A value indicating whether the table footer will include total count (true) or not (false).</param>
		/// <param name="includeReportDescription">A value indicating whether the report description will be included in the top part of the document (true) or not (false).</param>
		/// <param name="includeGenerationDate">A value indicating whether the generation date will be included in the top part of the document (true) or not (false).</param>
		/// <param name="enableObjectLinks">A value indicating whether the document will have links to objects in it (true) or not (false).</param>
		/// <param name="multipleTables">A value indicating whether the report result will be added to the document on its own separate page (true) or one after the other (false).</param>
		/// <param name="orientation">A value that indicates the document orientation.</param>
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
			    includeScopeAndParameters: includeScopeAndParameters,
				includeChart: includeChart,
				includeTable: includeTable,
				includeTotalCount: includeTotalCount,
				includeReportDescription: includeReportDescription,
				includeGenerationDate: includeGenerationDate,
				enableObjectLinks: enableObjectLinks,
				multipleTables: multipleTables)
		{
			// The flags reach the base constructor by name, so a reordered parameter list cannot
			// mix them up. Only orientation is held here.
			this.orientation = orientation;
		}

		/// <summary>
		/// Get value indicating the desired document type.
		/// </summary>
		public override ADM_REPORTDOCUMENTTYPE_ENUM DocumentType => ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_RTF;

		/// <summary>
		/// Gets a value that indicates the document orientation.
		/// </summary>
		public ADM_DOCUMENTORIENTATION_ENUM Orientation => orientation;
	}
}
