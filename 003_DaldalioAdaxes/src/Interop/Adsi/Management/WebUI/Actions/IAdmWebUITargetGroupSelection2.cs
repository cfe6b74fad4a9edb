/*
 * Adds column settings and a no-argument method to the group target selection as a new interface
 * with its own GUID.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Specifies settings used to update the  object's properties.
    /// </summary>
    [ComVisible(true)]
    [Guid("6D0BC357-F9EE-5081-AF3E-1F14A2850A76")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUITargetGroupSelection2 : IAdmWebUITargetGroupSelection
    {
        IAdmWebUIColumnSettingsCustomization ColumnsCustomization { get; set; }

        /// <summary>
        /// Reordering these members changes their slots in the COM vtable and breaks early-bound
        /// clients.
        /// </summary>
        void PingIAdmWebUITargetGroupSelection2();
    }
}
