/*
 * Declares the dual COM interface for the section listing a group's members. It adds the settings
 * for managing them, in parallel with IAdmWebUIMemberOfSection.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Web interface members section.
    /// </summary>
    [ComVisible(true)]
    [Guid("A314395E-B580-5701-9DEF-883B9BCA11E7")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMembersSection : IAdmWebUIDirectoryObjectViewSection
    {
        IAdmWebUIManageGroupMembersSettings ManageMembersSettings { get; set; }
    }
}
