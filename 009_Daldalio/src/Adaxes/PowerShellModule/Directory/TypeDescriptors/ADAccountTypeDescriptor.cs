/*
 * Describes the ADAccount entity by registering a property descriptor for each account property on
 * top of the principal properties. Each descriptor pairs a public name, a .NET type, a value
 * processor that reads and writes the backing directory attribute, and flags that control getting,
 * setting and default loading. AddCriteriaItemAdjustments maps the same property names to the
 * attributes used when a search filter names them. FetchObjectLdapFilter and FetchObjectTypes
 * combine the computer and user type descriptors, so fetching accounts matches either class. The
 * nested factory creates ADAccount instances for objects of class user or computer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors;

namespace Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors
{
    /// <summary>
    /// Represents a type descriptor of the ADAccount entity.
    /// </summary>
    internal class ADAccountTypeDescriptor : ADPrincipalTypeDescriptor
    {
        /// <summary>
        /// Ties this descriptor to the ADAccount entity type, which is how descriptors are looked
        /// up by entity type.
        /// </summary>
        public override Type ADEntityType
        {
            get { return typeof(ADAccount); }
        }        

        /// <summary>
        /// Registers each descriptor under its own PropertyName through the indexer. The indexer
        /// replaces an existing entry instead of throwing, so a name already registered by the base
        /// class takes the definition given here.
        /// </summary>
        protected override void AddProperties(IDictionary<string, ADPropertyDescriptor> container)
        {
            // The base call must come first. If it ran after these assignments, its entries would
            // overwrite any same-named account descriptor.
            base.AddProperties(container);

            // AccountExpirationDate has a dedicated processor and is both readable and writable.
            var tmpAccountExpirationDateDescriptor = new ADPropertyDescriptor(
                "AccountExpirationDate", 
                typeof(DateTime),
                new AccountExpirationDatePropertyValueProcessor(),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpAccountExpirationDateDescriptor.PropertyName] = tmpAccountExpirationDateDescriptor;

            // Only HasGetter is set, so AccountLockoutTime is read from lockoutTime but cannot be
            // written through this property.
            var tmpAccountLockoutTimeDescriptor = new ADPropertyDescriptor("AccountLockoutTime", typeof(DateTime),
                new DateTimeLargeIntegerPropertyValueProcessor("lockoutTime"),
                ADPropertyFlags.HasGetter);
            container[tmpAccountLockoutTimeDescriptor.PropertyName] = tmpAccountLockoutTimeDescriptor;

            // Each userAccountControl flag property is a bool built from one ADS_USER_FLAG_ENUM
            // mask bit. All of them pass inverted = false except Enabled.
            var tmpAccountNotDelegatedDescriptor = CreateUserAccountControlDescriptor("AccountNotDelegated", 
                new UserAccountControlPropertyValueProcessor(ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED, false),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpAccountNotDelegatedDescriptor.PropertyName] = tmpAccountNotDelegatedDescriptor;

            var tmpAllowReversiblePasswordEncryptionDescriptor = CreateUserAccountControlDescriptor("AllowReversiblePasswordEncryption", 
                new UserAccountControlPropertyValueProcessor(ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED, false),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpAllowReversiblePasswordEncryptionDescriptor.PropertyName] = tmpAllowReversiblePasswordEncryptionDescriptor;

            // BadLogonCount is a read-only int taken from badPwdCount.
            var tmpBadLogonCountDescriptor = new ADPropertyDescriptor("BadLogonCount", typeof(int),
                new Int32PropertyValueProcessor("badPwdCount"),
                ADPropertyFlags.HasGetter);
            container[tmpBadLogonCountDescriptor.PropertyName] = tmpBadLogonCountDescriptor;

            // CannotChangePassword uses its own processor rather than a userAccountControl bit.
            // Its search mapping below also uses a separate attribute.
            var tmpCannotChangePasswordDescriptor = new ADPropertyDescriptor(
                "CannotChangePassword", 
                typeof(bool),
                new CanNotChangePasswordPropertyValueProcessor(),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpCannotChangePasswordDescriptor.PropertyName] = tmpCannotChangePasswordDescriptor;

            // Certificates are exposed as X509Certificate values from userCertificate and can be
            // both read and written.
            var tmpCertificatesDescriptor = new ADPropertyDescriptor("Certificates", typeof(System.Security.Cryptography.X509Certificates.X509Certificate),
                new CertificatePropertyValueProcessor("userCertificate"),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpCertificatesDescriptor.PropertyName] = tmpCertificatesDescriptor;

            var tmpDoesNotRequirePreAuthDescriptor = CreateUserAccountControlDescriptor("DoesNotRequirePreAuth",
                new UserAccountControlPropertyValueProcessor(ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH, false),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpDoesNotRequirePreAuthDescriptor.PropertyName] = tmpDoesNotRequirePreAuthDescriptor;


            // Enabled is the only flag property built with inverted set to true, paired with the
            // account-disable bit. It is also loaded by default. Its search adjustment below is
            // likewise a different kind from the other flags.
            var tmpEnabledDescriptor = CreateUserAccountControlDescriptor("Enabled",
               new UserAccountControlPropertyValueProcessor(ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE, true),
               ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpEnabledDescriptor.PropertyName] = tmpEnabledDescriptor;

            var tmpHomedirRequiredDescriptor = CreateUserAccountControlDescriptor("HomedirRequired",
               new UserAccountControlPropertyValueProcessor(ADS_USER_FLAG_ENUM.ADS_UF_HOMEDIR_REQUIRED, false),
               ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpHomedirRequiredDescriptor.PropertyName] = tmpHomedirRequiredDescriptor;           

            // LastBadPasswordAttempt is read-only and comes from badPasswordTime, using the same
            // processor type as the other time stamps.
            var tmpLastBadPasswordAttemptDescriptor = new ADPropertyDescriptor("LastBadPasswordAttempt", typeof(DateTime),
                new DateTimeLargeIntegerPropertyValueProcessor("badPasswordTime"), 
                ADPropertyFlags.HasGetter);
            container[tmpLastBadPasswordAttemptDescriptor.PropertyName] = tmpLastBadPasswordAttemptDescriptor;

            // LastLogonDate is read from lastLogonTimestamp and has no setter.
            var tmpLastLogonDateDescriptor = new ADPropertyDescriptor("LastLogonDate", typeof(DateTime),
                new DateTimeLargeIntegerPropertyValueProcessor("lastLogonTimestamp"),
                ADPropertyFlags.HasGetter);
            container[tmpLastLogonDateDescriptor.PropertyName] = tmpLastLogonDateDescriptor;

            // LockedOut is readable and settable through a dedicated processor, not a
            // userAccountControl mask.
            var tmpLockedOutDescriptor = new ADPropertyDescriptor("LockedOut", typeof(bool),
                new LockedOutPropertyValueProcessor(),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpLockedOutDescriptor.PropertyName] = tmpLockedOutDescriptor;
            
            var tmpMNSLogonAccountDescriptor = CreateUserAccountControlDescriptor("MNSLogonAccount",
               new UserAccountControlPropertyValueProcessor(ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT, false),
               ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpMNSLogonAccountDescriptor.PropertyName] = tmpMNSLogonAccountDescriptor;

            // PasswordExpired is read-only. It is also rejected in searches by the criteria
            // adjustments below.
            var tmpPasswordExpiredDescriptor = new ADPropertyDescriptor(
                "PasswordExpired", 
                typeof(bool),                
                new PasswordExpiredPropertyValueProcessor(),
                ADPropertyFlags.HasGetter);
            container[tmpPasswordExpiredDescriptor.PropertyName] = tmpPasswordExpiredDescriptor;
            
            // PasswordLastSet is read from pwdLastSet and cannot be written through this property.
            var tmpPasswordLastSetDescriptor = new ADPropertyDescriptor("PasswordLastSet", typeof(DateTime),
                new DateTimeLargeIntegerPropertyValueProcessor("pwdLastSet"),
                ADPropertyFlags.HasGetter);
            container[tmpPasswordLastSetDescriptor.PropertyName] = tmpPasswordLastSetDescriptor;

            var tmpPasswordNeverExpiresDescriptor = CreateUserAccountControlDescriptor("PasswordNeverExpires", 
                new UserAccountControlPropertyValueProcessor(ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD, false),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpPasswordNeverExpiresDescriptor.PropertyName] = tmpPasswordNeverExpiresDescriptor;

            var tmpPasswordNotRequiredDescriptor = CreateUserAccountControlDescriptor("PasswordNotRequired", 
                new UserAccountControlPropertyValueProcessor(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD, false),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpPasswordNotRequiredDescriptor.PropertyName] = tmpPasswordNotRequiredDescriptor;
            
            // PrimaryGroup is a read-only string. Searches on it are mapped to primaryGroupID
            // below.
            var tmpPrimaryGroupDescriptor = new ADPropertyDescriptor(
                "PrimaryGroup", typeof(string), 
                new PrimaryGroupPropertyValueProcessor(),
                ADPropertyFlags.HasGetter);
            container[tmpPrimaryGroupDescriptor.PropertyName] = tmpPrimaryGroupDescriptor;

            // ServicePrincipalNames uses StringPropertyValueProcessor, which passes every value to
            // and from servicePrincipalName unchanged.
            var tmpServicePrincipalNamesDescriptor = new ADPropertyDescriptor("ServicePrincipalNames",
                typeof(string), new StringPropertyValueProcessor("servicePrincipalName"),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpServicePrincipalNamesDescriptor.PropertyName] = tmpServicePrincipalNamesDescriptor;

            var tmpTrustedForDelegationDescriptor = CreateUserAccountControlDescriptor("TrustedForDelegation", 
                new UserAccountControlPropertyValueProcessor(ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION, false),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpTrustedForDelegationDescriptor.PropertyName] = tmpTrustedForDelegationDescriptor;

            var tmpTrustedToAuthForDelegationDescriptor = CreateUserAccountControlDescriptor("TrustedToAuthForDelegation", 
                new UserAccountControlPropertyValueProcessor(ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION, false),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpTrustedToAuthForDelegationDescriptor.PropertyName] = tmpTrustedToAuthForDelegationDescriptor;

            var tmpUseDESKeyOnlyDescriptor = CreateUserAccountControlDescriptor("UseDESKeyOnly", 
                new UserAccountControlPropertyValueProcessor(ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY, false),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpUseDESKeyOnlyDescriptor.PropertyName] = tmpUseDESKeyOnlyDescriptor;
            
            // UserPrincipalName is one of two properties here flagged LoadByDefault, the other
            // being Enabled.
            var tmpUserPrincipalNameDescriptor = new ADPropertyDescriptor("UserPrincipalName",
                typeof(string), new StringPropertyValueProcessor("userPrincipalName"),
                ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[tmpUserPrincipalNameDescriptor.PropertyName] = tmpUserPrincipalNameDescriptor;
        }

        /// <summary>
        /// Returns a factory bound to this descriptor, so the entities it creates are ADAccount
        /// instances.
        /// </summary>
        protected override ADEntityFactory CreateObjectFactory()
        {
            return new ADAccountFactory(this);
        }

        /// <summary>
        /// Maps property names to the attribute a search filter uses for that property. The base
        /// call runs first so these entries replace any base entry with the same name.
        /// </summary>
        protected override void AddCriteriaItemAdjustments(IDictionary<string, BaseSimpleCriteriaItemAdjustment> container)
        {
            base.AddCriteriaItemAdjustments(container);

            // The flag properties search dedicated adm-SearchAttr attributes, not
            // userAccountControl, so a filter on one flag names its own attribute instead of
            // testing a bit.
            container["AccountNotDelegated"] = new SimpleCriteriaItemAdjustment("adm-SearchAttrNotDelegated");
            container["AllowReversiblePasswordEncryption"] = new SimpleCriteriaItemAdjustment("adm-SearchAttrReversiblePasswordEncryption");
            container["DoesNotRequirePreAuth"] = new SimpleCriteriaItemAdjustment("adm-SearchAttrDoNotRequirePreAuthentication");
            // Enabled is the only entry that uses BooleanInvariantSimpleCriteriaItemAdjustment,
            // and it points at an account-disabled search attribute. This matches its inverted
            // processor.
            container["Enabled"] = new BooleanInvariantSimpleCriteriaItemAdjustment("adm-SearchAttrAccountDisabled");
            container["HomedirRequired"] = new SimpleCriteriaItemAdjustment("adm-SearchAttrHomeDirectoryRequired");
            container["MNSLogonAccount"] = new SimpleCriteriaItemAdjustment("adm-SearchAttrMNSLogonAccount");
            // PasswordExpired cannot be searched: a password that can expire has not necessarily
            // expired, so no search attribute stands for it.
            container["PasswordExpired"] = new ErrorNotSupportCriteriaItemAdjustment("PasswordExpired");
            container["PasswordNeverExpires"] = new SimpleCriteriaItemAdjustment("adm-SearchAttrPasswordNeverExpires");
            container["PasswordNotRequired"] = new SimpleCriteriaItemAdjustment("adm-SearchAttrPasswordNotRequired");
            container["TrustedForDelegation"] = new SimpleCriteriaItemAdjustment("adm-SearchAttrTrustedForDelegation");
            container["TrustedToAuthForDelegation"] = new SimpleCriteriaItemAdjustment("adm-SearchAttrTrustedToAuthenticateForDelegation");
            container["UseDESKeyOnly"] = new SimpleCriteriaItemAdjustment("adm-SearchAttrUseDesKeyOnly");
            // The remaining properties search the same directory attributes their value processors
            // read from.
            container["AccountExpirationDate"] = new SimpleCriteriaItemAdjustment("accountExpires");
            container["AccountLockoutTime"] = new SimpleCriteriaItemAdjustment("lockoutTime");
            container["BadLogonCount"] = new SimpleCriteriaItemAdjustment("badPwdCount");
            // CannotChangePassword searches adm-CanNotChangePassword, a separate attribute from
            // the flag search attributes above.
            container["CannotChangePassword"] = new SimpleCriteriaItemAdjustment("adm-CanNotChangePassword");
            container["Certificates"] = new SimpleCriteriaItemAdjustment("userCertificate");
            container["LastBadPasswordAttempt"] = new SimpleCriteriaItemAdjustment("badPasswordTime");
            container["LastLogonDate"] = new SimpleCriteriaItemAdjustment("lastLogonTimestamp");
            container["PasswordLastSet"] = new SimpleCriteriaItemAdjustment("pwdLastSet");
            container["PrimaryGroup"] = new SimpleCriteriaItemAdjustment("primaryGroupID");
            container["UserPrincipalName"] = new SimpleCriteriaItemAdjustment("userPrincipalName");
        }

        /// <summary>
        /// Builds an OR of the computer and user fetch filters. For example, child filters F1 and
        /// F2 give "(|F1F2)". Each child filter must therefore be a complete parenthesized LDAP
        /// filter for the result to be valid.
        /// </summary>
        public override string FetchObjectLdapFilter
        {
            get 
            {
                // The two descriptors are looked up and the filter is rebuilt on every read.
                // Nothing is cached.
                var tmpComputerTypeDescriptor = ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADComputer));
                var tmpUserTypeDescriptor = ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADUser));

                var tmpLdapFilterBuilder = new StringBuilder();
                tmpLdapFilterBuilder.Append("(|");
                tmpLdapFilterBuilder.Append(tmpComputerTypeDescriptor.FetchObjectLdapFilter);
                tmpLdapFilterBuilder.Append(tmpUserTypeDescriptor.FetchObjectLdapFilter);
                tmpLdapFilterBuilder.Append(")");
                var tmpLdapFilter = tmpLdapFilterBuilder.ToString();

                return tmpLdapFilter; 
            }
        }

        /// <summary>
        /// Returns a new list on each read, holding the computer class and then the user class, in
        /// the same order as the filter.
        /// </summary>
        public override List<string> FetchObjectTypes
        {
            get
            {                
                var tmpComputerTypeDescriptor = ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADComputer));
                var tmpUserTypeDescriptor = ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADUser));

                var tmpFetchObjectTypes = new List<string>()
                {
                    tmpComputerTypeDescriptor.StructuralObjectClass,
                    tmpUserTypeDescriptor.StructuralObjectClass
                };

                return tmpFetchObjectTypes;
            }
        }

        /// <summary>
        /// Fixes the property type to bool for flag properties. The parameter type accepts only
        /// userAccountControl processors.
        /// </summary>
        private static ADPropertyDescriptor CreateUserAccountControlDescriptor(string propertyName, UserAccountControlPropertyValueProcessor valueProcessor, ADPropertyFlags flags)
        {
            return new ADPropertyDescriptor(propertyName, typeof(bool), valueProcessor, flags);
        }

        /// <summary>
        /// The factory is bound to the descriptor passed in and produces accounts for the two
        /// classes listed below.
        /// </summary>
        protected class ADAccountFactory : ADPrincipalFactory
        {
            public ADAccountFactory(ADObjectTypeDescriptor typeDescriptor)
                : base(typeDescriptor)
            {
            }

            /// <summary>
            /// Always returns an ADAccount for the given path, whichever of the accepted classes
            /// the object has.
            /// </summary>
            public override ADEntity CreateInstance(Daldalio.Adaxes.Adsi.AdsPath adsPath)
            {
                return new ADAccount(adsPath);
            }

            /// <summary>
            /// Accepts user and computer, the same two classes that the fetch filter and
            /// FetchObjectTypes combine.
            /// </summary>
            protected override void AddAppropriateObjectTypes(HashSet<string> container)
            {
                container.Add("user");
                container.Add("computer");
            }
        }
    }
}
