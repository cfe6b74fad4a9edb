/*
 * Resets, changes and confirms passwords for an on-premise directory connector, and reads the
 * password policy that applies to an account. All directory reads go through the connector and
 * draw on the user's attributes, a fine-grained policy object or the domain root object. Reset and
 * change try an ordered list of strategies: LDAP over SSL, LDAP with Kerberos, then the Win32
 * network user API. A NotSupportedException means the next strategy is tried, and any other error
 * ends the attempt. A rejected password becomes a readable PasswordRestrictionException by testing
 * the password against the effective policy. When no strategy can reset while enforcing history
 * and age, the reset is emulated by setting a random password and then changing it to the
 * requested one.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

using System.DirectoryServices.Protocols;
using Microsoft.Win32.SafeHandles;

using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ChangePassword;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Directory.Ldap;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
    /// <summary>
    /// Password operations for the on-premise connector. Every directory read and write goes
    /// through the inherited Connector, and a new set of nested strategy objects is created for
    /// each reset or change call.
    /// </summary>
    internal class OnPremisePasswordOperations: DirectoryConnectorPasswordOperations<OnPremiseDirectoryConnector>
    {
        //  Win32 error codes.
        private const int ErrorPasswordRestriction = 1325;
        /// <summary>
        /// Together with ErrorPasswordRestriction, marks a password the server refused.
        /// ThrowExtendedExceptionIfPasswordRejected compares both after converting them to HRESULT
        /// form.
        /// </summary>
        private const int NerrPasswordTooShort = 2245;
        /// <summary>
        /// Used as the HRESULT of the DirectoryComException raised when no strategy could do the
        /// work, and when resetting a locked account is refused.
        /// </summary>
        private const int ErrorDsUnwillingToPerform = 8245;
        /// <summary>
        /// This code and AuthFlagsRejectedError, whether seen while binding or in a failed SSL
        /// request, are turned into NotSupportedException so that the next strategy is tried.
        /// </summary>
        private const int ExplicitPortRejectedError = 8207;
        private const int AuthFlagsRejectedError = 8250;

        //  Constructors.

        public OnPremisePasswordOperations(OnPremiseDirectoryConnector connector) 
            : base(connector)
        {
        }


        // DirectoryConnectorServices Member implementations.

        public override void ResetPassword(
            AdsPath objectPath, 
            string newPassword, 
            bool? mustChangePwdAtNextLogon, 
            bool enforcePwdHistoryAndAgePolicies, 
            DirectoryConnectorOperationContext context)
        {
            // The password is set first and pwdLastSet is written only after that succeeds, so a
            // failed reset leaves the must-change flag untouched.
            ResetPasswordCore(objectPath, newPassword, enforcePwdHistoryAndAgePolicies, context);
            // Null means pwdLastSet is left exactly as it is.
            if (mustChangePwdAtNextLogon != null)
            {
                // 0 forces a change at next logon, while -1 makes the directory store the current
                // time and clears that requirement. For example, true writes 0 and false writes
                // -1.
                var value = mustChangePwdAtNextLogon.Value 
                    ? new AdsLargeInteger(0) : new AdsLargeInteger(-1);
                var pwdLastSet = new PropertyModification("pwdLastSet",
                    ADSTYPEENUM.ADSTYPE_LARGE_INTEGER,
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, value);
                // A separate modify request through the connector, not through the strategy
                // connection that set the password.
                Connector.ModifyObject(objectPath, new[] {pwdLastSet}, context);
            }
        }
        
        /// <summary>
        /// Checks three things in order: the cannot-change-password setting, the minimum password
        /// age and the lockout state. The first blocking condition decides the result type and its
        /// extra value, which is seconds for age and the unlock time or null for lockout.
        /// </summary>
        public override CanChangePasswordResult CanChangePassword(
            AdsPath objectPath, 
            DirectoryConnectorOperationContext context)
        {
            if (GetCanNotChangePassword(objectPath, context))
                return new CanChangePasswordResult(CanChangePasswordResultType.DisabledInAccountOptions, null);

            // The object already exists, so a fine-grained policy is preferred over the domain
            // policy.
            var passwordPolicy = GetPasswordPolicy(objectPath, false, context);
            //  NOTE: we cannot use value supplied in search results as it is often older of what we
            //      are caching. In any case, doing it in extra search is not so expensive.
            var searchResult = Connector.GetObject(objectPath, new[] { "pwdLastSet", "lockoutTime" }, false, context);

            // pwdLastSet is in 100-nanosecond units. Unspecified and never values are skipped
            // because they cannot be turned into a real change time.
            var timestamp = searchResult.GetValue<long>("pwdLastSet");
            if (passwordPolicy.MinPasswordAgeSec != 0
                && !AdsLargeInteger.IsUnspecified(timestamp)
                 && !AdsLargeInteger.IsNever(timestamp))
            {
                var pwdLastSet = AdsiConvert.ToDateTimeUtc(timestamp);
                // Example: MinPasswordAgeSec is 86400 and the password was set six hours ago. The
                // change time plus one day is still in the future, so MinAgeViolation is returned
                // with 86400.
                if (pwdLastSet.AddSeconds(passwordPolicy.MinPasswordAgeSec) > DateTime.UtcNow)
                {
                    return new CanChangePasswordResult(CanChangePasswordResultType.MinAgeViolation,
                                                       passwordPolicy.MinPasswordAgeSec);
                }
            }


            // Unspecified or never values of lockoutTime mean the account is not locked, and the
            // lockout block is skipped.
            var lockoutTime = searchResult.GetValue<long>("lockoutTime");
            if (!AdsLargeInteger.IsUnspecified(lockoutTime)
                && !AdsLargeInteger.IsNever(lockoutTime))
            {
                // GetLockoutDurationValue returns null when the policy value is missing or
                // long.MinValue. In that case the lock has no end, and no unlock time is reported.
                if (passwordPolicy.LockoutDuration == null)
                {
                    //  User account is locked and cannot be unlocked.
                    return new CanChangePasswordResult(CanChangePasswordResultType.AccountLocked, null);
                }

                // Example: locked at 10:00 UTC with a 30-minute duration gives 10:30. Before that
                // time, AccountLocked is returned with 10:30. After it, the lock counts as expired
                // and the check passes.
                var lockoutExpired = AdsiConvert.ToDateTimeUtc(lockoutTime).Add(passwordPolicy.LockoutDuration.Value);
                if (lockoutExpired > DateTime.UtcNow)
                {
                    //  User account is locked.
                    //  User account will automatically be unlocked at the specified time.
                    return new CanChangePasswordResult(
                        CanChangePasswordResultType.AccountLocked, lockoutExpired);
                }

            }

            // Reached when nothing here blocks the change. The server can still reject the new
            // password itself.
            return new CanChangePasswordResult(CanChangePasswordResultType.Allowed, null);
        }


        /// <summary>
        /// Checks a password with a credential verifier for the user's domain and maps the logon
        /// outcome onto ConfirmPasswordResultType. Several failure reasons are reported as Valid
        /// rather than Invalid.
        /// </summary>
        public override ConfirmPasswordResult ConfirmPassword(
            AdsPath objectPath, 
            string password, 
            DirectoryConnectorOperationContext context)
        {
            //  Smart card is required for interactive logon.
            if ((Connector.GetObject(objectPath, new[] { "userAccountControl" }, false, context)
                    .GetValue<int>("userAccountControl") & 262144) != 0)
            {
                // Accounts with this userAccountControl bit set are reported Valid without the
                // password being checked at all.
                return new ConfirmPasswordResult(ConfirmPasswordResultType.Valid, null);
            }
				
            // The domain name from the server info is used twice: to build the Kerberos-style name
            // and to look up the managed domain the verifier uses.
            var serverInfo = Connector.GetServerInfo(objectPath.Server);
            var sAMAccountName = Connector.GetPropertyValue<string>(objectPath, "sAMAccountName", context);
            // The name is built from sAMAccountName and the domain name, so it does not depend on
            // the object's DN.
            var name = PrincipalCracker.ToKerberosStyleName(sAMAccountName, serverInfo.DomainName);
            var verifier = CredentialVerifier.Create(
                new ResolvedUsername(
                    name,
                    name,
                    ManagedDomainServices.GetManagedDomain(serverInfo.DomainName)
                    ));
            
            try
            {
                // Success is signalled by the absence of an exception.
                verifier.VerifyPassword(password);
                return new ConfirmPasswordResult(ConfirmPasswordResultType.Valid, null);
            }
            catch (DomainIsNotTrustedException)
            {
                // A domain the verifier reports as not trusted is not treated as a wrong password,
                // and the result is Valid.
                return new ConfirmPasswordResult(ConfirmPasswordResultType.Valid, null);
            }
            catch (LogonFailureException ex)
            {
                // Password-must-be-changed and password-expired logon failures are both mapped to
                // Valid.
                if (ex.Reason == LogonFailureReason.PasswordMustBeChanged ||
                    ex.Reason == LogonFailureReason.PasswordExpired)
                {
                    return new ConfirmPasswordResult(ConfirmPasswordResultType.Valid, null);
                }
                if (ex.Reason == LogonFailureReason.InvalidCredentials)
                {
                    // AdditionalInfo is passed through unchanged as the extra value of the result.
                    return new ConfirmPasswordResult(ConfirmPasswordResultType.Invalid, ex.AdditionalInfo);
                }
                else if (ex.Reason == LogonFailureReason.AccountLockedOut)
                {
                    // The unboxing cast requires AdditionalInfo to be a TimeSpan or null for this
                    // reason. Any other type throws InvalidCastException.
                    var lockoutTimeSpan = (TimeSpan?)ex.AdditionalInfo;
                    if (lockoutTimeSpan.HasValue)
                    {
                        // Turns the remaining lockout span into an absolute UTC unlock time. For
                        // example, a 15-minute span becomes now plus 15 minutes.
                        return new ConfirmPasswordResult(
                            ConfirmPasswordResultType.AccountLocked,
                            DateTime.UtcNow.Add(lockoutTimeSpan.Value));
                    }
                    // No span is known, so the account is reported locked with no unlock time.
                    return new ConfirmPasswordResult(ConfirmPasswordResultType.AccountLocked, null);
                }
                // Any other logon failure reason gives Unknown. Exceptions of other types
                // propagate to the caller.
                return new ConfirmPasswordResult(ConfirmPasswordResultType.Unknown, null);
            }
        }

        //  throws ComException
        public override void ChangePassword(
            AdsPath objectPath, 
            string oldPassword, 
            string newPassword, 
            DirectoryConnectorOperationContext context)
        {
            // Strategies are tried in the order SSL, Kerberos, Win32 API. The first one that
            // completes without an exception ends the method.
            foreach (var strategy in CreateStrategies(objectPath, context))
            {
                try
                {
                    strategy.ChangePassword(oldPassword, newPassword);
                }
                catch (NotSupportedException)
                {
                    // The strategy cannot handle this server or setup, so the loop moves on to the
                    // next one.
                    continue;
                }
                catch (COMException ex)
                {
                    // Passes true so that age and history are considered when describing a
                    // rejection. A recognized rejection throws PasswordRestrictionException from
                    // inside this call. Otherwise the original COMException is rethrown with its
                    // stack intact.
                    ThrowExtendedExceptionIfPasswordRejected(objectPath, newPassword, true, ex, context);
                    throw;
                }

                // Exceptions other than NotSupportedException and COMException leave the loop
                // unchanged.
                return;
            }
            // Reached only when every strategy threw NotSupportedException.
            throw new DirectoryComException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    AdsiStrings.ErrorNoMechanismChangePwdTemplate,
                    ObjectNameHelper.GetObjectNameForErrorMessage(objectPath)),
                ComHresult.FromWin32(ErrorDsUnwillingToPerform));
        }


        /// <summary>
        /// Returns the resultant fine-grained policy when one applies to an existing object.
        /// Otherwise it returns the policy of the domain derived from the object's DN.
        /// </summary>
        public override PasswordPolicyInfo GetPasswordPolicy(
            AdsPath objectPath, 
            bool isNewObject, 
            DirectoryConnectorOperationContext context)
        {
            //  Get password setting that were explicitly specified in PSO.
            if (!isNewObject)
            {
                // Skipped for new objects. A null result means no PSO applies or its object could
                // not be read.
                var psoPolicyInfo = GetResultantPsoInfo(objectPath, context);
                if (psoPolicyInfo != null)
                    return psoPolicyInfo;
            }

            PasswordPolicyInfo policyInfo;
            //  Return password settings from domain.
            try
            {
                policyInfo = GetDomainPasswordPolicyInfo(objectPath, context);
            }
            catch (Exception exception)
            {
                // The log entry records the object name and the exception, and the bare throw that
                // follows keeps the original exception and stack.
                Logger.Log(1115, ObjectNameHelper.GetObjectNameForErrorMessage(objectPath),
                    new LogMessageOptions() {Exception = exception});
                throw;
            }
            return policyInfo;
        }

        /// <summary>
        /// Returns the expiry as a 100-nanosecond timestamp or a special value: 0 when the object
        /// cannot be read, Int64.MaxValue when the password never expires, and pwdLastSet itself
        /// when that is unspecified or never.
        /// </summary>
        public override long GetPasswordExpiresTimestamp(AdsPath objectPath, DirectoryConnectorOperationContext context)
        {
            // Reads the computed expiry, pwdLastSet and userAccountControl in one call. The row
            // may be null, which is handled next.
            var row = Connector.GetObject(
                objectPath,
                new[] { "msDS-UserPasswordExpiryTimeComputed", "pwdLastSet", "userAccountControl" },
                true,
                context);

            if (row == null)
            {
                return 0;
            }

            //  Can be computed due to configured fine-grained password settings,
            //  just return this value
            if (row.ContainsProperty("msDS-UserPasswordExpiryTimeComputed"))
            {
                // When the directory supplies a computed expiry, it is returned as is and the flag
                // and policy checks below are bypassed.
                return row.GetValue<long>("msDS-UserPasswordExpiryTimeComputed");
            }

            //  When fine-grained setting are not configured, need to get MaxPasswordAge
            //  from domain and add it to pwdLastSet.

            long pwdLastSet = 0;
            // Missing attributes leave pwdLastSet at 0 and the flags at 0.
            if (row.ContainsProperty("pwdLastSet"))
            {
                pwdLastSet = row.GetValue<long>("pwdLastSet");
            }
            ADS_USER_FLAG_ENUM userControlFlags = 0;
            if (row.ContainsProperty("userAccountControl"))
            {
                userControlFlags = (ADS_USER_FLAG_ENUM) row.GetValue<int>("userAccountControl");
            }
            // The don't-expire flag wins over any policy value.
            if (((int)userControlFlags & (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) == (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD)
            {
                return Int64.MaxValue;
            }

            // These special values cannot have an age added to them, so they are returned
            // unchanged for the caller to interpret.
            if (AdsLargeInteger.IsNever(pwdLastSet) || AdsLargeInteger.IsUnspecified(pwdLastSet))
            {
                return pwdLastSet;
            }

            var policyInfo = GetPasswordPolicy(objectPath, false, context);
            // A maximum age of 0 means no expiry. GetPasswordAgePropertyInSeconds also produces 0
            // for long.MinValue.
            if (policyInfo.MaxPasswordAgeSec == 0)
            {
                return Int64.MaxValue;
            }

            // Example: MaxPasswordAgeSec 3628800, which is 42 days, adds 36288000000000 ticks to
            // pwdLastSet. TimeSpan ticks and the attribute use the same 100-nanosecond unit.
            return pwdLastSet + TimeSpan.FromSeconds(policyInfo.MaxPasswordAgeSec).Ticks;
        }

        /// <summary>
        /// Reads only the DACL and lets AdmCanNotChangePasswordAttributeHelper decide from its
        /// entries.
        /// </summary>
        public override bool GetCanNotChangePassword(
            AdsPath objectPath,
            DirectoryConnectorOperationContext context)
        {
            var descr = Connector.GetSecurityDescriptorValue(
                objectPath, SecurityMasks.Dacl, context);

            //  If Security Descriptor is not accessible,
            //  then treat CanNotChangePassword flags as not set.
            if (descr == null)
            {
                return false;
            }

            return AdmCanNotChangePasswordAttributeHelper
                .GetAttributeValue(descr);
        }

        /// <summary>
        /// A read-modify-write of the DACL: the descriptor is fetched, changed in memory by the
        /// helper and written back with the same mask.
        /// </summary>
        public override void SetCanNotChangePassword(
            AdsPath objectPath,
            bool value,
            DirectoryConnectorOperationContext context)
        {
            var descr = Connector.GetSecurityDescriptorValue(
                objectPath, SecurityMasks.Dacl, context);

            //  SD must be accessible to set CanNotChangePassword property.
            if (descr == null)
            {
                // Unlike the getter, a missing descriptor is an error here, because there would be
                // nothing to write back.
                throw new System.Management.Automation.PropertyNotFoundException(AdsiStrings.FailedToGetSecurityDescriptor);
            }

            AdmCanNotChangePasswordAttributeHelper
                .SetAttributeValue(value, descr);

            // Only the DACL part is written, matching the mask used when reading.
            Connector.SetSecurityDescriptorValue(
                objectPath, SecurityMasks.Dacl, descr, context);
        }

        //  throws COMException
        private void ResetPasswordCore(
            AdsPath objectPath,
            string newPassword,
            bool enforcePwdHistoryAndAgePolicies,
            DirectoryConnectorOperationContext context)
        {
            // Tries each strategy in order and passes the enforce flag on. With enforcement, the
            // LDAP strategies need the policy hints control and the Win32 strategy always refuses.
            // All of them may therefore throw NotSupportedException and fall through to the
            // emulation below.
            foreach (var strategy in CreateStrategies(objectPath, context))
            {
                try
                {
                    strategy.ResetPassword(newPassword, enforcePwdHistoryAndAgePolicies);
                }
                catch (NotSupportedException)
                {
                    continue;
                }
                catch (COMException ex)
                {
                    // Rejections are described using the caller's enforce flag, so age and history
                    // messages appear only when those policies were enforced.
                    ThrowExtendedExceptionIfPasswordRejected(objectPath, newPassword, enforcePwdHistoryAndAgePolicies, ex, context);
                    throw;
                }

                return;
            }

            // Emulated enforcement in three steps. First, reset to a random password without
            // enforcement. Second, set pwdLastSet to 0. Third, do a regular change from the random
            // password to the requested one.
            if (enforcePwdHistoryAndAgePolicies)
            {
                var policyInfo = GetPasswordPolicy(objectPath, false, context);
                // With a history length of 0, the method recurses with enforcement off. That skips
                // the emulation and the lock and age checks.
                if (policyInfo.PasswordHistoryLength == 0)
                {
                    ResetPasswordCore(objectPath, newPassword, false, context);
                    return;
                }

                // This check and the age check both run before the random reset, so a failure in
                // either leaves the current password untouched.
                if (Connector.GetIsAccountLocked(objectPath,context))
                {
                    throw new DirectoryComException(
                        AdsiStrings.ErrorResetPwdLockedAccount,
                        ComHresult.FromWin32(ErrorDsUnwillingToPerform));
                }
                if (policyInfo.MinPasswordAgeSec != 0)
                {
                    // Throws PasswordRestrictionException when the current password is younger
                    // than the minimum age.
                    EnsureMinPasswordAgePolicyIsMet(objectPath, policyInfo, context);
                }
               
                
                // Generated from the policy info. The temporary value is not returned to the
                // caller and lives only until the change below replaces it.
                var randomPassword = PasswordGenerator.Generate(policyInfo);

                // Recursive call with enforcement off. If every strategy refuses even this, it
                // ends in the no-mechanism exception at the bottom of the method.
                ResetPasswordCore(objectPath, randomPassword, false, context);

                // pwdLastSet 0 is written between the reset and the change. If the change below
                // fails, the account keeps the random password and this value.
                Connector.ModifyObject(objectPath, new[]
                    {
                        new PropertyModification(
                            "pwdLastSet",
                            ADSTYPEENUM.ADSTYPE_INTEGER,
                            ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                            0)
                    }, context);

                // The change goes through the same strategy list and rejection translation as a
                // user's own change, with the random password as the old one.
                ChangePassword(objectPath, randomPassword, newPassword, context);

                return;
            }
            // Reached only with enforcement off, when no strategy could perform the reset.
            throw new DirectoryComException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    AdsiStrings.ErrorNoMechanismResetPwdTemplate,
                    ObjectNameHelper.GetObjectNameForErrorMessage(objectPath)),
                ComHresult.FromWin32(ErrorDsUnwillingToPerform));
        }

        /// <summary>
        /// A new array is built on each call. Order matters because callers keep the first strategy
        /// that does not throw NotSupportedException.
        /// </summary>
        private PasswordOperationStrategy[] CreateStrategies(
            AdsPath targetObjectPath,
            DirectoryConnectorOperationContext context)
        {
            return new PasswordOperationStrategy[]
            {
                new SslPasswordOperationStrategy(targetObjectPath, Connector, context),
                new KerberosPasswordOperationStrategy(targetObjectPath, Connector, context),
                new WinApiPasswordOperationStrategy(targetObjectPath, Connector, context)
            };
        }

        //  Throws PasswordRestrictionException if exception indicates that there is a 
        //  violation of password policy.
        private void ThrowExtendedExceptionIfPasswordRejected(
            AdsPath objectPath,
            string password,
            bool pwdHistoryAndAgeEnabled,
            COMException exception,
            DirectoryConnectorOperationContext operationContext)
        {
            // HRESULT check for the two Win32 codes that mean the password was refused.
            bool passwordRejected = exception.ErrorCode == ComHresult.FromWin32(ErrorPasswordRestriction)
                || exception.ErrorCode == ComHresult.FromWin32(NerrPasswordTooShort);

            if (!passwordRejected)
            {
                // When the inner exception is a DirectoryOperationException, its additional error
                // code is compared with ErrorPasswordRestriction.
                var directoryException = exception.InnerException as DirectoryOperationException;
                if (directoryException != null)
                    passwordRejected = DirectoryErrorExceptionBuilder.GetAdditionalErrorCode(directoryException)
                                    == ErrorPasswordRestriction;
            }

            // Other errors are left for the caller to rethrow unchanged.
            if (!passwordRejected)
                return;

            string message;
            // Any failure while building the message, including directory reads, is swallowed, so
            // the caller rethrows the original error instead.
            try
            {
                message = GetPasswordRestrictionMessage(objectPath, password, pwdHistoryAndAgeEnabled, operationContext);
                if (string.IsNullOrEmpty(message))
                {
                    return;
                }
            }
            catch (Exception)
            {
                return;
            }
            // The new exception carries the inner exception of the COMException, not the
            // COMException itself.
            throw new PasswordRestrictionException(message, exception.InnerException);
        }

        /// <summary>
        /// Infers the likely reason for a rejection by testing the password locally against the
        /// effective policy. Checks run in this order: empty, minimum length, complexity, age and
        /// history, then maximum length. The first match wins, with a general message as the
        /// fallback. Returns null only when no policy is available.
        /// </summary>
        private string GetPasswordRestrictionMessage(
            AdsPath objectPath,
            string password,
            bool pwdHistoryAndAgeEnabled,
            DirectoryConnectorOperationContext operationContext)
        {
            var policy = GetPasswordPolicy(objectPath, false, operationContext);
            string message;

            if (policy == null)
            {
                return null;
            }

            // Needed only for the empty-password case, because an empty password is acceptable
            // when the password-not-required flag is set.
            var uac = Connector.GetPropertyValue<int>(objectPath, "userAccountControl", operationContext);
            // Example: an empty password on an account without that flag returns the
            // empty-password message, even when the minimum length is 0.
            if (password.Length == 0 && (uac & (int)(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD)) == 0)
            {
                return DirectoryStrings.ErrorPwdLengthRestrictionEmpty;
            }

            // Example: MinPasswordLength 7 and the password "abc", of length 3, return the length
            // template filled with 7.
            if (policy.MinPasswordLength != 0 && password.Length < policy.MinPasswordLength)
            {
                // With a minimum of 1, only an empty password can fail. This path is reached when
                // the not-required flag let an empty password past the first check.
                if (policy.MinPasswordLength == 1)
                {
                    message = DirectoryStrings.ErrorPwdLengthRestrictionEmpty;
                }
                else
                {
                    message =
                        String.Format(CultureInfo.CurrentCulture,
                                      DirectoryStrings.ErrorPwdLengthRestrictionTemplate,
                                      policy.MinPasswordLength);
                }

                return message;
            }

            // Complexity is checked in two parts, the username and the character groups, and each
            // has its own message.
            if (policy.PasswordComplexityEnabled)
            {
                if (DoesPasswordContainUsername(objectPath, password, operationContext))
                {
                    return DirectoryStrings.ErrorPwdMustNotContainUsername;
                }

                if (!DoesPasswordContainDifferentGroupOfChars(password))
                {
                    return DirectoryStrings.ErrorPwdMustContainDifChars;
                }
            }

            // Age and history are considered only when they were enforced. A change always passes
            // true.
            if (pwdHistoryAndAgeEnabled)
            {
                // Reads pwdLastSet from the directory again through
                // IsMinPasswordAgePolicyViolated.
                if (IsMinPasswordAgePolicyViolated(objectPath, policy, operationContext))
                {
                    return string.Format(CultureInfo.CurrentCulture,
                        DirectoryStrings.PwdErrorMinPwdAgeTemplate,
                        FormatHelper.AsDuration(TimeSpan.FromSeconds(policy.MinPasswordAgeSec), LocalizationContext.Current));
                }

                // No comparison with earlier passwords is made here. Once length, complexity and
                // age have passed, a nonzero history length alone makes history the reported
                // reason.
                if (policy.PasswordHistoryLength != 0)
                {
                    if (policy.PasswordHistoryLength == 1)
                    {
                        message = DirectoryStrings.ErrorPwdHistoryOne;
                    }
                    else
                    {
                        message = string.Format(
                            CultureInfo.CurrentCulture,
                            DirectoryStrings.ErrorPwdHistoryManyTemplate,
                            policy.PasswordHistoryLength);
                    }
                    return message;
                }
            }

            // Checked late, so a very long password that also fails an earlier rule gets that
            // earlier message.
            if (password.Length >= 256)
            {
                return DirectoryStrings.ErrorPasswordLongerThan256Characters;
            }

            // Let's use general message: 
            // You cannot use this password. Passwords cannot repeat, and must be at least 
            // the required number of characters and contain capital letters and numbers.
            return DirectoryStrings.ErrorPwdGeneral;
        }

        /// <summary>
        /// Throws PasswordRestrictionException, with the minimum age formatted as a localized
        /// duration, when the current password is too young. Otherwise it returns quietly.
        /// </summary>
        private void EnsureMinPasswordAgePolicyIsMet(
            AdsPath objectPath,
            PasswordPolicyInfo policyInfo,
            DirectoryConnectorOperationContext operationContext)
        {
            if (IsMinPasswordAgePolicyViolated(objectPath, policyInfo, operationContext))
            {
                throw new PasswordRestrictionException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        DirectoryStrings.PwdErrorMinPwdAgeTemplate,
                        FormatHelper.AsDuration(TimeSpan.FromSeconds(policyInfo.MinPasswordAgeSec), LocalizationContext.Current)));
            }
        }

        /// <summary>
        /// True when the minimum age is nonzero and the time since pwdLastSet is shorter than that
        /// age.
        /// </summary>
        private bool IsMinPasswordAgePolicyViolated(
            AdsPath objectPath,
            PasswordPolicyInfo policy,
            DirectoryConnectorOperationContext operationContext)
        {
            if (policy.MinPasswordAgeSec == 0)
            {
                return false;
            }
            
            long pwdLastSet = Connector.GetPropertyValue<long>(objectPath, "pwdLastSet", operationContext);
            // Unspecified and never values have no real change time, so they never count as a
            // violation.
            if (AdsLargeInteger.IsUnspecified(pwdLastSet) || AdsLargeInteger.IsNever(pwdLastSet))
            {
                return false;
            }
            var lastModified = AdsiConvert.ToDateTime(pwdLastSet);
            // Example: MinPasswordAgeSec 86400 and a password set 6 hours ago give 6 h < 24 h, so
            // the policy is violated.
            return DateTime.Now.Subtract(lastModified) < TimeSpan.FromSeconds(policy.MinPasswordAgeSec);
        }
        
        //  Returns the password policy configured for the corresponding domain.
        private PasswordPolicyInfo GetDomainPasswordPolicyInfo(AdsPath objectPath, DirectoryConnectorOperationContext operationContext)
        {
            // The domain comes from the object's DN, not from the server named in the path.
            var managedDomain = ManagedDomainServices.GetManagedDomain(
                AdsiHelper.GetObjectDomain(new DN(objectPath.DN)));

            return GetDomainPasswordPolicyInfo(managedDomain, operationContext);
        }

        //  Returns the password policy configured for the corresponding domain.
        private PasswordPolicyInfo GetDomainPasswordPolicyInfo(ManagedDomain managedDomain, DirectoryConnectorOperationContext operationContext)
        {
            // The domain root at the default naming context holds the domain-wide password and
            // lockout attributes read below.
            var domainPath = new AdsPath(managedDomain.Name, managedDomain.DefaultNamingContext);

            var attributeNames = new[]
            {
                "maxPwdAge",
                "minPwdAge",
                "minPwdLength",
                "pwdProperties",
                "pwdHistoryLength",
                "lockoutDuration",
                "lockoutThreshold"
            };

            var domainObject = Connector.GetObject(domainPath, attributeNames, false, operationContext);
            // AdsPath stays empty for domain policies, while PSO-based policies store the PSO
            // path, so the two sources can be told apart.
            var policyInfo = new PasswordPolicyInfo
            {
                AdsPath = String.Empty,
                MaxPasswordAgeSec = GetPasswordAgePropertyInSeconds(domainObject, "maxPwdAge"),
                MinPasswordAgeSec = GetPasswordAgePropertyInSeconds(domainObject, "minPwdAge"),
                MinPasswordLength = domainObject.GetValue<int>("minPwdLength"),
            };
            var pwdProperties = domainObject.GetValue<int>("pwdProperties");
            policyInfo.PasswordHistoryLength = domainObject.GetValue<int>("pwdHistoryLength");
            // Only the lowest bit of pwdProperties is read.
            policyInfo.PasswordComplexityEnabled = (pwdProperties & 1) != 0; // 1 -- DOMAIN_PASSWORD_COMPLEX
            // Null when the domain has no finite lockout duration.
            policyInfo.LockoutDuration = GetLockoutDurationValue(domainObject, "lockoutDuration");
            policyInfo.LockoutThreshold = domainObject.GetValue<int>("lockoutThreshold");
            
            return policyInfo;
        }

        //  try to get PasswordPolicyInfo via PasswordSettingsObject entry
        private PasswordPolicyInfo GetResultantPsoInfo(AdsPath userPath, DirectoryConnectorOperationContext operationContext)
        {
            // msDS-ResultantPSO holds the DN of the PSO that applies to the user. Null or empty
            // means no PSO, and the domain policy is used instead.
            var pso = Connector.GetPropertyValue<string>(userPath, "msDS-ResultantPSO", operationContext);
            if (String.IsNullOrEmpty(pso))
            {
                return null;
            }

            var attributeNames = new[]
            {
                "msDS-MaximumPasswordAge",
                "msDS-MinimumPasswordAge",
                "msDS-MinimumPasswordLength",
                "msDS-PasswordComplexityEnabled",
                "msDS-PasswordReversibleEncryptionEnabled",
                "msDS-PasswordHistoryLength",
                "msDS-LockoutDuration",
                "msDS-LockoutThreshold"
            };

            // The PSO is read through the same server as the user object.
            var psoPath = new AdsPath(userPath.Server, pso);
            var policyInfo = new PasswordPolicyInfo()
                                 {
                                     AdsPath = psoPath.ToString()
                                 };

            // An unreadable PSO gives null, which GetPasswordPolicy treats as no PSO and answers
            // with the domain policy.
            var psoObject = Connector.GetObject(psoPath, attributeNames, true, operationContext);
            if(psoObject==null)
                return null;
            policyInfo.MaxPasswordAgeSec = GetPasswordAgePropertyInSeconds(psoObject, "msDS-MaximumPasswordAge");
            policyInfo.MinPasswordAgeSec = GetPasswordAgePropertyInSeconds(psoObject, "msDS-MinimumPasswordAge");
            policyInfo.MinPasswordLength = psoObject.GetValue<int>("msDS-MinimumPasswordLength");

            // Read directly as a boolean, unlike the complexity bit in the domain's pwdProperties.
            policyInfo.PasswordComplexityEnabled = psoObject.GetValue<bool>("msDS-PasswordComplexityEnabled");
            policyInfo.PasswordHistoryLength = psoObject.GetValue<int>("msDS-PasswordHistoryLength");
            policyInfo.LockoutDuration = GetLockoutDurationValue(psoObject, "msDS-LockoutDuration");
            policyInfo.LockoutThreshold = psoObject.GetValue<int>("msDS-LockoutThreshold");

            return policyInfo;
        }

        //  Converts a negative time specified in 100 nanosecond units into seconds.
        static int GetPasswordAgePropertyInSeconds(AdmSearchResult obj, string attributeName)
        {
            // Age attributes hold negative intervals. long.MinValue and 0 both become 0 seconds,
            // which callers read as no limit.
            long value = obj.GetValue<long>(attributeName);
            if (value == Int64.MinValue || value == 0)
                return 0;
        
            // Example: -36288000000000 divided by -10000000 gives 3628800 seconds, which is 42
            // days.
            int seconds = (int)(value / -TimeSpan.TicksPerSecond);
            return seconds;
        }

        //  Converts a time value that specifies duration in 100 nanosecond
        //  units into TimeSpan object.
        //  Returns null if the value is not set or indicates no locking.
        //  Otherwise returns TimeSpan object.
        static TimeSpan? GetLockoutDurationValue(AdmSearchResult obj, string attributeName)
        {
            // A nullable read, so a missing attribute can be told apart from a stored value.
            var value = obj.GetValue<long?>(attributeName);
            if (value == null)
                return null;
            //  long.MinValue is infinite interval
            //  It is also returned when the property is
            //  set to 0 in ADSI Edit.
            if (value.Value == long.MinValue)
                return null;

            // Abs turns the stored negative interval into a positive span. For example,
            // -18000000000 becomes 30 minutes.
            var result = new TimeSpan(Math.Abs(value.Value));
            return result;
        }

        //  Checks to see if the password contains a username.  This function first checks 
        //  sAMAccountName.  If the name is at least 3 characters long, it checks to see if it's
        //  part of the password.  Then checks the displayName to see if it contains any strings of
        //  length 3 or more, and checks to see if they are part of the password.
        private bool DoesPasswordContainUsername(
            AdsPath objectPath, 
            string password,
            DirectoryConnectorOperationContext operationContext)
        {
            //  use search result
            var searchResult = Connector.GetObject(objectPath,
                new[] { "sAMAccountName", "displayName" },
                true, operationContext);

            // When the object cannot be read, no username match is reported.
            if (searchResult == null)
                return false;

            // Names shorter than 3 characters are ignored. The match is a case-insensitive
            // substring search.
            var sAMAccountName = searchResult.GetValue<string>("sAMAccountName") ?? String.Empty;
            if (sAMAccountName.Length >= 3 && password.IndexOf(sAMAccountName, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            var displayName = searchResult.GetValue<string>("displayName") ?? String.Empty;
            // Example: displayName "Test User-One" splits into Test, User and One. The password
            // "myuser99" contains User ignoring case, so the result is true. Empty chunks from
            // adjacent separators fail the length test.
            var chunks = displayName.Split(',', '.', '-', '_', ' ', '#', '\t');
            foreach (var chunk in chunks)
            {
                if (chunk.Length >= 3 && password.IndexOf(chunk, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        //  Check to see if there are 3 out of 4 of the classes of characters in the password.
        private static bool DoesPasswordContainDifferentGroupOfChars(string password)
        {
            // Each class flag is set at most once, so charGroups ends between 0 and 4.
            bool isUpperChar = false;
            bool isLowerChar = false;
            bool isDigit = false;
            bool isOtherChar = false;
            int charGroups = 0;

            foreach (char currChar in password)
            {
                if (!isUpperChar && Char.IsUpper(currChar))
                {
                    isUpperChar = true;
                    charGroups++;
                    continue;
                }
                if (!isLowerChar && Char.IsLower(currChar))
                {
                    isLowerChar = true;
                    charGroups++;
                    continue;
                }
                if (!isDigit && Char.IsDigit(currChar))
                {
                    isDigit = true;
                    charGroups++;
                    continue;
                }
                // A character reaches this branch whenever none of the earlier branches took it,
                // including a character whose own class flag was already set.
                if (!isOtherChar)
                {
                    isOtherChar = true;
                    charGroups++;
                }
            }

            // Example: "aB1" sets the lower, upper and digit flags, giving 3 and true. An empty
            // password gives 0 and false.
            if (charGroups < 3)
            {
                return false;
            }

            return true;
        }

        //  throws DirectoryComException if password could not be changed
        internal abstract class PasswordOperationStrategy
        {
            // Methods
            public abstract void ResetPassword(string newPassword, bool enforcePwdHistoryAndAgePolicies);
            /// <summary>
            /// Implementations throw NotSupportedException to mean "cannot handle this target",
            /// which the outer loops treat as a cue to try the next strategy. Any other exception
            /// ends the attempt.
            /// </summary>
            public abstract void ChangePassword(string oldPassword, string newPassword);

            /// <summary>
            /// Initializes a new instance of the <see cref="PasswordOperationStrategy"/> class.
            /// </summary>
            /// <param name="targetObjectPath">The target object path.</param>
            /// <param name="connector">The connector.</param>
            /// <param name="operationContext">Operation context.</param>
            protected PasswordOperationStrategy(AdsPath targetObjectPath,
                OnPremiseDirectoryConnector connector, DirectoryConnectorOperationContext operationContext)
            {
                this.targetObjectPath = targetObjectPath;
                this.connector = connector;
                this.operationContext = operationContext;
                // The error handler exists only when the context has a DNRecover. Otherwise
                // ErrorHandler stays null and is passed as null to the LDAP request helper.
                if (this.operationContext.DNRecover != null)
                {
                    errorHandler = new DirectoryRequestErrorHandler(this.connector, operationContext.DNRecover);
                }
            }

            // Properties
            protected AdsPath TargetObjectPath
            {
                get { return targetObjectPath; }
            }
            protected OnPremiseDirectoryConnector Connector
            {
                get { return connector; }
            }
            protected DirectoryConnectorOperationContext OperationContext
            {
                get { return operationContext; }
            }

            // Fields
            private readonly AdsPath targetObjectPath;
            private readonly OnPremiseDirectoryConnector connector;
            private readonly DirectoryConnectorOperationContext operationContext;
            private readonly DirectoryRequestErrorHandler errorHandler;

            /// <summary>
            /// Gets the error handler.
            /// </summary>
            /// <value>The error handler.</value>
            public DirectoryRequestErrorHandler ErrorHandler => errorHandler;
        }

        /// <summary>
        /// Shared LDAP logic. A reset replaces unicodePwd, and a change adds the new value and
        /// deletes the old one. Subclasses only choose how the connection is opened and which
        /// errors become NotSupportedException.
        /// </summary>
        internal abstract class LdapPasswordOperationStrategy : PasswordOperationStrategy
        {
            /// <summary>
            /// Names of the two policy hints controls. The first is preferred, and the second is
            /// used only when the server advertises just that one.
            /// </summary>
            private const string PolicyHintsControlOid = "1.2.840.113556.1.4.2239";
            private const string PolicyHintsDeprecatedControlOid = "1.2.840.113556.1.4.2066";

            protected LdapPasswordOperationStrategy(
                AdsPath targetObjectPath,
                OnPremiseDirectoryConnector connector,
                DirectoryConnectorOperationContext operationContext)
                : base(targetObjectPath, connector, operationContext)
            {
            }

            /// <summary>
            /// Subclasses may throw NotSupportedException here to skip themselves before any
            /// request is sent.
            /// </summary>
            protected abstract ILdapConnection CreateLdapConnection(NtdsDirectoryIdentifier directoryIdentifier);

            public override void ResetPassword(string newPassword, bool enforcePwdHistoryAndAgePolicies)
            {
                // Resolved before the control is built, because the control check reads the
                // supported controls of this same server.
                var directoryId = GetDirectoryIdentifier();
                DirectoryControl pwdHintOrBypassControl = null;
                if (enforcePwdHistoryAndAgePolicies)
                {
                    // Throws NotSupportedException when the server advertises neither control, so
                    // enforcing resets skip LDAP strategies on such servers.
                    pwdHintOrBypassControl = CreatePolicyHintControl(directoryId);
                }

                // Disposed at the end of the using block, including when the request fails.
                using (var connection = CreateLdapConnection(directoryId))
                {
                    var request = new ModifyRequest
                    {
                        DistinguishedName = TargetObjectPath.DN,
                    };

                    // Replace sets the password without supplying the old one, which is what makes
                    // this a reset.
                    var attributeModification = new DirectoryAttributeModification
                    {
                        Name = "unicodePwd",
                        Operation = DirectoryAttributeOperation.Replace,
                    };
                    // unicodePwd takes the converted form produced by AdsiConvert, not a plain
                    // string.
                    attributeModification.Add(AdsiConvert.ConvertPasswordToUnicodePwd(newPassword));
                    request.Modifications.Add(attributeModification);

                    if (pwdHintOrBypassControl != null)
                    {
                        request.Controls.Add(pwdHintOrBypassControl);
                    }

                    try
                    {
                        SendResetPwdRequest(connection, request);
                    }
                    catch (DirectoryException ex)
                    {
                        // The mapped exception may be a NotSupportedException from a subclass,
                        // which makes the caller try the next strategy.
                        throw HandlePasswordOperationException(ex, directoryId);
                    }
                }
            }

            //  Uses DirectoryAttributeOperation.Delete/.Add.
            public override void ChangePassword(string oldPassword, string newPassword)
            {
                var directoryId = GetDirectoryIdentifier();
                // Same pattern as the reset, but with no policy control and no retries.
                ILdapConnection connection = CreateLdapConnection(directoryId);
                using (connection)
                {
                    //  DirectoryAttributeOperation.Delete/.Add is needed for password policies to work.
                    var request = new ModifyRequest
                    {
                        DistinguishedName = TargetObjectPath.DN,
                    };

                    // The Add of the new value and the Delete of the old value go into one modify
                    // request, so the server receives both values together.
                    var attributeModification = new DirectoryAttributeModification
                    {
                        Name = "unicodePwd",
                        Operation = DirectoryAttributeOperation.Add,
                    };
                    attributeModification.Add(AdsiConvert.ConvertPasswordToUnicodePwd(newPassword));
                    request.Modifications.Add(attributeModification);

                    attributeModification = new DirectoryAttributeModification
                    {
                        Name = "unicodePwd",
                        Operation = DirectoryAttributeOperation.Delete,
                    };
                    attributeModification.Add(AdsiConvert.ConvertPasswordToUnicodePwd(oldPassword));
                    request.Modifications.Add(attributeModification);

                    try
                    {
                        // Sent once with referral chasing and the default timeout. Errors are
                        // mapped through HandlePasswordOperationException.
                        LdapRequestHelper.SendDirectoryRequest(
                                connection,
                                request,
                                ReferralChasingOptions.All,
                                LdapRequestHelper.DefaultClientTimeout,
                                ErrorHandler
                        );
                    }
                    catch (DirectoryException ex)
                    {
                        throw HandlePasswordOperationException(ex, directoryId);
                    }
                }
            }

            protected NtdsDirectoryIdentifier GetDirectoryIdentifier()
            {
                // The port is resolved first, and then the pool may substitute its preferred
                // identifier for the same target.
                var directoryId = DirectoryIdentifierPortResolver.Resolve(
                  new NtdsDirectoryIdentifier(TargetObjectPath.Server));
                return LdapConnectionPool.Instance.GetPreferredDirectoryId(directoryId);
            }

            private void SendResetPwdRequest(
                ILdapConnection connection,
                ModifyRequest request)
            {
                //
                //  P-Invoke based implementation retries operation several times.
                //  Although, the reason itself is not yet clear, let's do the
                //  same thing here.
                //  Most probably, retry is needed because, Active Directory at times
                //  changes the reason of rejecting the password.
                //  For example, when user is new and needs to be force to change password on logon 
                //  for Reset Password (without History and Age policies) operation with valid
                //  password the erorr is insufficient access. For Change password (without History and Age) operation the
                //  error is No such Attribute. Specifying valid unicodePwd in Modify request does nothing,
                //  because there is no old password. Retries are needed because binding in case of
                //  insufficient access must have "administrative" privileges.
                //            
                const int maxRetries = 3;

                // Example: two general failures followed by a success return normally. Three
                // general failures in a row end the loop.
                for (int i = 0; i < maxRetries; ++i)
                {
                    try
                    {
                        LdapRequestHelper.SendDirectoryRequest(
                            connection,
                            request,
                            ReferralChasingOptions.All,
                            LdapRequestHelper.DefaultClientTimeout,
                            ErrorHandler
                            );
                    }
                    catch (DirectoryOperationException exc)
                    {
                        // Only UnwillingToPerform with additional code 31 is retried. Other
                        // operation errors are rethrown and mapped by ResetPassword.
                        if (IsGeneralFailureError(exc))
                        {
                            continue;
                        }
                        throw;
                    }
                    // Success leaves the method. Falling out of the loop after three general
                    // failures throws NotSupportedException below, handing over to the next
                    // strategy.
                    return;
                }
                //  Since ResetPassword operation may be called with AuthType = ADS_SECURE_AUTHENTICATION,
                //  NotSupportedException is used to indicate that the next authentication type
                //  must be used.
                throw new NotSupportedException();
            }

            /// <summary>
            /// The default mapping builds the directory error exception for the server. Subclasses
            /// wrap it to turn some cases into NotSupportedException.
            /// </summary>
            protected virtual Exception HandlePasswordOperationException(
                DirectoryException directoryException,
                NtdsDirectoryIdentifier directoryIdentifier)
            {
                var exception = new DirectoryErrorExceptionBuilder(directoryException, directoryIdentifier.Server).CreateException();
                return exception;
            }

            //  Creates the password policy hints control (or its deprecated
            //  version) for ResetPassword calls.
            //  Used when Password History and Age policies need to be enforced.
            //  The control value 1 means "Enforce policy".
            //  If the server does not support the control,
            //  throws NotSupportedException exception.
            private static DirectoryControl CreatePolicyHintControl(NtdsDirectoryIdentifier directoryIdentifier)
            {
                //  Check for the new OID first and if not supported by the server fall back to the old OID for
                //  backward compatibility.
                var supportedControls = OnPremiseServerInfoFactory.GetServerInfo(directoryIdentifier).RootDse.SupportedControls;
                // Reads the supported controls from the server's RootDse.
                if (supportedControls.Contains(PolicyHintsControlOid))
                {
                    //  Let's prefer the new control over the old one.
                    var hint = BerConverter.Encode("{i}", 1);
                    // The value is a BER sequence holding the integer 1. The control is marked
                    // critical, so a server that cannot honor it must fail the request rather than
                    // ignore it.
                    return new DirectoryControl(PolicyHintsControlOid, hint, true, true);
                }
                else if (supportedControls.Contains(PolicyHintsDeprecatedControlOid))
                {
                    var hint = BerConverter.Encode("{i}", 1);
                    return new DirectoryControl(PolicyHintsDeprecatedControlOid, hint, true, true);
                }
                // Neither control is advertised, so enforcement over LDAP is impossible on this
                // server.
                throw new NotSupportedException();
            }
            private static bool IsGeneralFailureError(DirectoryOperationException exception)
            {
                const int ERROR_INTERNAL_DB_ERROR = 31; //0x1F Some sort of internal error occurred.
                // Any result code other than UnwillingToPerform is never treated as a general
                // failure.
                if (exception.Response.ResultCode != ResultCode.UnwillingToPerform)
                    return false;
                int errorCode = DirectoryErrorExceptionBuilder.GetAdditionalErrorCode(exception);
                //  General Failure - Did not agree upon authentication. The wrong password was supplied, 
                //  the account does not exist, or the key versions on the client & server are different.
                //  You might also get this error when the length of the new password is not acceptable to the server.
                return (errorCode == ERROR_INTERNAL_DB_ERROR);
            }
        }

        // SSL is used in every request. SslSessionOptions.SecureSocketLayer session
        // option is set in LdapConnectionPool.
        internal class SslPasswordOperationStrategy : LdapPasswordOperationStrategy
        {
            public SslPasswordOperationStrategy(
                AdsPath targetObjectPath,
                OnPremiseDirectoryConnector connector,
                DirectoryConnectorOperationContext operationContext)
                : base(
                    targetObjectPath,
                    connector,
                    operationContext)
            {
            }

            // SSL bind.
            protected override ILdapConnection CreateLdapConnection(
                NtdsDirectoryIdentifier directoryIdentifier)
            {
                ILdapConnection connection;
                try
                {
                    // Requests an SSL connection from the shared pool under this strategy's label.
                    connection = LdapConnectionPool.Instance.GetConnection(
                        directoryIdentifier, ADS_AUTHENTICATION_ENUM.ADS_USE_SSL,
                        "SslPasswordOperationStrategy"
                    );
                }
                catch (COMException ex)
                {
                    //  The server that is running ADAM cannot perform requests that specify an explicit port number.
                    //      -or-
                    //  The authentication type that is specified in the dwAuthFlags parameter must be 449.
                    if (ex.ErrorCode == ComHresult.FromWin32(ExplicitPortRejectedError)
                        || ex.ErrorCode == ComHresult.FromWin32(AuthFlagsRejectedError))
                    {
                        //  Inform the caller that SSL bind is not accepted by the server
                        //  There is no need to check for ADS_AUTHENTICATION_ENUM.ADS_USE_SSL flag
                        //  set. If underlying layers return one of these error codes,
                        //  it means that SSL flag was not specified.
                        throw new NotSupportedException();
                    }
                    // Other bind errors are real failures and stop the whole operation.
                    throw;
                }
                try
                {
                    // Connections below 128-bit cipher strength are refused with
                    // NotSupportedException, which moves on to the Kerberos strategy.
                    if (!Is128BitSslConnection(connection))
                    {
                        throw new NotSupportedException();
                    }
                }
                catch (Exception)
                {
                    // Disposed on any failure of the strength check, including the
                    // NotSupportedException thrown just above, so the caller never receives a weak
                    // connection.
                    connection.Dispose();
                    throw;
                }
                return connection;
            }

            protected override Exception HandlePasswordOperationException(DirectoryException directoryException, NtdsDirectoryIdentifier directoryIdentifier)
            {
                // The same two error codes as in the bind check, now seen after a request has been
                // sent.
                var exception = base.HandlePasswordOperationException(directoryException, directoryIdentifier);
                var comException = exception as COMException;
                if (comException != null)
                {
                    //  The server that is running ADAM cannot perform requests that specify an explicit port number.
                    //      -or-
                    //  The authentication type that is specified in the dwAuthFlags parameter must be 449.
                    //  These exceptions may appear when the server does not accept
                    //  the SSL bind and thus we need to convert them to
                    //  NotSupportedException.
                    if (comException.ErrorCode == ComHresult.FromWin32(ExplicitPortRejectedError)
                        || comException.ErrorCode == ComHresult.FromWin32(AuthFlagsRejectedError))
                    {
                        return new NotSupportedException();
                    }
                }
                return exception;
            }

            //  throws COMException
            private static bool Is128BitSslConnection(
                ILdapConnection connection)
            {
                try
                {
                    // Reading SslInformation may throw DirectoryException, which is handled below.
                    return connection.SessionOptions.SslInformation.CipherStrength >= 128;
                }
                catch (DirectoryException exception)
                {
                    // On a general failure, the RootDse is read once over the same connection and
                    // the cipher strength is read again. If that second read throws, the exception
                    // leaves this method.
                    if (IsGeneralFailureError(exception))
                    {
                        //  Retry operation again after it succeeds.
                        NtdsRootDse.GetRootDse(connection);
                        return connection.SessionOptions.SslInformation.CipherStrength >= 128;
                    }
                    // Any other directory error counts as not 128-bit.
                    return false;
                }
            }

            //  The connection for bind must be specify Ldap.Ldap_port.
            //  Unfortunately there is no way to tell this for sure. Therefore, GeneralFailure
            //  error is interpreted as the one indicating that SSL is not supported.
            private static bool IsGeneralFailureError(
                DirectoryException directoryException)
            {
                const int ERROR_EXTENDED_ERROR = 31; //0x1F Some sort of internal error occurred.
                // The cast requires the builder to return an ExternalException. The comparison
                // uses the HRESULT of code 31.
                var innerException = (ExternalException)new DirectoryErrorExceptionBuilder(directoryException, "server").CreateException();
                bool result = innerException.ErrorCode == ComHresult.FromWin32(ERROR_EXTENDED_ERROR);
                return result;
            }
        }

        //  Operations are performed via Kerberos authentication.
        //      NOTE: Earlier implementation used this type of operation only if
        //  ADS_SECURE_AUTHENTICATION type was specified.
        //  Also, earlier implementation set deleteoldrdn property to true before calling
        //  ChangePassword and OpenDSObject methods.
        internal class KerberosPasswordOperationStrategy : LdapPasswordOperationStrategy
        {
            public KerberosPasswordOperationStrategy(
                AdsPath targetObjectPath, 
                OnPremiseDirectoryConnector connector,
                DirectoryConnectorOperationContext operationContext)
                : base(
                    targetObjectPath,
                    connector,
                    operationContext)
            {
            }

            protected override ILdapConnection CreateLdapConnection(
                NtdsDirectoryIdentifier directoryIdentifier)
            {
                if (directoryIdentifier.HasSecurePort)
                {
                    //  Inform the caller that Kerberos authentication is not supported by the server
                    //  since the resulting communication would be unsecure and cause INVALID_CREDENTIALS error
                    throw new NotSupportedException();
                }

                // Secure authentication with signing, sealing and delegation, taken from the pool
                // under this strategy's label.
                return LdapConnectionPool.Instance.GetConnection(directoryIdentifier,
                        ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION
                        | ADS_AUTHENTICATION_ENUM.ADS_USE_SIGNING
                        | ADS_AUTHENTICATION_ENUM.ADS_USE_SEALING
                        | ADS_AUTHENTICATION_ENUM.ADS_USE_DELEGATION,
                    "KeberosPasswordOperationStrategy");
            }

            protected override Exception HandlePasswordOperationException(DirectoryException directoryException, NtdsDirectoryIdentifier directoryIdentifier)
            {
                const int ERROR_DS_INAPPROPRIATE_AUTH = 8311;

                // Only operation errors carry a response and a result code. Other directory
                // exceptions go straight to the base mapping.
                var operationException = directoryException as DirectoryOperationException;
                if (operationException != null)
                {
                    //  Operation may fail in two different ways
                    //  when Kerberos authentication setting is not supported by the server 
                    //
                    //  First scenario: the server is unwilling to perform the operation
                    //  and reports inappropriate authentication in extended error information.
                    if (operationException.Response.ResultCode == ResultCode.UnwillingToPerform
                        && new DirectoryErrorExceptionBuilder(
                            operationException, directoryIdentifier.Server).AdditionalErrorCode
                        == ERROR_DS_INAPPROPRIATE_AUTH)
                    {
                        //  Inform the caller that Kerberos authentication is not supported by the server.
                        return new NotSupportedException();
                    }
                    //  Second scenario: insufficient access rights.
                    if (operationException.Response.ResultCode == ResultCode.InsufficientAccessRights)
                    {
                        // Insufficient rights over Kerberos also hands over to the next strategy,
                        // the Win32 API.
                        return new NotSupportedException();
                    }
                }
                return base.HandlePasswordOperationException(directoryException, directoryIdentifier);
            }
        }

        /// <summary>
        /// Calls the Win32 network user functions against the domain controller's DNS host name,
        /// under the connector's stored credential when there is one.
        /// </summary>
        internal class WinApiPasswordOperationStrategy : PasswordOperationStrategy
        {
            public WinApiPasswordOperationStrategy(
                AdsPath targetObjectPath,
                OnPremiseDirectoryConnector connector,
                DirectoryConnectorOperationContext operationContext)
                : base(targetObjectPath, connector, operationContext)
            {
            }

            public override void ResetPassword(string newPassword, bool enforcePwdHistoryAndAgePolicies)
            {
                // Enforcing resets are never done here, so ResetPasswordCore falls back to its
                // emulation when the LDAP strategies also refuse.
                if (enforcePwdHistoryAndAgePolicies)
                {
                    //  Password Policies History and Age are not respected by this call
                    //  therefore it must not be used when Confirm Password action failed.
                    throw new NotSupportedException();
                }

                // The structure carries only the new password.
                var structure = new USER_INFO_1003
                                    {
                                        usri1003_password = newPassword
                                    };

                // The parameter index reported by the call is discarded.
                uint error = UserSetInfo(SetInfoLevel.UserPassword, structure, out _);
                // A failure becomes an exception built from the Win32 code. Unlike
                // NotSupportedException, it ends the strategy loop in the caller.
                if (error != HomeDirectory.WinErrors.NERR_Success)
                {
                    //  The caller must ignore this exception if there are other way of resetting
                    //  password.
                    throw new ComExceptionBuilder(ComHresult.FromWin32((int)error),
                        null).CreateException();
                }
            }

            public override void ChangePassword(string oldPassword, string newPassword)
            {
                //  Password history and age policies are enforced the same way as by AD User management console
                //  snap-in.
                uint error =
                    UserChangePassword(oldPassword, newPassword);
                // As with reset, a failing code ends the caller's loop instead of falling through
                // to another strategy.
                if (error != HomeDirectory.WinErrors.NERR_Success)
                {
                    //  The caller must ignore this exception if there are other way of resetting
                    //  password.
                    throw new ComExceptionBuilder(ComHresult.FromWin32((int)error),
                        null).CreateException();
                }
            }

            private uint UserSetInfo(SetInfoLevel level, object bufptr, out int? errorParam)
            {
                // Only the password level is accepted. The checks below make sure bufptr is
                // marshaled as the matching structure type.
                if (level != SetInfoLevel.UserPassword)
                {
                    throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture,
                        Strings.NotSupportedInformationLevelTemplate, level));
                }

                if (bufptr == null)
                {
                    throw new ArgumentNullException("bufptr");
                }

                //  Get one of the UserSetStructure types.
                Type structureType;

                // The structure type sets both the size of the unmanaged buffer and how it is
                // destroyed later.
                if (level == SetInfoLevel.UserPassword)
                {
                    if (bufptr is USER_INFO_1003)
                        structureType = typeof(USER_INFO_1003);
                    else
                        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                            Strings.ErrorInvalidStructureTemplate,
                            typeof(USER_INFO_1003).Name, level));
                }
                else
                {
                    throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture,
                        Strings.NotSupportedInformationLevelTemplate, level));
                }
                SafeAccessTokenHandle handle = null;
                try
                {
                    // The target host and account name are read before any unmanaged memory is
                    // allocated.
                    var serverInfo = OnPremiseServerInfoFactory.GetServerInfo(TargetObjectPath.Server);
                    var servername = serverInfo.RootDse.DnsHostname;
                    var samAccountName = Connector.GetPropertyValue<string>(TargetObjectPath, "sAMAccountName", OperationContext);

                    //       This method is nested in try/finally lock in order for an unmanaged memory to be deallocated 
                    //  as soon as possible. 
                    uint retVal;
                    // An unmanaged buffer sized for the structure, owned and released by this
                    // method.
                    IntPtr psetui = Marshal.AllocHGlobal(Marshal.SizeOf(structureType));

                    // false because the new buffer holds no earlier structure to release.
                    Marshal.StructureToPtr(bufptr, psetui, false);

                    // Null when no credential is configured, in which case the call runs as the
                    // current identity.
                    handle = Login();

                    try
                    {
                        int error = HomeDirectory.WinErrors.NERR_Success;
                        if (handle == null)
                        {
                            retVal = UnsafeNativeMethods.NetUserSetInfo(
                                servername,
                                samAccountName,
                                (uint)level,
                                psetui,
                                out error
                            );
                        }
                        else
                        {
                            // Impersonation with the token from Login covers only the native call.
                            // The out error is captured through the lambda.
                            retVal = WindowsIdentity.RunImpersonated(handle, 
                                () =>
                                    UnsafeNativeMethods.NetUserSetInfo(
                                        servername,
                                        samAccountName,
                                        (uint)level,
                                        psetui,
                                        out error
                                    )
                            );
                        };
                        // errorParam is assigned only when the native call returns. An exception
                        // leaves the method before this point.
                        errorParam = error;
                    }
                    finally
                    {
                        // DestroyStructure releases memory the marshaler allocated for the
                        // structure's fields before the buffer itself is freed.
                        Marshal.DestroyStructure(psetui, structureType);
                        Marshal.FreeHGlobal(psetui);
                    }
                    return retVal;
                }
                finally
                {
                    if (handle != null)
                    {
                        // The token is disposed on every path out of the method.
                        handle.Dispose();
                    }
                }
            }
            /// <summary>
            /// Creates a token for the server's stored credential, or returns null when there is
            /// none. The caller owns the token and must dispose it.
            /// </summary>
            private SafeAccessTokenHandle Login()
            {
                var serverInfo = OnPremiseServerInfoFactory.GetServerInfo(TargetObjectPath.Server);
                if (serverInfo.Credential == null)
                {
                    return null;
                }
                var userTokenPtr = IntPtr.Zero;
                // LOGON32_LOGON_NEW_CREDENTIALS gives a token that keeps the local identity but
                // uses the given credential for outgoing network access.
                if (UnsafeNativeMethods.LogonUser(
                    serverInfo.Credential.UserName, serverInfo.Credential.Domain,
                    serverInfo.Credential.Password, LOGON32_LOGON.LOGON32_LOGON_NEW_CREDENTIALS,
                    LOGON32_PROVIDER.LOGON32_PROVIDER_DEFAULT,
                    ref userTokenPtr) == 0)
                {
                    // A failed logon throws Win32Exception with the last error. Since that is
                    // neither NotSupportedException nor COMException, it passes through the
                    // strategy loop.
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                var handle = new SafeAccessTokenHandle(userTokenPtr);
                return handle;
            }

            /// <summary>
            /// Changes the password with NetUserChangePassword on the domain controller,
            /// identifying the account by sAMAccountName and supplying the old password with the
            /// new one.
            /// </summary>
            private uint UserChangePassword(
                string oldPassword,
                string newPassword)
            {
                var serverInfo = OnPremiseServerInfoFactory.GetServerInfo(TargetObjectPath.Server);
                var servername = serverInfo.RootDse.DnsHostname;
                var samAccountName = Connector.GetPropertyValue<string>(TargetObjectPath,
                    "sAMAccountName",
                    OperationContext);

                SafeAccessTokenHandle handle = null;
                try
                {
                    handle = Login();

                    if (handle == null)
                    {
                        // Without a stored credential, the call runs under the current identity.
                        return UnsafeNativeMethods.NetUserChangePassword(
                            servername,
                            samAccountName, oldPassword,
                            newPassword);
                    }

                    uint error = WindowsIdentity.RunImpersonated(handle, 
                        () =>
                                  UnsafeNativeMethods.NetUserChangePassword(
                                      servername,
                                      samAccountName, oldPassword, 
                                      newPassword)
                    );
                    return error;
                }
                finally
                {
                    if (handle != null)
                    {
                        handle.Dispose();
                    }
                }
            }
        }
    }
}
