/*
 * Starts and manages mailbox export requests: CreateMailboxExportRequest takes a file path and
 * limits on bad and large items and returns a string, and the other three methods each take a
 * request ID string to fetch details, cancel or delete a request.
 */
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Management;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    [ComVisible(true)]
    [Guid("F71BE074-8452-49D2-8CC7-6AB6691E0D8B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExportExchangeMailboxOps
    {
        string CreateMailboxExportRequest(string filePathArg, int badItemLimitArg, int largeItemLimitArg);
        IAdmExportExchangeMailboxRequestInfo GetMailboxExportRequestInfo(string requestIdArg, bool includeReportArg);
        void CancelMailboxExportRequest(string requestIdArg);
        void DeleteMailboxExportRequest(string requestIdArg);
        void PingIAdmExportExchangeMailboxOps();

    }
}
