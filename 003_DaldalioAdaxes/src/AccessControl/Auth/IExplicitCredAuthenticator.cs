/*
 * Extends the base authenticator with credential input: the username, a security answer and a
 * password through async setters, captcha verification, and combined credentials through
 * SetCredentials. It also exposes state a caller reads between those steps, such as whether
 * credentials are required, the pending security question, whether self password reset is allowed,
 * the reason a password change is required, and TOTP operations. A third group covers changing the
 * password: generating a candidate, listing requirements as DTOs, getting operation info, and
 * applying the change.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.AccessControl.Captcha;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Models.Directory.Password;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Authenticates users with explicitly specified credentials.
    /// </summary>
    public interface IExplicitCredAuthenticator : IAuthenticator
    {
        #region IExplicitCredAuthenticator Members

        bool AreCredentialsRequired { get; }

        string Username { get; }

        Guid? UserGuid { get; }

        string QuestionToAnswer { get; }

        bool SelfPasswordResetAllowed { get; }

        AuthenticationChangePasswordReason? ChangePasswordReason { get; }

        IAuthenticationTotpOps Totp { get; }

        Task VerifyCaptchaAsync(CaptchaPuzzle puzzle, byte[][] solutions);

        Task SetUsernameAsync(string username);

        Task SetAnswerAsync(string answer);

        Task SetPasswordAsync(string password);

        void ChangePassword(string newPassword);

        IAdmOperationInfo GetChangeOperationInfo();

        string GenerateNewPassword();

        PasswordRequirementDto[] GetNewPasswordRequirements();

        void SetCredentials(AuthSetCredentialsParams setParams);

        void ImitateSignTo(string applicationName);

        #endregion IExplicitCredAuthenticator Members
    }
}
