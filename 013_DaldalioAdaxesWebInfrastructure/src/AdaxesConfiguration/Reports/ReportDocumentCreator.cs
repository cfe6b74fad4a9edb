/*
 * A delegate that wraps a raw report document in a web-layer report document.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
	public delegate IReportDocument ReportDocumentCreator(IAdmReportDocument adaptee);
}
