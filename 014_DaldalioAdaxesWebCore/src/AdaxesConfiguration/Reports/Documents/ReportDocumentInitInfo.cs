using System;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents
{
	/// <summary>
	/// Represents information used in initialization of report document.
	/// </summary>
	public class ReportDocumentInitInfo
	{
		/// <summary>
		/// The options decide the document type through DocumentType; for example, a
		/// CsvReportDocumentOptions yields the CSV type.
		/// </summary>
		private readonly ReportDocumentOptions documentOptions;
		private readonly ReportColumns columns;

		/// <summary>
		/// Initializes a new instance of the ReportDocumentInitInfo class.
		/// </summary>
		/// <param name="documentOptions">The report options.</param>
		/// <param name="columns">The colimns info.</param>
		public ReportDocumentInitInfo(ReportDocumentOptions documentOptions, ReportColumns columns)
		{
			// Only documentOptions is required. Columns is stored even when null, so readers of
			// Columns must allow for null.
			if (documentOptions == null)
			{
				throw new ArgumentNullException(nameof(documentOptions));
			}

			this.documentOptions = documentOptions;
			this.columns = columns;
		}

		/// <summary>
		/// Gets the the options for the report document.
		/// </summary>
		public ReportDocumentOptions DocumentOptions => documentOptions;

		/// <summary>
		/// Gets a value containing the report's columns.
		/// </summary>
		public ReportColumns Columns => columns;
	}
}
