using System;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
    /// <summary>
    /// Flags of the userAccountControl attribute; the numbers are those of the native ADS_USER_FLAG_ENUM.
    /// </summary>
    [Flags]
    public enum ADS_USER_FLAG_ENUM
    {
        ADS_UF_SCRIPT = 0x1,
        ADS_UF_ACCOUNTDISABLE = 0x2,
        ADS_UF_HOMEDIR_REQUIRED = 0x8,
        ADS_UF_LOCKOUT = 0x10,
        ADS_UF_PASSWD_NOTREQD = 0x20,
        ADS_UF_PASSWD_CANT_CHANGE = 0x40,
        ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED = 0x80,
        ADS_UF_TEMP_DUPLICATE_ACCOUNT = 0x100,
        ADS_UF_NORMAL_ACCOUNT = 0x200,
        ADS_UF_INTERDOMAIN_TRUST_ACCOUNT = 0x800,
        ADS_UF_WORKSTATION_TRUST_ACCOUNT = 0x1000,
        ADS_UF_SERVER_TRUST_ACCOUNT = 0x2000,
        ADS_UF_DONT_EXPIRE_PASSWD = 0x10000,
        ADS_UF_MNS_LOGON_ACCOUNT = 0x20000,
        ADS_UF_SMARTCARD_REQUIRED = 0x40000,
        ADS_UF_TRUSTED_FOR_DELEGATION = 0x80000,
        ADS_UF_NOT_DELEGATED = 0x100000,
        ADS_UF_USE_DES_KEY_ONLY = 0x200000,
        ADS_UF_DONT_REQUIRE_PREAUTH = 0x400000,
        ADS_UF_PASSWORD_EXPIRED = 0x800000,
        ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION = 0x1000000,
        ADS_UF_NO_AUTH_DATA_REQUIRED = 0x2000000,
        ADS_UF_PARTIAL_SECRETS_ACCOUNT = 0x4000000,
        /// <summary>
        /// Virtual flag: "must change password at next logon". It is never written to
        /// userAccountControl (UserAccountControlHelper turns it into pwdLastSet), so it takes a bit
        /// the directory does not use.
        /// </summary>
        ADAXES_UF_MUST_CHANGE_PASSWD_AT_LOGON = 0x20000000,
    }
}
