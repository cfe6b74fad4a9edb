using Daldalio.Adaxes.Interop.Adsi.Reports.Document;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents
{
	/// <summary>
	/// Represents report options.
	/// </summary>
	public abstract class ReportDocumentOptions
	{
		/// <summary>
		/// Get value indicating the desired document type.
		/// </summary>
		public abstract ADM_REPORTDOCUMENTTYPE_ENUM DocumentType { get; }
	}
}
