/*
 * Declares how a target group is chosen: a selection type, a specific group reference, a base
 * container with its switch, and group filter settings held as a separate interface.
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
    [Guid("50AAF3D3-3D4D-5131-9135-221BA22750C3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUITargetGroupSelection
    {
        ADM_WEBUI_TARGETGROUPSELECTION_ENUM SelectionType { get; set; }

        IAdmObjectReference SpecificGroup { get; set; }

        bool MultipleSelectionEnabled { get; set; }

        bool BaseContainerEnabled { get; set; }

        IAdmObjectReference BaseContainer { get; set; }

        /// <summary>
        /// The same filter type that IAdmWebUIManageMemberOfSettings uses.
        /// </summary>
        IAdmWebUIGroupFilterSettings FilterSettings { get; set; }

        bool AutoStartSearchEnabled { get; set; }
    }
}
