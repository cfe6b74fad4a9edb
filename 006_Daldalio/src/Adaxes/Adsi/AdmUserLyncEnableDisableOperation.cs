/*
 * Enables or disables a user for Lync by building a PowerShell script and running it against a
 * Lync pool with a credential from the operation's provider. The constructor that is used decides
 * the direction: the long one enables, with pool, SIP address, telephony mode, line URIs and
 * policies, and the two-argument one disables. Execute chooses the script, and when disabling it
 * skips users that are not enabled and reads the pool from the user. The enable script joins
 * Enable-CsUser and optional Set-CsUser and Grant-* cmdlets into one pipeline. Every cmdlet
 * targets the same domain controller, and values are escaped before they go into double-quoted
 * arguments.
 */
using System;
using System.Globalization;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Text;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    internal class AdmUserLyncEnableDisableOperation : AdmUserExtraOperation
    {
        /// <summary>
        /// Set only by the constructors: true selects the enable script in Execute, false selects
        /// the disable script and the enabled-state check.
        /// </summary>
        bool enable;
        string poolFqdn;
        string sipAddress;
        /// <summary>
        /// On enable, NONE adds no Set-CsUser step, and VOICEMAIL_ONLY also adds the voice policy
        /// and dial plan grants.
        /// </summary>
        ADM_LYNCTELEPHONYMODE_ENUM telephonyOptions;
        string lineUri;
        string lineServerUri;
        /// <summary>
        /// Extra policies, each granted through its own pipeline step; null entries and entries of
        /// type NONE add no step.
        /// </summary>
        IAdmLyncPolicy[] policies;
        IAdmLyncPolicy voicePolicy;
        IAdmLyncPolicy dialPlanPolicy;

        public AdmUserLyncEnableDisableOperation(AdmUser userObject, string poolFqdn, string sipAddress,
            ADM_LYNCTELEPHONYMODE_ENUM telephonyOptions, string lineUri, string lineServerUri, IAdmObjectOperationCredentialProvider credentialProvider,
            IAdmLyncPolicy[] policies, IAdmLyncPolicy voicePolicy, IAdmLyncPolicy dialPlanPolicy)
            : base(userObject, credentialProvider)
        {
            if (userObject == null)
                throw new ArgumentNullException("userObject");

            // The enable path needs a pool up front, because Execute only looks up the pool from
            // the user when disabling.
            ExceptionHelper.ThrowIfNullOrEmpty(poolFqdn, "pool");
            ExceptionHelper.ThrowIfNullOrEmpty(poolFqdn, "sipAddress");

            this.enable = true;

            this.poolFqdn = poolFqdn;
            this.sipAddress = sipAddress;
            this.telephonyOptions = telephonyOptions;
            this.lineUri = lineUri;
            this.lineServerUri = lineServerUri;
            this.policies = policies;
            this.voicePolicy = voicePolicy;
            this.dialPlanPolicy = dialPlanPolicy;
        }

        /// <summary>
        /// Disable constructor; poolFqdn stays null here, so Execute reads it from the user before
        /// running the script.
        /// </summary>
        public AdmUserLyncEnableDisableOperation(AdmUser userObject, IAdmObjectOperationCredentialProvider credentialProvider)
            : base(userObject, credentialProvider)
        {
            if (userObject == null)
                throw new ArgumentNullException("userObject");

            this.enable = false;
        }

        public override object Execute()
        {
            if (!this.enable)
            {
                // Disabling a user who is not Lync-enabled does nothing and runs no script.
                if (!this.User.IsLyncEnabled)
                    return null;

                if (string.IsNullOrEmpty(this.poolFqdn))
                    this.poolFqdn = this.User.GetLyncPoolFqdn();
            }

            // The credential is fetched before the script runs so that, if the remote call fails,
            // the account name can be put into the error message.
            NetworkCredential credential = CredentialProvider.GetCredential(User);

            try
            {
                AdmLyncPowerShellHelper.ExecuteScript((this.enable) ? this.BuildLyncEnableScript() : this.BuildLyncDisableScript(),
                    this.poolFqdn, credential, this.LogEntries);
            }
            catch (System.Management.Automation.RemoteException ex)
            {
                // A remote CommandNotFoundException means the Lync cmdlets were not available to
                // the account the script ran under. It is turned into a DirectoryComException
                // whose message names that account.
                if (ex.SerializedRemoteException != null &&
                    PowerShellHelper.IsInstanceOfType(ex.SerializedRemoteException, typeof(System.Management.Automation.CommandNotFoundException)))
                {
                    throw new DirectoryComException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            AdsiStrings.ErrorServiceAccountNotAllowedEnableLyncTemplate,
                            NetworkCredentialHelper.ExtractUserName(credential)
                        ),
                        -2147024891
                    );
                }
                // Any other remote failure is rethrown unchanged, keeping its original stack
                // trace.
                throw;
            }

            return null;
        }

        private string BuildLyncEnableScript()
        {
            string domainController = this.GetDomainController();
            string dn = AdmUserLyncEnableDisableOperation.EscapeSpecialSymbols(this.User.ObjectInfo.DN.ToString());

            StringBuilder builder = new StringBuilder();
            // The DN goes through EscapeSpecialSymbols, but pool and SIP address only through
            // EscapeQuotedValue. The domain controller name is inserted without escaping.
            builder.AppendFormat(CultureInfo.InvariantCulture, "Enable-CsUser -Identity \"{0}\" -RegistrarPool \"{1}\" -SipAddress \"{2}\" -DomainController \"{3}\" -Confirm:$False",
                dn, EscapeQuotedValue(this.poolFqdn), EscapeQuotedValue(this.sipAddress), domainController);

            if (this.telephonyOptions != ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_NONE)
            {
                string audioVideoDisabled = "$False";
                string remoteCallControlTelephonyEnabled = "$False";
                string enterpriseVoiceEnabled = "$False";

                // Maps the mode to the three Set-CsUser switches, which all start at $False. For
                // example, REMOTE_INTERNAL_ONLY gives AudioVideoDisabled $True,
                // RemoteCallControlTelephonyEnabled $True and EnterpriseVoiceEnabled $False. A
                // mode that matches no case keeps all three $False.
                switch (this.telephonyOptions)
                {
                    case ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_PHONE_AND_IM:
                        audioVideoDisabled = "$True"; break;
                    case ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_VOICEMAIL_ONLY:
                        enterpriseVoiceEnabled = "$True"; break;
                    case ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_REMOTE_INTERNAL_AND_PSTN:
                        remoteCallControlTelephonyEnabled = "$True"; break;
                    case ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_REMOTE_INTERNAL_ONLY:
                        remoteCallControlTelephonyEnabled = "$True";
                        audioVideoDisabled = "$True";
                        break;
                }

                // LineURI and LineServerURI are left out of Set-CsUser entirely when empty, rather
                // than being passed as empty strings.
                string lineUri = string.Empty;
                if (!string.IsNullOrEmpty(this.lineUri))
                    lineUri = string.Format(CultureInfo.InvariantCulture, " -LineURI \"{0}\"", EscapeQuotedValue(this.lineUri));

                string lineServerUri = string.Empty;
                if (!string.IsNullOrEmpty(this.lineServerUri))
                    lineServerUri = string.Format(CultureInfo.InvariantCulture, " -LineServerURI \"{0}\"", EscapeQuotedValue(this.lineServerUri));

                string setLineUriAndTelephonyOptionsScript = string.Format(CultureInfo.InvariantCulture,
                    "Set-CsUser –AudioVideoDisabled {0} –RemoteCallControlTelephonyEnabled {1} –EnterpriseVoiceEnabled {2} -Confirm:$False{3}{4} -DomainController \"{5}\"",
                    audioVideoDisabled, remoteCallControlTelephonyEnabled, enterpriseVoiceEnabled, lineUri, lineServerUri, domainController);

                // Each later cmdlet gets its target user from the pipeline, so the cmdlet before
                // it must emit the user object with -PassThru. Without it the next step would
                // receive no identity.
                builder.Append(" –PassThru | ");
                builder.Append(setLineUriAndTelephonyOptionsScript);
            }

            if (this.telephonyOptions == ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_VOICEMAIL_ONLY)
            {
                // A missing voice policy leaves the quoted policy name empty instead of dropping
                // the Grant-CsVoicePolicy step.
                string voicePolicy = (this.voicePolicy != null) ? AdmUserLyncEnableDisableOperation.EscapeSpecialSymbols(this.voicePolicy.Identity) : string.Empty;
                string assignVoicePolicyScript = string.Format(CultureInfo.InvariantCulture,
                    "Grant-CsVoicePolicy -PolicyName \"{0}\" -DomainController \"{1}\" -Confirm:$False",
                    voicePolicy, domainController);
                builder.Append(" –PassThru | ");
                builder.Append(assignVoicePolicyScript);

                string dialPlan = (this.dialPlanPolicy != null) ? AdmUserLyncEnableDisableOperation.EscapeSpecialSymbols(this.dialPlanPolicy.Identity) : string.Empty;
                string assignDialPlanPolicyScript = string.Format(CultureInfo.InvariantCulture,
                    "Grant-CsDialPlan -PolicyName \"{0}\" -DomainController \"{1}\" -Confirm:$False",
                    dialPlan, domainController);
                builder.Append(" –PassThru | ");
                builder.Append(assignDialPlanPolicyScript);
            }

            // Policies are appended in array order after any telephony and voice steps, so they
            // run last in the pipeline.
            if (this.policies != null)
            {
                foreach (IAdmLyncPolicy policy in this.policies)
                {
                    string assignPolicyScript = AdmUserLyncEnableDisableOperation.BuildAssignPolicyScript(policy, domainController);
                    if (!string.IsNullOrEmpty(assignPolicyScript))
                    {
                        builder.Append(" –PassThru | ");
                        builder.Append(assignPolicyScript);
                    }
                }
            }

            return builder.ToString();
        }

        private string BuildLyncDisableScript()
        {
            string domainController = this.GetDomainController();
            string dn = AdmUserLyncEnableDisableOperation.EscapeSpecialSymbols(this.User.ObjectInfo.DN.ToString());
            return string.Format(CultureInfo.InvariantCulture, "Disable-CsUser -Identity \"{0}\" -DomainController \"{1}\" -Confirm:$False", dn, domainController);
        }

        /// <summary>
        /// Turns one policy into the Grant cmdlet for its type, with the escaped identity as the
        /// policy name. It returns null for a null policy, for type NONE or for any type without a
        /// case, and the caller skips those.
        /// </summary>
        private static string BuildAssignPolicyScript(IAdmLyncPolicy policy, string domainController)
        {
            if (policy == null)
                return null;

            string identity = AdmUserLyncEnableDisableOperation.EscapeSpecialSymbols(policy.Identity);

            switch (policy.Type)
            {
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_NONE:
                    return null;
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_CONFERENCING:
                    return string.Format(CultureInfo.InvariantCulture, "Grant-CsConferencingPolicy -PolicyName \"{0}\" -DomainController \"{1}\" -Confirm:$False", identity, domainController);
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_CLIENTVERSION:
                    return string.Format(CultureInfo.InvariantCulture, "Grant-CsClientVersionPolicy -PolicyName \"{0}\" -DomainController \"{1}\" -Confirm:$False", identity, domainController);
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_PIN:
                    return string.Format(CultureInfo.InvariantCulture, "Grant-CsPinPolicy -PolicyName \"{0}\" -DomainController \"{1}\" -Confirm:$False", identity, domainController);
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_EXTERNALACCESS:
                    return string.Format(CultureInfo.InvariantCulture, "Grant-CsExternalAccessPolicy -PolicyName \"{0}\" -DomainController \"{1}\" -Confirm:$False", identity, domainController);
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_ARCHIVING:
                    return string.Format(CultureInfo.InvariantCulture, "Grant-CsArchivingPolicy -PolicyName \"{0}\" -DomainController \"{1}\" -Confirm:$False", identity, domainController);
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_LOCATION:
                    return string.Format(CultureInfo.InvariantCulture, "Grant-CsLocationPolicy -PolicyName \"{0}\" -DomainController \"{1}\" -Confirm:$False", identity, domainController);
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_MOBILITY:
                    return string.Format(CultureInfo.InvariantCulture, "Grant-CsMobilityPolicy -PolicyName \"{0}\" -DomainController \"{1}\" -Confirm:$False", identity, domainController);
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_PERSISTENTCHAT:
                    return string.Format(CultureInfo.InvariantCulture, "Grant-CsPersistentChatPolicy -PolicyName \"{0}\" -DomainController \"{1}\" -Confirm:$False", identity, domainController);
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_CLIENT:
                    return string.Format(CultureInfo.InvariantCulture, "Grant-CsClientPolicy -PolicyName \"{0}\" -DomainController \"{1}\" -Confirm:$False", identity, domainController);
            }
            return null;
        }

        /// <summary>
        /// Applies EscapeQuotedValue, then puts a backslash before each '#'. For example, CN=A#1
        /// becomes CN=A\#1. Null and empty input come back unchanged.
        /// </summary>
        private static string EscapeSpecialSymbols(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            return EscapeQuotedValue(text).Replace("#", "\\#");
        }

        /// <summary>
        /// Escapes text for a PowerShell double-quoted string. Backticks are doubled, '$' gets a
        /// backtick, and straight and typographic double quotes are doubled. Backticks must be
        /// handled first, or the backticks added before '$' would be doubled again. For example,
        /// a"b$c becomes a""b`$c.
        /// </summary>
        private static string EscapeQuotedValue(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            return text.Replace("`", "``").Replace("$", "`$").Replace("\"", "\"\"")
                .Replace("\u201C", "\u201C\u201C").Replace("\u201D", "\u201D\u201D").Replace("\u201E", "\u201E\u201E");
        }

        /// <summary>
        /// Starts from the server in the user's own directory path and asks the shared LDAP
        /// connection pool for its preferred controller. The port is dropped because the name is
        /// passed to -DomainController. Both script builders call this so every cmdlet in a run
        /// uses the same controller.
        /// </summary>
        private string GetDomainController()
        {
            NtdsDirectoryIdentifier directoryId = new NtdsDirectoryIdentifier(this.User.ObjectInfo.Path.Server);
            IDirectoryIdentifier controller = LdapConnectionPool.Instance.GetPreferredDirectoryId(directoryId);
            return controller.ServerWithoutPort;
        }
    }
}
