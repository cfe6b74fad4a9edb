using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    /// <summary>
    /// A Microsoft 365 license (SKU) of an account: whether it is assigned and its service plans.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmM365License
    {
        IAdmM365SkuInfo Sku { get; }

        bool Assigned { get; set; }

        bool AssignedModificationEnabled { get; set; }

        IAdmM365ServiceAssignment[] Services { get; }
    }
}
