/*
 * Extends the approval request action interface as a dual COM interface. It adds a settable array
 * of type names for the operation that awaits approval.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
namespace Daldalio.Adaxes.Interop.Adsi.ApprovalRequests
{
    /// <summary>
    /// Approval Request Action on Directory
    /// </summary>
    [ComVisible(true)]
    [Guid("40C71FDC-C0CF-4DBA-99D1-77C500A11F69")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmRequestApprovalAction3 : IAdmRequestApprovalAction2
    {
        /// <summary>
        /// This holds an array of names, so one action can list several types.
        /// </summary>
        string[] TypeNamesOfOperationToApprove
        {
            get;
            set;
        }

        void PingIAdmRequestApprovalAction3();
    }

}
