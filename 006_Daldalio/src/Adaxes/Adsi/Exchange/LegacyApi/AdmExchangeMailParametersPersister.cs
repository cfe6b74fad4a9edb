/*
 * Turns the mail parameters carried by a set-mail-parameters operation into LDAP attribute values
 * on the operation's target object and then commits them. SaveChanges drives it:
 * SaveChangesToPropertyList runs each enabled group of settings (alias, display name, address-list
 * visibility, custom attributes, e-mail addresses, send-on-behalf, mail flow) through the
 * PutPropertyValue overloads, which all end in a Put on the target; SaveSendAs then edits the
 * security descriptor, and SetInfo runs last. The operation, reference resolver, descriptor
 * provider and uniqueness queries are kept for the instance's life and shared by every step.
 * Rejected input ends the save with a DirectoryComException carrying Win32 code 8245, or with a
 * NotSupportedException for mail tip and message moderation changes.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Globalization;
using System.Security;
using System.Text;

using Daldalio.Adaxes.Adsi.Exchange.Security;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.LegacyApi
{
    /// <summary>
    /// Converts a logical representation of Exchange 2007+ mail-enabled object to a native representation.
    /// </summary>
    internal abstract class AdmExchangeMailParametersPersister
    {
        /// <summary>
        /// Version text placed in the NotSupportedException messages for mail tip and message
        /// moderation changes. Being protected, it is also available to derived classes.
        /// </summary>
        protected const string Exchange2010MinVersion = "14.0.100.0";
        protected const string Exchange2007MinVersion = "8.0.535.0";

        /// <summary>
        /// The Win32 error code reported when a mail parameter cannot be saved.
        /// </summary>
        private const int ErrorDsUnwillingToPerform = 8245;

        /// <summary>
        /// The GUID of the default e-mail address policy.
        /// </summary>
        private const string DefaultEmailAddressPolicyGuid = "{26491cfc-9e50-4857-861b-0cb8df22b5d7}";

        /// <summary>
        /// Exchange set mail parameters operation.
        /// </summary>
        private Operations.SetMailParametersOperation operation;

        /// <summary>
        /// An <see cref="AdmObjectReference"/> resolver.
        /// </summary>
        private IAdmObjectReferenceResolver objectReferenceResolver;

        /// <summary>
        /// Provides security descriptors of AD objects.
        /// </summary>
        private ILegacySecurityDescriptorProvider securityDescriptorProvider;

        /// <summary>
        /// Provides queries for checking if a proxy address is unique.
        /// </summary>
        private IProxyAddressUniquenessQueries proxyAddressUniquenessQueries;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="operation">An Exchange set mail parameters operation.</param>
        /// <param name="securityDescriptorProvider">Provides security descriptors of AD objects.</param>
        /// <param name="objectReferenceResolver">An <see cref="AdmObjectReference"/> resolver.</param>
        /// <param name="proxyAddressUniquenessQueries">Provides queries for checking if a proxy address is unique.</param>
        protected AdmExchangeMailParametersPersister(
            Operations.SetMailParametersOperation operation,
            IAdmObjectReferenceResolver objectReferenceResolver,
            ILegacySecurityDescriptorProvider securityDescriptorProvider,
            IProxyAddressUniquenessQueries proxyAddressUniquenessQueries)
        {
            // None of the dependencies is checked here. A null one surfaces only when the step
            // that uses it runs; for example, a null uniqueness query object fails only when
            // e-mail addresses are modified and the target has proxy addresses.
            this.operation = operation;
            this.objectReferenceResolver = objectReferenceResolver;
            this.securityDescriptorProvider = securityDescriptorProvider;
            this.proxyAddressUniquenessQueries = proxyAddressUniquenessQueries;
        }

        #endregion

        #region Protected Members

        #region Properties

        /// <summary>
        /// Gets an Exchange set mail parameters operation.
        /// </summary>
        public Operations.SetMailParametersOperation Operation
        {
            get { return this.operation; }
        }

        /// <summary>
        /// Gets a security descriptor provider.
        /// </summary>
        protected ILegacySecurityDescriptorProvider SecurityDescriptorProvider
        {
            get { return this.securityDescriptorProvider; }
        }

        /// <summary>
        /// Gets an <see cref="AdmObjectReference"/> resolver.
        /// </summary>
        protected IAdmObjectReferenceResolver ObjectReferenceResolver
        {
            get { return this.objectReferenceResolver; }
        }

        #endregion

        /// <summary>
        /// Every change is first written into the target's property cache and only then committed
        /// with one SetInfo call, so a validation exception thrown while building the list leaves
        /// the directory object untouched. Send-as rights, written straight to the security
        /// descriptor, are saved only after the whole list has been built.
        /// </summary>
        public void SaveChanges()
        {
            this.SaveChangesToPropertyList();
            this.SaveSendAs();
            // Nothing passed to Put above reaches the directory until this call. An exception from
            // either earlier step skips it, so those cached values are never committed.
            this.Operation.TargetObject.SetInfo();
        }

        /// <summary>
        /// Each block runs only when its own ModificationEnabled flag is set, so parameters the
        /// caller did not touch leave their attributes alone. The order is fixed: validation inside
        /// a block happens before that block's Put. Any exception ends the method before the
        /// remaining blocks run. Overrides can extend or replace this sequence and reuse the
        /// protected helpers.
        /// </summary>
        protected virtual void SaveChangesToPropertyList()
        {
            if (this.Operation.MailParameters.AliasModificationEnabled)
            {
                // Validation comes before the Put, so an invalid alias throws before mailNickname
                // is changed in the cache.
                AliasValidator.ValidateAlias(this.Operation.MailParameters.Alias);
                this.PutPropertyValue("mailNickname",
                    this.Operation.MailParameters.Alias);
            }

            if (this.Operation.MailParameters.SimpleDisplayNameModificationEnabled)
            {
                SimpleDisplayNameValidator.Validate(this.Operation.MailParameters.SimpleDisplayName);
                // The string overload passes null to Put for an empty display name, so an empty
                // value is not written as an empty string.
                this.PutPropertyValue("displayNamePrintable",
                    this.Operation.MailParameters.SimpleDisplayName);
            }

            if (this.Operation.MailParameters.HiddenFromExchangeAddressListModificationEnabled)
            {
                this.PutPropertyValue("msExchHideFromAddressLists",
                    this.Operation.MailParameters.HiddenFromExchangeAddressList);
            }

            if (this.Operation.MailParameters.CustomAttributesInternal.IsModificationEnabled)
            {
                // Custom attributes write themselves through the target's IAdmPropertyList view
                // instead of going through PutPropertyValue.
                this.Operation.MailParameters.CustomAttributesInternal.SaveToPropertyList(
                    (IAdmPropertyList)this.Operation.TargetObject, true);
            }

            // Not guarded here because SaveEmailAddresses checks its two flags itself.
            this.SaveEmailAddresses();

            if (this.Operation.MailParameters.GrantSendOnBehalfToModificationEnabled)
            {
                this.PutPropertyValue("publicDelegates",
                    this.Operation.MailParameters.GrantSendOnBehalfToInternal);
            }

            if (this.Operation.MailParameters.MailTipModificationEnabled)
            {
                // A requested mail tip change is rejected, not ignored. It is thrown before
                // SetInfo, so the values already put above are not committed.
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture,
                    AdsiStrings.ErrorModifyParameterVersionTemplate,
                    Adsi.Resources.ExchangeParameterNames.MailTip,
                    Exchange2010MinVersion));
            }

            // Runs last, so its NotSupportedException for message moderation comes only after
            // every other property has been put and validated.
            this.SaveMailFlowSettings();
        }

        /// <summary>
        /// Reads the target's proxyAddresses and asks the uniqueness queries which other recipients
        /// already hold any of them; the target's own path is passed so it can be told apart from
        /// those others. A null or empty list returns without querying. Only one conflict is
        /// reported: the loop throws on its first iteration. The message names the address (the
        /// pair's key) and the other recipient (from the value's AdsPath).
        /// </summary>
        protected void CheckProxyAddressesUniqueness()
        {
            var proxyAddresses = AdsiHelper.GetAttributeValues<string>(this.Operation.TargetObject,
                "proxyAddresses");

            if (proxyAddresses == null || proxyAddresses.Length == 0) { return; }

            foreach (var anotherRecipientWithProxyAddress in this.proxyAddressUniquenessQueries.GetAnotherRecipientsWithProxyAddresses(
                this.Operation.TargetObject.ObjectInfo.Path, proxyAddresses))
            {
                throw new DirectoryComException(
                    string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorProxyAddressIsUsedTemplate,
                        anotherRecipientWithProxyAddress.Key,
                        ObjectNameHelper.GetConfigObjectNameForErrorMessage(anotherRecipientWithProxyAddress.Value.AdsPath)),
                    Interop.ComHresult.FromWin32(ErrorDsUnwillingToPerform));
            }
        }

        /// <summary>
        /// Picks a string form for a reference by trying its identifiers in a fixed order. The
        /// order is: DN, search result DN, GUID path, SID path, Exchange configuration object DN,
        /// raw unknown id. For example, a reference holding only a GUID becomes a GUID-based
        /// AdsPath string, while one that also holds a DN returns that DN unchanged. A null
        /// reference, or one matching none of these, gives null, which callers treat as no value.
        /// </summary>
        protected string ConvertObjectReferenceToString(AdmObjectReference objectReference)
        {
            if (objectReference == null) { return null; }

            if (!string.IsNullOrEmpty(objectReference.ObjectDN))
            {
                return objectReference.ObjectDN;
            }
            // The search result is used only when its path is in DN form; other path types fall
            // through to the identifier checks below.
            if (objectReference.SearchResult != null &&
                objectReference.SearchResult.AdsPath.PathType == AdsPathType.DN)
            {
                return objectReference.SearchResult.AdsPath.DN;
            }

            if (!string.IsNullOrEmpty(objectReference.ObjectGuid))
            {
                return new AdsPath(new Guid(objectReference.ObjectGuid)).Path;
            }
            if (!string.IsNullOrEmpty(objectReference.ObjectSid))
            {
                // Builds a SID-based path with the "Adaxes" provider and no server.
                return new AdsPath("Adaxes", null, new Sid(objectReference.ObjectSid)).Path;
            }

            Configuration.ExchangeConfigurationObject exchangeConfigurationObject;
            // Lets a reference that names an object known to the Exchange organization be written
            // as that object's DN.
            if (this.Operation.ExchangeOrganization.TryGetObject(objectReference, out exchangeConfigurationObject))
            {
                return exchangeConfigurationObject.DN.ToString();
            }

            // Last resort: the caller-supplied identifier is returned as it stands, without
            // validation.
            if (!string.IsNullOrEmpty(objectReference.UnknownObjectId))
            {
                return objectReference.UnknownObjectId;
            }

            return null;
        }

        /// <summary>
        /// Computes the attribute's new set of references from its current values plus the
        /// requested modifications, then writes them as strings. Current values come from the
        /// target attribute, each parsed as a DN. Results that convert to null or empty strings are
        /// dropped. For example, if three references result and one cannot be converted, two
        /// strings are written. If none convert, or the applier returns null, null is put instead
        /// of an empty array.
        /// </summary>
        protected void PutPropertyValue(string propertyName, AdmObjectReferenceModificationCollection objectReferenceModifications)
        {
            var objectReferenceValueProvider = new AdmObjectReferenceValueProvider(
                this.Operation.TargetObject, propertyName);

            // Current values are handed over as a delegate and are read from the target only when
            // the applier calls it.
            var applier = new AdmObjectReferenceModificationApplier(objectReferenceValueProvider.GetValues,
                this.objectReferenceResolver);

            AdmObjectReference[] newValue = applier.ApplyModifications(objectReferenceModifications);
            if (newValue == null)
            {
                this.PutPropertyValue(propertyName, (object)null);
                return;
            }

            var valueList = new List<string>(newValue.Length);
            foreach (var item in newValue)
            {
                var stringValue = this.ConvertObjectReferenceToString(item);
                if (!string.IsNullOrEmpty(stringValue))
                {
                    valueList.Add(stringValue);
                }
            }

            if (valueList.Count == 0)
            {
                this.PutPropertyValue(propertyName, (object)null);
                return;
            }
            this.PutPropertyValue(propertyName, valueList.ToArray());
        }

        /// <summary>
        /// Splits one set of reference modifications across a pair of attributes: entries whose
        /// search result reports the object type "group" (compared case-insensitively) go to the
        /// groups attribute. Everything else, including references with no search result, goes to
        /// the users attribute. A null collection passes null for both attributes. References are
        /// resolved first because the split depends on each one's SearchResult.
        /// </summary>
        private void PutPropertyValue(string usersPropertyName, string groupsPropertyName,
            AdmObjectReferenceModificationCollection objectReferenceModifications)
        {
            if (objectReferenceModifications == null)
            {
                this.PutPropertyValue(usersPropertyName, (object)null);
                this.PutPropertyValue(groupsPropertyName, (object)null);
                return;
            }

            var modifications = objectReferenceModifications.ToModifications();
            this.objectReferenceResolver.ResolveObjectReferences(
                Array.ConvertAll(modifications, x => x.Value));

            var groupModifications = new AdmObjectReferenceModificationCollection();
            // Both halves keep the caller's OverrideOldValues setting, so each attribute is
            // treated the same way the combined request asked.
            groupModifications.OverrideOldValues = objectReferenceModifications.OverrideOldValues;

            var userModifications = new AdmObjectReferenceModificationCollection();
            userModifications.OverrideOldValues = objectReferenceModifications.OverrideOldValues;

            foreach (var modification in modifications)
            {
                if (modification.Value.SearchResult != null &&
                    StringComparer.OrdinalIgnoreCase.Equals(modification.Value.SearchResult.ObjectType,
                        "group"))
                {
                    groupModifications.Add(modification);
                }
                else
                {
                    userModifications.Add(modification);
                }
            }

            // Both attributes are always written, even when one of the split collections has no
            // entries.
            this.PutPropertyValue(usersPropertyName, userModifications);
            this.PutPropertyValue(groupsPropertyName, groupModifications);
        }

        protected void PutPropertyValue(string propertyName, int? value)
        {
            if (value != null)
            {
                this.PutPropertyValue(propertyName, (object)value.Value);
            }
            else
            {
                this.PutPropertyValue(propertyName, (object)null);
            }
        }

        /// <summary>
        /// Writes the value and then sets an item mask of flags on the same property through the
        /// target's IAdmPropertyList interface. The mask is set even though the value is written
        /// first through the nullable overload.
        /// </summary>
        protected void PutPropertyValue(string propertyName, int value, int flags)
        {
            this.PutPropertyValue(propertyName, (int?)value);
            ((IAdmPropertyList)this.Operation.TargetObject).PutPropertyItemMask(propertyName, flags);
        }

        /// <summary>
        /// A null size passes null; otherwise the size is stored as a whole number of kilobytes
        /// from GetKBytes.
        /// </summary>
        protected void PutPropertyValue(string propertyName, AdmByteQuantifiedSize value)
        {
            if (value == null)
            {
                this.PutPropertyValue(propertyName, (object)null);
                return;
            }

            this.PutPropertyValue(propertyName, (int?)value.GetKBytes());
        }

        /// <summary>
        /// Null and DateTime.MinValue both pass null. Any other value is treated as local time,
        /// whatever its Kind, and stored in UTC. For example, 12:00 at a UTC+2 offset is stored as
        /// 10:00; a value already marked UTC is still shifted as if it were local.
        /// </summary>
        protected void PutPropertyValue(string propertyName, System.DateTime? value)
        {
            object propertyValue = null;
            if (value != null && value.Value != System.DateTime.MinValue)
            {
                propertyValue = System.DateTime.SpecifyKind(value.Value, DateTimeKind.Local).ToUniversalTime();
            }

            this.PutPropertyValue(propertyName, propertyValue);
        }

        /// <summary>
        /// Null and empty strings both become null, so an empty value is never stored as "".
        /// </summary>
        protected void PutPropertyValue(string propertyName, string value)
        {
            object propertyValue;
            if (string.IsNullOrEmpty(value))
            {
                propertyValue = null;
            }
            else
            {
                propertyValue = value;
            }

            this.PutPropertyValue(propertyName, propertyValue);
        }

        /// <summary>
        /// Every overload ends here. Put only changes the target's property cache; nothing is
        /// committed until SaveChanges calls SetInfo.
        /// </summary>
        protected void PutPropertyValue(string propertyName, object value)
        {
            this.Operation.TargetObject.Put(propertyName, value);
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Applies the requested e-mail address modifications to the current proxyAddresses and
        /// normalizes primaries per address type. It then writes the result and checks that no
        /// other recipient already uses any address. Separately, it switches inclusion in the
        /// default e-mail address policy.
        /// </summary>
        private void SaveEmailAddresses()
        {
            if (this.Operation.MailParameters.EmailAddressesModificationEnabled)
            {
                var proxyAddressValueProvider = new ProxyAddressesProvider(
                    this.Operation.TargetObject);

                var applier = new EmailAddressesModificationApplier(proxyAddressValueProvider.GetValues, null);

                var emailAddresses = applier.ApplyModifications(this.Operation.MailParameters.EmailAddressesInternal);

                // A COMException raised while normalizing is rethrown with a message that names
                // the EmailAddresses parameter and includes the original message.
                try
                {
                    emailAddresses = PrepareProxyAddresses(emailAddresses);
                }
                catch (System.Runtime.InteropServices.COMException com)
                {
                    throw new DirectoryComException(
                        FormattedMessageUtils.EnsureAccuracy(
                            string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorModifyExchangeParameterTemplate,
                            Adsi.Resources.ExchangeParameterNames.EmailAddresses,
                            com.Message)),
                            Interop.ComHresult.FromWin32(ErrorDsUnwillingToPerform));
                }

                // Each address is stored in its string form.
                this.PutPropertyValue("proxyAddresses",
                    Array.ConvertAll(emailAddresses, x => ((object)x).ToString()));

                // Runs after the new addresses are put and before SetInfo, so a conflict throws
                // before anything is committed.
                this.CheckProxyAddressesUniqueness();
            }

            if (this.Operation.MailParameters.EmailAddressPolicyEnabledModificationEnabled)
            {
                // Both policy attributes are written every time. Enabling puts the default policy
                // GUID into msExchPoliciesIncluded and passes null for msExchPoliciesExcluded;
                // disabling does the reverse. As a result, this code never leaves the GUID in both
                // attributes.
                if (this.Operation.MailParameters.EmailAddressPolicyEnabled)
                {
                    this.PutPropertyValue("msExchPoliciesExcluded", (object)null);
                    this.PutPropertyValue("msExchPoliciesIncluded",
                        DefaultEmailAddressPolicyGuid);
                }
                else
                {
                    this.PutPropertyValue("msExchPoliciesIncluded", (object)null);
                    this.PutPropertyValue("msExchPoliciesExcluded",
                        DefaultEmailAddressPolicyGuid);
                }
            }
        }

        /// <summary>
        /// Groups addresses by prefix, ignoring case, and ensures each group has exactly one
        /// primary entry. Among several primaries the first is kept and the rest are made
        /// secondary; a group with no primary has its first entry made primary. For example, a
        /// group of three addresses where the second and third are primary ends with only the
        /// second primary. The output is grouped by prefix rather than kept in input order.
        /// </summary>
        private static AdmExchangeProxyAddress[] PrepareProxyAddresses(AdmExchangeProxyAddress[] proxyAddresses)
        {
            var primaryAddressTypeLists = new Dictionary<string, List<AdmExchangeProxyAddress>>(
                StringComparer.OrdinalIgnoreCase);

            foreach (var item in proxyAddresses)
            {
                // A single invalid address ends the whole save; no address is dropped silently.
                if (!item.Valid)
                {
                    throw new DirectoryComException(
                        string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorEmailAddressInvalid, item),
                        Interop.ComHresult.FromWin32(ErrorDsUnwillingToPerform));
                }

                var addressType = item.Prefix;

                List<AdmExchangeProxyAddress> list;
                if (!primaryAddressTypeLists.TryGetValue(addressType, out list))
                {
                    list = new List<AdmExchangeProxyAddress>();
                    primaryAddressTypeLists.Add(addressType, list);
                }

                list.Add(item);
            }

            // At least one address with the smtp prefix is required. An empty address list also
            // fails here.
            if (!primaryAddressTypeLists.ContainsKey("smtp"))
            {
                throw new DirectoryComException(
                    AdsiStrings.ErrorNoPrimarySmtpAddress,
                    Interop.ComHresult.FromWin32(ErrorDsUnwillingToPerform));
            }

            var newAddresses = new List<AdmExchangeProxyAddress>(proxyAddresses.Length);

            foreach (var addressListPair in primaryAddressTypeLists)
            {
                if (addressListPair.Value.Count == 0) { continue; }

                var isPrimaryAddressFound = false;
                for (int i = 0; i < addressListPair.Value.Count; i++)
                {
                    if (addressListPair.Value[i].IsPrimary)
                    {
                        if (!isPrimaryAddressFound)
                        {
                            isPrimaryAddressFound = true;
                        }
                        else
                        {
                            // The secondary form returned by ToSecondary replaces the entry in the
                            // list, so the changed value is what gets added to the result.
                            addressListPair.Value[i] = addressListPair.Value[i].ToSecondary();
                        }
                    }
                }

                if (!isPrimaryAddressFound)
                {
                    addressListPair.Value[0] = addressListPair.Value[0].ToPrimary();
                }

                newAddresses.AddRange(addressListPair.Value);
            }

            return newAddresses.ToArray();
        }

        /// <summary>
        /// Reads the target's security descriptor and turns the send-as modifications into ACE
        /// changes. It applies them only when at least one change results. Any exception from these
        /// steps is rethrown as a DirectoryComException whose message names the SendAs parameter
        /// and includes the original message.
        /// </summary>
        private void SaveSendAs()
        {
            if (!this.Operation.MailParameters.SendAsModificationEnabled)
            {
                return;
            }

            try
            {
                var securityDescriptor = this.securityDescriptorProvider.GetADObjectSecurityDescriptor(
                    this.Operation.TargetObject);

                var aceModifications = securityDescriptor.ConvertSendAsParameterModifications(
                    this.Operation.MailParameters.SendAsInternal, this.objectReferenceResolver);

                if (aceModifications.Count > 0)
                {
                    this.securityDescriptorProvider.ModifyADObjectSecurityDescriptor(
                        this.Operation.TargetObject, aceModifications);
                }
            }
            catch (Exception e)
            {
                throw new DirectoryComException(
                    FormattedMessageUtils.EnsureAccuracy(
                        string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorModifyExchangeParameterTemplate,
                            Adsi.Resources.ExchangeParameterNames.SendAs, e.Message)),
                    Interop.ComHresult.FromWin32(ErrorDsUnwillingToPerform));
            }
        }

        /// <summary>
        /// Saves delivery options, delivery restrictions and size limits in that order. After that,
        /// any message moderation change throws. Because SetInfo has not run yet, that exception
        /// also discards the settings just put.
        /// </summary>
        private void SaveMailFlowSettings()
        {
            if (!this.Operation.MailParameters.MailFlowSettingsInternal.IsModificationEnabled)
            {
                return;
            }

            this.SaveDeliveryOptions();
            this.SaveMessageDeliveryRestrictions();
            this.MessageSizeRestrictions();

            if (this.Operation.MailParameters.MailFlowSettingsInternal.MessageModerationInternal.ContainsModifications)
            {
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture,
                    AdsiStrings.ErrorModifyMessageModerationVersionTemplate,
                    Exchange2010MinVersion));
            }
        }

        /// <summary>
        /// Forwarding address and deliver-and-forward are written only when the parameters are of
        /// mailbox type; for other types those requests are skipped without error. Recipient limits
        /// are written for every type. The forwarding reference goes through
        /// ConvertObjectReferenceToString, so one that cannot be converted is written as null.
        /// </summary>
        private void SaveDeliveryOptions()
        {
            var deliveryOptions = this.Operation.MailParameters.MailFlowSettingsInternal.DeliveryOptionsInternal;
            if (!deliveryOptions.IsModificationEnabled)
            {
                return;
            }

            if (this.Operation.MailParametersType == Interop.Adsi.Exchange.ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX)
            {
                if (deliveryOptions.ForwardingAddressModificationEnabled)
                {
                    this.PutPropertyValue("altRecipient",
                        this.ConvertObjectReferenceToString(deliveryOptions.ForwardingAddressInternal));
                }

                if (deliveryOptions.DeliverToMailboxAndForwardModificationEnabled)
                {
                    this.PutPropertyValue("deliverAndRedirect",
                        deliveryOptions.DeliverToMailboxAndForward);
                }
            }

            if (deliveryOptions.RecipientLimitsModificationEnabled)
            {
                this.PutPropertyValue("msExchRecipLimit",
                    deliveryOptions.RecipientLimitsInternal);
            }
        }

        /// <summary>
        /// Writes accepted and rejected senders, each split into a users attribute and a groups
        /// attribute, plus the sender authentication setting. If either sender list was modified,
        /// the method then checks that no object is both accepted and rejected. Changing only the
        /// authentication setting does not trigger that check.
        /// </summary>
        private void SaveMessageDeliveryRestrictions()
        {
            var messageRestrictions = this.Operation.MailParameters.MailFlowSettingsInternal.MessageDeliveryRestrictionsInternal;
            if (!messageRestrictions.IsModificationEnabled)
            {
                return;
            }

            var senderRestrictionsModified = false;
            #region Saving Simple Sender Restrictions

            if (messageRestrictions.AcceptMessagesOnlyFromModificationEnabled)
            {
                this.PutPropertyValue("authOrig", "dLMemSubmitPerms",
                    messageRestrictions.AcceptMessagesOnlyFromInternal);
                senderRestrictionsModified = true;
            }

            if (messageRestrictions.RequireSenderAuthenticationModificationEnabled)
            {
                this.PutPropertyValue("msExchRequireAuthToSendTo",
                    messageRestrictions.RequireSenderAuthentication);
            }

            if (messageRestrictions.RejectMessagesFromModificationEnabled)
            {
                this.PutPropertyValue("unauthOrig", "dLMemRejectPerms",
                    messageRestrictions.RejectMessagesFromInternal);
                senderRestrictionsModified = true;
            }

            #endregion Saving Simple Sender Restrictions

            if (senderRestrictionsModified)
            {
                // Each side combines its users attribute and its groups attribute, read back after
                // the puts above. Null results are skipped.
                var acceptedSendersDNs = new List<string>();
                var currentValues = AdsiHelper.GetAttributeValues<string>(this.Operation.TargetObject,
                    "authOrig");
                if (currentValues != null)
                {
                    acceptedSendersDNs.AddRange(currentValues);
                }
                currentValues = AdsiHelper.GetAttributeValues<string>(this.Operation.TargetObject,
                    "dLMemSubmitPerms");
                if (currentValues != null)
                {
                    acceptedSendersDNs.AddRange(currentValues);
                }

                var rejectedSendersDNs = new List<string>();
                currentValues = AdsiHelper.GetAttributeValues<string>(this.Operation.TargetObject,
                    "unauthOrig");
                if (currentValues != null)
                {
                    rejectedSendersDNs.AddRange(currentValues);
                }
                currentValues = AdsiHelper.GetAttributeValues<string>(this.Operation.TargetObject,
                    "dLMemRejectPerms");
                if (currentValues != null)
                {
                    rejectedSendersDNs.AddRange(currentValues);
                }

                // DNs are compared ignoring case. For example, "CN=A,DC=x" in authOrig and
                // "cn=a,dc=x" in dLMemRejectPerms count as a conflict, and the error names that
                // object. When either side is empty, the comparison is skipped.
                if (acceptedSendersDNs.Count != 0 && rejectedSendersDNs.Count != 0)
                {
                    var intersection = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    intersection.UnionWith(acceptedSendersDNs);
                    intersection.IntersectWith(rejectedSendersDNs);

                    if (intersection.Count != 0)
                    {
                        var displayString = ConvertObjectDNsToDisplayString(intersection);
                        throw new DirectoryComException(
                            string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorRecipientAcceptRejectTemplate, displayString),
                            Interop.ComHresult.FromWin32(ErrorDsUnwillingToPerform));
                    }
                }
            }
        }

        /// <summary>
        /// Builds a readable list of object names: a single DN yields just its name. Otherwise all
        /// names but the last are joined with ", " and passed, together with the last name, to
        /// AndTemplate. For example, three DNs give "A, B" and "C". The loop stops one short of the
        /// end, and the comma test stops two short, so no trailing comma appears. Names appear in
        /// the order the collection's CopyTo produces.
        /// </summary>
        private static string ConvertObjectDNsToDisplayString(ICollection<string> objectDNs)
        {
            var distinguishedNames = new string[objectDNs.Count];
            objectDNs.CopyTo(distinguishedNames, 0);

            if (distinguishedNames.Length == 1)
            {
                return ObjectNameHelper.GetObjectNameForErrorMessage(distinguishedNames[0]);
            }

            var builder = new StringBuilder();
            for (int i = 0; i < distinguishedNames.Length - 1; i++)
            {
                builder.Append(ObjectNameHelper.GetObjectNameForErrorMessage(distinguishedNames[i]));
                if (i < distinguishedNames.Length - 2)
                {
                    builder.Append(", ");
                }
            }
            var lastItem = ObjectNameHelper.GetObjectNameForErrorMessage(distinguishedNames[distinguishedNames.Length - 1]);

            return string.Format(CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.Strings.AndTemplate, builder, lastItem);
        }

        /// <summary>
        /// Like the other mail flow helpers, this returns at once unless its group is enabled. It
        /// then writes the send and receive limits whose own flags are set, each through the
        /// overload that matches the limit's type.
        /// </summary>
        private void MessageSizeRestrictions()
        {
            var messageRestrictions = this.Operation.MailParameters.MailFlowSettingsInternal.MessageSizeRestrictionsInternal;
            if (!messageRestrictions.IsModificationEnabled)
            {
                return;
            }

            if (messageRestrictions.MaxSendSizeModificationEnabled)
            {
                this.PutPropertyValue("submissionContLength",
                    messageRestrictions.MaxSendSizeInternal);
            }

            if (messageRestrictions.MaxReceiveSizeModificationEnabled)
            {
                this.PutPropertyValue("delivContLength",
                    messageRestrictions.MaxReceiveSizeInternal);
            }
        }

        #endregion

        #region ProxyAddressesProvider Class

        /// <summary>
        /// Provides list of a recipient's proxy addresses.
        /// </summary>
        protected class ProxyAddressesProvider
        {
            /// <summary>
            /// A recipient.
            /// </summary>
            private IAdmObject recipient;

            /// <summary>
            /// Creates a new instance of the class.
            /// </summary>
            /// <param name="recipient">A recipient.</param>
            public ProxyAddressesProvider(IAdmObject recipient)
            {
                this.recipient = recipient;
            }

            /// <summary>
            /// Provides an array of a recipient's proxy addresses.
            /// </summary>
            /// <returns>Proxy addresses.</returns>
            public string[] GetValues()
            {
                // Exposed as a method so it can be passed as the current-value delegate to
                // EmailAddressesModificationApplier. The attribute is read at the moment the
                // applier calls it.
                return AdsiHelper.GetAttributeValues<string>(
                    this.recipient, "proxyAddresses");
            }
        }

        #endregion

        #region AdmObjectReferenceValueProvider Class

        /// <summary>
        /// Provides <see cref="AdmObjectReference"/> values of a property as a value provider
        /// to an <see cref="AdmObjectReferenceModificationApplier"/>.
        /// </summary>
        private class AdmObjectReferenceValueProvider
        {
            /// <summary>
            /// A recipient.
            /// </summary>
            private IAdmObject recipient;

            /// <summary>
            /// A name of a property to get values of.
            /// </summary>
            private string propertyName;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="recipient">A recipient to get <see cref="AdmObjectReference"/> values from.</param>
            /// <param name="propertyName">Specifies a name of property holding a value.</param>
            public AdmObjectReferenceValueProvider(IAdmObject recipient, string propertyName)
            {
                this.recipient = recipient;
                this.propertyName = propertyName;
            }

            /// <summary>
            /// Returns an array of property values.
            /// </summary>
            /// <returns>An array of <see cref="AdmObjectReference"/> items.</returns>
            public AdmObjectReference[] GetValues()
            {
                // A null result is passed on as null rather than as an empty array. Every stored
                // string is treated as a DN when it is turned into a reference.
                var values = AdsiHelper.GetAttributeValues<string>(this.recipient, this.propertyName);
                if (values == null) { return null; }

                List<AdmObjectReference> references = new List<AdmObjectReference>(values.Length);

                foreach (var oneValue in values)
                {
                    var reference = AdmObjectReference.CreateFromDN(oneValue);
                    references.Add(reference);
                }

                return references.ToArray();
            }
        }

        #endregion
    }
}
