using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports.Schedule
{
    /// <summary>
    /// How a scheduled report is delivered: to a file share, by e-mail, or both.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmReportDelivery
    {
        IAdmReportDeliveryFile FileDelivery { get; }

        IAdmReportDeliveryEmail EmailDelivery { get; }

        /// <summary>
        /// When true, a report with no records is not delivered.
        /// </summary>
        bool DoNotDeliverIfEmpty { get; set; }
    }
}
