using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Web interface directory properties section item group managed by params.
    /// </summary>
    [ComVisible(true)]
    [Guid("436B79CA-8AE2-5AE3-85AC-B55987B6A904")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDirectoryPropertiesSectionItemGroupManagedByParams : IAdmWebUIDirectoryPropertiesSectionItemDNParams
    {
        bool HideManagerCanUpdateMembership { get; set; }
    }
}
