/*
 * A read-only Lync pool as returned by FindAvailableLyncPools; its Fqdn is what
 * GetAvailableLyncPolicies takes as the pool.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
    /// <summary>
    /// A Lync server pool.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmLyncPoolInfo
    {
        string Fqdn { get; }

        string DisplayName { get; }
    }
}
