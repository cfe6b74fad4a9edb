/*
 * Exposes one password-reset session: read-only properties tell the caller which verification
 * methods are enabled and their settings, and methods carry out each step, from CAPTCHA and
 * security questions through SMS, email or TOTP codes to unlocking the account or setting a new
 * password. The checks are asynchronous and return Task or Task<bool>, while sending codes,
 * unlocking and resetting are synchronous void calls.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.AccessControl.Captcha;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.Directory.Password;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService.Reset
{
    public interface IPssResetManager
    {
        bool        QuestionsAndAnswersEnabled { get; }

        /// <summary>
        /// Answers go to AnswerQuestionAsync by index, and the question text for that index comes
        /// from GetQuestion.
        /// </summary>
        int         NumberQuestionsToAnswer { get; }

        bool        AnswersAreCaseSensitive { get; }

        bool        SmsVerificationEnabled { get; }

        string      SmsVerificationMobileNumber { get; }

        int         SmlVerificationCodeLength { get; }

        bool        EmailVerificationEnabled { get; }

        string[]    EmailVerificationAddresses { get; }

        int         EmailVerificationCodeLength { get; }

        bool TotpVerificationEnabled { get; }

        ADM_TOTPENROLLMENTAPPLICATION_ENUM TotpApplication { get; }

        int         TotpCodeLength { get; }

        bool        CanAccountBeUnlocked { get; }
        
        bool        PasswordAutoGenerationEnabled { get; }

        // Captcha

        Task    VerifyCaptchaAsync( CaptchaPuzzle puzzle, byte[][] solutions );

        // Q&A

        string  GetQuestion( int questionIndexArg );

        /// <summary>
        /// The bool reports the check for this single question index.
        /// </summary>
        Task<bool>  AnswerQuestionAsync( int questionIndex, string answer );

        // SMS

        void    SendSmsVerificationCode();

        // Email

        void    SendEmailVerificationCode();

        // SMS/Email

        Task<bool>  CheckVerificationCodeAsync( string verificationCode );

        /// <summary>
        /// Since Adaxes 2024.1 / SDK 3.24.
        /// </summary>
        void    SetSelfServiceClientRequestKey( string requestKeyArg );

        /// <summary>
        /// Since Adaxes 2024.1 / SDK 3.24.
        /// </summary>
        string  GetSelfServiceClientResponseKey();

        /// <summary>
        /// Since Adaxes 2024.1 / SDK 3.24.
        /// </summary>
        void    ValidateSelfServiceClientRequestKey( string requestKeyArg );

        // Google Authenticator

        Task<bool> CheckTotpVerificationCodeAsync( string verificationCode );

        // Password

        string  GeneratePassword();

        /// <summary>
        /// Requirements come back as structured DTOs, while GetPasswordPolicyHtml gives the policy
        /// as HTML text.
        /// </summary>
        PasswordRequirementDto[]    GetPasswordRequirements();

        string GetPasswordPolicyHtml();

        // Account unlock

        void    UnlockAccount();

        /// <summary>
        /// Operation info is fetched separately from the void UnlockAccount and ResetPassword calls
        /// that do the work.
        /// </summary>
        IAdmOperationInfo GetUnlockAccountInfo();

        // Password reset

        void    ResetPassword( string newPassword );

        IAdmOperationInfo   GetResetPasswordInfo();
    }
}
