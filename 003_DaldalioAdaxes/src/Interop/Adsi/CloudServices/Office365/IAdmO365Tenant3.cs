/*
 * Extends IAdmO365Tenant2 with a read-write SourceAnchor string and its own parameterless ping.
 * The inherited members are unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Pipelined, COM-visible wrapper around AdmO365Tenant.
    /// </summary>
    [ComVisible(true)]
    [Guid("9C38E30B-03A8-51B0-9787-A84C5206C532")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365Tenant3 : IAdmO365Tenant2
    {
        string SourceAnchor { get; set; }

        void PingIAdmO365Tenant3();
    }
}
