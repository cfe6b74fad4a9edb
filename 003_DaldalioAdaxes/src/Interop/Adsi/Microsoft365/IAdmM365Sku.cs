/*
 * Editable SKU object on IAdmTop and IADs; its identifiers and unit counts are read-only, while
 * Enabled, CustomDisplayName and Services can be set.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    [Guid("E7E92347-3DA0-4F57-A703-8EB9C5168119"),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    ComVisible(true)]
    public interface IAdmM365Sku : Interop.Adsi.IAdmTop, Interop.Adsi.IADs
    {
        string SkuId { get; }
        string AccountSkuId { get; }
        string SkuPartNumber { get; }
        int TotalUnits { get; }
        int ConsumedUnits { get; }
        string CustomDisplayName { get; set; }
        string DefaultDisplayName { get; }
        bool Enabled { get; set; }
        IAdmM365Service[] Services { get; set; }
        /// <summary>
        /// Takes a candidate service array and returns a bool, with any warning text passed back
        /// through the out string.
        /// </summary>
        bool ValidateServices(IAdmM365Service[] servicesArg, out string warningArg);
    }
}
