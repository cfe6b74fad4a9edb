/*
 * Represents a report output document. Init takes a ReportDocumentInitInfo. GenerateDocumentAsync
 * takes list items and an array of item ids and returns an OperationResult. GetRawDocument exposes
 * the interop document.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Reports.Documents
{
    public interface IReportDocument
    {
        void Init(ReportDocumentInitInfo initInfo);

        Task<OperationResult> GenerateDocumentAsync(IAdmListItemsWrapper listItems, int[] itemIds);

        IAdmReportDocument GetRawDocument();
    }
}
