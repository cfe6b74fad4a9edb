using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing
{
    /// <summary>
    /// Represents settings that are specific for an object type and specify how the type is displayed in the Web Portal UI.
    /// </summary>
    [ComVisible(true)]
    [Guid("4934356A-ACBB-542F-AFCB-3782E168A393")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIBrowsingObjectTypeSettings
    {
        string ObjectType { get; set; }

        bool IsContainer { get; set; }

        int IconIndex { get; set; }
    }
}
