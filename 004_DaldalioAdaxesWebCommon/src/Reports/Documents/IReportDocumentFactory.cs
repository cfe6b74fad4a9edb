/*
 * Creates IReportDocument instances for a document type, either from a title alone or from a
 * report wrapper, its arguments and a custom title.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;

namespace Daldalio.Adaxes.Web.Common.Reports.Documents
{
    public interface IReportDocumentFactory
    {
        IReportDocument CreateDocument(
            ADM_REPORTDOCUMENTTYPE_ENUM documentType,
            string title);

        IReportDocument CreateDocument(
            ADM_REPORTDOCUMENTTYPE_ENUM documentType,
            IAdmReportWrapper report,
            ReportArguments reportArguments,
            string customTitle);
    }
}
