/*
 * Declares the restore object action: a dual COM interface exposing, read-only, its settings
 * customization and the object to act on.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    [ComVisible(true)]
    [Guid("17A72891-0610-5584-9F13-D9A35A1A101E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIRestoreObjectAction : IAdmWebUIAction
    {
        IAdmWebUIRestoreObjectSettingsCustomization RestoreObjectSettingsCustomization { get; }

        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
