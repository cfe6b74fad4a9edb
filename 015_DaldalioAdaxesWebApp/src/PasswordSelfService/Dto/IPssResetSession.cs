/*
 * Enumerations for password self-service reset: the verification factor types, and the error codes
 * a reset session can report, ranging from username lookup and account-state failures to attempt
 * limits and wrong codes or answers.
 */
namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Dto;

public enum PssFactorType
{
    Questions,

    Sms,

    Email,

    AuthApp
}

public enum PssResetSessionErrorCode
{
    Unknown,

    CaptchaRequired,

    InvalidUsername,

    UsernameIsAmbiguous,

    AccountIsBlocked,

    UserIsNotEnrolled,

    NoEffectivePolicy,

    MobileNumberIsNotSpecified,

    EmailIsNotSpecified,

    AccountIsDisabled,

    AccountIsExpired,

    PssDisabled,

    ServiceBusy,

    InvalidClientRequestKey,

    /// <summary>One message in place of the outcomes brute-force protection hides.</summary>
    GenericError,

    TooManyResetAttempts,

    TooManyVerificationAttempts,

    TooManyAnswers,

    InvalidVerificationCode,

    InvalidAnswer
}
