using Daldalio.Adaxes.Interop.Adsi.Reports.Document;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents
{
	/// <summary>
	/// Represents an extended report options.
	/// </summary>
	public abstract class ExtendedReportDocumentOptions : ReportDocumentOptions
	{
		/// <summary>
		/// All flags are readonly and set once through a derived constructor, so the options cannot
		/// change after construction. Derived types must still supply DocumentType.
		/// </summary>
		private readonly bool includeScopeAndParameters;
		private readonly bool includeChart;
		private readonly bool includeTable;
		private readonly bool includeTotalCount;
		private readonly bool includeReportDescription;
		private readonly bool includeGenerationDate;
		private readonly bool enableObjectLinks;
		/// <summary>
		/// Whether results get separate pages (true) or follow one another (false) is not tied to
		/// includeTable or any other flag here.
		/// </summary>
		private readonly bool multipleTables;

		/// <summary>
		/// Initializes a new instance of the ExtendedReportDocumentOptions class.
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
			// No combination is rejected. For example, includeTable false with includeTotalCount
			// true is stored as given, and each flag reaches its property unchanged.
			this.includeScopeAndParameters = includeScopeAndParameters;
			this.includeChart = includeChart;
			this.includeTable = includeTable;
			this.includeTotalCount = includeTotalCount;
			this.includeReportDescription = includeReportDescription;
			this.includeGenerationDate = includeGenerationDate;
			this.enableObjectLinks = enableObjectLinks;
			this.multipleTables = multipleTables;
		}

		/// <summary>
		/// Gets a value indicating whether scopes and parameters will be included in the document.
		/// </summary>
		public bool IncludeScopeAndParameters => includeScopeAndParameters;

		/// <summary>
		/// Gets a value indicating whether the chart will be included in the document (true) or not (false).
		/// </summary>
		public bool IncludeChart => includeChart;

		/// <summary>
		/// Gets a value indicating whether the report table will be included in the document (true) or not (false).
		/// </summary>
		public bool IncludeTable => includeTable;

		/// <summary>
		/// Gets a value indicating whether the table footer will include total count (true) or not (false).
		/// </summary>
		public bool IncludeTotalCount => includeTotalCount;

		/// <summary>
		/// Gets a value indicating whether the report description will be included in the top part of the document (true) or not (false).
		/// </summary>
		public bool IncludeReportDescription => includeReportDescription;

		/// <summary>
		/// Gets a value indicating whether the generation date will be included in the top part of the document (true) or not (false).
		/// </summary>
		public bool IncludeGenerationDate => includeGenerationDate;

		/// <summary>
		/// Gets a value indicating whether the document will have links to objects in it (true) or not (false).
		/// </summary>
		public bool EnableObjectLinks => enableObjectLinks;

		/// <summary>
		/// Gets a value indicating whether the report result will be added to the document on its own separate page (true) or one after the other (false).
		/// </summary>
		public bool MultipleTables => multipleTables;
	}
}
