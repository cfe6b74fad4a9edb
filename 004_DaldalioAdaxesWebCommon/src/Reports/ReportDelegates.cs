/*
 * Declares a delegate type that turns CreateReportDocumentParams into a ReportDocument, so
 * document creation can be passed around as a value.
 */
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.Common.Directory.Search;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public delegate Documents.ReportDocument ReportDocumentCreator(
        Documents.CreateReportDocumentParams createParams);
}
