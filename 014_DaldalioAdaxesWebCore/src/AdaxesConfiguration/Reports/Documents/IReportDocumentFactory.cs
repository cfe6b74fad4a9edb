using Daldalio.Adaxes.Web.Core.Export;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents
{
	/// <summary>
	/// Creates report documents: an empty one of a type, or one for a given report.
	/// </summary>
	public interface IReportDocumentFactory
	{
		IReportDocument CreateDocument(DocumentType documentType);
		IReportDocument CreateDocument(DocumentType documentType, IReport report);
	}
}
