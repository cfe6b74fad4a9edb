/*
 * Read-only SKU snapshot: unlike IAdmM365Sku it has no setters, a single DisplayName instead of
 * custom and default names, and an IsUnavailable flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    [Guid("6F4101B1-8896-400A-900E-AD6AB5458758"),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    ComVisible(true)]
    public interface IAdmM365SkuInfo
    {
        string SkuId { get; }
        string AccountSkuId { get; }
        string SkuPartNumber { get; }
        int TotalUnits { get; }
        int ConsumedUnits { get; }
        string DisplayName { get; }
        bool IsUnavailable { get; }

    }
}
