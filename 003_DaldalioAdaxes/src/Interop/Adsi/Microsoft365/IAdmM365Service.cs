/*
 * Dual COM interface for one service inside a SKU; only ServiceName, Enabled and CustomDisplayName
 * are settable, while the service and default display names are read-only.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    [Guid("85594FF6-97A7-4765-9ABF-0876F64619CC"),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    ComVisible(true)]
    public interface IAdmM365Service
    {
        string ServiceName { get; set; }

        string ServiceDisplayName { get; }

        bool Enabled { get; set; }

        bool AutoAssignable { get; }

        bool Unavailable { get; }

        string CustomDisplayName { get; set; }

        string DefaultDisplayName { get; }

    }
}
