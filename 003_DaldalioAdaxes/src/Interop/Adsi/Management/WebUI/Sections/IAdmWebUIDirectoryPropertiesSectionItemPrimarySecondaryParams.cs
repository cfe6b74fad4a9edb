using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Web interface directory properties section item primary secondary params.
    /// </summary>
    [ComVisible(true)]
    [Guid("49108497-4529-5F75-90DF-4C7485421B4C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams
    {
        bool DisplaySecondaryPropertyEnabled { get; set; }
    }
}
