/*
 * One scheduled report stored as an object. It wraps the report data, lists its activity scope
 * items and answers whether a given user is a recipient.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Reports.Schedule
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("84BF68F6-D5BF-4E29-9FC8-DFB61717FBBE")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmScheduledReportItem : IAdmTop, IADs
    {
        IAdmScheduledReportData ReportData { get; set; }
        IAdmCollection ActivityScopeItems { get; }

        bool IsRecipient(IAdmTop userArg);

        /// <summary>
        /// Returned as a raw IUnknown, so the caller must cast it to the interface it needs.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object CreateRecipientSearcher();
    }
}
