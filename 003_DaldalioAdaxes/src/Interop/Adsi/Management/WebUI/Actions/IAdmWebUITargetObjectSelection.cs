/*
 * Declares how a target object is chosen; beside the selection type and specific object, each
 * optional setting is a switch followed by its value, for example AllowedObjectTypesEnabled with
 * the AllowedObjectTypes string array.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Specifies settings used to update the  object's properties.
    /// </summary>
    [ComVisible(true)]
    [Guid("3E91ADEF-C9ED-538D-8457-EA0BC612E96C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUITargetObjectSelection
    {
        ADM_WEBUI_TARGETOBJECTSELECTION_ENUM SelectionType { get; set; }

        IAdmObjectReference SpecificObject { get; set; }

        bool MultipleSelectionEnabled { get; set; }

        bool BaseContainerEnabled { get; set; }

        IAdmObjectReference BaseContainer { get; set; }

        bool AllowedObjectTypesEnabled { get; set; }

        string[] AllowedObjectTypes { get; set; }

        bool LdapFilterEnabled { get; set; }

        string LdapFilter { get; set; }

        /// <summary>
        /// Unlike the other switches here, this one has no value after it.
        /// </summary>
        bool AutoStartSearchEnabled { get; set; }
    }
}
