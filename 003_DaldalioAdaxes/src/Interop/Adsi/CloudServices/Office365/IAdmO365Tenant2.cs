/*
 * Adds remote-mailbox settings to the tenant: enable and disable values typed as object, and a
 * remote routing address string.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Pipelined, COM-visible wrapper around AdmO365Tenant.
    /// </summary>
    [ComVisible(true)]
    [Guid("7BE12392-CA1D-5A9F-8EC9-615A191213DC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365Tenant2 : IAdmO365Tenant
    {
        /// <summary>
        /// Typed as object, so any VARIANT crosses COM. The interface puts no limit on its content.
        /// </summary>
        object EnableRemoteMailboxes { get; set; }

        string RemoteMailboxesRemoteRoutingAddress { get; set; }

        object DisableRemoteMailboxes { get; set; }

        void PingIAdmO365Tenant2();
    }
}
