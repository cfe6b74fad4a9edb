/*
 * Declares the dual COM interface for the section listing the groups an object belongs to. It adds
 * the settings for managing those memberships.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// A section for group membership.
    /// </summary>
    [ComVisible(true)]
    [Guid("F1C6F09E-A46E-58D8-AEC9-3C70FCFD5CB2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMemberOfSection : IAdmWebUIDirectoryObjectViewSection
    {
        IAdmWebUIManageMemberOfSettings ManageMemberOfSettings { get; set; }
    }
}
