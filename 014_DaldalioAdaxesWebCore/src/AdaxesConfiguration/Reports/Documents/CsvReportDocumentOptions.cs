using System;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents
{
	/// <summary>
	/// Represents csv report options.
	/// </summary>
	public class CsvReportDocumentOptions : ReportDocumentOptions
	{
		/// <summary>
		/// Fields are set only in the constructor, after validation, so an instance never changes.
		/// </summary>
		private readonly string columnSeparator;
		private readonly string multiValueSeparator;
		private readonly ADM_LINEBREAK_ENUM lineBreak;

		/// <summary>
		/// Initializes a new instance of the CsvReportDocumentOptions class.
		/// </summary>
		/// <param name="columnSeparator">The column separator.</param>
		/// <param name="multiValueSeparator">The separator that is used for multi-valued objects.</param>
		/// <param name="lineBreak">Line break.</param>
		public CsvReportDocumentOptions(string columnSeparator, string multiValueSeparator, ADM_LINEBREAK_ENUM lineBreak)
		{
			// Both separators are checked before the line break, so an empty separator is reported
			// even when the line break is also unset.
			ExceptionHelper.ThrowIfNullOrEmpty(columnSeparator, nameof(columnSeparator));
			ExceptionHelper.ThrowIfNullOrEmpty(multiValueSeparator, nameof(multiValueSeparator));

			// ADM_LINEBREAK_NOT_SET is rejected, so LineBreak never returns it; every other enum
			// value is accepted.
			if (lineBreak == ADM_LINEBREAK_ENUM.ADM_LINEBREAK_NOT_SET)
			{
				throw new ArgumentOutOfRangeException(nameof(lineBreak));
			}

			this.columnSeparator = columnSeparator;
			this.multiValueSeparator = multiValueSeparator;
			this.lineBreak = lineBreak;
		}

		/// <summary>
		/// Get value indicating the desired document type.
		/// </summary>
		public override ADM_REPORTDOCUMENTTYPE_ENUM DocumentType => ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_CSV;

		/// <summary>
		/// Gets the column separator that is used in the document (e.g., ",").
		/// </summary>
		public string ColumnSeparator => columnSeparator;

		/// <summary>
		/// Gets the separator that is used for multi-valued objects (e.g., ";").
		/// </summary>
		public string MultiValueSeparator => multiValueSeparator;

		/// <summary>
		/// Specifies the line break that will be used in the document.
		/// </summary>
		public ADM_LINEBREAK_ENUM LineBreak => lineBreak;
	}
}
