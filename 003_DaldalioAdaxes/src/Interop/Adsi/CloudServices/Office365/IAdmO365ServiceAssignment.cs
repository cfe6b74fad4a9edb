using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Defines an assignment of a service to an Office 365 account.
    /// </summary>
    [ComVisible(true)]
    [Guid("24B6E28E-6549-5A68-B42E-E7AE98D2648E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365ServiceAssignment
    {
        IAdmO365Service Service { get; }

        bool Assigned { get; set; }

        bool AssignedModificationEnabled { get; set; }
    }
}
