using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Contains settings for requiring or setting on all password options on reset password actions.
    /// </summary>
    [ComVisible(true)]
    [Guid("C316758F-A37A-53AA-A0CA-E6F087A7EEC3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIAllPasswordOptions
    {
        bool IsVisible { get; set; }

        bool IsReadOnly { get; set; }

        bool MustChangePasswordAtNextLogonDefaultValue { get; set; }

        bool CannotChangePasswordDefaultValue { get; set; }

        bool PasswordNeverExpiresDefaultValue { get; set; }

        bool LoadAccountOptionsForSingleUser { get; set; }
    }
}
