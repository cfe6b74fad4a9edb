/*
 * Extends the auto-logon settings, which supply the inherited Enabled flag, with a logon type
 * choice, SAML settings and a source to copy SAML settings from.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Automatic logon configuration settings, container for two-factor authentication methods settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("DBDD70E9-C694-5C4D-A6F0-0436DDA88D9D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInAutoLogonSettings2 : IAdmWebUISignInAutoLogonSettings
    {
        ADM_WEBUI_AUTOLOGONTYPE_ENUM AutoLogonType { get; set; }

        IAdmWebUISignInSamlSettings SamlSettings { get; set; }

        /// <summary>
        /// A string rather than an IAdmWebUISignInSamlSettings reference, so it holds a textual
        /// reference, not the settings themselves.
        /// </summary>
        string CopySamlSettingsFrom { get; set; }

        /// <summary>
        /// Takes no arguments and returns nothing; only this version declares it.
        /// </summary>
        void PingIAdmWebUISignInAutoLogonSettings2();
    }
}
