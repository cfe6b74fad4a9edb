/*
 * Exposes to COM the restore-object options: two switches about the restored name and location,
 * plus a target container selection whose type comes from the Actions namespace, which is why that
 * namespace is imported.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Represents the settings customization of the restore an object action.
    /// </summary>
    [ComVisible(true)]
    [Guid("E2B89EE1-5642-57CB-B26B-F8AE79E19D31")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIRestoreObjectSettings
    {
        bool AlwaysUseOriginalName { get; set; }

        bool AlwaysRestoreToLastKnownLocation { get; set; }

        IAdmWebUITargetContainerSelection TargetContainerSelection { get; set; }
    }
}
