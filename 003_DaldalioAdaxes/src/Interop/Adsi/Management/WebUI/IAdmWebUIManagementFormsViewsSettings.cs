/*
 * Exposes per-object-type form and view configurations as one getter-only collection, so callers
 * work through IAdmWebUIObjectTypeConfigurationsCollection. A type configuration reaches it
 * through ManagementFormsViewsSettings.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface management forms views settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("69EB5919-9760-5EC8-8165-A2F0776352B7")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIManagementFormsViewsSettings
    {
        IAdmWebUIObjectTypeConfigurationsCollection ObjectTypes { get; }
    }
}
