using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    /// <summary>
    /// Creates answer images and checks submitted answers.
    /// </summary>
    public interface ICaptchaService
    {
        /// <summary>
        /// Create the captcha image using configuration options.
        /// </summary>
        /// <param name="themeMode">Application theming mode.</param>
        /// <returns>Returns a captcha image object.</returns>
        CaptchaImage CreateImage(ADM_THEMING_MODE_ENUM themeMode);

        /// <summary>
        /// Validates if captcha text for the specified captcha image Id is valid.
        /// </summary>
        /// <param name="text">The entered captcha text to validate.</param>
        /// <param name="id">The captcha image id the text was entered for.</param>
        /// <returns>True if valid, false otherwise.</returns>
        bool IsValid(string text, string id);
    }
}
