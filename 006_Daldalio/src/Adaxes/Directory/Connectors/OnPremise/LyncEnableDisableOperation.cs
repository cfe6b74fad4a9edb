/*
 * Enables or disables a user for Lync through remote PowerShell run against a registrar pool. The
 * first constructor fills in everything needed to enable a user, and the second sets only the
 * pool, which is enough to disable one. Execute gets a credential for the user, builds an enable
 * or disable command and runs it with AdmLyncPowerShellHelper against poolFqdn. It then passes the
 * collected log entries to the context. The enable command is a single PowerShell pipeline:
 * Enable-CsUser, then optional Set-CsUser and Grant cmdlets, each given the same domain
 * controller.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
    internal class LyncEnableDisableOperation : UserExtraOperation
    {
        /// <summary>
        /// Set only by the constructors and decides which command Execute builds.
        /// </summary>
        private readonly bool enable;
        /// <summary>
        /// Serves as both the RegistrarPool parameter and the target that Execute passes to the
        /// script helper.
        /// </summary>
        private readonly string poolFqdn;
        private readonly string sipAddress;
        private readonly ADM_LYNCTELEPHONYMODE_ENUM telephonyOptions;
        private readonly string lineUri;
        private readonly string lineServerUri;
        private readonly IAdmLyncPolicy[] policies;
        private readonly IAdmLyncPolicy voicePolicy;
        private readonly IAdmLyncPolicy dialPlanPolicy;

        #region ctor

        public LyncEnableDisableOperation(AdsPath userPath, DirectoryConnectorOperationContext context,
            IOnPremiseObjectOperationCredentialProvider credentialProvider, string poolFqdn, string sipAddress,
            ADM_LYNCTELEPHONYMODE_ENUM telephonyOptions, string lineUri, string lineServerUri,
            IAdmLyncPolicy[] policies, IAdmLyncPolicy voicePolicy, IAdmLyncPolicy dialPlanPolicy)
            : base(userPath, context, credentialProvider)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(poolFqdn, "pool");
            ExceptionHelper.ThrowIfNullOrEmpty(poolFqdn, "sipAddress");

            enable = true;
            this.poolFqdn = poolFqdn;
            this.sipAddress = sipAddress;
            this.telephonyOptions = telephonyOptions;
            this.lineUri = lineUri;
            this.lineServerUri = lineServerUri;
            this.policies = policies;
            this.voicePolicy = voicePolicy;
            this.dialPlanPolicy = dialPlanPolicy;
        }

        public LyncEnableDisableOperation(AdsPath userPath, DirectoryConnectorOperationContext context,
            IOnPremiseObjectOperationCredentialProvider credentialProvider, string poolFqdn)
            : base(userPath, context, credentialProvider)
        {
            // The remaining fields keep their defaults; the disable path reads only UserPath and
            // the pool.
            enable = false;
            this.poolFqdn = poolFqdn;
        }
        #endregion /* ctor */

        public override object Execute()
        {
            NetworkCredential creds = CredentialProvider.GetCredential(UserPath);
            var logEntries = new List<AdmExecutionLogEntry>();

            try
            {
                // Log entries are added to the list while the script runs, so whatever was
                // gathered before a failure is still forwarded in the finally block.
                AdmLyncPowerShellHelper.ExecuteScript(enable ? BuildLyncEnableCommand() : BuildLyncDisableCommand(),
                    poolFqdn, creds, logEntries);
            }
            catch (RemoteException rex)
            {
                // A command-not-found error from the remote side is reported as a directory error
                // whose message names the credential's user. Any other remote error is rethrown
                // unchanged.
                if (rex.SerializedRemoteException != null &&
                    PowerShellHelper.IsInstanceOfType(rex.SerializedRemoteException,
                        typeof(CommandNotFoundException)))
                {
                    throw new Adsi.Exceptions.DirectoryComException
                        (string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorServiceAccountNotAllowedEnableLyncTemplate,
                        NetworkCredentialHelper.ExtractUserName(creds)), unchecked((int)0x80070005));
                }
                throw;
            }
            finally
            {
                if (Context.LogMessageAction != null)
                {
                    foreach (var logEntry in logEntries)
                    {
                        Context.LogMessageAction(logEntry);
                    }
                }
            }
            // The operation returns no result.
            return null;
        }

        #region Query building

        private PSCommand BuildLyncEnableCommand()
        {
            var dc = GetDomainController();
            var user = EscapeSpecialSymbols(UserPath.DN);

            PSCommand command = new PSCommand();
            // Each AddCommand adds a stage to one pipeline. PassThru makes a cmdlet emit the user
            // object, so later stages such as Set-CsUser and the Grant cmdlets get the user from
            // pipeline input instead of an Identity parameter.
            command.AddCommand("Enable-CsUser");
            command.AddParameter("Identity", user);
            command.AddParameter("RegistrarPool", poolFqdn);
            command.AddParameter("SipAddress", sipAddress);
            command.AddParameter("DomainController", dc);
            command.AddParameter("Confirm", false);
            command.AddParameter("PassThru");

            // With telephony mode NONE, Set-CsUser is left out of the pipeline entirely.
            if (telephonyOptions != ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_NONE)
            {
                bool audioVideoDisabled = false;
                bool rccEnabled = false;
                bool enterpriceVoiceEnabled = false;

                // Maps the mode to three switches. For example, REMOTECALLCONTROL gives rcc true,
                // audio/video disabled true and enterprise voice false. A mode not listed here,
                // other than NONE, leaves all three false.
                switch (telephonyOptions)
                {
                    case ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_PC2PC:
                        audioVideoDisabled = true;
                        break;
                    case ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_ENTVOICE:
                        enterpriceVoiceEnabled = true;
                        break;
                    case ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_REMOTECALLCONTROLONLY:
                        rccEnabled = true;
                        break;
                    case ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_REMOTECALLCONTROL:
                        rccEnabled = true;
                        audioVideoDisabled = true;
                        break;
                }

                command.AddCommand("Set-CsUser");
                command.AddParameter("AudioVideoDisabled", audioVideoDisabled);
                command.AddParameter("RemoteCallControlTelephonyEnabled", rccEnabled);
                command.AddParameter("EnterpriseVoiceEnabled", enterpriceVoiceEnabled);
                command.AddParameter("Confirm", false);
                // Line URIs are added only when supplied, so an empty value leaves the user's
                // current setting as it is.
                if (!String.IsNullOrEmpty(lineUri))
                {
                    command.AddParameter("LineURI", lineUri);
                }
                if (!String.IsNullOrEmpty(lineServerUri))
                {
                    command.AddParameter("LineServerURI", lineServerUri);
                }
                command.AddParameter("DomainController", dc);
                command.AddParameter("PassThru");
            }

            // Voice and dial plan grants are added only in enterprise-voice mode. A missing policy
            // is sent as an empty PolicyName.
            if (telephonyOptions == ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_ENTVOICE)
            {
                string voicePolicyName = (voicePolicy != null) ? EscapeSpecialSymbols(voicePolicy.Identity) : string.Empty;
                command.AddCommand("Grant-CsVoicePolicy");
                command.AddParameter("PolicyName", voicePolicyName);
                command.AddParameter("DomainController", dc);
                command.AddParameter("Confirm", false);
                command.AddParameter("PassThru");

                string dialPlanPolicyName = (dialPlanPolicy != null) ? EscapeSpecialSymbols(dialPlanPolicy.Identity) : string.Empty;
                command.AddCommand("Grant-CsDialPlan");
                command.AddParameter("PolicyName", dialPlanPolicyName);
                command.AddParameter("DomainController", dc);
                command.AddParameter("Confirm", false);
                command.AddParameter("PassThru");
            }

            // Null entries and policy types with no matching cmdlet are skipped; the boolean
            // result is not used.
            if (policies != null)
            {
                foreach (IAdmLyncPolicy policy in policies)
                {
                    TryAppendAssignPolicyCommand(command, policy, dc);
                }
            }

            return command;
        }

        private PSCommand BuildLyncDisableCommand()
        {
            var dc = GetDomainController();
            var user = EscapeSpecialSymbols(UserPath.DN);

            PSCommand command = new PSCommand();
            // Disable-CsUser is the only stage here, so no PassThru is needed.
            command.AddCommand("Disable-CsUser");
            command.AddParameter("Identity", user);
            command.AddParameter("DomainController", dc);
            command.AddParameter("Confirm", false);

            return command;
        }

        /// <summary>
        /// Returns true after appending the matching Grant cmdlet. It returns false, with the
        /// command unchanged, for a null policy or an unmapped type.
        /// </summary>
        private static bool TryAppendAssignPolicyCommand(PSCommand command, IAdmLyncPolicy policy, string domainController)
        {
            if (policy == null)
            {
                return false;
            }

            string cmdName;

            switch (policy.Type)
            {
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_CONFERENCING:
                    cmdName = "Grant-CsConferencingPolicy";
                    break;
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_CLIENTVERSION:
                    cmdName = "Grant-CsClientVersionPolicy";
                    break;
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_PIN:
                    cmdName = "Grant-CsPinPolicy";
                    break;
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_EXTERNALACCESS:
                    cmdName = "Grant-CsExternalAccessPolicy";
                    break;
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_ARCHIVING:
                    cmdName = "Grant-CsArchivingPolicy";
                    break;
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_LOCATION:
                    cmdName = "Grant-CsLocationPolicy";
                    break;
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_MOBILITY:
                    cmdName = "Grant-CsMobilityPolicy";
                    break;
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_PERSISTENTCHAT:
                    cmdName = "Grant-CsPersistentChatPolicy";
                    break;
                case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_CLIENT:
                    cmdName = "Grant-CsClientPolicy";
                    break;
                default:
                    return false;
            }

            var escapedPolicy = EscapeSpecialSymbols(policy.Identity);
            command.AddCommand(cmdName);
            command.AddParameter("PolicyName", escapedPolicy);
            command.AddParameter("DomainController", domainController);
            command.AddParameter("Confirm", false);
            command.AddParameter("PassThru");

            return true;
        }

        private static string EscapeSpecialSymbols(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // Doubles each double quote and puts a backslash before each hash. For example, a"b#c
            // becomes a""b\#c. Null or empty text is returned unchanged.
            return text.Replace("\"", "\"\"").Replace("#", "\\#");
        }

        #endregion /* Query building */

        private string GetDomainController()
        {
            // Picks the preferred domain controller for the server in the user's path. Each
            // builder computes it once and gives the same name to every cmdlet.
            return DirectoryConnectorProvider.Instance.OnPremiseConnector.GetGetPreferredDomainController(UserPath.Server, true);
        }
    }
}
