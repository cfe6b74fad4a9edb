using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Contains settings for the Web Portal copy object dialog.
    /// </summary>
    [ComVisible(true)]
    [Guid("66E9210B-0B5E-5AAC-A618-B648108A4AF1")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICopyObjectSettings
    {
        IAdmWebUIDisplayCheckboxOptions CopyGroupMembersOptions { get; set; }

        IAdmWebUIDisplayCheckboxOptions CopyGroupMembershipOptions { get; set; }
    }
}
