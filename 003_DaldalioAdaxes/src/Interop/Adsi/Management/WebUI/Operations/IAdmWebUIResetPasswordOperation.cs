/*
 * Declares the dual COM interface for the Web interface reset password operation. It adds a
 * settings object and a custom message object to IAdmWebUIOperation2.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Web interface reset password operation.
    /// </summary>
    [ComVisible(true)]
    [Guid("366050D1-EB0A-5FAE-BB07-4417394DB5CA")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIResetPasswordOperation : IAdmWebUIOperation2
    {
        /// <summary>
        /// Named Parameters but typed as reset password settings; IAdmWebUIRestoreObjectOperation
        /// uses the same name for a different settings type.
        /// </summary>
        IAdmWebUIResetPasswordSettings Parameters { get; set; }

        IAdmWebUICustomMessage CustomMessage { get; set; }
    }
}
