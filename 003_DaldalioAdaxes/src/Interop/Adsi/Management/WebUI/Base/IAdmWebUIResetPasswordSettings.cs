/*
 * Reset-password page settings: a template string, visibility and enable flags for page links and
 * actions, a mode enum, and two get-only option objects.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Password reset page options.
    /// </summary>
    [ComVisible(true)]
    [Guid("D3207D3E-80F5-52B5-9E13-748278C8B9B3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIResetPasswordSettings
    {
        string DefaultTemplate { get; set; }

        bool IsPasswordReadOnly { get; set; }

        bool IsGenerateLinkVisible { get; set; }

        bool IsSpelloutLinkVisible { get; set; }

        bool IsViewPasswordPolicyLinkVisible { get; set; }

        bool IsUnlockAccountEnabled { get; set; }

        bool IsSendSmsVerificationEnabled { get; set; }

        bool IsModifyAccountOptionsEnabled { get; set; }

        ADM_WEBUI_RESET_PASSWORD_OPS_MODE_ENUM Mode { get; set; }

        /// <summary>
        /// Get-only, so the checkbox options are edited on the returned object rather than
        /// replaced; AllPasswordOptions works the same way.
        /// </summary>
        IAdmWebUIMustChangePasswordOptions MustChangePasswordOptions { get; }

        IAdmWebUIAllPasswordOptions AllPasswordOptions { get; }
    }
}
