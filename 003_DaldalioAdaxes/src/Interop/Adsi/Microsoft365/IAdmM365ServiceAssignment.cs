using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    /// <summary>
    /// One service plan of a Microsoft 365 license and whether it is assigned.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmM365ServiceAssignment
    {
        IAdmM365Service Service { get; }

        bool Assigned { get; set; }

        bool AssignedModificationEnabled { get; set; }
    }
}
