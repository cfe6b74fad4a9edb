/*
 * Checks a user's password or security answer against the directory. Create picks an
 * implementation from the resolved username: no managed domain gives the unmanaged verifier, an
 * AzureAD domain is refused, and any other domain gives the on-premise verifier. Both
 * implementations split the normalized name and pass it to VerifyPasswordCore. That method tries a
 * Windows network logon and falls back to an LDAP bind when the domain is not trusted. It turns
 * failures into LogonFailureException, adding the remaining lockout time or the attempts left when
 * the user can be read.
 */
using System;
using System.Net;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    abstract class CredentialVerifier
    {
        private readonly ResolvedUsername username;

        protected CredentialVerifier(ResolvedUsername username)
        {
            this.username = username;
        }

        public ResolvedUsername Username => username;

        public static CredentialVerifier Create(string username, ResolveUsernameOptions options)
        {
            return Create(ResolvedUsername.Resolve(username, options));
        }

        /// <summary>
        /// A null Domain means the name is not in a managed domain; an AzureAD domain throws
        /// ServiceNotSupportFeatureException instead of returning a verifier.
        /// </summary>
        public static CredentialVerifier Create(ResolvedUsername username)
        {
            if (username.Domain == null)
            {
                return new UnmanagedDomainCredentialVerifier(username);
            }

            if (username.Domain.DirectoryType == DirectoryType.AzureAD)
            {
                throw new ServiceNotSupportFeatureException(AccessControlStrings.ErrorSignInEntraNotSupported);
            }

            return new OnPremiseCredentialVerifier(username);
        }

        /// <summary>
        /// Without a domain the user cannot be looked up, so this throws a COM exception for
        /// ERROR_DS_NO_SUCH_OBJECT. A lookup that throws and a user that is not found both become
        /// InvalidCredentials, and a wrong answer throws InvalidSecurityAnswerException.
        /// </summary>
        public void VerifySecurityAnswer(string expectedAnswerTemplate, string? userAnswer)
        {
            if (this.Username.Domain == null)
            {
                throw new ComExceptionBuilder(ComHresult.FromWin32(Win32ErrorCode.ERROR_DS_NO_SUCH_OBJECT), null).CreateException();
            }

            IAdmObject? user;
            try
            {
                user = this.BindToUser(null);
            }
            catch (Exception)
            {
                user = null;
            }
            if (user == null)
            {
                throw new LogonFailureException(LogonFailureReason.InvalidCredentials);
            }

            var answerVerifier = new SecurityAnswerVerifier(user);
            if (!answerVerifier.IsAnswerCorrect(expectedAnswerTemplate, userAnswer))
            {
                throw new InvalidSecurityAnswerException(Strings.ErrorSecurityAnswerIsIncorrect);
            }
        }

        public abstract void VerifyPassword(string password);

        /// <summary>
        /// Exceptions thrown inside the LogonFailureException handler, including any from
        /// BindToUser, skip the general catch below and propagate unchanged. InvalidCredentials
        /// becomes AccountLockedOut with the remaining time if the account is locked; otherwise it
        /// keeps its reason and adds the attempts left. AccountLockedOut gains the remaining time.
        /// If the user cannot be bound, the original exception is rethrown. Any other exception
        /// becomes LogonFailureReason.Unknown.
        /// </summary>
        protected void VerifyPasswordCore(string usernameArg, string password, string domain)
        {
            try
            {
                try
                {
                    NetworkCredentialHelper.LogonUser(usernameArg, domain, password, LOGON32_LOGON.LOGON32_LOGON_NETWORK, LOGON32_PROVIDER.LOGON32_PROVIDER_DEFAULT);
                }
                catch (DomainIsNotTrustedException)
                {
                    // Only an untrusted domain switches to LDAP; its logon failures arrive as
                    // LogonFailureException and get the same lockout details as those from
                    // LogonUser.
                    this.VerifyCoreViaLdap(usernameArg, password, domain);
                }
            }
            catch (LogonFailureException ex)
            {
                if (ex.Reason == LogonFailureReason.InvalidCredentials)
                {
                    var admUser = this.BindToUser(null) as IAdmUser;
                    if (admUser != null && admUser.IsAccountLocked)
                    {
                        TimeSpan? timeLockAccount = CalculateLockAccountTimeSpan(admUser);
                        throw new LogonFailureException(LogonFailureReason.AccountLockedOut, timeLockAccount);
                    }

                    if (admUser != null)
                    {
                        int? countInvalidAttemptsLeft = CalculateCountInvalidAttemptsLeft(admUser);
                        throw new LogonFailureException(ex.Reason, countInvalidAttemptsLeft, ex.Message, ex.InnerException);
                    }
                }

                if (ex.Reason == LogonFailureReason.AccountLockedOut)
                {
                    var admUser = this.BindToUser(null) as IAdmUser;
                    if (admUser != null)
                    {
                        TimeSpan? timeLockAccount = CalculateLockAccountTimeSpan(admUser);
                        throw new LogonFailureException(ex.Reason, timeLockAccount);
                    }
                }

                throw;
            }
            catch (Exception ex)
            {
                throw new LogonFailureException(LogonFailureReason.Unknown, ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns null when the policy has no lockout duration, when lockoutTime is absent,
        /// unspecified, never or unconvertible, or when the lock has already run out. Elapsed time
        /// is clamped at zero, so a future lockout time yields the full duration. Example: a
        /// 30-minute duration with a lock set 12 minutes ago gives 18 minutes; one set 40 minutes
        /// ago gives null.
        /// </summary>
        internal static TimeSpan? CalculateLockAccountTimeSpan(IAdmUser admUser)
        {
            PasswordPolicyInfo passwordPolicyInfo = PasswordPolicyHelper.GetPasswordPolicyInfo((IAdmObject)admUser);
            if (!passwordPolicyInfo.LockoutDuration.HasValue)
            {
                return null;
            }

            var lockoutTime = AdsiHelper.GetAttributeValue<IADsLargeInteger?>((IAdmObject)admUser, "lockoutTime", null);
            if (lockoutTime == null || AdsLargeInteger.IsUnspecified(lockoutTime) || AdsLargeInteger.IsNever(lockoutTime))
            {
                return null;
            }

            DateTime dateLockoutTime;
            try
            {
                dateLockoutTime = AdsiConvert.ToDateTime(lockoutTime);
            }
            catch (ArgumentException)
            {
                return null;
            }

            TimeSpan lockAccountSpan = DateTime.Now.Subtract(dateLockoutTime);
            if (lockAccountSpan < TimeSpan.Zero)
            {
                lockAccountSpan = TimeSpan.Zero;
            }

            if (lockAccountSpan > passwordPolicyInfo.LockoutDuration.GetValueOrDefault(TimeSpan.Zero))
            {
                return null;
            }

            return passwordPolicyInfo.LockoutDuration - lockAccountSpan;
        }

        /// <summary>
        /// A successful bind plus a base search of the root entry that asks for no attributes
        /// ("1.1") counts as valid credentials. Only ERROR_LOGON_FAILURE becomes InvalidCredentials
        /// carrying the directory's message; other directory errors are rethrown as
        /// DirectoryComException.
        /// </summary>
        private void VerifyCoreViaLdap(string usernameArg, string password, string domain)
        {
            string? message;

            NtdsDirectoryIdentifier directoryIdentifier = DirectoryIdentifierPortResolver.Resolve(domain);
            try
            {
                using var connection = new LdapConnectionBuilder(directoryIdentifier).Build();
                connection.Bind(new NetworkCredential(usernameArg, password, domain));

                var searchRequest = new System.DirectoryServices.Protocols.SearchRequest(
                    "",
                    "(objectClass=*)",
                    System.DirectoryServices.Protocols.SearchScope.Base,
                    new[] { "1.1" });
                connection.SendRequest(searchRequest);

                return;
            }
            catch (System.DirectoryServices.Protocols.DirectoryException exception)
            {
                var admException = (DirectoryComException)new DirectoryErrorExceptionBuilder(exception, domain).CreateException();
                if (admException.ErrorCode != ComHresult.FromWin32(Win32ErrorCode.ERROR_LOGON_FAILURE))
                {
                    throw admException;
                }

                message = admException.Message;
            }

            throw new LogonFailureException(LogonFailureReason.InvalidCredentials, message, null);
        }

        /// <summary>
        /// Returns null instead of throwing when there is no domain, the domain is not operating,
        /// or the user's properties are not found; objectClass and objectGuid are always requested
        /// along with requiredAttributes.
        /// </summary>
        private IAdmObject? BindToUser(string[]? requiredAttributes)
        {
            if (this.username.Domain == null || !this.username.Domain.Status.IsOperating)
            {
                return null;
            }

            string[] attributeNames = AdsiHelper.MergeAttributeNames(
                new[] { "objectClass", "objectGuid" }, requiredAttributes);

            AdmSearchResult? userInfo = this.username.GetProperties(attributeNames);
            if (userInfo == null)
            {
                return null;
            }

            return AdmObjectBinder.BindToObject(userInfo, null, false);
        }

        /// <summary>
        /// A lockout threshold of 0 means no lockout, so this returns null; it also returns null
        /// once badPwdCount reaches the threshold. Example: threshold 5 with badPwdCount 3 gives 2
        /// attempts left.
        /// </summary>
        private static int? CalculateCountInvalidAttemptsLeft(IAdmUser admUser)
        {
            PasswordPolicyInfo passwordPolicyInfo = PasswordPolicyHelper.GetPasswordPolicyInfo((IAdmObject)admUser);
            if (passwordPolicyInfo.LockoutThreshold == 0)
            {
                return null;
            }

            int badPwdCount = AdsiHelper.GetAttributeValue<int>((IAdmObject)admUser, "badPwdCount", 0);
            if (badPwdCount >= passwordPolicyInfo.LockoutThreshold)
            {
                return null;
            }

            return passwordPolicyInfo.LockoutThreshold - badPwdCount;
        }

        private class UnmanagedDomainCredentialVerifier : CredentialVerifier
        {
            public UnmanagedDomainCredentialVerifier(ResolvedUsername username) : base(username)
            {
            }

            /// <summary>
            /// The domain comes from the cracked name itself, because there is no managed domain to
            /// take it from.
            /// </summary>
            public override void VerifyPassword(string password)
            {
                var principal = new PrincipalCracker(this.Username.NormalizedName);

                this.VerifyPasswordCore(principal.Username, password, principal.Domain);
            }
        }

        internal class OnPremiseCredentialVerifier : CredentialVerifier
        {
            public OnPremiseCredentialVerifier(ResolvedUsername username) : base(username)
            {
            }

            public override void VerifyPassword(string password)
            {
                var principal = new PrincipalCracker(this.Username.NormalizedName);

                // Uses the managed domain's name rather than the domain part of the cracked name;
                // Create builds this verifier only when Domain is set.
                this.VerifyPasswordCore(principal.Username, password, this.Username.Domain!.Name);
            }
        }
    }
}
