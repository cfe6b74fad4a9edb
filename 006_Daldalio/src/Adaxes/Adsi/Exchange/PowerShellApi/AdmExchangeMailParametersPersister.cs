/*
 * Turns the pending mail-parameter changes held by a SetMailParametersOperation into property-set
 * values and identity PowerShell commands, then runs those commands through the Exchange API
 * adapter. SaveModifications asks the overridable AddPSCommands for a command list, runs each
 * command against the operation's pure recipient, and maps two kinds of remote errors to clearer
 * directory errors. Subclasses supply the command that reads the recipient and call
 * SaveMailRecipientParameterModifications to fill a property set. The recipient's current values
 * are read once, cached, and used as the base for add/remove changes to list-valued parameters.
 * Some merged results are also stored on the adapter's Saved* properties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Exchange.Security;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using AdsiStrings = Daldalio.Adaxes.Resources.AdsiStrings;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
    /// <summary>
    /// Subclasses supply the recipient read command and may add commands in AddPSCommands. The
    /// cached Recipient ties each instance to a single operation, so an instance should not be
    /// reused across operations.
    /// </summary>
    internal abstract class AdmExchangeMailParametersPersister
    {
        private readonly SetMailParametersOperation operation;

        private readonly IAdmObjectReferenceResolver objectReferenceResolver;

        private readonly IMailParametersExchangeApiAdapter apiAdapter;

        /// <summary>
        /// Holds the cached result of the recipient read. It is meaningful only once
        /// isRecipientFetched is true, because null is itself a valid result.
        /// </summary>
        private MailRecipientPropertySet recipient;

        /// <summary>
        /// Kept apart from the recipient field so that a read that returned null is not repeated on
        /// every access.
        /// </summary>
        private bool isRecipientFetched;

        /// <summary>
        /// Must return a fresh command whose ResultPropertySet is filled in once the adapter has
        /// executed it against the recipient.
        /// </summary>
        protected abstract IGetMailParametersCommandBase CreateGetRecipientCommand();

        protected AdmExchangeMailParametersPersister(SetMailParametersOperation operation,
            IAdmObjectReferenceResolver objectReferenceResolver, IMailParametersExchangeApiAdapter apiAdapter)
        {
            this.operation = operation;
            this.objectReferenceResolver = objectReferenceResolver;
            this.apiAdapter = apiAdapter;
        }

        protected SetMailParametersOperation Operation
        {
            get { return operation; }
        }

        protected IAdmObjectReferenceResolver ObjectReferenceResolver
        {
            get { return objectReferenceResolver; }
        }

        protected IMailParametersExchangeApiAdapter ApiAdapter
        {
            get { return apiAdapter; }
        }

        /// <summary>
        /// Reads the recipient lazily on first access. Every object id in the result is registered
        /// with the adapter's converter and converted in one batch, before any value provider reads
        /// references from it.
        /// </summary>
        protected MailRecipientPropertySet Recipient
        {
            get
            {
                if (!isRecipientFetched)
                {
                    var getRecipientCommand = CreateGetRecipientCommand();
                    // If this call throws, the flag stays false, so the next access tries the read
                    // again.
                    apiAdapter.ExecuteIdentityPSCommand(getRecipientCommand, Operation.PureRecipient);
                    recipient = getRecipientCommand.ResultPropertySet;
                    if (recipient != null)
                    {
                        recipient.AddContainedObjectIdsToConverter(apiAdapter.ObjectReferenceConverter);
                        apiAdapter.ObjectReferenceConverter.ConvertAllToObjectReferences();
                    }
                    // Set even when the result is null, so a recipient that was not returned is
                    // not requested again.
                    isRecipientFetched = true;
                }

                return recipient;
            }
        }

        /// <summary>
        /// Nothing runs when the top-level parameters container has modification disabled, because
        /// the command list then stays empty. Commands run in list order, and the first failure
        /// stops the rest. Exceptions that are not RemoteException propagate unchanged.
        /// </summary>
        public void SaveModifications()
        {
            var psCommands = new List<IIdentityPowerShellCommand>();
            if (((ExchangeParametersContainer)Operation.MailParameters).IsModificationEnabled)
            {
                AddPSCommands(psCommands);
            }

            foreach (var psCommand in psCommands)
            {
                try
                {
                    apiAdapter.ExecuteIdentityPSCommand(psCommand, Operation.PureRecipient);
                }
                catch (RemoteException ex)
                {
                    // This error is translated only for folder permission commands. For other
                    // command types it falls through to the later checks and is rethrown.
                    if (ex.SerializedRemoteException != null &&
                        PowerShellHelper.IsInstanceOfType(ex.SerializedRemoteException,
                            "Microsoft.Exchange.Management.StoreTasks.InvalidExternalUserIdException"))
                    {
                        var cmd = psCommand as AddMailboxFolderPermissionCommand;
                        if (cmd != null)
                        {
                            var user = cmd.PropertySet.User;
                            // A valid distinguished name is shown as a display name with its path.
                            // Any other value is shown as it was typed.
                            var userToShow = DN.IsValid(user)
                                ? Daldalio.Adaxes.Utils.DisplayNameBuilder.GetNameWithPath(user,
                                    (IAdmServiceContext)Utils.ServiceContext.Instance)
                                : user;
                            throw new DirectoryComException(
                                string.Format(CultureInfo.CurrentCulture,
                                    AdsiStrings.ErrorUserNotMailEnabledAccountOrNotExist, userToShow),
                                ComHresult.FromWin32(0x2035), ex);
                        }
                    }

                    // When the remote side rejects the EmailAddresses argument, each requested
                    // proxy address is validated locally so that a specific message can be
                    // reported. If every address passes, the original exception is rethrown.
                    if (ex.SerializedRemoteException != null &&
                        PowerShellHelper.IsInstanceOfType(ex.SerializedRemoteException,
                            "System.Management.Automation.ParameterBindingArgumentTransformationException"))
                    {
                        var paramNameProperty = ex.SerializedRemoteException.Properties["ParameterName"];
                        if (StringComparer.OrdinalIgnoreCase.Equals("EmailAddresses",
                                paramNameProperty?.Value as string) &&
                            Operation.MailParameters.EmailAddressesModificationEnabled)
                        {
                            foreach (var proxyAddress in Operation.MailParameters.EmailAddressesInternal.ToItems())
                            {
                                if (!proxyAddress.IsValid(out var errorMessage))
                                {
                                    // Only the first invalid address is reported.
                                    throw new UnwillingToPerformException(errorMessage);
                                }
                            }
                        }
                    }

                    // A bare rethrow keeps the original remote exception and its stack trace for
                    // every case not translated above.
                    throw;
                }
            }
        }

        /// <summary>
        /// The base implementation contributes only the Send As commands. An override that does not
        /// call base drops them.
        /// </summary>
        protected virtual void AddPSCommands(List<IIdentityPowerShellCommand> psCommands)
        {
            SaveSendAsParameterModifications(psCommands);
        }

        /// <summary>
        /// Writes onto propertySet only the properties whose own ModificationEnabled flag is set,
        /// and leaves all others untouched. Validation errors can be thrown partway through, after
        /// earlier properties have already been written.
        /// </summary>
        protected void SaveMailRecipientParameterModifications(MailRecipientPropertySet propertySet)
        {
            if (Operation.MailParameters.AliasModificationEnabled)
            {
                propertySet.Alias = Operation.MailParameters.Alias;
            }

            if (Operation.MailParameters.SimpleDisplayNameModificationEnabled)
            {
                propertySet.SimpleDisplayName = Operation.MailParameters.SimpleDisplayName;
            }

            if (Operation.MailParameters.HiddenFromExchangeAddressListModificationEnabled)
            {
                propertySet.HiddenFromAddressListsEnabled = Operation.MailParameters.HiddenFromExchangeAddressList;
            }

            if (((ExchangeParametersContainer)Operation.MailParameters.CustomAttributesInternal)
                .IsModificationEnabled)
            {
                // Custom attributes are addressed by index 1 through 15 inclusive. Each index is
                // checked on its own, so changing only attribute 7 writes only attribute 7.
                for (var i = 1; i <= 15; i++)
                {
                    if (Operation.MailParameters.CustomAttributesInternal.GetCustomAttributeModificationEnabled(i))
                    {
                        propertySet.SetCustomAttributeValue(i,
                            Operation.MailParameters.CustomAttributesInternal.GetCustomAttribute(i));
                    }
                }
            }

            if (Operation.MailParameters.EmailAddressesModificationEnabled)
            {
                // The applier gets a getter over the cached recipient's current addresses plus the
                // property set's present EmailAddresses value, and returns the resulting full
                // address list.
                var savedAddresses =
                    new EmailAddressesModificationApplier(new ProxyAddressesProvider(Recipient).GetValues,
                            propertySet.EmailAddresses)
                        .ApplyModifications(Operation.MailParameters
                            .EmailAddressesInternal);

                // The result must keep at least one SMTP address. For example, removing the only
                // SMTP address throws even when addresses of other types remain.
                if (!savedAddresses.Any(x => x.AddressType == ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_SMTP))
                {
                    throw new DirectoryComException(AdsiStrings.ErrorNoPrimarySmtpAddress,
                        ComHresult.FromWin32(0x2035));
                }

                propertySet.EmailAddresses =
                    Array.ConvertAll(savedAddresses, x => x.ToString());

                // Stored only after the SMTP check passes, so the adapter never receives a
                // rejected list.
                apiAdapter.SavedProxyAddresses = savedAddresses;
            }

            if (Operation.MailParameters.EmailAddressPolicyEnabledModificationEnabled)
            {
                // For ADM_EXCHANGE_ONLINE recipients the flag is not written to the property set.
                // It is delegated to TrySaveEmailAddressPolicyEnabledForM365 instead. With the
                // base implementation, which returns false, a request to enable throws, while a
                // request to disable is silently skipped.
                if (Operation.RecipientVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
                {
                    if (!TrySaveEmailAddressPolicyEnabledForM365(Operation.MailParameters.EmailAddressPolicyEnabled,
                            out var customError))
                    {
                        if (Operation.MailParameters.EmailAddressPolicyEnabled)
                        {
                            throw new UnwillingToPerformException(
                                customError ?? AdsiStrings.ErrorEmailAddressPolicyEnabledNotSupported);
                        }
                    }
                }
                else
                {
                    propertySet.EmailAddressPolicyEnabled = Operation.MailParameters.EmailAddressPolicyEnabled;
                }
            }

            // Each mail-flow group is applied only when both this parent container and the group's
            // own container have modification enabled.
            if (((ExchangeParametersContainer)Operation.MailParameters.MailFlowSettingsInternal).IsModificationEnabled)
            {
                var mailFlowSettings = Operation.MailParameters.MailFlowSettingsInternal;
                if (((ExchangeParametersContainer)mailFlowSettings.DeliveryOptionsInternal).IsModificationEnabled)
                {
                    SaveDeliveryOptionsModifications(propertySet);
                }

                if (((ExchangeParametersContainer)mailFlowSettings.MessageDeliveryRestrictionsInternal)
                    .IsModificationEnabled)
                {
                    SaveMessageDeliveryRestrictionsModifications(propertySet);
                }

                if (((ExchangeParametersContainer)mailFlowSettings.MessageModerationInternal).IsModificationEnabled)
                {
                    SaveMessageModerationModifications(propertySet);
                }

                if (((ExchangeParametersContainer)mailFlowSettings.MessageSizeRestrictionsInternal)
                    .IsModificationEnabled)
                {
                    SaveMessageSizeRestrictionsModifications(propertySet);
                }
            }

            if (Operation.MailParameters.GrantSendOnBehalfToModificationEnabled)
            {
                // Current delegates come from the cached recipient, the requested changes are
                // applied to them, and the result is converted with ForMailDelegation ids.
                propertySet.GrantSendOnBehalfTo = ConvertAdmObjectReferencesToStrings(
                    Operation.MailParameters.GrantSendOnBehalfToInternal,
                    x => x.GrantSendOnBehalfTo, ConversionType.ForMailDelegation);
            }

            if (Operation.MailParameters.MailTipModificationEnabled)
            {
                // API versions below 3 reject MailTip. This happens after the earlier properties
                // in this method have already been set on propertySet.
                if ((int)apiAdapter.ApiVersion < 3)
                {
                    throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorParameterNotSupportedExchange2007Template,
                        ExchangeParameterNames.MailTip));
                }

                propertySet.MailTip = Operation.MailParameters.MailTip;
            }
        }

        /// <summary>
        /// The default does nothing and reports failure with no custom message. Overrides return
        /// true when they handled the value. A null customError makes the caller fall back to the
        /// generic not-supported message.
        /// </summary>
        protected virtual bool TrySaveEmailAddressPolicyEnabledForM365(bool newValue, out string customError)
        {
            customError = null;
            return false;
        }

        /// <summary>
        /// The base handles only RecipientLimits. Overrides can add further delivery options.
        /// </summary>
        protected virtual void SaveDeliveryOptionsModifications(MailRecipientPropertySet propertySet)
        {
            var deliveryOptions = Operation.MailParameters.MailFlowSettingsInternal.DeliveryOptionsInternal;
            if (deliveryOptions.RecipientLimitsModificationEnabled)
            {
                propertySet.RecipientLimits = deliveryOptions.RecipientLimitsInternal;
            }
        }

        /// <summary>
        /// Reads the recipient's AD security descriptor, resolves the requested references, turns
        /// them into ACE changes and collects the commands the provider returns. Those commands run
        /// later, in SaveModifications. PowerlessExchangeApiException passes through unchanged; any
        /// other error is wrapped with the Send As parameter name and the inner message.
        /// </summary>
        private void SaveSendAsParameterModifications(List<IIdentityPowerShellCommand> psCommands)
        {
            if (Operation.MailParameters.SendAsModificationEnabled)
            {
                try
                {
                    var securityDescriptor =
                        apiAdapter.SecurityDescriptorProvider.GetADObjectSecurityDescriptor(Operation.PureRecipient);
                    var modifications = Operation.MailParameters.SendAsInternal;
                    // A null collection skips resolving but is still passed on to the ACE
                    // conversion.
                    if (modifications != null)
                    {
                        objectReferenceResolver.ResolveObjectReferences(modifications.ToItems());
                    }

                    var modificationAces =
                        securityDescriptor.ConvertSendAsParameterModifications(modifications, objectReferenceResolver);
                    var cmds = apiAdapter.SecurityDescriptorProvider.ModifyADObjectSecurityDescriptor(
                        modificationAces);
                    psCommands.AddRange(cmds);
                }
                catch (PowerlessExchangeApiException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new DirectoryComException(
                        FormattedMessageUtils.EnsureAccuracy(
                            string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorModifyExchangeParameterTemplate,
                                ExchangeParameterNames.SendAs, e.Message)), ComHresult.FromWin32(0x2035), e);
                }
            }
        }

        /// <summary>
        /// From API version 3 the single combined SendersOrMembers property is written. Below that,
        /// the merged references are split into group and user lists. In both branches every merged
        /// reference is gathered for the adapter, including those whose id converts to empty.
        /// </summary>
        private void SaveMessageDeliveryRestrictionsModifications(MailRecipientPropertySet propertySet)
        {
            var restrictions = Operation.MailParameters.MailFlowSettingsInternal.MessageDeliveryRestrictionsInternal;
            if (restrictions.AcceptMessagesOnlyFromModificationEnabled)
            {
                var mergedRefsContainer = new List<AdmObjectReference>();
                if ((int)apiAdapter.ApiVersion >= 3)
                {
                    propertySet.AcceptMessagesOnlyFromSendersOrMembers = ConvertAdmObjectReferencesToStrings(
                        restrictions.AcceptMessagesOnlyFromInternal,
                        x => x.AcceptMessagesOnlyFromSendersOrMembers,
                        ConversionType.ForMailDelegation, mergedRefsContainer);
                }
                else
                {
                    // For older APIs the current value is the group entries followed by the
                    // individual senders. Changes therefore apply to the union of both lists
                    // before it is split again by object type.
                    ConvertAdmObjectReferencesToStrings(restrictions.AcceptMessagesOnlyFromInternal,
                        x =>
                        {
                            var list = new List<string>();
                            if (x.AcceptMessagesOnlyFromDLMembers != null)
                            {
                                list.AddRange(x.AcceptMessagesOnlyFromDLMembers);
                            }

                            if (x.AcceptMessagesOnlyFrom != null)
                            {
                                list.AddRange(x.AcceptMessagesOnlyFrom);
                            }

                            return list.ToArray();
                        },
                        out var groupIds, out var userIds,
                        mergedRefsContainer);

                    propertySet.AcceptMessagesOnlyFromDLMembers = groupIds;
                    propertySet.AcceptMessagesOnlyFrom = userIds;
                }

                // Stored for both API branches, even when the merged list is empty.
                apiAdapter.SavedAcceptMessagesOnlyFrom = mergedRefsContainer.ToArray();
            }

            if (restrictions.RejectMessagesFromModificationEnabled)
            {
                var mergedRefsContainer = new List<AdmObjectReference>();
                if ((int)apiAdapter.ApiVersion >= 3)
                {
                    var converted = ConvertAdmObjectReferencesToStrings(
                        restrictions.RejectMessagesFromInternal,
                        x => x.RejectMessagesFromSendersOrMembers,
                        ConversionType.ForMailDelegation, mergedRefsContainer);
                    // Clearing the list on ADM_EXCHANGE_ONLINE is handled specially. For a unified
                    // group, the group's existing entries are read and removed explicitly. Any
                    // other recipient has both legacy properties cleared. When the converted list
                    // has entries, or on other versions, the combined property is simply set.
                    if (converted.IsNullOrEmpty() && apiAdapter.ApiVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
                    {
                        if (propertySet is UnifiedGroupPropertySet)
                        {
                            var groupCmd = new GetUnifiedGroupCommand();
                            // This read targets Operation.TargetObject, not the pure recipient
                            // used elsewhere.
                            ApiAdapter.ExecuteIdentityPSCommand(groupCmd, Operation.TargetObject);
                            var resultPropertySets = groupCmd.GetResultObjects();
                            // The explicit removal is used only when exactly one group came back
                            // and it has entries. Otherwise the empty converted list is written
                            // directly.
                            if (resultPropertySets.Count == 1 && !resultPropertySets[0].RejectMessagesFromSendersOrMembers.IsNullOrEmpty())
                            {
                                propertySet.RejectMessagesFromSendersOrMembersRemove = resultPropertySets[0].RejectMessagesFromSendersOrMembers;
                            }
                            else
                            {
                                propertySet.RejectMessagesFromSendersOrMembers = converted;
                            }
                        }
                        else
                        {
                            propertySet.RejectMessagesFrom = Array.Empty<string>();
                            propertySet.RejectMessagesFromDLMembers = Array.Empty<string>();
                        }
                    }
                    else
                    {
                        propertySet.RejectMessagesFromSendersOrMembers = converted;
                    }
                }
                else
                {
                    ConvertAdmObjectReferencesToStrings(restrictions.RejectMessagesFromInternal,
                        x =>
                        {
                            var list = new List<string>();
                            if (x.RejectMessagesFromDLMembers != null)
                            {
                                list.AddRange(x.RejectMessagesFromDLMembers);
                            }

                            if (x.RejectMessagesFrom != null)
                            {
                                list.AddRange(x.RejectMessagesFrom);
                            }

                            return list.ToArray();
                        },
                        out var groupIds, out var userIds,
                        mergedRefsContainer);
                    
                    propertySet.RejectMessagesFromDLMembers = groupIds;
                    propertySet.RejectMessagesFrom = userIds;
                }

                // Like the accept list, this covers every merged reference, including those that
                // produced no id.
                apiAdapter.SavedRejectMessagesOnlyFrom = mergedRefsContainer.ToArray();
            }

            if (restrictions.RequireSenderAuthenticationModificationEnabled)
            {
                propertySet.RequireSenderAuthenticationEnabled = restrictions.RequireSenderAuthentication;
            }
        }

        private void SaveMessageModerationModifications(MailRecipientPropertySet propertySet)
        {
            var moderation = Operation.MailParameters.MailFlowSettingsInternal.MessageModerationInternal;

            // Any moderation change on API versions below 3 is rejected before any moderation
            // property is written.
            if (moderation.ContainsModifications && (int)apiAdapter.ApiVersion < 3)
            {
                throw new NotSupportedException(
                    AdsiStrings.ErrorMessageModerationNotSupportedByExchange2007);
            }

            if (moderation.ModerationEnabledModificationEnabled)
            {
                propertySet.ModerationEnabled = moderation.ModerationEnabled;
            }

            if (moderation.BypassModerationFromModificationEnabled)
            {
                // Moderation lists use General ids, unlike GrantSendOnBehalfTo and the combined
                // delivery restrictions, which use ForMailDelegation.
                propertySet.BypassModerationFromSendersOrMembers = ConvertAdmObjectReferencesToStrings(
                    moderation.BypassModerationFromInternal,
                    x => x.BypassModerationFromSendersOrMembers, ConversionType.General);
            }

            if (moderation.ModeratedByModificationEnabled)
            {
                propertySet.ModeratedBy = ConvertAdmObjectReferencesToStrings(moderation.ModeratedByInternal,
                    x => x.ModeratedBy, ConversionType.General);
            }

            if (moderation.SendModerationNotificationTypeModificationEnabled)
            {
                propertySet.SendModerationNotifications = moderation.SendModerationNotificationType;
            }
        }

        private void SaveMessageSizeRestrictionsModifications(MailRecipientPropertySet propertySet)
        {
            var sizeRestrictions = Operation.MailParameters.MailFlowSettingsInternal.MessageSizeRestrictionsInternal;
            if (sizeRestrictions.MaxReceiveSizeModificationEnabled)
            {
                propertySet.MaxReceiveSize = ConvertToByteQuantifiedSize(sizeRestrictions.MaxReceiveSizeInternal);
            }

            if (sizeRestrictions.MaxSendSizeModificationEnabled)
            {
                propertySet.MaxSendSize = ConvertToByteQuantifiedSize(sizeRestrictions.MaxSendSizeInternal);
            }
        }

        /// <summary>
        /// Null input yields null, so the property is written as having no value. Otherwise
        /// TotalSize is passed as a byte count; for example, a TotalSize of 10485760 becomes a
        /// ByteQuantifiedSize of 10485760 bytes.
        /// </summary>
        protected static ByteQuantifiedSize? ConvertToByteQuantifiedSize(AdmByteQuantifiedSize admSize)
        {
            if (admSize == null)
            {
                return null;
            }

            return new ByteQuantifiedSize((ulong)admSize.TotalSize);
        }

        /// <summary>
        /// Current values come from the cached Recipient through valueGetter. The requested changes
        /// are applied on top of them, and each resulting reference is converted to an API-specific
        /// id. References whose id is null or empty are left out of the returned array but still
        /// added to mergedRefsContainer. For example, three merged references with one empty id
        /// give two strings and three container entries.
        /// </summary>
        private string[] ConvertAdmObjectReferencesToStrings(AdmObjectReferenceModificationCollection modifications,
            Func<MailRecipientPropertySet, string[]> valueGetter, ConversionType conversionType = ConversionType.General,
            List<AdmObjectReference> mergedRefsContainer = null)
        {
            var modified = new AdmObjectReferenceModificationApplier(
                    new AdmObjectReferenceValueProvider<MailRecipientPropertySet>(Recipient, valueGetter,
                        ApiAdapter.ObjectReferenceConverter).GetValues,
                    objectReferenceResolver)
                .ApplyModifications(modifications);

            var list = new List<string>(modified.Length);
            foreach (var objRef in modified)
            {
                mergedRefsContainer?.Add(objRef);
                var objId = apiAdapter.ObjectReferenceConverter.ConvertToApiSpecificObjectId(objRef, conversionType);
                if (!string.IsNullOrEmpty(objId))
                {
                    list.Add(objId);
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Resolves the merged references first so that each one's SearchResult.ObjectType can be
        /// read. A type of "group", compared case-insensitively, goes to groupIds. Everything else,
        /// including references with no SearchResult, goes to userIds. Ids always use General
        /// conversion.
        /// </summary>
        private void ConvertAdmObjectReferencesToStrings(AdmObjectReferenceModificationCollection modifications,
            Func<MailRecipientPropertySet, string[]> valueGetter, out string[] groupIds, out string[] userIds,
            List<AdmObjectReference> mergedRefsContainer = null)
        {
            var modified = new AdmObjectReferenceModificationApplier(
                    new AdmObjectReferenceValueProvider<MailRecipientPropertySet>(Recipient, valueGetter,
                        ApiAdapter.ObjectReferenceConverter).GetValues,
                    objectReferenceResolver)
                .ApplyModifications(modifications);

            objectReferenceResolver.ResolveObjectReferences(modified);

            var groupIdList = new List<string>();
            var userIdList = new List<string>();
            foreach (var objRef in modified)
            {
                mergedRefsContainer?.Add(objRef);
                var objId = apiAdapter.ObjectReferenceConverter.ConvertToApiSpecificObjectId(objRef,
                    ConversionType.General);
                if (!string.IsNullOrEmpty(objId))
                {
                    if (objRef.SearchResult != null && StringComparer.OrdinalIgnoreCase.Equals("group",
                            objRef.SearchResult.ObjectType))
                    {
                        groupIdList.Add(objId);
                    }
                    else
                    {
                        userIdList.Add(objId);
                    }
                }
            }

            groupIds = groupIdList.ToArray();
            userIds = userIdList.ToArray();
        }

        /// <summary>
        /// Gives the email address applier the recipient's current addresses. The value is null
        /// when no recipient was returned.
        /// </summary>
        protected class ProxyAddressesProvider
        {
            private readonly MailRecipientPropertySet recipient;

            public ProxyAddressesProvider(MailRecipientPropertySet recipient)
            {
                this.recipient = recipient;
            }

            public string[] GetValues()
            {
                if (recipient == null)
                {
                    return null;
                }

                return recipient.EmailAddresses;
            }
        }

        /// <summary>
        /// Supplies current reference values for the modification applier. It yields null when
        /// there is no recipient or the selected property is null; otherwise it converts the
        /// property's string ids to references through the given converter.
        /// </summary>
        protected class AdmObjectReferenceValueProvider<TPropSet>
        {
            private readonly TPropSet recipient;

            private readonly Func<TPropSet, string[]> valueGetter;

            private readonly IAdmObjectReferenceConverter objectReferenceConverter;

            public AdmObjectReferenceValueProvider(TPropSet recipient, Func<TPropSet, string[]> valueGetter,
                IAdmObjectReferenceConverter objectReferenceConverter)
            {
                this.recipient = recipient;
                this.valueGetter = valueGetter;
                this.objectReferenceConverter = objectReferenceConverter;
            }

            public AdmObjectReference[] GetValues()
            {
                if (recipient == null)
                {
                    return null;
                }

                // valueGetter picks the property, or a combination of properties, whose current
                // value the modifications are applied to.
                var values = valueGetter(recipient);
                if (values == null)
                {
                    return null;
                }

                return AdmObjectReferenceConverterExtender.ConvertToObjectReferences(objectReferenceConverter,
                    values);
            }
        }
    }
}
