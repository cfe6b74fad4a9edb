/*
 * Builds the mailbox-specific part of a recipient's Exchange mail parameters by running Exchange
 * PowerShell commands through the API adapter and copying their results into an
 * AdmExchangeMailboxParameters object. BuildMailParametersCore is the single entry point: it
 * checks the requested mode section by section and calls one private builder per section. All
 * builders write into the shared MailParameters object and read the target from
 * Operation.PureRecipient. Most sections catch their own failures: the error is thrown only when
 * that section alone was requested, and otherwise it is stored on the parameters so the remaining
 * sections still run. Public folder mailboxes, detected from the object class and cached, skip
 * every section except the basic properties and usage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Utils;


namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
    /// <summary>
    /// Mailbox specialization of the base parameters builder; it relies on the base for Operation,
    /// ApiAdapter, MailParameters and the conversion helpers used below.
    /// </summary>
    internal class AdmExchangeMailboxParametersBuilder : AdmExchangeMailboxParametersBuilderBase
    {
        #region constructor
        /// <summary>
        /// Holds no state of its own beyond the lazily cached mailbox type; both arguments go
        /// straight to the base.
        /// </summary>
        public AdmExchangeMailboxParametersBuilder(Operations.GetMailParametersOperation operation, IMailParametersExchangeApiAdapter apiAdapter)
            : base(operation, apiAdapter)
        {
        }
        #endregion


        #region protected overrides
        /// <summary>
        /// Each block runs when IsModeAllOrSpecified accepts its mode, so one call can fill a
        /// single section or all of them. The Get-Mailbox result is fetched at most once per call
        /// and shared by the Initial and usage blocks. For example, in MailboxUsageOnly mode the
        /// Initial block is skipped, so the property set is still null at the usage block and is
        /// fetched there.
        /// </summary>
        protected override void BuildMailParametersCore()
        {
            // Stays null until a block needs the Get-Mailbox result; a non-null value is reused
            // instead of running the command again.
            Commands.MailboxPropertySet mbxPropertySet = null;

            if (IsModeAllOrSpecified(GetExchangeParameterMode.Initial))
            {
                mbxPropertySet = GetMailboxPropertySet();
                // General recipient properties, policy references and quotas are filled first; the
                // feature block below then reads the feature collection and Exchange version from
                // the same parameters object.
                BuildFromMailboxProperties(mbxPropertySet);

                if (MailParameters.ExchangeVersion == Interop.Adsi.Exchange.ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
                {
                    //retrieves EmailAddressPolicyEnabled property of the recipient through a separate operation.
                    InitEmailAddressPolicyEnabledFromRemoteMailbox();
                }

                // Public folder mailboxes get no feature processing, so their feature collection
                // is left as it is.
                if (MailboxType != ExchangeMailboxType.PublicFolderMailbox)
                {
                    BuildMailboxFeatures(mbxPropertySet);
                }
            }

            if (IsModeAllOrSpecified(GetExchangeParameterMode.MailboxUsageOnly))
            {
                if (mbxPropertySet == null)
                {
                    //all information about mailbox usage is contained in the known parameters of Get-Mailbox command
                    mbxPropertySet = GetMailboxPropertySet();
                }
                BuildMailboxUsageInfo(mbxPropertySet);
            }

            // The public folder check makes these sections silently empty for such mailboxes: in
            // MailboxRightsOnly mode, for example, nothing is built and no exception is raised.
            if (IsModeAllOrSpecified(GetExchangeParameterMode.MailboxRightsOnly)
                && MailboxType != ExchangeMailboxType.PublicFolderMailbox)
            {
                BuildMailboxRights();
            }

            if (IsModeAllOrSpecified(GetExchangeParameterMode.SendAsOnly)
                && MailboxType != ExchangeMailboxType.PublicFolderMailbox)
            {
                BuildSendAsParameter();
            }

            if (IsModeAllOrSpecified(GetExchangeParameterMode.CalendarSettingsOnly)
                && MailboxType != ExchangeMailboxType.PublicFolderMailbox)
            {
                BuildCalendarSettings();
            }

            if (IsModeAllOrSpecified(GetExchangeParameterMode.AutoRelpyOnly)
                && MailboxType != ExchangeMailboxType.PublicFolderMailbox)
            {
                BuildAutomaticRepliesSettings();
            }

            if (IsModeAllOrSpecified(GetExchangeParameterMode.CalendarPermissionsOnly)
                && MailboxType != ExchangeMailboxType.PublicFolderMailbox)
            {
                BuildCalendarPermissions();
            }
        }

        /// <summary>
        /// The methods below cast MailParameters to AdmExchangeMailboxParameters, so the object
        /// they work on must be of the type returned here.
        /// </summary>
        protected override AdmExchangeMailParameters CreateEmptyMailParameters(ADM_EXCHANGE_VERSION exchangeVersion)
        {
            return new AdmExchangeMailboxParameters(exchangeVersion);
        }

        /// <summary>
        /// Base arguments are set first; the public folder switch is then added on top of them.
        /// </summary>
        protected override void InitGetMailboxCommand(Commands.GetMailboxParametersCommand cmd)
        {
            base.InitGetMailboxCommand(cmd);
            if (MailboxType == ExchangeMailboxType.PublicFolderMailbox)
            {
                //public mailbox will not be found without this switch
                cmd.PublicFolder = true;
            }
        }
        #endregion


        #region private methods
        /// <summary>
        /// Lazily derives the kind of mailbox from the object class of Operation.PureRecipient and
        /// caches it in _mailboxType for the lifetime of this builder. The class name is matched
        /// ordinally and case-insensitively, so "ADM-PUBLICFOLDERMAILBOX" also yields
        /// PublicFolderMailbox; any other class name, including null, yields UserMailbox.
        /// </summary>
        private ExchangeMailboxType MailboxType
        {
            get
            {
                if (!_mailboxType.HasValue)
                {
                    string recipientClass = Utils.AdsiHelper.GetObjectClassName(Operation.PureRecipient);

                    if (StringComparer.OrdinalIgnoreCase.Equals(recipientClass, "adm-PublicFolderMailbox"))
                    {
                        _mailboxType = ExchangeMailboxType.PublicFolderMailbox;
                    }
                    else
                    {
                        _mailboxType = ExchangeMailboxType.UserMailbox;
                    }
                }
                return _mailboxType.Value;
            }
        }

        /// <summary>
        /// Copies the database name and converts each policy name from Get-Mailbox into an object
        /// reference of the matching configuration type via ConvertToObjectReference, then fills
        /// storage quotas and, for force-adjusted linked master accounts, the linked mailbox data.
        /// </summary>
        private void BuildFromMailboxProperties(Commands.MailboxPropertySet mailboxPropertySet)
        {
            BuildFromMailRecipientProperties(mailboxPropertySet);

            AdmExchangeMailboxParameters mbxMailParams = (AdmExchangeMailboxParameters)MailParameters;
            mbxMailParams.StorageDatabaseInternal = mailboxPropertySet.Database;
            mbxMailParams.ManagedFolderMailboxPolicyInternal = (Adsi.AdmObjectReference)
                ConvertToObjectReference(
                mailboxPropertySet.ManagedFolderMailboxPolicy,
                ExchangeConfigurationObjectReferenceType.ManagedFolderMailboxPolicy);
            mbxMailParams.SharingPolicyInternal = (Adsi.AdmObjectReference)
                ConvertToObjectReference(
                mailboxPropertySet.SharingPolicy,
                ExchangeConfigurationObjectReferenceType.SharingPolicy);
            mbxMailParams.RoleAssignmentPolicyInternal = (Adsi.AdmObjectReference)
                ConvertToObjectReference(
                mailboxPropertySet.RoleAssignmentPolicy,
                ExchangeConfigurationObjectReferenceType.RoleAssignmentPolicy);
            mbxMailParams.AddressBookPolicyInternal = (Adsi.AdmObjectReference)
                ConvertToObjectReference(
                mailboxPropertySet.AddressBookPolicy,
                ExchangeConfigurationObjectReferenceType.AddressBookPolicy);

            // Unlike the four policies above, which are assigned even when the conversion yields
            // null, the retention policy is written only for a non-null result, so a null result
            // leaves RetentionPolicyInternal at its previous value.
            Adsi.AdmObjectReference retentionPolicy = (Adsi.AdmObjectReference)
                ConvertToObjectReference(
                mailboxPropertySet.RetentionPolicy,
                ExchangeConfigurationObjectReferenceType.RetentionPolicy);

            if (retentionPolicy != null)
            {
                //do not load unmatched value
                mbxMailParams.RetentionPolicyInternal = retentionPolicy;
            }

            // Quotas are written into the parameters' own StorageQuotasInternal object, unlike the
            // usage block, which uses a fresh quotas object.
            BuildStorageQuotas(mailboxPropertySet);

            // Linked mailbox data is loaded only when both conditions hold: a force-adjust request
            // and a recipient that is a linked mailbox master account.
            if (Operation.MailParametersType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_FORCE_ADJUST
                && Operation.RecipientInfo.RecipientType == ExchangeRecipientType.LinkedMailboxMasterAccount)
            {
                Daldalio.Adaxes.Adsi.AdmObjectReference mbxLinked = AdmObjectReference.CreateFromDN(Operation.RecipientInfo.LinkedMailboxPath.DN);
                mbxMailParams.LinkedMailboxInternal = mbxLinked;
                // get linked mailbox trusted domains
                Directory.Configuration.ManagedDomain linkedMbxManagedDomain = Directory.Configuration.ManagedDomainServices.GetManagedDomain(Daldalio.Adaxes.Utils.Transform.ExtractDomainNameFromDN(new Daldalio.Adaxes.Ldap.DN(Operation.RecipientInfo.LinkedMailboxPath.DN)));
                // Only on-premise domains are asked for trusts; for any other directory type
                // LinkedMailboxTrustedDomainsInternal is not assigned. The trusted domains list
                // holds the names of the outbound trusts.
                if (linkedMbxManagedDomain.DirectoryType == Directory.DirectoryType.OnPremise)
                {
                    Directory.Configuration.OnPremiseManagedDomain domain = (Directory.Configuration.OnPremiseManagedDomain)linkedMbxManagedDomain;
                    mbxMailParams.LinkedMailboxTrustedDomainsInternal = domain.GetTrustedDomains(Directory.Configuration.Relations.TrustDirection.Outbound).Select(domain => domain.Name).ToArray();
                }
            }
        }

        /// <summary>
        /// First aligns the feature collection with the parameters' Exchange version, then fills
        /// each feature still present. Holds and archive come from the Get-Mailbox result, UM from
        /// its own commands, and the protocol features from one Get-CasMailbox call. A feature
        /// missing from the collection after synchronization is skipped without error.
        /// </summary>
        private void BuildMailboxFeatures(Commands.MailboxPropertySet mailboxPropertySet)
        {
            AdmExchangeMailboxParameters mbxMailParams = (AdmExchangeMailboxParameters)MailParameters;

            // The synchronization takes a set of versions; here it holds exactly one, the version
            // of these parameters.
            ADM_EXCHANGE_VERSION[] exchangeVersions = { mbxMailParams.ExchangeVersion };
            bool addedUMFeature, removedUMFeature;
            //check mailbox features and add features which could not be detected by the specified
            //exchange version, and remove features which are not supported by the specified exchange
            //version.
            mbxMailParams.MailboxFeaturesInternal.SynchronizeFeaturesWithExchangeVersions(exchangeVersions,
                out addedUMFeature,
                out removedUMFeature);

            //retention hold feature
            if (mbxMailParams.MailboxFeaturesInternal.Contains(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD))
            {
                // Enabled state and both hold dates are copied from Get-Mailbox as they are.
                AdmExchangeMailboxRetentionHoldFeature retHoldFeature = (AdmExchangeMailboxRetentionHoldFeature)mbxMailParams.MailboxFeaturesInternal[ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD];

                retHoldFeature.Enabled = mailboxPropertySet.RetentionHoldEnabled;
                retHoldFeature.StartDate = mailboxPropertySet.StartDateForRetentionHold;
                retHoldFeature.EndDate = mailboxPropertySet.EndDateForRetentionHold;
            }

            //litigation hold feature
            if (mbxMailParams.MailboxFeaturesInternal.Contains(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD))
            {
                AdmExchangeMailboxLitigationHoldFeature litHoldFeature = (AdmExchangeMailboxLitigationHoldFeature)mbxMailParams.MailboxFeaturesInternal[ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD];

                litHoldFeature.Enabled = mailboxPropertySet.LitigationHoldEnabled;
                litHoldFeature.Comment = mailboxPropertySet.RetentionComment;
                litHoldFeature.Url = mailboxPropertySet.RetentionUrl;
                //set default .NET date if server returns NULL
                litHoldFeature.StartDate = mailboxPropertySet.LitigationHoldDate ?? DateTime.MinValue;
                litHoldFeature.Owner = mailboxPropertySet.LitigationHoldOwner;
                litHoldFeature.DurationDays = mailboxPropertySet.LitigationHoldDuration;
            }

            //archive feature
            if (mbxMailParams.MailboxFeaturesInternal.Contains(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE))
            {
                AdmExchangeMailboxArchiveFeature archiveFeature = (AdmExchangeMailboxArchiveFeature)mbxMailParams.MailboxFeaturesInternal[ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE];

                // An archive counts as enabled only when ArchiveGuid has a value other than
                // Guid.Empty; for a null or empty GUID, Enabled becomes false and the other
                // archive fields are left untouched.
                if (mailboxPropertySet.ArchiveGuid != null && mailboxPropertySet.ArchiveGuid.Value != Guid.Empty)
                {
                    archiveFeature.Enabled = true;
                    // Only the first archive name is kept; a null or empty array leaves
                    // ArchiveName unchanged.
                    if (mailboxPropertySet.ArchiveNames != null && mailboxPropertySet.ArchiveNames.Length > 0)
                    {
                        archiveFeature.ArchiveName = mailboxPropertySet.ArchiveNames[0];
                    }
                    archiveFeature.ArchiveQuotaInternal = ConvertToAdmByteQuantifiedSize(mailboxPropertySet.ArchiveQuota);
                    archiveFeature.ArchiveWarningQuotaInternal = ConvertToAdmByteQuantifiedSize(mailboxPropertySet.ArchiveWarningQuota);
                    archiveFeature.DatabaseNameInternal = mailboxPropertySet.ArchiveDatabase;
                    // The archive state is converted by a numeric cast, so both enums must keep
                    // matching values.
                    archiveFeature.StateInternal = (ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM)mailboxPropertySet.ArchiveState;

                    //load archive size
                    try
                    {
                        // Archive size needs a separate statistics call with the Archive switch. A
                        // failure here does not abort the build: its message goes to the feature,
                        // and the quotas and state set above remain. If no result set comes back,
                        // SizeInternal stays unset.
                        Commands.GetMailboxStatisticsCommand mbxStatisticsCmd = new Commands.GetMailboxStatisticsCommand();
                        mbxStatisticsCmd.Archive = true;
                        ApiAdapter.ExecuteIdentityPSCommand(mbxStatisticsCmd, Operation.PureRecipient);
                        if (mbxStatisticsCmd.ResultPropertySet != null)
                        {
                            archiveFeature.SizeInternal = ConvertToAdmByteQuantifiedSize(mbxStatisticsCmd.ResultPropertySet.TotalItemSize);
                        }
                    }
                    catch (Exception ex)
                    {
                        archiveFeature.LoadParametersErrorMessageInternal = ex.Message;
                    }
                }
                else
                {
                    archiveFeature.Enabled = false;
                }
            }

            //UM mailbox settings
            if (mbxMailParams.MailboxFeaturesInternal.Contains(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING))
            {
                // The UMEnabled flag from Get-Mailbox decides whether the UM commands run at all.
                if (mailboxPropertySet.UMEnabled)
                {
                    // Both commands are created before the try block so the catch can still pass
                    // on whatever results they hold; for example, if only the PIN command fails,
                    // the UM mailbox result is still used together with the error message.
                    Commands.GetUMMailboxCommand cmd = new Commands.GetUMMailboxCommand();
                    Commands.GetUMMailboxPinCommand umPinCmd = new Commands.GetUMMailboxPinCommand();
                    try
                    {
                        ApiAdapter.ExecuteIdentityPSCommand(cmd, Operation.PureRecipient);
                        ApiAdapter.ExecuteIdentityPSCommand(umPinCmd, Operation.PureRecipient);
                        //for UM there are no exceptions thrown in code, because UM policy
                        //could have been already deleted when the recipient is opened
                        BuildFromUMMailboxProperties(true, cmd.ResultPropertySet, umPinCmd.ResultPropertySet, null);
                    }
                    catch (Exception ex)
                    {
                        BuildFromUMMailboxProperties(true, cmd.ResultPropertySet, umPinCmd.ResultPropertySet, ex.Message);
                    }
                }
                else
                {
                    // With UM disabled, no command runs and the UM flags are reset to their
                    // defaults.
                    BuildFromUMMailboxProperties(false, null, null, null);
                }
            }

            //CAS mailbox settings
            Commands.GetCasMailboxCommand casCmd = new Commands.GetCasMailboxCommand();
            // Runs for every non-public-folder mailbox, even when no protocol feature is present,
            // and an exception from it is not caught in this method, so it leaves
            // BuildMailParametersCore.
            ApiAdapter.ExecuteIdentityPSCommand(casCmd, Operation.PureRecipient);

            Commands.CasMailboxPropertySet casMbxProperties = casCmd.ResultPropertySet;

            //OWA feature
            if (mbxMailParams.MailboxFeaturesInternal.Contains(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA))
            {
                AdmExchangeMailboxOwaFeature owaFeature = (AdmExchangeMailboxOwaFeature)mbxMailParams.MailboxFeaturesInternal[ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA];
                // OWA state and policy reference both come from the CAS mailbox result.
                owaFeature.Enabled = casMbxProperties.OwaEnabled;
                owaFeature.PolicyInternal = (Adsi.AdmObjectReference)
                    ConvertToObjectReference(
                    casMbxProperties.OwaMailboxPolicy,
                    ExchangeConfigurationObjectReferenceType.OwaMailboxPolicy);
            }

            //ActiveSync feature
            if (mbxMailParams.MailboxFeaturesInternal.Contains(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC))
            {
                AdmExchangeMailboxActiveSyncFeature activeSyncFeature = (AdmExchangeMailboxActiveSyncFeature)mbxMailParams.MailboxFeaturesInternal[ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC];
                // ActiveSync state and policy reference come from the same CAS result as OWA.
                activeSyncFeature.Enabled = casMbxProperties.ActiveSyncEnabled;

                activeSyncFeature.PolicyInternal = (Adsi.AdmObjectReference)
                    ConvertToObjectReference(
                    casMbxProperties.ActiveSyncMailboxPolicy,
                    ExchangeConfigurationObjectReferenceType.ActiveSyncMailboxPolicy);
            }

            //MAPI feature
            if (mbxMailParams.MailboxFeaturesInternal.Contains(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI))
            {
                AdmExchangeMailboxMapiFeature mapiFeature = (AdmExchangeMailboxMapiFeature)mbxMailParams.MailboxFeaturesInternal[ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI];
                mapiFeature.Enabled = casMbxProperties.MapiEnabled;
            }

            //POP feature
            if (mbxMailParams.MailboxFeaturesInternal.Contains(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3))
            {
                AdmExchangeMailboxPop3Feature pop3Feature = (AdmExchangeMailboxPop3Feature)mbxMailParams.MailboxFeaturesInternal[ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3];
                // POP and IMAP each copy the enabled state, the use-protocol-defaults flag and the
                // retrieval MIME format.
                pop3Feature.Enabled = casMbxProperties.PopEnabled;
                pop3Feature.UseProtocolDefault = casMbxProperties.PopUseProtocolDefaults;

                pop3Feature.MessagesRetrievalMimeFormat = casMbxProperties.PopMessagesRetrievalMimeFormat;
            }

            //IMAP feature
            if (mbxMailParams.MailboxFeaturesInternal.Contains(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP))
            {
                AdmExchangeMailboxImapFeature imap4Feature = (AdmExchangeMailboxImapFeature)mbxMailParams.MailboxFeaturesInternal[ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP];
                imap4Feature.Enabled = casMbxProperties.ImapEnabled;
                imap4Feature.UseProtocolDefault = casMbxProperties.ImapUseProtocolDefaults;

                imap4Feature.MessagesRetrievalMimeFormat = casMbxProperties.ImapMessagesRetrievalMimeFormat;
            }

            //OWA for Devices feature
            if (mbxMailParams.MailboxFeaturesInternal.Contains(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWAFORDEVICES))
            {
                // Only the enabled state is set, so the feature is accessed through the
                // collection's indexer without a cast.
                mbxMailParams.MailboxFeaturesInternal[ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWAFORDEVICES].Enabled = casMbxProperties.OwaForDevicesEnabled;
            }
        }

        /// <summary>
        /// Writes the UM feature from the command results; either result set may be null and the
        /// error message may be null. The method returns early when the feature is absent. When UM
        /// is disabled it resets the flags without touching the policy, addresses or extensions.
        /// When UM is enabled but no mailbox result arrived, only Enabled and any error message are
        /// set.
        /// </summary>
        private void BuildFromUMMailboxProperties(bool enabled, Commands.UMMailboxPropertySet umMailboxPropertySet, Commands.UMMailboxPinPropertySet umMailboxPinPropertySet, string loadParametersError)
        {
            AdmExchangeMailboxParameters mbxMailParams = (AdmExchangeMailboxParameters)MailParameters;

            if (!mbxMailParams.MailboxFeaturesInternal.Contains(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING))
            {
                return;
            }

            AdmExchangeMailboxUnifiedMessagingFeature umFeature = (AdmExchangeMailboxUnifiedMessagingFeature)mbxMailParams.MailboxFeaturesInternal[ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING];

            if (!enabled)
            {
                umFeature.Enabled = false;
                umFeature.AllowUMCallsFromNonUsersFlag = ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_NONE;
                umFeature.AnonymousCallersCanLeaveMessages = false;
                umFeature.AutomaticSpeechRecognitionEnabled = false;
                umFeature.CallAnsweringRulesEnabled = false;
                umFeature.FaxEnabled = false;
                return;
            }

            umFeature.Enabled = true;

            if (umMailboxPropertySet != null)
            {
                umFeature.AllowUMCallsFromNonUsersFlag = umMailboxPropertySet.AllowUMCallsFromNonUsers;
                umFeature.AnonymousCallersCanLeaveMessages = umMailboxPropertySet.AnonymousCallersCanLeaveMessages;
                umFeature.AutomaticSpeechRecognitionEnabled = umMailboxPropertySet.AutomaticSpeechRecognitionEnabled;
                umFeature.CallAnsweringRulesEnabled = umMailboxPropertySet.CallAnsweringRulesEnabled;
                umFeature.FaxEnabled = umMailboxPropertySet.FaxEnabled;
                umFeature.OperatorNumber = umMailboxPropertySet.OperatorNumber;

                Configuration.UMMailboxPolicy mailboxUMPolicy = null;
                // An empty policy name leaves PolicyInternal untouched and mailboxUMPolicy null,
                // which also skips the address mapping below.
                if (!string.IsNullOrEmpty(umMailboxPropertySet.UMMailboxPolicy))
                {
                    // A policy found in the organization supplies its own reference; otherwise the
                    // name is turned into a reference by ConvertToObjectReference.
                    mailboxUMPolicy = Operation.ExchangeOrganization.GetUMMailboxPolicy(umMailboxPropertySet.UMMailboxPolicy);
                    if (mailboxUMPolicy != null)
                    {
                        umFeature.PolicyInternal = mailboxUMPolicy.BuildObjectReference();
                    }
                    else
                    {
                        umFeature.PolicyInternal = (AdmObjectReference)ConvertToObjectReference(
                            umMailboxPropertySet.UMMailboxPolicy,
                            ExchangeConfigurationObjectReferenceType.UMMailboxPolicy);
                    }
                }

                //extract addresses of E164 and SIP Uri types
                AdmExchangeUMProxyAddress umAddress;
                AdmExchangeUMProxyAddress[] umExtensions;
                // Separates the UM addresses from the email addresses into one main UM address and
                // an array of extension addresses.
                mbxMailParams.EmailAddressesInternal.ExtractUMAddresses(out umAddress, out umExtensions);
                if (umAddress != null && mailboxUMPolicy != null)
                {
                    // The dial plan's URI type decides which field receives the address's
                    // Extension: TELEXTN goes to the extension number, E164 to the E.164 address,
                    // SIPNAME to the SIP resource identifier; any other type sets none of them.
                    switch (mailboxUMPolicy.DialPlan.UriType)
                    {
                        case ADM_UM_URI_TYPE_ENUM.ADM_UM_URI_TYPE_TELEXTN:
                            umFeature.ExtensionNumberInternal = umAddress.Extension;
                            break;

                        case ADM_UM_URI_TYPE_ENUM.ADM_UM_URI_TYPE_E164:
                            umFeature.E164AddressInternal = umAddress.Extension;
                            break;

                        case ADM_UM_URI_TYPE_ENUM.ADM_UM_URI_TYPE_SIPNAME:
                            umFeature.SipResourceIdentifierInternal = umAddress.Extension;
                            break;
                    }
                }

                //set UM extensions
                if (umExtensions != null)
                {
                    // The collection is marked to override old values before being initialized
                    // with the extracted extensions; a null array leaves ExtensionsInternal
                    // untouched.
                    AdmExchangeUMProxyAddressModificationCollection extensionCollection = new AdmExchangeUMProxyAddressModificationCollection();
                    extensionCollection.OverrideOldValues = true;
                    extensionCollection.Init(umExtensions);
                    umFeature.ExtensionsInternal = extensionCollection;
                }

                umFeature.DialPlanInternal = umMailboxPropertySet.UMDialPlan;
                // Lockout is three-state: LockedOut or NotLockedOut from the PIN result, and
                // Unknown when no PIN result is available, e.g. because the PIN command failed.
                if (umMailboxPinPropertySet != null)
                {
                    umFeature.LockedOutInternal = umMailboxPinPropertySet.LockedOut
                        ? ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM.ADM_EXCHANGE_UMLOCKOUTSTATUS_LOCKEDOUT
                        : ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM.ADM_EXCHANGE_UMLOCKOUTSTATUS_NOTLOCKEDOUT;
                }
                else
                {
                    umFeature.LockedOutInternal = ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM.ADM_EXCHANGE_UMLOCKOUTSTATUS_UNKNOWN;
                }
            }

            // The error is recorded even after a partial fill, so the fields set above remain
            // alongside the message; a null or empty message leaves the existing error unchanged.
            if (!string.IsNullOrEmpty(loadParametersError))
            {
                umFeature.LoadParametersErrorMessageInternal = loadParametersError;
            }
        }

        /// <summary>
        /// Usage is computed against a fresh quotas object filled from the same property set, so it
        /// does not depend on the Initial block having run. A failure is wrapped with a
        /// usage-specific message; it is thrown only in MailboxUsageOnly mode and otherwise stored
        /// in UsageInfoException so the other sections continue. In All mode, for example, the
        /// error is stored, not thrown.
        /// </summary>
        private void BuildMailboxUsageInfo(Commands.MailboxPropertySet mailboxPropertySet)
        {
            Adsi.Exchange.AdmExchangeStorageQuotas storageQuotas = new AdmExchangeStorageQuotas();
            InitStorageQuotas(mailboxPropertySet, storageQuotas);

            AdmExchangeMailboxParameters mbxMailParams = (AdmExchangeMailboxParameters)MailParameters;

            try
            {
                mbxMailParams.UsageInfoInternal = BuildMailboxUsageInfo(storageQuotas, mailboxPropertySet);
            }
            catch (Exception ex)
            {
                Adsi.Exceptions.DirectoryComException exception = ExchangeApi.CreateGetParameterException(Adaxes.Resources.AdsiStrings.ErrorGetMailboxUsage, ex);
                if (Operation.Mode == GetExchangeParameterMode.MailboxUsageOnly)
                {
                    throw exception;
                }
                mbxMailParams.UsageInfoException = exception;
            }
        }

        /// <summary>
        /// Fills the parameters' own quotas object in place rather than replacing it.
        /// </summary>
        private void BuildStorageQuotas(Commands.MailboxPropertySet mailboxPropertySet)
        {
            AdmExchangeMailboxParameters mbxMailParams = (AdmExchangeMailboxParameters)MailParameters;
            InitStorageQuotas(mailboxPropertySet, mbxMailParams.StorageQuotasInternal);
        }

        /// <summary>
        /// Mailbox rights come from the mailbox security descriptor obtained through the adapter.
        /// Errors are handled as in the usage block: thrown only in MailboxRightsOnly mode,
        /// otherwise stored on the parameters.
        /// </summary>
        private void BuildMailboxRights()
        {
            AdmExchangeMailboxParameters mbxMailParams = (AdmExchangeMailboxParameters)MailParameters;
            try
            {
                AdmExchangeMailboxRights mbxRights = ApiAdapter.SecurityDescriptorProvider.GetMailboxSecurityDescriptor(Operation.PureRecipient).BuildMailboxRights();
                mbxMailParams.MailboxRightsInternal = mbxRights;
            }
            catch (Exception ex)
            {
                Adsi.Exceptions.DirectoryComException exception = ExchangeApi.CreateGetParameterException(Adaxes.Resources.AdsiStrings.ErrorGetMailboxRights, ex);
                if (Operation.Mode == GetExchangeParameterMode.MailboxRightsOnly)
                {
                    throw exception;
                }
                mbxMailParams.GetMailboxRightsException = exception;
            }
        }

        /// <summary>
        /// Exchange 2007 APIs use the calendar settings command; every other API version uses the
        /// calendar processing command. Both share a base type whose result is a
        /// CalendarConfigurationPropertySet. Errors are thrown only in CalendarSettingsOnly mode,
        /// otherwise stored.
        /// </summary>
        private void BuildCalendarSettings()
        {
            AdmExchangeMailboxParameters mbxMailParams = (AdmExchangeMailboxParameters)MailParameters;

            try
            {
                Adsi.Exchange.PowerShellApi.Commands.GetCalendarProcessingBaseCommand cmd;
                if (ApiAdapter.ApiVersion == Interop.Adsi.Exchange.ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007)
                {
                    cmd = new Adsi.Exchange.PowerShellApi.Commands.GetMailboxCalendarSettingsCommand();
                }
                else
                {
                    cmd = new Adsi.Exchange.PowerShellApi.Commands.GetCalendarProcessingCommand();
                }
                ApiAdapter.ExecuteIdentityPSCommand(cmd, Operation.PureRecipient);
                Commands.CalendarConfigurationPropertySet calendarConfigRs = cmd.ResultPropertySet;

                AdmExchangeMailboxCalendarSettings mbxCalendarSettings = new AdmExchangeMailboxCalendarSettings();
                // AutomateProcessing is converted by a numeric cast, so both enums must keep
                // matching values.
                mbxCalendarSettings.AutomateProcessing = (ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_ENUM)calendarConfigRs.AutomateProcessing;

                mbxCalendarSettings.RemoveForwardedMeetingNotifications = calendarConfigRs.RemoveForwardedMeetingNotifications;
                mbxCalendarSettings.RemoveOldMeetingMessages = calendarConfigRs.RemoveOldMeetingMessages;
                mbxCalendarSettings.AddNewRequestsTentatively = calendarConfigRs.AddNewRequestsTentatively;
                mbxCalendarSettings.ProcessExternalMeetingMessages = calendarConfigRs.ProcessExternalMeetingMessages;

                // The settings object is assigned only after every field is copied, so a failure
                // leaves CalendarSettingsInternal untouched.
                mbxMailParams.CalendarSettingsInternal = mbxCalendarSettings;
            }
            catch (Exception ex)
            {
                Adsi.Exceptions.DirectoryComException exception = ExchangeApi.CreateGetParameterException(Adaxes.Resources.AdsiStrings.ErrorReadCalendarSettings, ex);
                if (Operation.Mode == GetExchangeParameterMode.CalendarSettingsOnly)
                {
                    throw exception;
                }
                mbxMailParams.GetCalendarSettingsException = exception;
            }
        }

        private void BuildAutomaticRepliesSettings()
        {
            AdmExchangeMailboxParameters mbxMailParams = (AdmExchangeMailboxParameters)MailParameters;
            try
            {
                // Loading is delegated to the adapter; errors are thrown only in AutoRelpyOnly
                // mode, otherwise stored on the parameters.
                mbxMailParams.AutoReplyConfigurationInternal = ApiAdapter.LoadAutoReplyConfiguration(Operation.PureRecipient);
            }
            catch (Exception ex)
            {
                Adsi.Exceptions.DirectoryComException exception = ExchangeApi.CreateGetParameterException(Adaxes.Resources.AdsiStrings.ErrorGetAutomaticRepliesSettings, ex);
                if (Operation.Mode == GetExchangeParameterMode.AutoRelpyOnly)
                {
                    throw exception;
                }
                mbxMailParams.GetAutoReplyConfigurationException = exception;
            }
        }

        private void BuildCalendarPermissions()
        {
            AdmExchangeMailboxParameters mbxMailParams = (AdmExchangeMailboxParameters)MailParameters;

            // API versions older than 2013 by enum order get a not-supported exception. It is
            // always stored and never thrown, even in CalendarPermissionsOnly mode.
            if (ApiAdapter.ApiVersion < Interop.Adsi.Exchange.ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013)
            {
                string message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Adaxes.Resources.AdsiStrings.ErrorExchangeOperationNotSupportedTemplate, "2013");
                mbxMailParams.GetCalendarPermissionsException = new Adsi.Exceptions.DirectoryComException(message, E_ADS_PROPERTY_NOT_SUPPORTED);
                return;
            }

            try
            {
                // The permissions are wrapped in a modification collection marked to override old
                // values; errors are thrown only in CalendarPermissionsOnly mode, otherwise
                // stored.
                IList<AdmExchangeCalendarPermission> calendarPermissions = MailboxParametersHelper.GetCalendarPermissions(Operation.PureRecipient, ApiAdapter, true);

                AdmExchangeCalendarPermissionModificationCollection calendarPermissionCollection = new AdmExchangeCalendarPermissionModificationCollection();
                calendarPermissionCollection.OverrideOldValues = true;
                calendarPermissionCollection.Init(calendarPermissions.ToArray());
                mbxMailParams.CalendarPermissionsInternal = calendarPermissionCollection;
            }
            catch (Exception ex)
            {
                Adsi.Exceptions.DirectoryComException exception = ExchangeApi.CreateGetParameterException(Adaxes.Resources.AdsiStrings.ErrorReadCalendarPermissions, ex);
                if (Operation.Mode == GetExchangeParameterMode.CalendarPermissionsOnly)
                {
                    throw exception;
                }
                mbxMailParams.GetCalendarPermissionsException = exception;
            }
        }
        #endregion


        #region fields
        /// <summary>
        /// Error code attached to the not-supported exception created for calendar permissions.
        /// </summary>
        private const int E_ADS_PROPERTY_NOT_SUPPORTED = unchecked((int)0x80005006);

        /// <summary>
        /// Cache behind MailboxType; null until the property is first read.
        /// </summary>
        private ExchangeMailboxType? _mailboxType;
        #endregion
        /// <summary>
        /// Only two kinds are distinguished; any recipient not recognized as a public folder
        /// mailbox is handled as a user mailbox.
        /// </summary>
        private enum ExchangeMailboxType
        {
            UserMailbox,
            PublicFolderMailbox,
        }
    }
}
