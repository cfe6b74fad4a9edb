namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
    /// <summary>
    /// The reason carried by a self-service reset failure. 0 is the default for an unset reason.
    /// </summary>
    public enum SelfPasswordResetExceptionReason
    {
        Unspecified                     = 0,
        AccountIsBlocked                = 1,
        UserIsNotEnrolled               = 2,
        NoEffectivePolicy               = 3,
        SmsSettingsNotConfigured        = 4,
        MobileNumberIsNotSpecified      = 5,
        /// <summary>
        /// The cookie identifying the reset session is no longer valid.
        /// </summary>
        CookieExpired                   = 6,
        ServiceBusy                     = 7,
        EmailSettingsNotConfigured      = 8,
        NoEmailAddressesForVerification = 9,
        UserDoesNotExist                = 10,
        AccountIsDisabled               = 11,
        AccountIsExpired                = 12,
        PssDisabled                     = 13,
        /// <summary>Too many reset attempts for the account.</summary>
        TooManyResetAttempts            = 14,
        /// <summary>Too many wrong verification codes in the session.</summary>
        TooManyVerificationAttempts     = 15,
        /// <summary>Too many wrong answers to the security questions in the session.</summary>
        TooManyAnswers                  = 16,
        /// <summary>The SMS or e-mail verification code is wrong.</summary>
        InvalidVerificationCode         = 17,
        /// <summary>The answer to a security question is wrong.</summary>
        InvalidAnswer                   = 18,
        /// <summary>The user's enrollment data no longer fits the policy; the user must enroll again.</summary>
        UserEnrollmentDataIsOutdated    = 19,
        /// <summary>The user's enrolled challenges are not valid; the user must enroll again.</summary>
        ChallengesInvalid               = 20,
    }
}
