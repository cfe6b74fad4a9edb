/*
 * Declares the account type between ADPrincipal and ADComputer, adding only a set of internal
 * property-name constants and a link to ADAccountTypeDescriptor through the TypeDescriptor
 * attribute. It declares no instance fields, and both constructors simply forward to the base
 * class, so construction with or without an AdsPath behaves exactly as ADPrincipal defines.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
    /// <summary>
    /// Represents the Active Directory account.
    /// </summary>
    [TypeDescriptor(typeof(ADAccountTypeDescriptor))]
    public class ADAccount : ADPrincipal
    {
        /// <summary>
        /// Each value equals its constant's name without the PropertyName suffix; for example,
        /// AccountExpirationDatePropertyName holds "AccountExpirationDate". These are plain strings
        /// of the kind that ADEntity.GetPropertyValue and SetPropertyValue take as property keys.
        /// </summary>
        internal const string AccountExpirationDatePropertyName = "AccountExpirationDate";
        internal const string AccountLockoutTimePropertyName = "AccountLockoutTime";
        internal const string AccountNotDelegatedPropertyName = "AccountNotDelegated";
        internal const string AllowReversiblePasswordEncryptionPropertyName = "AllowReversiblePasswordEncryption";
        internal const string BadLogonCountPropertyName = "BadLogonCount";
        internal const string CannotChangePasswordPropertyName = "CannotChangePassword";
        internal const string CertificatesPropertyName = "Certificates";
        internal const string DoesNotRequirePreAuthPropertyName = "DoesNotRequirePreAuth";
        internal const string EnabledPropertyName = "Enabled";
        internal const string HomedirRequiredPropertyName = "HomedirRequired";
        internal const string LastBadPasswordAttemptPropertyName = "LastBadPasswordAttempt";
        internal const string LastLogonDatePropertyName = "LastLogonDate";
        internal const string LockedOutPropertyName = "LockedOut";
        internal const string MNSLogonAccountPropertyName = "MNSLogonAccount";
        internal const string PasswordExpiredPropertyName = "PasswordExpired";
        internal const string PasswordLastSetPropertyName = "PasswordLastSet";
        internal const string PasswordNeverExpiresPropertyName = "PasswordNeverExpires";
        internal const string PasswordNotRequiredPropertyName = "PasswordNotRequired";
        internal const string PrimaryGroupPropertyName = "PrimaryGroup";
        internal const string ServicePrincipalNamesPropertyName = "ServicePrincipalNames";
        internal const string TrustedForDelegationPropertyName = "TrustedForDelegation";
        internal const string TrustedToAuthForDelegationPropertyName = "TrustedToAuthForDelegation";
        internal const string UseDESKeyOnlyPropertyName = "UseDESKeyOnly";
        /// <summary>
        /// ADComputer derives from this class, so its own name constants, such as DNSHostName and
        /// OperatingSystem, sit alongside these rather than replacing them.
        /// </summary>
        internal const string UserPrincipalNamePropertyName = "UserPrincipalName";

        /// <summary>
        /// Initializes a new instance of the <see cref="ADAccount"/> class.
        /// </summary>
        public ADAccount()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ADAccount"/> class using the specified path.
        /// </summary>
        /// <param name="adsPath">The account path.</param>
        public ADAccount(AdsPath adsPath)
            : base(adsPath)
        {
        }
    }
}
