/*
 * Configures sign-in brute-force protection. It has a master flag and three countermeasures
 * (captcha, delayed response and a security question), each pairing an enable flag with an
 * attempts count. It also has a generic-error flag, a warning limit and captcha details.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Brute-force attack protection configuration settings for sign-in page.
    /// </summary>
    [ComVisible(true)]
    [Guid("EABBC18A-3F9E-5A09-9D29-F36EE20A02AF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInBruteForceProtectionSettings
    {
        bool Enabled { get; set; }

        bool CaptchaEnabled { get; set; }

        int CaptchaAttemptsCount { get; set; }

        bool DelayResponseEnabled { get; set; }

        int DelayResponseAttemptsCount { get; set; }

        bool SecurityQuestionEnabled { get; set; }

        int SecurityQuestionAttemptsCount { get; set; }

        string SecurityQuestionText { get; set; }

        /// <summary>
        /// Held as a plain read-write string beside the question text.
        /// </summary>
        string SecurityQuestionAnswer { get; set; }

        bool ShowGenericErrorMessageEnabled { get; set; }

        int InvalidLoginWarningLimit { get; set; }

        IAdmWebUICaptchaSettings CaptchaSettings { get; set; }
    }
}
