/*
 * Wraps a userAccountControl flag word in an immutable value type that answers one question per
 * bit. Each boolean property masks the stored word with a single flag and tests for a non-zero
 * result, while Or and Reset return new instances with bits set or cleared, leaving the original
 * unchanged.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

internal readonly struct UserAccountControlFlags
{
    // The "must change password at next logon" flag.
    private const ADS_USER_FLAG_ENUM MustChangePasswordAtLogonFlag = (ADS_USER_FLAG_ENUM)int.MinValue;

    /// <summary>
    /// The only state; because the struct is read-only, every change goes through Or or Reset and
    /// yields a copy.
    /// </summary>
    private readonly ADS_USER_FLAG_ENUM flags;

    public UserAccountControlFlags(ADS_USER_FLAG_ENUM flags)
    {
        this.flags = flags;
    }

    public bool MustChangePasswordAtLogon => (flags & MustChangePasswordAtLogonFlag) != default;

    public bool Script => (flags & ADS_USER_FLAG_ENUM.ADS_UF_SCRIPT) != default;

    public bool AccountDisable => (flags & ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != default;

    public bool HomeDirectoryRequired => (flags & ADS_USER_FLAG_ENUM.ADS_UF_HOMEDIR_REQUIRED) != default;

    public bool LockOut => (flags & ADS_USER_FLAG_ENUM.ADS_UF_LOCKOUT) != default;

    public bool PasswordNotRequired => (flags & ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD) != default;

    public bool PasswordCanNotChange => (flags & ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE) != default;

    public bool EncryptedTextPasswordAllowed => (flags & ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED) != default;

    public bool DuplicatedAccount => (flags & ADS_USER_FLAG_ENUM.ADS_UF_TEMP_DUPLICATE_ACCOUNT) != default;

    public bool NormalAccount => (flags & ADS_USER_FLAG_ENUM.ADS_UF_NORMAL_ACCOUNT) != default;

    public bool InterDomainTrustAccount => (flags & ADS_USER_FLAG_ENUM.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT) != default;

    public bool WorkstationTrustAccount => (flags & ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT) != default;

    public bool ServerTrustAccount => (flags & ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != default;

    public bool PasswordNotExpired => (flags & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) != default;

    public bool MnsLogonAccount => (flags & ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT) != default;

    public bool SmartCardRequired => (flags & ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED) != default;

    public bool TrustedForDelegation => (flags & ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION) != default;

    public bool NotDelegated => (flags & ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED) != default;

    public bool UseDesKeyOnly => (flags & ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY) != default;

    public bool NoPreAuthRequired => (flags & ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH) != default;

    public bool PasswordExpired => (flags & ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED) != default;

    public bool TrustedToAuthenticateForDelegation => (flags & ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION) != default;

    public bool NoAuthDataRequired => (flags & ADS_USER_FLAG_ENUM.ADS_UF_NO_AUTH_DATA_REQUIRED) != default;

    public bool PartialSecretsAccount => (flags & ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT) != default;

    /// <summary>
    /// Returns the raw word as int; when the must-change flag, which is the sign bit, is set, the
    /// result is negative.
    /// </summary>
    public int Flags => (int)flags;

    /// <summary>
    /// Sets the given bits on a copy, e.g. a disabled account with Or(ADS_UF_PASSWD_CANT_CHANGE)
    /// gives a copy reporting both AccountDisable and PasswordCanNotChange.
    /// </summary>
    public UserAccountControlFlags Or(ADS_USER_FLAG_ENUM value) => new UserAccountControlFlags(flags | value);

    /// <summary>
    /// Clears the given bits by AND with their complement; for a word holding the disable and
    /// normal-account bits, Reset(ADS_UF_ACCOUNTDISABLE) leaves only NormalAccount true, and
    /// resetting a bit already clear changes nothing.
    /// </summary>
    public UserAccountControlFlags Reset(ADS_USER_FLAG_ENUM value) => new UserAccountControlFlags(flags & ~value);
}
