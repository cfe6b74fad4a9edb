/*
 * Describes one SKU with its unit counts, a display name the caller may override, an enabled flag
 * and its service plans. It also checks a proposed set of services against itself.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    [ComVisible(true)]
    [Guid("301D5DEF-6B15-5B3C-AF4E-D84B6E35A31B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365Sku
    {
        string SkuId { get; }

        string AccountSkuId { get; }

        string SkuPartNumber { get; }

        int TotalUnits { get; }

        int ConsumedUnits { get; }

        string CustomDisplayName { get; set; }

        string DefaultDisplayName { get; }

        bool Enabled { get; set; }

        IAdmO365Service[] Services { get; set; }

        /// <summary>
        /// Unlike IAdmO365Account2.ValidateServices, it takes no SKU part number, because the SKU
        /// is this object.
        /// </summary>
        bool ValidateServices(IAdmO365Service[] servicesArg, out string warningArg);
    }
}
