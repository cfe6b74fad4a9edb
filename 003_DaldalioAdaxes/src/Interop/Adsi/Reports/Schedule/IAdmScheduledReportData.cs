/*
 * Bundles what is needed to run and deliver one scheduled report: an ID, the report, its arguments
 * and title, the output document and the delivery settings. CreateDocument makes a document object
 * for a given format, which can then be assigned to Document.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Reports.Schedule
{
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Interop.Adsi.Reports.Document;

    [ComVisible(true)]
    [Guid("76648BEC-40E9-4901-A7A2-DA8217B36E80")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmScheduledReportData
    {
        string ID { get; set; }
        IAdmReport Report { get; set; }
        string CustomTitle { get; set; }
        IAdmReportArguments ReportArguments { get; set; }
        IAdmReportDocument Document { get; set; }
        IAdmReportDelivery Delivery { get; set; }
        bool SelfScheduled { get; set; }

        IAdmReportDocument CreateDocument(ADM_REPORTDOCUMENTTYPE_ENUM typeArg);
    }
}
