/*
 * Bit flags for ADSI binding calls, combined with OR.
 */
using System;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// Binding options; the numbers are those of the native ADS_AUTHENTICATION_ENUM.
    /// </summary>
    [Flags]
    public enum ADS_AUTHENTICATION_ENUM
    {
        ADS_SECURE_AUTHENTICATION = 0x1,
        ADS_USE_ENCRYPTION = 0x2,
        /// <summary>
        /// This shares 0x2 with ADS_USE_ENCRYPTION, so a value cannot show which of the two names
        /// was meant.
        /// </summary>
        ADS_USE_SSL = 0x2,
        ADS_READONLY_SERVER = 0x4,
        ADS_PROMPT_CREDENTIALS = 0x8,
        ADS_NO_AUTHENTICATION = 0x10,
        ADS_FAST_BIND = 0x20,
        ADS_USE_SIGNING = 0x40,
        ADS_USE_SEALING = 0x80,
        ADS_USE_DELEGATION = 0x100,
        ADS_SERVER_BIND = 0x200,
        ADS_NO_REFERRAL_CHASING = 0x400,
        /// <summary>
        /// The cast has to be unchecked because 0x80000000 is outside the int range; the result is
        /// the sign bit.
        /// </summary>
        ADS_AUTH_RESERVED = unchecked((int)0x80000000),
    }
}
