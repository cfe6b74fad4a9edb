using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management
{
    /// <summary>
    /// The board of notices the service currently publishes to its clients.
    /// </summary>
    [ComVisible(true)]
    [Guid("D653D8CD-D717-5C0C-9BDC-6BBB82009611")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmServiceNoticeBoard
    {
        IAdmServiceNotice GetItem(object noticeId);

        int Count { get; }
    }
}
