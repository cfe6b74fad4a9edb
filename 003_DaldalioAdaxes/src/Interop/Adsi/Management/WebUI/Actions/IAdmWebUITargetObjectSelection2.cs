/*
 * Adds column settings and a no-argument method to the object target selection as a new interface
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
    [Guid("1F12F8D5-0579-539B-8769-C80A3E620D6D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUITargetObjectSelection2 : IAdmWebUITargetObjectSelection
    {
        /// <summary>
        /// The same customization type used by the group and container selections.
        /// </summary>
        IAdmWebUIColumnSettingsCustomization ColumnsCustomization { get; set; }

        void PingIAdmWebUITargetObjectSelection2();
    }
}
