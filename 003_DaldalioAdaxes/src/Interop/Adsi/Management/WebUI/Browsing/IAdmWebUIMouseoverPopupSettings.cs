using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing
{
    /// <summary>
    /// Settings of the popup shown when the mouse is over an object.
    /// </summary>
    [ComVisible(true)]
    [Guid("80B7E9E1-1768-5F1B-BD04-CA86222056F2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMouseoverPopupSettings
    {
        bool Enabled { get; set; }

        IAdmWebUIMouseoverPopupSettingsForObjectType[] Settings { get; set; }
    }
}
