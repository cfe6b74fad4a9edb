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
    }
}
