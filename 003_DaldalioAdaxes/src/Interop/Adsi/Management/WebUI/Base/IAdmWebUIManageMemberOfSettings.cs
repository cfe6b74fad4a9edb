/*
 * Declares settings for editing the groups an object belongs to: add and remove switches, a search
 * auto-start flag, indirect membership checkbox options and a group filter.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Settings for editing the groups an object belongs to.
    /// </summary>
    [ComVisible(true)]
    [Guid("03AFCC88-8527-557D-AC62-BE73CC63B0C5")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIManageMemberOfSettings
    {
        bool IsAddGroupEnabled { get; set; }

        bool AddGroupAutoStartSearchEnabled { get; set; }

        bool IsRemoveGroupEnabled { get; set; }

        IAdmWebUIDisplayCheckboxOptions IndirectMembershipOptions { get; set; }

        /// <summary>
        /// The same group filter type used by group target selection.
        /// </summary>
        IAdmWebUIGroupFilterSettings FilterSettings { get; set; }
    }
}
