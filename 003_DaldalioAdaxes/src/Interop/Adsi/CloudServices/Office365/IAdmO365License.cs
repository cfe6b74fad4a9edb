/*
 * Pairs a read-only SKU with whether it is assigned to the account and whether that assignment may
 * be changed.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Microsoft 365 license.
    /// </summary>
    [ComVisible(true)]
    [Guid("90213A6C-8563-530F-B397-583B95016444")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365License
    {
        IAdmO365SkuInfo Sku { get; }

        bool Assigned { get; set; }

        bool AssignedModificationEnabled { get; set; }
    }
}
