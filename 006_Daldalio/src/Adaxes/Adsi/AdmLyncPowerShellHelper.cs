/*
 * Runs PowerShell scripts on a remote pool server over WSMan and turns their output into results
 * and log entries. ExecuteScript wraps ExecuteScriptImpl, which opens a runspace in up to three
 * connection attempts and invokes the script. It copies warnings that are not ignored into the
 * caller's log list with a cmdlet-specific label, throws the first error record's exception, and
 * closes the runspace whatever happens. GetAvailableLyncPolicies builds a tag-filtered query for
 * one policy kind, runs it the same way, and reduces each returned object to its Identity with the
 * tag prefix removed. Each call opens and closes its own runspace, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Security;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using RscSt = Daldalio.Adaxes.Adsi.Resources.Strings;

namespace Daldalio.Adaxes.Adsi
{
    internal static class AdmLyncPowerShellHelper
    {
        /// <summary>
        /// Entry point for running a script. Any exception from the run, including one taken from
        /// the script's error stream, passes through the installation check below before it reaches
        /// the caller.
        /// </summary>
        public static IList<PSObject> ExecuteScript(string script, string poolFqdn, NetworkCredential cred,
            List<AdmExecutionLogEntry> logEntries)
        {
            try
            {
                return ExecuteScriptImpl(script, poolFqdn, cred, logEntries);
            }
            catch (Exception)
            {
                // The installation is checked on every failure; if the check returns normally, the
                // bare throw rethrows the original exception with its stack trace unchanged.
                PowerShellHelper.EnsurePowerShellInstalled();
                throw;
            }
        }

        /// <summary>
        /// Returns the names of tagged policies of one kind, queried with the managed domain's
        /// credential. Null items, objects without an Identity value and empty names are skipped,
        /// duplicates are kept in script order, and a null script result gives an empty array.
        /// </summary>
        public static string[] GetAvailableLyncPolicies(ManagedDomain managedDomain, string poolFqdn,
            ADM_LYNCPOLICY_ENUM policyType, List<AdmExecutionLogEntry> logEntries)
        {
            if (managedDomain == null)
                throw new ArgumentNullException(nameof(managedDomain));
            ExceptionHelper.ThrowIfNullOrEmpty(poolFqdn, nameof(poolFqdn));

            var scriptResult = ExecuteScript(BuildScriptToGetPolicies(policyType), poolFqdn,
                managedDomain.Credential, logEntries);
            var result = new List<string>();
            if (scriptResult != null)
            {
                foreach (var item in scriptResult)
                {
                    if (item == null)
                        continue;
                    var identityProperty = item.Properties[PolicyIdentityPropertyName];
                    if (identityProperty == null || identityProperty.Value == null)
                        continue;

                    // Identity may be a non-string object, so it is converted with PowerShell's
                    // own conversion rules and the invariant culture rather than cast.
                    var name = (string)LanguagePrimitives.ConvertTo(identityProperty.Value, typeof(string),
                        CultureInfo.InvariantCulture);
                    if (string.IsNullOrEmpty(name))
                        continue;
                    // The prefix is stripped ignoring case, so an Identity of "Tag:Sales" or
                    // "tag:Sales" becomes "Sales"; a name without the prefix is kept as is.
                    if (name.StartsWith(PolicyIdentityTagPrefix, StringComparison.OrdinalIgnoreCase))
                        name = name.Remove(0, PolicyIdentityTagPrefix.Length);

                    result.Add(name);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Maps a policy kind to a cmdlet call whose filter keeps only tagged policies, which is
        /// why the caller strips the tag prefix from each Identity.
        /// </summary>
        private static string BuildScriptToGetPolicies(ADM_LYNCPOLICY_ENUM policyType)
        {
            switch (policyType)
            {
                // An unknown kind means no policy was chosen and is refused with a user-facing
                // message; any value outside the listed cases is reported as out of range.
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_UNKNOWN:
                    throw new UnwillingToPerformException(RscSt.ErrorSkype4bPolicyNotSpecified);
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_MEETING:
                    return "Get-CsConferencingPolicy -Filter tag:*";
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_CLIENTVERSION:
                    return "Get-CsClientVersionPolicy -Filter tag:*";
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_CONFERENCING:
                    return "Get-CsPinPolicy -Filter tag:*";
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_EXTERNALACCESS:
                    return "Get-CsExternalAccessPolicy -Filter tag:*";
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_HOSTEDVOICEMAIL:
                    return "Get-CsArchivingPolicy -Filter tag:*";
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_LOCATIONINFORMATION:
                    return "Get-CsLocationPolicy -Filter tag:*";
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_MOBILITY:
                    return "Get-CsMobilityPolicy -Filter tag:*";
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_PRESENCE:
                    return "Get-CsPersistentChatPolicy -Filter tag:*";
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_SOFTWAREUPDATE:
                    return "Get-CsClientPolicy -Filter tag:*";
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_VOICE:
                    return "Get-CsVoicePolicy -Filter tag:*";
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_VOICEROUTING:
                    return "Get-CsDialPlan -Filter tag:*";
                default:
                    throw new ArgumentOutOfRangeException(RscSt.ErrorNotSupportedSkype4bPolicy);
            }
        }

        /// <summary>
        /// Both strings are validated, then the script runs in a fresh remote runspace. Warnings
        /// are read and logged before errors are checked, so they reach the log even when the call
        /// then throws; when there are several errors, only the first one's exception is thrown.
        /// </summary>
        private static IList<PSObject> ExecuteScriptImpl(string script, string poolFqdn, NetworkCredential cred,
            List<AdmExecutionLogEntry> logEntries)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(script, nameof(script));
            ExceptionHelper.ThrowIfNullOrEmpty(poolFqdn, nameof(poolFqdn));

            // The finally block closes the runspace before the using block disposes it, on both
            // the success and the throwing paths.
            using (var runspace = CreateRunspaceMultipleAttempts(poolFqdn, cred))
            {
                try
                {
                    using (var powerShell = PowerShell.Create())
                    {
                        powerShell.Runspace = runspace;
                        powerShell.AddScript(script);
                        // Invoke collects the output objects, while non-terminating errors land in
                        // the Error stream instead of throwing, which is why that stream is
                        // inspected afterwards.
                        var result = powerShell.Invoke();
                        var warningStreamContent = powerShell.Streams.Warning.ReadAll();
                        if (warningStreamContent != null && warningStreamContent.Count > 0)
                        {
                            foreach (var warning in warningStreamContent)
                            {
                                if (warning == null)
                                    continue;
                                // Empty messages and no-change notices are dropped, so only
                                // meaningful warnings are logged.
                                if (IgnoreWarning(warning.Message))
                                    continue;

                                // The message is prefixed with a label for the cmdlet that raised
                                // it, joined as "label: message"; without a label the message is
                                // logged unchanged.
                                var warningPrefix = GetWarningPrefix(warning.InvocationInfo);
                                var message = string.IsNullOrEmpty(warningPrefix)
                                    ? warning.Message
                                    : warningPrefix + ": " + warning.Message;
                                var logEntry = new AdmExecutionLogEntry(1, MessageType.Warning, message, null);
                                // A null list is allowed; warnings are then read and filtered but
                                // discarded.
                                if (logEntries != null)
                                    logEntries.Add(logEntry);
                            }
                        }

                        var errorStreamContent = powerShell.Streams.Error.ReadAll();
                        if (errorStreamContent != null && errorStreamContent.Count > 0)
                            throw errorStreamContent[0].Exception;

                        return result;
                    }
                }
                finally
                {
                    runspace.Close();
                }
            }
        }

        /// <summary>
        /// Picks a localized label from the invoked command's name, compared ignoring case.
        /// Disable-CsUser, any cmdlet not listed, and a missing invocation or name all yield null,
        /// which leaves the warning unprefixed.
        /// </summary>
        private static string GetWarningPrefix(InvocationInfo invocationInfo)
        {
            if (invocationInfo == null)
                return null;

            var invocationName = invocationInfo.InvocationName;
            if (string.IsNullOrEmpty(invocationName))
                return null;

            var comparer = StringComparer.OrdinalIgnoreCase;
            if (comparer.Equals(invocationName, "Enable-CsUser"))
                return RscSt.LyncWarningPrefixEnableUser;
            if (comparer.Equals(invocationName, "Set-CsUser"))
                return RscSt.LyncWarningPrefixSetUser;
            if (comparer.Equals(invocationName, "Disable-CsUser"))
                return null;
            if (comparer.Equals(invocationName, "Grant-CsConferencingPolicy"))
                return RscSt.LyncWarningPrefixConferencingPolicy;
            if (comparer.Equals(invocationName, "Grant-CsClientVersionPolicy"))
                return RscSt.LyncWarningPrefixClientVersionPolicy;
            if (comparer.Equals(invocationName, "Grant-CsPinPolicy"))
                return RscSt.LyncWarningPrefixPinPolicy;
            if (comparer.Equals(invocationName, "Grant-CsExternalAccessPolicy"))
                return RscSt.LyncWarningPrefixExternalAccessPolicy;
            if (comparer.Equals(invocationName, "Grant-CsArchivingPolicy"))
                return RscSt.LyncWarningPrefixArchivingPolicy;
            if (comparer.Equals(invocationName, "Grant-CsLocationPolicy"))
                return RscSt.LyncWarningPrefixLocationPolicy;
            if (comparer.Equals(invocationName, "Grant-CsMobilityPolicy"))
                return RscSt.LyncWarningPrefixMobilityPolicy;
            if (comparer.Equals(invocationName, "Grant-CsPersistentChatPolicy"))
                return RscSt.LyncWarningPrefixPersistentChatPolicy;
            if (comparer.Equals(invocationName, "Grant-CsClientPolicy"))
                return RscSt.LyncWarningPrefixClientPolicy;

            return null;
        }

        /// <summary>
        /// True for null or empty text and for any message ending with "was not changed." in any
        /// letter case; every other warning is kept.
        /// </summary>
        private static bool IgnoreWarning(string warning)
        {
            if (string.IsNullOrEmpty(warning))
                return true;
            if (warning.EndsWith("was not changed.", StringComparison.OrdinalIgnoreCase))
                return true;
            return false;
        }

        /// <summary>
        /// Tries to open the runspace up to three times in a row with no pause. The first success
        /// is returned; if all three attempts fail, the exception from the first one is rethrown
        /// and the later two are discarded.
        /// </summary>
        private static Runspace CreateRunspaceMultipleAttempts(string poolFqdn, NetworkCredential cred)
        {
            Exception firstException;
            try
            {
                return CreateRunspace(poolFqdn, cred);
            }
            catch (Exception first)
            {
                firstException = first;
            }

            for (var i = 1; i < 3; i++)
            {
                try
                {
                    return CreateRunspace(poolFqdn, cred);
                }
                catch (Exception)
                {
                }
            }
            throw firstException;
        }

        /// <summary>
        /// Opens a remote runspace at an HTTPS URI built from the pool FQDN and the OCSPowerShell
        /// path. With a credential, the user and domain become a Kerberos-style name and default
        /// authentication is used; with null, no PSCredential is passed and the process identity is
        /// negotiated implicitly.
        /// </summary>
        private static Runspace CreateRunspace(string poolFqdn, NetworkCredential cred)
        {
            var uriString = string.Format(CultureInfo.InvariantCulture, "https://{0}/OCSPowerShell", poolFqdn);
            using (var pwd = new SecureString())
            {
                PSCredential psCred = null;
                AuthenticationMechanism authMechanism;
                if (cred != null)
                {
                    var password = cred.Password;
                    // SecureString takes characters one at a time, so the plain password is
                    // appended character by character.
                    for (var i = 0; i < password.Length; i++)
                    {
                        var ch = password[i];
                        pwd.AppendChar(ch);
                    }
                    var username = PrincipalCracker.ToKerberosStyleName(cred.UserName, cred.Domain);
                    psCred = new PSCredential(username, pwd);
                    authMechanism = AuthenticationMechanism.Default;
                }
                else
                {
                    authMechanism = AuthenticationMechanism.NegotiateWithImplicitCredential;
                }

                var connInfo = new WSManConnectionInfo(new Uri(uriString),
                    "http://schemas.microsoft.com/powershell/Microsoft.PowerShell", psCred);
                connInfo.AuthenticationMechanism = authMechanism;
                var result = RunspaceFactory.CreateRunspace(connInfo);
                // If Open fails, the runspace is disposed before the rethrow, because the caller
                // never receives it and could not release it.
                try
                {
                    result.Open();
                    return result;
                }
                catch (Exception)
                {
                    result.Dispose();
                    throw;
                }
            }
        }

        private const string PolicyIdentityPropertyName = "Identity";
        /// <summary>
        /// Prefix carried by tagged policy identities, removed from the names returned to callers.
        /// </summary>
        private const string PolicyIdentityTagPrefix = "Tag:";
    }
}
