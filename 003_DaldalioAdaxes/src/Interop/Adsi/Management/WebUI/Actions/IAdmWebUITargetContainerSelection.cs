/*
 * Declares how a target container is chosen; most settings come as a boolean switch next to the
 * value it names, such as RootContainerEnabled with RootContainer and LdapFilterEnabled with
 * LdapFilter.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines the ability to set a reference to the target container.
    /// </summary>
    [ComVisible(true)]
    [Guid("0B41AD38-27C0-5AF0-A09F-65DA1F43143D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUITargetContainerSelection
    {
        bool RootContainerEnabled { get; set; }

        IAdmObjectReference RootContainer { get; set; }

        bool ExcludeRootContainerSelectionEnabled { get; set; }

        bool DefaultContainerEnabled { get; set; }

        /// <summary>
        /// A second flag tied to DefaultContainer, alongside DefaultContainerEnabled.
        /// </summary>
        bool DefaultContainerForceUseEnabled { get; set; }

        IAdmObjectReference DefaultContainer { get; set; }

        bool SelectOnlyOrganizationalUnitsEnabled { get; set; }

        bool LdapFilterEnabled { get; set; }

        string LdapFilter { get; set; }

        /// <summary>
        /// Unlike most switches here, this one has no paired value.
        /// </summary>
        bool AutoStartSearchEnabled { get; set; }
    }
}
