/*
 * Adds requests to move a mailbox to and from M365 on top of IAdmMoveExchangeMailboxOps, and
 * unlike the other interfaces here it carries no COM attributes. Each O365 method keeps the
 * parameters of its M365 counterpart and is marked obsolete, so existing callers still compile,
 * only with a warning.
 */
using System;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    public interface IAdmMoveExchangeMailboxOps2 : IAdmMoveExchangeMailboxOps
    {
        void CreateMoveMailboxToM365Request(string mrsProxyHostNameArg, string targetDeliveryDomainArg, 
            int badItemLimitArg, int largeItemLimitArg);
        [ObsoleteAttribute("Use CreateMoveMailboxToM365Request instead.")]
        void CreateMoveMailboxToO365Request(string mrsProxyHostNameArg, string targetDeliveryDomainArg,
            int badItemLimitArg, int largeItemLimitArg);
        /// <summary>
        /// Moving back from M365 takes a remote target database in addition to every argument of
        /// the move to M365.
        /// </summary>
        void CreateMoveMailboxFromM365Request(string remoteTargetDatabaseArg, 
            string mrsProxyHostNameArg, string targetDeliveryDomainArg,
            int badItemLimitArg, int largeItemLimitArg);
        [ObsoleteAttribute("Use CreateMoveMailboxFromM365Request instead.")]
        void CreateMoveMailboxFromO365Request(string remoteTargetDatabaseArg,
            string mrsProxyHostNameArg, string targetDeliveryDomainArg,
            int badItemLimitArg, int largeItemLimitArg);        
        void PingIAdmMoveExchangeMailboxOps2();
    }
}
