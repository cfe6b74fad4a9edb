using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing
{
    /// <summary>
    /// Contains settings for a mouseover popup for an object type.
    /// </summary>
    [ComVisible(true)]
    [Guid("F203F884-5518-5B3D-93E1-B926746AC4D7")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMouseoverPopupSettingsForObjectType
    {
        bool Enabled { get; set; }

        string ObjectType { get; set; }

        string[] DisplayAttributes { get; set; }
    }
}
