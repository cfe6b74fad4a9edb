using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Represents the settings customization of the restore an object action.
    /// </summary>
    [ComVisible(true)]
    [Guid("83C2D07C-F136-55B7-8486-5B7F3CBCBA10")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIRestoreObjectSettingsCustomization
    {
        bool OverrideDefaults { get; set; }

        IAdmWebUIRestoreObjectSettings CustomizedValue { get; set; }
    }
}
