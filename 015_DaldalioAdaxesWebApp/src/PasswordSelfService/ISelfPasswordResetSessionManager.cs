using System.Threading.Tasks;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Controllers;
using Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Pss;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
    public interface ISelfPasswordResetSessionManager
    {
        /// <summary>
        /// Creates a session-bound manager asynchronously from the reset model.
        /// </summary>
        Task<ISelfPasswordResetManager> CreatePssManager(SelfPasswordResetSessionModel passwordResetModel);

        /// <summary>
        /// The flag selects whether lookups go through brute-force protection.
        /// </summary>
        ISelfPasswordResetManager GetPssManager(string sessionId, bool bruteForceProtected);

        /// <summary>
        /// Returns false when the session cannot be renewed.
        /// </summary>
        bool RenewPssSession(string sessionId);

        bool IsSelfUnlockAccountEnabled(string username);

        /// <summary>
        /// Validates a captcha used to access a Self Password Reset session.
        /// </summary>
        /// <param name="sessionId">Session identifier.</param>
        /// <param name="captchaParameters">Parameters defined by the web application to validate the captcha.</param>
        /// <returns>true if captcha is successfully validated; otherwise, false.</returns>
        bool ValidateCaptcha(string sessionId, CaptchaParameters captchaParameters);        
    }
}
