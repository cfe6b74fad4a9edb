using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports.Schedule
{
    /// <summary>
    /// Delivery of a scheduled report to a file in a network folder.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmReportDeliveryFile
    {
        bool Enabled { get; set; }

        string NetworkPath { get; set; }

        string FileName { get; set; }

        ADM_FILEOVERWRITEOPTIONS_ENUM OverwriteOptions { get; set; }
    }
}
