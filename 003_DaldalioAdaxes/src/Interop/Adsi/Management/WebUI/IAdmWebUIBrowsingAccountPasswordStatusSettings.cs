/*
 * Holds whether account and password status is shown, which statuses are shown, and two day counts
 * stored as plain ints.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface browsing account password status settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("B346A9FC-B04E-5677-A03E-65B813FF1372")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIBrowsingAccountPasswordStatusSettings
    {
        bool DisplayStatusEnabled { get; set; }

        ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM DisplayStatus { get; set; }

        /// <summary>
        /// The day counts are int with no range given in the interface, and each is a separate
        /// property from DisplayStatusEnabled.
        /// </summary>
        int AccountExpirationAfterDays { get; set; }

        int PasswordExpirationAfterDays { get; set; }
    }
}
