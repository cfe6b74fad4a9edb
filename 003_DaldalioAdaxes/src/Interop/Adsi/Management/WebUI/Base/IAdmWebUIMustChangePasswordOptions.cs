/*
 * Three read-write flags for one password-change checkbox on a dual COM interface, reached through
 * the get-only MustChangePasswordOptions of the reset password settings.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Options for the must-change-password-at-next-logon checkbox.
    /// </summary>
    [ComVisible(true)]
    [Guid("CE0619D1-A201-5F45-B5F5-CA8A518272B6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMustChangePasswordOptions
    {
        bool IsVisible { get; set; }

        bool IsReadOnly { get; set; }

        bool MustChangePasswordAtNextLogonDefaultValue { get; set; }
    }
}
