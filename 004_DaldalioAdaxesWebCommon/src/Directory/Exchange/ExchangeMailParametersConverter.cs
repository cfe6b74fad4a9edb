/*
 * Converts Exchange recipient settings in both directions between ADM interop objects and the web
 * DTO classes. The read path starts at ConvertFromAdmParameters. It picks a DTO subtype from the
 * parameters type, fills the type-specific fields and then the common mail fields, using helpers
 * for mailbox features, mail flow, proxy addresses and object reference lists. The write path is a
 * set of private Modify and ConvertTo methods. They copy a DTO value onto an ADM object only when
 * the matching ModificationEnabled flag is set. Well-known security principals are hidden from
 * object reference lists on read and kept on write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Helper class that performs conversion between web-friendly DTO objects and ADM parameters objects.
    /// </summary>
    public class ExchangeMailParametersConverter : IExchangeMailParametersConverter
    {
        /// <summary>
        /// Shared converter for directory references, byte sizes, property reads and configuration
        /// object identifiers. The constructor rejects null, so the methods below dereference it
        /// without checking.
        /// </summary>
        private IAdsiConvert adsiConvert;

        /// <summary>
        /// Fails fast with ArgumentNullException when no converter is supplied, because nearly
        /// every conversion path below calls adsiConvert directly.
        /// </summary>
        public ExchangeMailParametersConverter(IAdsiConvert adsiConvert)
        {
            if (adsiConvert == null)
                throw new ArgumentNullException("adsiConvert");
            this.adsiConvert = adsiConvert;
        }

        /// <summary>
        /// Converts from ADM object <see cref="IAdmExchangeMailParameters"/> to web-friendly <see cref="ExchangeMailParameters"/> class.
        /// </summary>
        /// <param name="admParameters">ADM object that hold Exchange mail parameters.</param>
        /// <returns>Instance of <see cref="ExchangeMailParameters"/> class with parameters.</returns>
        public ExchangeMailParameters ConvertFromAdmParameters(IAdmExchangeMailParameters admParameters)
        {
            if (admParameters == null)
                throw new ArgumentNullException("admParameters");
            ExchangeMailParameters exchangeMailParameters;
            // ParametersType chooses both the DTO subtype and the ADM interface cast. Each cast
            // assumes the ADM object implements the interface for its reported type; if it does
            // not, an InvalidCastException escapes to the caller.
            switch (admParameters.ParametersType)
            {
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX:
                    exchangeMailParameters = new ExchangeMailboxParameters();
                    ConvertFromMailboxAdmParameters((ExchangeMailboxParameters)exchangeMailParameters, (IAdmExchangeMailboxParameters)admParameters);
                    break;
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILCONTACT:
                    exchangeMailParameters = new ExchangeMailContactParameters();
                    ConvertFromMailContactAdmParameters((ExchangeMailContactParameters)exchangeMailParameters, (IAdmExchangeMailContactParameters)admParameters);
                    break;
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILGROUP:
                    exchangeMailParameters = new ExchangeMailGroupParameters();
                    ConvertFromMailGroupAdmParameters((ExchangeMailGroupParameters)exchangeMailParameters, (IAdmExchangeMailGroupParameters)admParameters);
                    break;
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_RESOURCEMAILBOX:
                    exchangeMailParameters = new ExchangeResourceMailboxParameters();
                    ConvertFromResourceMailboxAdmParameters((ExchangeResourceMailboxParameters)exchangeMailParameters, (IAdmExchangeResourceMailboxParameters)admParameters);
                    break;
                default:
                    // A parameters type outside the four handled values ends here, before any
                    // common field is copied, so no half-filled DTO is returned.
                    throw new WebApiException("Unexpected exchange mail parameters type");                    
            }
            // Common fields are filled after the type-specific ones, through the base DTO
            // reference. Alias, addresses, mail flow and warnings therefore land on whichever
            // subtype was created above.
            ConvertFromMailAdmParameters(exchangeMailParameters, admParameters);
            return exchangeMailParameters;
        }

        /// <summary>
        /// Converts from ADM object <see cref="IAdmExchangeMailboxUsageInfo"/> to web-friendly <see cref="ExchangeMailboxUsageInfo"/> class.
        /// </summary>
        /// <param name="admUsageInfo">ADM object that hold Exchange mailbox usage info.</param>
        /// <returns>Instance of <see cref="ExchangeMailboxUsageInfo"/> class with mailbox usage info.</returns>
        public ExchangeMailboxUsageInfo ConvertFromMailboxUsageInfoAdmParameters(IAdmExchangeMailboxUsageInfo admUsageInfo)
        {
            ExchangeMailboxUsageInfo usageInfo = new ExchangeMailboxUsageInfo();
            // The three size values pass through ToLargeInteger. The item count is copied
            // unchanged.
            usageInfo.ProhibitSendQuota = adsiConvert.ToLargeInteger(admUsageInfo.ProhibitSendQuota);
            usageInfo.IssueWarningQuota = adsiConvert.ToLargeInteger(admUsageInfo.IssueWarningQuota);
            usageInfo.Size = adsiConvert.ToLargeInteger(admUsageInfo.Size);
            usageInfo.TotalItemCount = admUsageInfo.TotalItemCount;

            // DateTime.MinValue marks a mailbox with no recorded logon. In that case LastLogonDate
            // keeps its default instead of showing the minimal date. The user name on the next
            // line is still copied in every case.
            if (admUsageInfo.LastLogonDate != DateTime.MinValue)
                usageInfo.LastLogonDate = admUsageInfo.LastLogonDate;
            usageInfo.LastLogonUserName = admUsageInfo.LastLogonUserName;

            return usageInfo;
        }

        /// <summary>
        /// Converts from ADM object <see cref="IAdmExchangeMailboxAutoReplyConfiguration"/> to web-friendly <see cref="ExchangeMailboxAutoReplyConfiguration"/> class.
        /// </summary>
        /// <param name="admAutoReplyConfiguration">ADM object that hold Exchange auto reply configuration.</param>
        /// <returns>Instance of <see cref="ExchangeMailboxAutoReplyConfiguration"/> class with auto reply configuration.</returns>
        public ExchangeMailboxAutoReplyConfiguration ConvertFromAutoReplyAdmParameters(
            IAdmExchangeMailboxAutoReplyConfiguration admAutoReplyConfiguration)
        {
            // Builds a fresh DTO on each call. The base auto-reply fields come from the interface
            // the parameter is typed as, so they are copied whatever the extended interface check
            // below finds.
            ExchangeMailboxAutoReplyConfiguration autoReplayConfiguration = new ExchangeMailboxAutoReplyConfiguration();

            autoReplayConfiguration.AutoReplyState = admAutoReplyConfiguration.AutoReplyState;
            autoReplayConfiguration.InternalMessage = admAutoReplyConfiguration.InternalMessage;
            
            // ConvertToDateTime turns null, DateTime.MinValue and any non-DateTime value into
            // null. An unset start or end time therefore reaches the client as a missing value
            // rather than as the minimal date.
            autoReplayConfiguration.StartTime = ConvertToDateTime(admAutoReplyConfiguration.StartTime);
            autoReplayConfiguration.EndTime = ConvertToDateTime(admAutoReplyConfiguration.EndTime);

            autoReplayConfiguration.ExternalAudience = admAutoReplyConfiguration.ExternalAudience;
            autoReplayConfiguration.ExternalMessage = admAutoReplyConfiguration.ExternalMessage;

            // Starts as null so that a failed cast below skips the extended block. The calendar
            // blocking and meeting cancellation fields then keep their DTO defaults.
            IAdmExchangeMailboxAutoReplyConfiguration2 admAutoReplyConfiguration2 = null;
            try
            {
                // The cast is explicit inside try, so any exception it raises is swallowed by the
                // empty catch that follows.
                admAutoReplyConfiguration2 = (IAdmExchangeMailboxAutoReplyConfiguration2)admAutoReplyConfiguration;
            }
            catch (Exception)
            {
                // try to cast to IAdmExchangeMailboxAutoReplyConfiguration2 - it is exist only on Exchange 2010 or later
                // if not, intentionally skip other mail-flow and delivery options parameters
            }

            // The property names differ slightly between the two sides: BlockCalendar maps to
            // BlockCalenderEnabled, and CancelMeetingMessage and its type map to the
            // CancelMeetingsMessage pair.
            if (admAutoReplyConfiguration2 != null)
            {
                autoReplayConfiguration.BlockCalenderEnabled = admAutoReplyConfiguration2.BlockCalendar;
                autoReplayConfiguration.BlockCalenderEventTitle = admAutoReplyConfiguration2.BlockCalendarEventTitle;

                autoReplayConfiguration.AutoDeclineNewRequests = admAutoReplyConfiguration2.AutoDeclineNewRequests;
                autoReplayConfiguration.CancelMeetings = admAutoReplyConfiguration2.CancelMeetings;
                autoReplayConfiguration.CancelMeetingsMessage = admAutoReplyConfiguration2.CancelMeetingMessage;
                autoReplayConfiguration.CancelMeetingsMessageType = admAutoReplyConfiguration2.CancelMeetingMessageType;
            }

            return autoReplayConfiguration;
        }

        /// <summary>
        /// Converts collection of ADM mail objects <see cref="IAdmObjectReference"/> to array of web-friendly <seealso cref="DirectoryObjectReference"/> class instances.
        /// </summary>
        /// <param name="collection">Collection that contains ADM mail parameters.</param>
        /// <returns>Array of web-friendly <see cref="DirectoryObjectReference"/> instances.</returns>
        public DirectoryObjectReference[] ConvertFromAdmObjectReferenceCollection(IAdmObjectReference[] collection)
        {
            // Well-known security principals are dropped, so the client sees only ordinary
            // directory objects. ModifyObjectReferenceCollection puts the dropped entries back
            // when the list is written. For example, three input references with one well-known
            // principal give a two-element array. A null collection throws when Length is read.
            var references = new List<DirectoryObjectReference>();
            for (int i = 0; i < collection.Length; i++)
            {
                var reference = collection[i];
                if (!IsWellKnownSecurityPrincipal(reference))
                    references.Add(adsiConvert.ToDirectoryObjectReference(reference));
            }
            // Returns a new array even when every entry was filtered out, so callers get an empty
            // array rather than null.
            return references.ToArray();
        }

        /// <summary>
        /// Converts collection of ADM mail objects <see cref="IAdmObjectReference"/> to array of web-friendly <seealso cref="DirectoryObjectReference"/> class instances.
        /// </summary>
        /// <param name="collection">Collection that contains ADM mail parameters.</param>
        /// <returns>Array of web-friendly <see cref="DirectoryObjectReference"/> instances.</returns>
        public DirectoryObjectReference[] ConvertFromAdmObjectReferenceCollection(IAdmObjectReferenceModificationCollection collection)
        {
            // Flattens the modification collection into a plain array, ignoring each item's
            // operation. The array overload then does the well-known filtering and the conversion.
            int count = collection.Count;
            // Zero items return an empty array right away, so no converter call is made for empty
            // lists.
            if (count == 0)
                return new DirectoryObjectReference[0];

            var references = new IAdmObjectReference[count];
            ADS_PROPERTY_OPERATION_ENUM admOperation;
            for (int i = 0; i < count; i++)
            {
                // GetItem also reports the item's pending operation. That output is not used here;
                // only the referenced objects are kept.
                references[i] = collection.GetItem(i, out admOperation);
            }
            
            return ConvertFromAdmObjectReferenceCollection(references);
        }

        /// <summary>
        /// Converts from ADM collection <see cref="IAdmExchangeCalendarPermissionModificationCollection"/> to web-friendly array of <see cref="ExchangeCalendarPermission"/> class.
        /// </summary>
        /// <param name="admCalendarPermissions">ADM collecion with calendar permissions</param>
        /// <returns>Web-friendly array of <see cref="ExchangeCalendarPermission"/>.</returns>
        public ExchangeCalendarPermission[] ConvertFromAdmCalendarPermissionsCollection(
            IAdmExchangeCalendarPermissionModificationCollection admCalendarPermissions)
        {
            // Unlike the object reference conversion, trustees here are not filtered for
            // well-known principals. Every calendar permission entry appears in the result with
            // its access right.
            var count = admCalendarPermissions.Count;
            if (count == 0)
                return new ExchangeCalendarPermission[0];

            // The list is created with the known count as its capacity and filled in collection
            // order.
            var list = new List<ExchangeCalendarPermission>(count);
            ADS_PROPERTY_OPERATION_ENUM admOperation;
            for (int i = 0; i < count; i++)
            {
                var admPermission = admCalendarPermissions.GetItem(i, out admOperation);
                // Each ADM permission becomes one DTO holding the converted trustee reference and
                // the access right value copied unchanged.
                ExchangeCalendarPermission permission = new ExchangeCalendarPermission(
                    adsiConvert.ToDirectoryObjectReference(admPermission.Trustee), admPermission.AccessRight);
                list.Add(permission);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Converts the ActiveSync device collection into DTOs, one per enumerated device.
        /// Descriptive fields go into the object initializer; status, policy and sync fields are
        /// set afterwards.
        /// </summary>
        public MailboxFeatures.ExchangeMailboxMobileDevice[] ConvertFromMobileDevicesAdmParameters(IAdmExchangeMobileDeviceCollection mobileDevices)
        {
            // The collection is iterated with foreach, so the result follows the enumerator's
            // order and its length equals the number of enumerated devices.
            var exchangeMobileDevices = new List<MailboxFeatures.ExchangeMailboxMobileDevice>();
            foreach (IAdmExchangeMobileDevice item in mobileDevices)
            {
                var exchangeMobileDevice = new MailboxFeatures.ExchangeMailboxMobileDevice
                {
                    DeviceId = item.DeviceId,
                    DeviceType = item.DeviceType,
                    DeviceFriendlyName = item.DeviceFriendlyName,
                    DeviceModel = item.DeviceModel,
                    DevicePhoneNumber = item.DevicePhoneNumber,
                    DeviceMobileOperator = item.DeviceMobileOperator,
                    DeviceImei = item.DeviceImei,
                    DeviceOS = item.DeviceOS,
                    DeviceOSLanguage = item.DeviceOSLanguage,
                    DeviceUserAgent = item.DeviceUserAgent
                };

                // The applied policy is optional. When it is absent, DevicePolicyApplied stays at
                // its default instead of sending a null reference into the property reads of
                // CreateActiveSyncMailboxPolicyFromAdmObject.
                if (item.DevicePolicyApplied != null)
                    exchangeMobileDevice.DevicePolicyApplied = CreateActiveSyncMailboxPolicyFromAdmObject(item.DevicePolicyApplied);

                exchangeMobileDevice.DevicePolicyApplicationStatus = item.DevicePolicyApplicationStatus;
                exchangeMobileDevice.LastPolicyUpdateTime = item.LastPolicyUpdateTime;
                exchangeMobileDevice.ClientType = item.ClientType;
                exchangeMobileDevice.ClientVersion = item.ClientVersion;
                exchangeMobileDevice.DeviceAccessState = item.DeviceAccessState;
                exchangeMobileDevice.DeviceAccessStateLastCommitted = item.DeviceAccessStateLastCommitted;
                exchangeMobileDevice.DeviceAccessStateReason = item.DeviceAccessStateReason;
                exchangeMobileDevice.WipeStatus = item.WipeStatus;
                exchangeMobileDevice.WipeStatusLastCommitted = item.WipeStatusLastCommitted;
                exchangeMobileDevice.IsWaitingForDeletion = item.IsWaitingForDeletion;
                exchangeMobileDevice.FirstSyncTime = item.FirstSyncTime;
                exchangeMobileDevice.LastSuccessSync = item.LastSuccessSync;
                exchangeMobileDevice.NumberOfFoldersSynced = item.NumberOfFoldersSynced;

                exchangeMobileDevices.Add(exchangeMobileDevice);
            }

            return exchangeMobileDevices.ToArray();
        }

        /// <summary>
        /// Builds the policy DTO entirely from the referenced directory object. Three boolean flags
        /// and the organization text are read from ADM custom attribute properties through
        /// GetPropertyValue. Name, DN and GUID come from dedicated adsiConvert lookups. Each value
        /// is a separate read on the same reference.
        /// </summary>
        private ActiveSyncMailboxPolicy CreateActiveSyncMailboxPolicyFromAdmObject(IAdmObjectReference objectReference)
        {
            return new ActiveSyncMailboxPolicy()
            {
                NonProvisionableDeviceAllowed = adsiConvert.GetPropertyValue<bool>(
                    objectReference, "adm-CustomAttributeBoolean3"),
                DevicePasswordRequired = adsiConvert.GetPropertyValue<bool>(
                    objectReference, "adm-CustomAttributeBoolean2"),
                DefaultPolicy = adsiConvert.GetPropertyValue<bool>(
                    objectReference, "adm-CustomAttributeBoolean1"),
                Name = adsiConvert.GetExchangeConfigurationObjectName(
                    objectReference, ExchangeConfigurationObjectType.ActiveSyncMailboxPolicy),
                DN = adsiConvert.GetObjectDN(objectReference),
                Guid = adsiConvert.GetObjectGuid(objectReference),
                Organization = adsiConvert.GetPropertyValue<string>(objectReference, "adm-CustomAttributeText1")
            };
        }

        /// <summary>
        /// Fills the fields shared by all four parameter types. ConvertFromAdmParameters calls it
        /// after the subtype-specific converter.
        /// </summary>
        private void ConvertFromMailAdmParameters(
            ExchangeMailParameters parameters, IAdmExchangeMailParameters admParameters)
        {
            parameters.ExchangeVersion = admParameters.ExchangeVersion;

            parameters.Alias = admParameters.Alias;
            parameters.SimpleDisplayName = admParameters.SimpleDisplayName;

            parameters.HiddenFromExchangeAddressList = admParameters.HiddenFromExchangeAddressList;

            parameters.MailTip = admParameters.MailTip;

            parameters.EmailAddressPolicyEnabled = admParameters.EmailAddressPolicyEnabled;

            IAdmExchangeCustomAttributes admCustomAttributes = admParameters.CustomAttributes;
            // Both index bounds are inclusive, and each slot is added keyed by its index. For
            // example, with MinIndex 1 and MaxIndex 15 the target receives 15 entries keyed 1
            // through 15.
            for (int i = admCustomAttributes.MinIndex; i <= admCustomAttributes.MaxIndex; i++)
            {
                parameters.CustomAttributes.Add(i, admCustomAttributes.GetCustomAttribute(i));
            }

            IAdmObjectReferenceModificationCollection admGrantSendOnBehalfTo = admParameters.GrantSendOnBehalfTo;
            // Send-on-behalf trustees go through the modification collection overload, which hides
            // well-known principals.
            parameters.GrantSendOnBehalfTo = ConvertFromAdmObjectReferenceCollection(admGrantSendOnBehalfTo);

            parameters.MailFlowSettings = ConvertFromAdmMailFlowSettings(admParameters.MailFlowSettings);

            // ConvertFromAdmProxyAddresses returns null rather than an empty array when there are
            // no addresses, so consumers of EmailAddresses must handle null.
            parameters.EmailAddresses = ConvertFromAdmProxyAddresses(admParameters.EmailAddresses);

            // Warnings reported by the ADM object are passed to the client unchanged.
            parameters.Warnings = admParameters.GetWarnings();
        }

        /// <summary>
        /// Fills the mailbox-only data: database, quotas, policy identifiers, features and optional
        /// linked mailbox information. It runs before the common fields are copied.
        /// </summary>
        private void ConvertFromMailboxAdmParameters(
            ExchangeMailboxParameters mailboxParameters, IAdmExchangeMailboxParameters admMailboxParameters)
        {
            mailboxParameters.StorageDatabase = admMailboxParameters.StorageDatabase;

            var storageQuotas =  admMailboxParameters.StorageQuotas;
            mailboxParameters.StorageQuotas = ConvertFromMailboxStorageQuotasAdmParameters(storageQuotas);
            
            ConvertFromMailboxPoliciesAdmParameters(mailboxParameters, admMailboxParameters);

            mailboxParameters.MailboxFeatures = ConvertFromAdmMailboxFeatures(admMailboxParameters);

            // Linked mailbox data is optional. The as cast yields null when the ADM object lacks
            // the linked info interface, and each linked field is copied only when non-null.
            // Otherwise LinkedMailbox and LinkedMailboxTrustedDomains keep their defaults.
            IAdmExchangeLinkedMailboxInfo admLinkedMailboxInfo = admMailboxParameters as IAdmExchangeLinkedMailboxInfo;
            if (admLinkedMailboxInfo != null)
            {
                if (admLinkedMailboxInfo.LinkedMailbox != null)
                    mailboxParameters.LinkedMailbox = adsiConvert.ToDirectoryObjectReference(admLinkedMailboxInfo.LinkedMailbox);
                if (admLinkedMailboxInfo.LinkedMailboxTrustedDomains != null)
                    mailboxParameters.LinkedMailboxTrustedDomains = admLinkedMailboxInfo.LinkedMailboxTrustedDomains;
            }
        }

        /// <summary>
        /// Copies resource mailbox settings, which are mostly booking policy values. Reference
        /// lists are converted with well-known filtering, and two numeric limits are mapped from
        /// zero to null.
        /// </summary>
        private void ConvertFromResourceMailboxAdmParameters(
            ExchangeResourceMailboxParameters resourceMailboxParameters, IAdmExchangeResourceMailboxParameters admResourceMailboxParameters)
        {
            // The address book policy becomes a configuration object identifier keyed by name. The
            // reference type tells the converter which kind of configuration object to expect.
            resourceMailboxParameters.AddressBookPolicy = adsiConvert.ToExchangeConfigurationObjectIdentifier(
                admResourceMailboxParameters.AddressBookPolicy, ExchangeConfigurationObjectReferenceType.AddressBookPolicy,
                ExchangeConfigurationObjectIdentifierType.Name);

            resourceMailboxParameters.StorageDatabase = admResourceMailboxParameters.StorageDatabase;
            resourceMailboxParameters.ResourceCapacity = admResourceMailboxParameters.ResourceCapacity;
            // Delegates and the in-policy and out-policy sender lists use the modification
            // collection overload. Well-known principals are omitted, and an empty list yields an
            // empty array.
            resourceMailboxParameters.ResourceDelegates = ConvertFromAdmObjectReferenceCollection(admResourceMailboxParameters.ResourceDelegates);

            resourceMailboxParameters.ForwardRequestsToDelegates = admResourceMailboxParameters.ForwardRequestsToDelegates;
            resourceMailboxParameters.InPolicyRequestsProcessingMode = admResourceMailboxParameters.InPolicyRequestsProcessingMode;
            resourceMailboxParameters.InPolicyBookFromMode = admResourceMailboxParameters.InPolicyBookFromMode;
            resourceMailboxParameters.InPolicyBookFrom = ConvertFromAdmObjectReferenceCollection(admResourceMailboxParameters.InPolicyBookFrom);
            resourceMailboxParameters.InPolicyRequestFromMode = admResourceMailboxParameters.InPolicyRequestFromMode;
            resourceMailboxParameters.InPolicyRequestFrom = ConvertFromAdmObjectReferenceCollection(admResourceMailboxParameters.InPolicyRequestFrom);
            resourceMailboxParameters.OutPolicyRequestFromMode = admResourceMailboxParameters.OutPolicyRequestFromMode;
            resourceMailboxParameters.OutPolicyRequestFrom = ConvertFromAdmObjectReferenceCollection(admResourceMailboxParameters.OutPolicyRequestFrom);
            
            resourceMailboxParameters.AllowRecurringMeetings = admResourceMailboxParameters.AllowRecurringMeetings;
            resourceMailboxParameters.AllowConflicts = admResourceMailboxParameters.AllowConflicts;
            resourceMailboxParameters.ScheduleOnlyDuringWorkHours = admResourceMailboxParameters.ScheduleOnlyDuringWorkHours;
            resourceMailboxParameters.EnforceSchedulingHorizon = admResourceMailboxParameters.EnforceSchedulingHorizon;
            // Zero maps to null, so a booking window of 0 days shows as unset. The write path uses
            // GetValueOrDefault and maps null back to 0. For example, 0 becomes null and returns
            // as 0, while 180 round-trips as 180.
            resourceMailboxParameters.BookingWindowInDays = 
                admResourceMailboxParameters.BookingWindowInDays == 0 ? null : 
                (int?)admResourceMailboxParameters.BookingWindowInDays;
            
            // Same zero-to-null rule as the booking window: a maximum duration of 0 minutes
            // appears as null and is written back as 0.
            resourceMailboxParameters.MaximumDurationInMinutes = 
                admResourceMailboxParameters.MaximumDurationInMinutes == 0 ? null :
                (int?)admResourceMailboxParameters.MaximumDurationInMinutes;

            resourceMailboxParameters.MeetingOrganizerReply = admResourceMailboxParameters.MeetingOrganizerReply;
            resourceMailboxParameters.SendOrganizerInfoOnRequestDeclined = admResourceMailboxParameters.SendOrganizerInfoOnRequestDeclined;

            resourceMailboxParameters.DeleteAttachments = admResourceMailboxParameters.DeleteAttachments;
            resourceMailboxParameters.DeleteComments = admResourceMailboxParameters.DeleteComments;
            resourceMailboxParameters.DeleteSubject = admResourceMailboxParameters.DeleteSubject;
            resourceMailboxParameters.DeleteNonCalendarItems = admResourceMailboxParameters.DeleteNonCalendarItems;
            resourceMailboxParameters.AddOrganizerToSubject = admResourceMailboxParameters.AddOrganizerToSubject;
            resourceMailboxParameters.RemovePrivateProperty = admResourceMailboxParameters.RemovePrivateProperty;

            resourceMailboxParameters.TentativePendingApproval = admResourceMailboxParameters.TentativePendingApproval;
        }

        /// <summary>
        /// Group-specific settings: three report flags are copied directly, and the expansion
        /// server becomes a name-based identifier of a server in the organization.
        /// </summary>
        private void ConvertFromMailGroupAdmParameters(
            ExchangeMailGroupParameters mailGroupParameters, IAdmExchangeMailGroupParameters admMailGroupParameters)
        {
            mailGroupParameters.SendOofMessageToOriginator = admMailGroupParameters.SendOofMessageToOriginator;
            mailGroupParameters.ReportToManager = admMailGroupParameters.ReportToManager;
            mailGroupParameters.ReportToOriginator = admMailGroupParameters.ReportToOriginator;

            mailGroupParameters.ExpansionServer = adsiConvert.ToExchangeConfigurationObjectIdentifier(
                admMailGroupParameters.ExpansionServer, ExchangeConfigurationObjectReferenceType.ServerInOrganization,
                ExchangeConfigurationObjectIdentifierType.Name);
        }

        /// <summary>
        /// Contact-specific settings: the rich text flag and the optional external email address.
        /// </summary>
        private void ConvertFromMailContactAdmParameters(
            ExchangeMailContactParameters mailContactParameters, IAdmExchangeMailContactParameters admMailContactParameters)
        {            
            mailContactParameters.UseMapiRichTextFormat = admMailContactParameters.UseMapiRichTextFormat;

            // The external address is converted only when present. A null ADM address leaves
            // ExternalEmailAddress at its default and never reaches ConvertFromAdmProxyAddress,
            // which reads properties of its argument without a null check.
            if (admMailContactParameters.ExternalEmailAddress != null)
                mailContactParameters.ExternalEmailAddress =
                    ConvertFromAdmProxyAddress(admMailContactParameters.ExternalEmailAddress);
        }

        #region ConvertFromAdmParameters

        /// <summary>
        /// Applies a partial auto-reply update. Each property is written only when the DTO's
        /// matching ModificationEnabled flag is set, so all other ADM values stay as they were.
        /// </summary>
        private void ModifyAdmAutoReplyConfiguration(IAdmExchangeMailboxAutoReplyConfiguration admAutoReplyConfiguration,
            ExchangeMailboxAutoReplyConfiguration autoReplyConfigurationModification)
        {
            // A null modification object means nothing to change. The caller still assigns the
            // untouched configuration back to the mailbox parameters.
            if (autoReplyConfigurationModification == null)
                return;

            if (autoReplyConfigurationModification.AutoReplyStateModificationEnabled)
                admAutoReplyConfiguration.AutoReplyState = autoReplyConfigurationModification.AutoReplyState;

            if (autoReplyConfigurationModification.InternalMessageModificationEnabled)
                admAutoReplyConfiguration.InternalMessage = autoReplyConfigurationModification.InternalMessage;

            if (autoReplyConfigurationModification.StartTimeModificationEnabled)
                admAutoReplyConfiguration.StartTime = autoReplyConfigurationModification.StartTime;

            if (autoReplyConfigurationModification.EndTimeModificationEnabled)
                admAutoReplyConfiguration.EndTime = autoReplyConfigurationModification.EndTime;

            if (autoReplyConfigurationModification.ExternalAudienceModificationEnabled)
                admAutoReplyConfiguration.ExternalAudience = autoReplyConfigurationModification.ExternalAudience;

            if (autoReplyConfigurationModification.ExternalMessageModificationEnabled)
                admAutoReplyConfiguration.ExternalMessage = autoReplyConfigurationModification.ExternalMessage;

            // The extended fields are written only if this cast succeeds. If it fails, requested
            // calendar blocking and meeting cancellation changes are dropped without an error,
            // while the base changes above still apply.
            IAdmExchangeMailboxAutoReplyConfiguration2 admAutoReplyConfiguration2 = null;
            try
            {
                admAutoReplyConfiguration2 = (IAdmExchangeMailboxAutoReplyConfiguration2)admAutoReplyConfiguration;
            }
            catch (Exception)
            {
                // try to cast to IAdmExchangeMailboxAutoReplyConfiguration2 - it is exist only on Exchange 2010 or later
                // if not, intentionally skip other mail-flow and delivery options parameters
            }
            
            if (admAutoReplyConfiguration2 != null)
            {
                // Each extended field has its own flag. A client can, for example, change only
                // CancelMeetings without resetting the message or its type.
                if (autoReplyConfigurationModification.BlockCalenderModificationEnabled)
                    admAutoReplyConfiguration2.BlockCalendar = autoReplyConfigurationModification.BlockCalenderEnabled;

                if (autoReplyConfigurationModification.BlockCalenderEventTitleModificationEnabled)
                    admAutoReplyConfiguration2.BlockCalendarEventTitle = autoReplyConfigurationModification.BlockCalenderEventTitle;

                if (autoReplyConfigurationModification.AutoDeclineNewRequestsModificationEnabled)
                    admAutoReplyConfiguration2.AutoDeclineNewRequests =
                        autoReplyConfigurationModification.AutoDeclineNewRequests;
                if (autoReplyConfigurationModification.CancelMeetingsModificationEnabled)
                    admAutoReplyConfiguration2.CancelMeetings = autoReplyConfigurationModification.CancelMeetings;
                if (autoReplyConfigurationModification.CancelMeetingsMessageTypeModificationEnabled)
                    admAutoReplyConfiguration2.CancelMeetingMessageType =
                        autoReplyConfigurationModification.CancelMeetingsMessageType;
                if (autoReplyConfigurationModification.CancelMeetingsMessageModificationEnabled)
                    admAutoReplyConfiguration2.CancelMeetingMessage =
                        autoReplyConfigurationModification.CancelMeetingsMessage;
            }
        }

        /// <summary>
        /// Builds a calendar settings DTO from five flags. There is no null check, so
        /// admCalendarSettings must be non-null.
        /// </summary>
        private ExchangeMailboxCalendarSettings ConvertFromCalendarAdmParameters(IAdmExchangeMailboxCalendarSettings admCalendarSettings)
        {
            return new ExchangeMailboxCalendarSettings()
            {
                AutomateProcessing = admCalendarSettings.AutomateProcessing,
                AddNewRequestsTentatively = admCalendarSettings.AddNewRequestsTentatively,
                ProcessExternalMeetingMessages = admCalendarSettings.ProcessExternalMeetingMessages,
                RemoveForwardedMeetingNotifications = admCalendarSettings.RemoveForwardedMeetingNotifications,
                RemoveOldMeetingMessages = admCalendarSettings.RemoveOldMeetingMessages,
            };
        }

        /// <summary>
        /// The three quota sizes pass through ToLargeInteger. The defaults flags and the retention
        /// values are copied unchanged.
        /// </summary>
        private ExchangeMailboxStorageQuotas ConvertFromMailboxStorageQuotasAdmParameters(IAdmExchangeStorageQuotas admStorageQuotas)
        {
            return new ExchangeMailboxStorageQuotas()
            {
                UseDatabaseQuotaDefaults = admStorageQuotas.UseDatabaseQuotaDefaults,
                IssueWarningQuota = adsiConvert.ToLargeInteger(admStorageQuotas.IssueWarningQuota),
                ProhibitSendQuota = adsiConvert.ToLargeInteger(admStorageQuotas.ProhibitSendQuota),
                ProhibitSendReceiveQuota = adsiConvert.ToLargeInteger(admStorageQuotas.ProhibitSendReceiveQuota),
                UseDatabaseRetentionDefaults = admStorageQuotas.UseDatabaseRetentionDefaults,
                RetainDeletedItemsFor = admStorageQuotas.RetainDeletedItemsFor,
                RetainDeletedItemsUntilBackup = admStorageQuotas.RetainDeletedItemsUntilBackup
            };
        }

        /// <summary>
        /// Converts five mailbox policies in the same way, each to a name-based identifier for its
        /// own configuration object type. ConvertToMailboxPoliciesAdmParameters is the write
        /// counterpart.
        /// </summary>
        private void ConvertFromMailboxPoliciesAdmParameters(
            ExchangeMailboxParameters mailboxParameters, IAdmExchangeMailboxParameters admMailboxParameters)
        {
            mailboxParameters.ManagedFolderMailboxPolicy = adsiConvert.ToExchangeConfigurationObjectIdentifier(
                admMailboxParameters.ManagedFolderMailboxPolicy, ExchangeConfigurationObjectReferenceType.ManagedFolderMailboxPolicy,
                ExchangeConfigurationObjectIdentifierType.Name);

            mailboxParameters.SharingPolicy = adsiConvert.ToExchangeConfigurationObjectIdentifier(
                admMailboxParameters.SharingPolicy, ExchangeConfigurationObjectReferenceType.SharingPolicy,
                ExchangeConfigurationObjectIdentifierType.Name);

            mailboxParameters.RoleAssignmentPolicy = adsiConvert.ToExchangeConfigurationObjectIdentifier(
                admMailboxParameters.RoleAssignmentPolicy, ExchangeConfigurationObjectReferenceType.RoleAssignmentPolicy,
                ExchangeConfigurationObjectIdentifierType.Name);

            mailboxParameters.RetentionPolicy = adsiConvert.ToExchangeConfigurationObjectIdentifier(
                admMailboxParameters.RetentionPolicy, ExchangeConfigurationObjectReferenceType.RetentionPolicy,
                ExchangeConfigurationObjectIdentifierType.Name);

            mailboxParameters.AddressBookPolicy = adsiConvert.ToExchangeConfigurationObjectIdentifier(
                admMailboxParameters.AddressBookPolicy, ExchangeConfigurationObjectReferenceType.AddressBookPolicy,
                ExchangeConfigurationObjectIdentifierType.Name);
        }

        /// <summary>
        /// Walks the features by index and builds one wrapper per ADM feature, in collection order.
        /// CreateMailboxFeatureWrapper throws for a feature type it does not know, so one
        /// unexpected type aborts the whole conversion.
        /// </summary>
        private List<ExchangeMailboxFeature> ConvertFromAdmMailboxFeatures(IAdmExchangeMailboxParameters admMailboxParameters)
        {
            var admMailboxFeatures = admMailboxParameters.MailboxFeatures;
            List<ExchangeMailboxFeature> mailboxFeatures = new List<ExchangeMailboxFeature>();
            int count = admMailboxFeatures.Count;
            for (int i = 0; i < count; i++)
            {
                var admMailboxFeature = admMailboxFeatures.GetItemByIndex(i);
                ExchangeMailboxFeature featureWrapper = CreateMailboxFeatureWrapper(admMailboxFeature.FeatureType);
                // Enabled and any parameter-loading error message are copied for every feature.
                // Types without a case below, such as MAPI or OMA, carry only these two values.
                featureWrapper.Enabled = admMailboxFeature.Enabled;
                featureWrapper.LoadParametersErrorMessage = admMailboxFeature.LoadParametersErrorMessage;

                switch (admMailboxFeature.FeatureType)
                {
                    // Each case casts the ADM feature to its specific interface and the wrapper to
                    // its matching class. This relies on the wrapper created above having been
                    // chosen from the same FeatureType.
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_OWA:
                        {
                            var admOwaFeature = (IAdmExchangeMailboxOwaFeature)admMailboxFeature;
                            ((ExchangeMailboxOwaFeature)featureWrapper).Policy = adsiConvert.ToExchangeConfigurationObjectIdentifier(
                                admOwaFeature.Policy, ExchangeConfigurationObjectReferenceType.OwaMailboxPolicy,
                                ExchangeConfigurationObjectIdentifierType.Name);
                            break;
                        }
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_EAS:
                        {
                            var admEasFeature = (IAdmExchangeMailboxActiveSyncFeature)admMailboxFeature;
                            ((ExchangeMailboxActiveSyncFeature)featureWrapper).Policy = adsiConvert.ToExchangeConfigurationObjectIdentifier(
                                admEasFeature.Policy, ExchangeConfigurationObjectReferenceType.ActiveSyncMailboxPolicy,
                                ExchangeConfigurationObjectIdentifierType.Name);
                            break;
                        }
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_OUTLOOK:
                        {
                            // The Outlook app feature has no policy of its own here. The policy
                            // shown is the one on the ActiveSync feature, fetched by type, so this
                            // case assumes the collection also holds an ActiveSync feature.
                            var outlookFeature = (IAdmExchangeMailboxActiveSyncFeature)admMailboxFeatures.GetItemByType(
                                ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_EAS);
                            ((ExchangeMailboxOutlookAppFeature)featureWrapper).Policy = adsiConvert.ToExchangeConfigurationObjectIdentifier(
                                outlookFeature.Policy, ExchangeConfigurationObjectReferenceType.ActiveSyncMailboxPolicy,
                                ExchangeConfigurationObjectIdentifierType.Name);
                            break;
                        }
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_UM:
                        {
                            var admUMFeature = (IAdmExchangeMailboxUnifiedMessagingFeature)admMailboxFeature;
                            var exchangeMailboxUMFeature = (ExchangeMailboxUMFeature)featureWrapper;
                            
                            exchangeMailboxUMFeature.LockedOut = admUMFeature.LockedOut;
                            exchangeMailboxUMFeature.DialPlan = admUMFeature.DialPlan;
                            exchangeMailboxUMFeature.SipResourceIdentifier = admUMFeature.SipResourceIdentifier;
                            exchangeMailboxUMFeature.E164Address = admUMFeature.E164Address;
                            exchangeMailboxUMFeature.ExtensionNumber = admUMFeature.ExtensionNumber;
                            exchangeMailboxUMFeature.PinResetEnabled = admUMFeature.PinResetEnabled;

                            // A new PIN reset DTO is attached and filled from the ADM reset
                            // parameters, so the client sees the current automatic generation, PIN
                            // and expiry settings.
                            var umPinResetParameters = new ExchangeUMResetPinParams();
                            exchangeMailboxUMFeature.PinResetParameters = umPinResetParameters;
                            var admUMPinReset = admUMFeature.PinResetParameters;
                            umPinResetParameters.GeneratePinAutomatically = admUMPinReset.GeneratePinAutomatically;
                            umPinResetParameters.Pin = admUMPinReset.Pin;
                            umPinResetParameters.PinExpired = admUMPinReset.PinExpired;

                            // The UM policy identifier is keyed by Guid, unlike the other policy
                            // conversions here, which use Name.
                            exchangeMailboxUMFeature.Policy = adsiConvert.ToExchangeConfigurationObjectIdentifier(
                            admUMFeature.Policy, ExchangeConfigurationObjectReferenceType.UMMailboxPolicy,
                            ExchangeConfigurationObjectIdentifierType.Guid);
                            exchangeMailboxUMFeature.OperatorNumber = admUMFeature.OperatorNumber;
                            // Extensions go through ConvertFromAdmUMProxyAddresses, which requires
                            // every item to be a UM proxy address.
                            exchangeMailboxUMFeature.Extensions = ConvertFromAdmUMProxyAddresses(admUMFeature.Extensions);

                            exchangeMailboxUMFeature.AutomaticSpeechRecognitionEnabled = admUMFeature.AutomaticSpeechRecognitionEnabled;
                            exchangeMailboxUMFeature.AllowUMCallsFromNonUsersFlag = admUMFeature.AllowUMCallsFromNonUsersFlag;
                            exchangeMailboxUMFeature.FaxEnabled = admUMFeature.FaxEnabled;
                            exchangeMailboxUMFeature.AnonymousCallersCanLeaveMessages = admUMFeature.AnonymousCallersCanLeaveMessages;
                            exchangeMailboxUMFeature.CallAnsweringRulesEnabled = admUMFeature.CallAnsweringRulesEnabled;
                            
                            break;
                        }
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_POP3:
                        {
                            // POP3 and IMAP4 share the ADM protocol interface but map to different
                            // wrapper classes. Both copy the same two fields.
                            var admPopFeature = (IAdmExchangeMailboxProtocolFeature)admMailboxFeature;
                            var exchangeProtocolFeature = (ExchangeMailboxPop3Feature)featureWrapper;
                            exchangeProtocolFeature.UseProtocolDefault = admPopFeature.UseProtocolDefault;
                            exchangeProtocolFeature.MessagesRetrievalMimeFormat = admPopFeature.MessagesRetrievalMimeFormat;
                            break;
                        }
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_IMAP4:
                        {
                            var admImapFeature = (IAdmExchangeMailboxProtocolFeature)admMailboxFeature;
                            var exchangeImapFeature = (ExchangeMailboxImapFeature)featureWrapper;
                            exchangeImapFeature.UseProtocolDefault = admImapFeature.UseProtocolDefault;
                            exchangeImapFeature.MessagesRetrievalMimeFormat = admImapFeature.MessagesRetrievalMimeFormat;
                            break;
                        }
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_ARCHIVE:
                        {
                            // Archive quotas and size pass through ToLargeInteger. Name, state and
                            // database name are copied directly.
                            var admArchiveFeature = (IAdmExchangeMailboxArchiveFeature)admMailboxFeature;
                            var exchangeArchieveFeature = (ExchangeMailboxArchiveFeature)featureWrapper;
                            exchangeArchieveFeature.ArchiveName = admArchiveFeature.ArchiveName;
                            exchangeArchieveFeature.ArchiveWarningQuota = adsiConvert.ToLargeInteger(
                                admArchiveFeature.ArchiveWarningQuota);
                            exchangeArchieveFeature.ArchiveQuota = adsiConvert.ToLargeInteger(
                                admArchiveFeature.ArchiveQuota);
                            exchangeArchieveFeature.State = admArchiveFeature.State;
                            exchangeArchieveFeature.DatabaseName = admArchiveFeature.DatabaseName;
                            exchangeArchieveFeature.Size = adsiConvert.ToLargeInteger(admArchiveFeature.Size);
                            break;
                        }
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_RETENTION_HOLD:
                        {
                            var admRetentionHoldFeature = (IAdmExchangeMailboxRetentionHoldFeature)admMailboxFeature;
                            var exchangeRetentionHoldFeature = (ExchangeMailboxRetentionHoldFeature)featureWrapper;
                            // Hold dates go through ConvertToDateTime, so a DateTime.MinValue or
                            // non-date value becomes null.
                            exchangeRetentionHoldFeature.StartDate = ConvertToDateTime(admRetentionHoldFeature.StartDate);
                            exchangeRetentionHoldFeature.EndDate = ConvertToDateTime(admRetentionHoldFeature.EndDate);
                            break;
                        }
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_LITIGATION_HOLD:
                        {
                            // Litigation hold is read through the extended interface. Its start
                            // date is copied as is, unlike the retention hold dates. DurationDays
                            // is filled only when the Exchange version is at least
                            // ADM_EXCHANGE_VERSION10; otherwise the DTO default remains.
                            var admLitigationHoldFeature = (IAdmExchangeMailboxLitigationHoldFeature2)admMailboxFeature;
                            var exchangeLitigationHoldFeature = (ExchangeMailboxLitigationHoldFeature)featureWrapper;
                            exchangeLitigationHoldFeature.StartDate = admLitigationHoldFeature.StartDate;
                            exchangeLitigationHoldFeature.Owner = admLitigationHoldFeature.Owner;
                            exchangeLitigationHoldFeature.Comment = admLitigationHoldFeature.Comment;
                            exchangeLitigationHoldFeature.Url = admLitigationHoldFeature.Url;
                            if (admMailboxParameters.ExchangeVersion >= ADM_EXCHANGE_VERSION_TYPE.ADM_EXCHANGE_VERSION10)
                            {
                                exchangeLitigationHoldFeature.DurationDays = admLitigationHoldFeature.DurationDays;
                            }
                            break;
                        }
                }
                mailboxFeatures.Add(featureWrapper);
            }

            return mailboxFeatures;
        }


        /// <summary>
        /// Builds the four parts of the mail flow DTO in sequence: delivery options, delivery
        /// restrictions, size restrictions and moderation. Each ADM part is dereferenced without a
        /// null check.
        /// </summary>
        private ExchangeMailFlowParameters ConvertFromAdmMailFlowSettings(IAdmExchangeMailFlowSettings admMailFlowSettings)
        {
            ExchangeMailFlowParameters mailFlowParameters = new ExchangeMailFlowParameters();

            var admDeliveryOptions = admMailFlowSettings.DeliveryOptions;
            var deliveryOptions = new ExchangeDeliveryOptions();
            var forwardingAddress = admDeliveryOptions.ForwardingAddress;
            // The forwarding address is optional. Null leaves the DTO property at its default
            // instead of passing null to the converter.
            if (forwardingAddress != null)
            {
                deliveryOptions.ForwardingAddress = adsiConvert.ToDirectoryObjectReference(forwardingAddress);
            }            
            deliveryOptions.DeliverToMailboxAndForward = admDeliveryOptions.DeliverToMailboxAndForward;
            deliveryOptions.RecipientLimits = admDeliveryOptions.RecipientLimits;
            mailFlowParameters.DeliveryOptions = deliveryOptions;

            var admMessageDeliveryRestrictions = admMailFlowSettings.MessageDeliveryRestrictions;
            var messageDeliveryRestrictions = new ExchangeMessageDeliveryRestrictions();
            // Sender and moderator lists use the modification collection overload. Well-known
            // principals are hidden here, and ModifyObjectReferenceCollection restores them on
            // write.
            messageDeliveryRestrictions.AcceptMessagesOnlyFrom =
                ConvertFromAdmObjectReferenceCollection(admMessageDeliveryRestrictions.AcceptMessagesOnlyFrom);
            messageDeliveryRestrictions.RejectMessagesFrom = 
                ConvertFromAdmObjectReferenceCollection(admMessageDeliveryRestrictions.RejectMessagesFrom);
            messageDeliveryRestrictions.RequireSenderAuthentication = 
                admMessageDeliveryRestrictions.RequireSenderAuthentication;
            mailFlowParameters.MessageDeliveryRestrictions = messageDeliveryRestrictions;

            var admMessageSizeRestrictions = admMailFlowSettings.MessageSizeRestrictions;
            var messageSizeRestrictions = new ExchangeMessageSizeRestrictions();
            // Size limits pass through ToLargeInteger, like the quota values.
            messageSizeRestrictions.MaxReceiveSize = adsiConvert.ToLargeInteger(admMessageSizeRestrictions.MaxReceiveSize);
            messageSizeRestrictions.MaxSendSize = adsiConvert.ToLargeInteger(admMessageSizeRestrictions.MaxSendSize);
            mailFlowParameters.MessageSizeRestrictions = messageSizeRestrictions;

            var admMessageModeration = admMailFlowSettings.MessageModeration;
            var messageModeration = new ExchangeMessageModeration();
            messageModeration.ModerationEnabled = admMessageModeration.ModerationEnabled;
            messageModeration.ModeratedBy = 
                ConvertFromAdmObjectReferenceCollection(admMessageModeration.ModeratedBy);
            messageModeration.BypassModerationFrom = 
                ConvertFromAdmObjectReferenceCollection(admMessageModeration.BypassModerationFrom);
            messageModeration.SendModerationNotificationType = admMessageModeration.SendModerationNotificationType;
            mailFlowParameters.MessageModeration = messageModeration;

            return mailFlowParameters;
        }

        /// <summary>
        /// Converts the email address collection in order. The empty case returns null.
        /// </summary>
        private ExchangeProxyAddress[] ConvertFromAdmProxyAddresses(IAdmExchangeProxyAddressModificationCollection admProxyAddresses)
        {
            var count = admProxyAddresses.Count;
            // Returning null for zero items differs from the object reference conversion and from
            // the UM overload below, which both return empty arrays.
            if (count == 0)
                return null;

            ExchangeProxyAddress[] proxyAddresses = new ExchangeProxyAddress[count];
            for (int i = 0; i < count; i++)
            {
                ADS_PROPERTY_OPERATION_ENUM admOperation;
                // Items are read by position with GetAddress. The pending operation is ignored,
                // and each address is converted on its own, so order is preserved.
                var admAddress = admProxyAddresses.GetAddress(i, out admOperation);
                proxyAddresses[i] = ConvertFromAdmProxyAddress(admAddress);
            }

            return proxyAddresses;
        }

        /// <summary>
        /// Converts UM extensions into a typed array. There is no empty check; a count of zero
        /// simply yields an empty array.
        /// </summary>
        private ExchangeUMProxyAddress[] ConvertFromAdmUMProxyAddresses(IAdmExchangeUMProxyAddressModificationCollection admUMProxyAddressCollection)
        {
            var count = admUMProxyAddressCollection.Count;
            ExchangeUMProxyAddress[] exchangeUMProxyAddresses = new ExchangeUMProxyAddress[count];

            for (int i = 0; i < count; i++)
            {
                ADS_PROPERTY_OPERATION_ENUM admOperation;
                var admAddress = admUMProxyAddressCollection.GetAddress(i, out admOperation);
                // The converted item is cast to ExchangeUMProxyAddress. This holds only when
                // ConvertFromAdmProxyAddress sees the UM address type; any other type throws
                // InvalidCastException.
                exchangeUMProxyAddresses[i] = (ExchangeUMProxyAddress)ConvertFromAdmProxyAddress(admAddress);
            }

            return exchangeUMProxyAddresses;
        }

        private ExchangeProxyAddress ConvertFromAdmProxyAddress(IAdmExchangeProxyAddress admExchangeProxyAddress)
        {
            ExchangeProxyAddress exchangeProxyAddress;
            string errorString;
            // The address type selects the DTO subclass. SMTP keeps only Address. UM keeps
            // Extension and PhoneContext, after casting the ADM object to the UM interface. Every
            // other type becomes a custom address with Address and Prefix.
            switch (admExchangeProxyAddress.AddressType)
            {
                case ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_SMTP:
                    exchangeProxyAddress = new ExchangeSmptProxyAddress()
                    {
                        Address = admExchangeProxyAddress.Address
                    };
                    break;
                case ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_UM:
                    exchangeProxyAddress = new ExchangeUMProxyAddress();
                    var umAdmExchangeProxyAddress = (IAdmExchangeUMProxyAddress)admExchangeProxyAddress;
                    var umExchangeProxyAddress = (ExchangeUMProxyAddress)exchangeProxyAddress;

                    umExchangeProxyAddress.Extension = umAdmExchangeProxyAddress.Extension;
                    umExchangeProxyAddress.PhoneContext = umAdmExchangeProxyAddress.PhoneContext;
                    break;
                default:
                    exchangeProxyAddress = new ExchangeCustomProxyAddress()
                    {
                        Address = admExchangeProxyAddress.Address,
                        Prefix = admExchangeProxyAddress.Prefix
                    };
                    break;
            }

            exchangeProxyAddress.IsPrimary = admExchangeProxyAddress.IsPrimary;
            // The error text from IsValid is discarded; only the boolean result reaches the
            // client. IsPrimary is copied for all address kinds.
            exchangeProxyAddress.IsValid = admExchangeProxyAddress.IsValid(out errorString);

            return exchangeProxyAddress;
        }

        #endregion

        #region ConvertToAdmParameters

        /// <summary>
        /// Normalizes a loosely typed date. Null returns null. A boxed DateTime is unboxed and
        /// returned unless it equals DateTime.MinValue, which also becomes null. Anything else
        /// fails the unbox with InvalidCastException and yields null. For example, a boxed
        /// DateTime.MinValue and a boxed string both produce null.
        /// </summary>
        private static DateTime? ConvertToDateTime(object source)
        {
            if (source == null)
                return null;

            try
            {
                DateTime date = (DateTime)source;
                return date == DateTime.MinValue ? null : (DateTime?)date;
            }
            catch (InvalidCastException)
            {
                return null;
            }
        }

        /// <summary>
        /// Write counterpart of ConvertFromMailAdmParameters for the shared fields. Simple
        /// properties are copied only when their ModificationEnabled flag is set. Collections are
        /// read from the ADM object, edited in place and then assigned back to the same property.
        /// </summary>
        private void ModifyCommonAdmExchangeMailParameters(
            IAdmExchangeMailParameters admParameters, ExchangeMailParameters modifications)
        {
            if (modifications.AliasModificationEnabled)
                admParameters.Alias = modifications.Alias;

            if (modifications.SimpleDisplayNameModificationEnabled)   
                admParameters.SimpleDisplayName = modifications.SimpleDisplayName;

            if (modifications.HiddenFromExchangeAddressListModificationEnabled)
                admParameters.HiddenFromExchangeAddressList = modifications.HiddenFromExchangeAddressList;

            if (modifications.MailTipModificationEnabled)
                admParameters.MailTip = modifications.MailTip;

            if (modifications.EmailAddressPolicyEnabledModificationEnabled)
                admParameters.EmailAddressPolicyEnabled = modifications.EmailAddressPolicyEnabled;

            var customAttributesModifications = modifications.CustomAttributes;
            // Custom attribute writing is switched on only when the DTO carries at least one
            // entry. With an empty dictionary the flag becomes false and the loop does nothing.
            // Each entry's key is the index passed to SetCustomAttribute.
            admParameters.CustomAttributes.IsModificationEnabled = (customAttributesModifications.Count > 0);
            foreach (var item in customAttributesModifications)
            {
                admParameters.CustomAttributes.SetCustomAttribute(item.Key, item.Value);
            }

            // Send As and send-on-behalf lists are replaced through
            // ModifyObjectReferenceCollection. It keeps existing well-known principals and appends
            // the client's references after them.
            if (modifications.SendAsModificationEnabled)
            {
                var admSendAs = admParameters.SendAs;
                ModifyObjectReferenceCollection(admSendAs, modifications.SendAs);
                // The edited collection is assigned back to the property. Every collection edit
                // here follows this read, edit and assign pattern, so keep the assignment when
                // adding new ones.
                admParameters.SendAs = admSendAs;
            }

            if (modifications.GrantSendOnBehalfToModificationEnabled)
            {
                var admGrantSendOnBehalfTo = admParameters.GrantSendOnBehalfTo;
                ModifyObjectReferenceCollection(admGrantSendOnBehalfTo, modifications.GrantSendOnBehalfTo);
                admParameters.GrantSendOnBehalfTo = admGrantSendOnBehalfTo;
            }

            // Mail flow changes apply only when the DTO includes a MailFlowSettings object.
            // ModifyAdmMailFlowSettings also returns early on null.
            ExchangeMailFlowParameters mailFlowParameters = modifications.MailFlowSettings;
            if (mailFlowParameters != null)
            {
                ModifyAdmMailFlowSettings(admParameters.MailFlowSettings, mailFlowParameters);
            }

            // When the flag is set, the address list is rebuilt from the DTO. See
            // ModifyAdmProxyAddresses for how the collection is reset.
            if (modifications.EmailAddressesModificationEnabled)
                ModifyAdmProxyAddresses(admParameters, modifications.EmailAddresses);
        }

        /// <summary>
        /// Write counterpart of the resource mailbox read path. Each field is guarded by its own
        /// ModificationEnabled flag, and configuration identifiers are turned back into ADM object
        /// references through ToAdmObjectReference.
        /// </summary>
        private void ModifyAdmExchangeResourceMailboxParameters(
            IAdmExchangeResourceMailboxParameters admResourceMailboxParameters, ExchangeResourceMailboxParameters modifications)
        {
            if (modifications.AddressBookPolicyModificationEnabled)
                admResourceMailboxParameters.AddressBookPolicy = (IAdmObjectReference)adsiConvert.ToAdmObjectReference(modifications.AddressBookPolicy);

            if (modifications.ResourceCapacityModificationEnabled)
                admResourceMailboxParameters.ResourceCapacity = modifications.ResourceCapacity;

            // Reference lists use the read, edit and assign pattern, with well-known principals
            // kept by ModifyObjectReferenceCollection.
            if (modifications.ResourceDelegatesModificationEnabled)
            {
                var admResourceDelegates = admResourceMailboxParameters.ResourceDelegates;
                ModifyObjectReferenceCollection(admResourceDelegates, modifications.ResourceDelegates);
                admResourceMailboxParameters.ResourceDelegates = admResourceDelegates;
            }

            if (modifications.ForwardRequestsToDelegatesModificationEnabled)
                admResourceMailboxParameters.ForwardRequestsToDelegates = modifications.ForwardRequestsToDelegates;
            if (modifications.InPolicyRequestsProcessingModificationEnabled)
                admResourceMailboxParameters.InPolicyRequestsProcessingMode = modifications.InPolicyRequestsProcessingMode;
            if (modifications.InPolicyBookFromModeModificationEnabled)
                admResourceMailboxParameters.InPolicyBookFromMode = modifications.InPolicyBookFromMode;

            if (modifications.InPolicyBookFromModificationEnabled)
            {
                var admInPolicyBookFrom = admResourceMailboxParameters.InPolicyBookFrom;
                ModifyObjectReferenceCollection(admInPolicyBookFrom, modifications.InPolicyBookFrom);
                admResourceMailboxParameters.InPolicyBookFrom = admInPolicyBookFrom;
            }

            if (modifications.InPolicyRequestFromModeModificationEnabled)
            {
                admResourceMailboxParameters.InPolicyRequestFromMode = modifications.InPolicyRequestFromMode;
            }
            if (modifications.InPolicyRequestFromModificationEnabled)
            {
                var admInPolicyInRequestFrom = admResourceMailboxParameters.InPolicyRequestFrom;
                ModifyObjectReferenceCollection(admInPolicyInRequestFrom, modifications.InPolicyRequestFrom);
                admResourceMailboxParameters.InPolicyRequestFrom = admInPolicyInRequestFrom;
            }

            if (modifications.OutPolicyRequestFromModeModificationEnabled)
                admResourceMailboxParameters.OutPolicyRequestFromMode = modifications.OutPolicyRequestFromMode;
            if (modifications.OutPolicyRequestFromModificationEnabled)
            {
                var admInPolicyOutRequestFrom = admResourceMailboxParameters.OutPolicyRequestFrom;
                ModifyObjectReferenceCollection(admInPolicyOutRequestFrom, modifications.OutPolicyRequestFrom);
                admResourceMailboxParameters.OutPolicyRequestFrom = admInPolicyOutRequestFrom;
            }

            if (modifications.AllowRecurringMeetingsModificationEnabled)
                admResourceMailboxParameters.AllowRecurringMeetings = modifications.AllowRecurringMeetings;
            if (modifications.AllowConflictsModificationEnabled)
                admResourceMailboxParameters.AllowConflicts = modifications.AllowConflicts;
            if (modifications.ScheduleOnlyDuringWorkHoursModificationEnabled)
                admResourceMailboxParameters.ScheduleOnlyDuringWorkHours = modifications.ScheduleOnlyDuringWorkHours;
            if (modifications.EnforceSchedulingHorizonModificationEnabled)
                admResourceMailboxParameters.EnforceSchedulingHorizon = modifications.EnforceSchedulingHorizon;

            // A null value is written as 0, the reverse of the read path's zero-to-null mapping.
            // For example, a cleared booking window sends 0.
            if (modifications.BookingWindowInDaysModificationEnabled)
                admResourceMailboxParameters.BookingWindowInDays = modifications.BookingWindowInDays.GetValueOrDefault();

            if (modifications.MaximumDurationInMinutesModificationEnabled)
                admResourceMailboxParameters.MaximumDurationInMinutes = modifications.MaximumDurationInMinutes.GetValueOrDefault();

            if (modifications.MeetingOrganizerReplyModificationEnabled)
                admResourceMailboxParameters.MeetingOrganizerReply = modifications.MeetingOrganizerReply;
            if (modifications.SendOrganizerInfoOnRequestDeclinedModificationEnabled)
                admResourceMailboxParameters.SendOrganizerInfoOnRequestDeclined = modifications.SendOrganizerInfoOnRequestDeclined;

            if (modifications.DeleteAttachmentsModificationEnabled)
                admResourceMailboxParameters.DeleteAttachments = modifications.DeleteAttachments;
            if (modifications.DeleteCommentsModificationEnabled)
                admResourceMailboxParameters.DeleteComments = modifications.DeleteComments;
            if (modifications.DeleteSubjectModificationEnabled)
                admResourceMailboxParameters.DeleteSubject = modifications.DeleteSubject;
            if (modifications.DeleteNonCalendarItemsModificationEnabled)
                admResourceMailboxParameters.DeleteNonCalendarItems = modifications.DeleteNonCalendarItems;
            if (modifications.AddOrganizerToSubjectModificationEnabled)
                admResourceMailboxParameters.AddOrganizerToSubject = modifications.AddOrganizerToSubject;
            if (modifications.RemovePrivatePropertyModificationEnabled)
                admResourceMailboxParameters.RemovePrivateProperty = modifications.RemovePrivateProperty;

            if (modifications.TentativePendingApprovalModificationEnabled)
                admResourceMailboxParameters.TentativePendingApproval = modifications.TentativePendingApproval;
            
            // Full access permissions go through the shared helper, which edits the existing
            // rights object and returns it for reassignment.
            if (modifications.FullAccessPermissionsModificationEnabled)
                admResourceMailboxParameters.MailboxRights = 
                    ConvertToFullAccessTrusteesAdmParameters(modifications.FullAccessPermissions,
                        admResourceMailboxParameters.MailboxRights);
        }

        private void ModifyAdmExchangeMailGroupParameters(
            IAdmExchangeMailGroupParameters admMailGroupParameters, ExchangeMailGroupParameters modifications)
        {
            if (modifications.SendOofMessageToOriginatorModificationEnabled)
                admMailGroupParameters.SendOofMessageToOriginator = modifications.SendOofMessageToOriginator;
            if (modifications.ReportToManagerModificationEnabled)
                admMailGroupParameters.ReportToManager = modifications.ReportToManager;
            if (modifications.ReportToOriginatorModificationEnabled)
                admMailGroupParameters.ReportToOriginator = modifications.ReportToOriginator;

            // The expansion server identifier is converted back to an ADM object reference only
            // when its flag is set.
            if (modifications.ExpansionServerModificationEnabled)
                admMailGroupParameters.ExpansionServer = (IAdmObjectReference)adsiConvert.ToAdmObjectReference(modifications.ExpansionServer);
        }

        private void ModifyAdmExchangeMailContactParameters(
            IAdmExchangeMailContactParameters admMailContactParameters, ExchangeMailContactParameters modifications)
        {
            if (modifications.UseMapiRichTextFormatModificationEnabled)
                admMailContactParameters.UseMapiRichTextFormat = modifications.UseMapiRichTextFormat;

            // ConvertToAdmProxyAddress returns null for a null DTO address, so a flagged null
            // assigns null to ExternalEmailAddress.
            if (modifications.ExternalEmailAddressModificationEnabled)
                admMailContactParameters.ExternalEmailAddress = (IAdmExchangeProxyAddress)
                    ConvertToAdmProxyAddress(modifications.ExternalEmailAddress);
        }

        /// <summary>
        /// Applies mailbox-specific changes in a fixed order: auto-reply, calendar settings,
        /// calendar permissions, members, full access rights, storage quotas, policies, then
        /// features. Blocks whose flag is unset, or whose DTO part is null, are skipped.
        /// </summary>
        private void ModifyAdmExchangeMailboxParameters(
            IAdmExchangeMailboxParameters admMailboxParameters, ExchangeMailboxParameters modifications)
        {
            // The auto-reply configuration is fetched, edited in place by
            // ModifyAdmAutoReplyConfiguration and assigned back.
            if (modifications.AutoReplyConfigurationModificationEnabled)
            {
                var admAutoReplyConfiguration = admMailboxParameters.AutoReplyConfiguration;
                ModifyAdmAutoReplyConfiguration(admAutoReplyConfiguration, modifications.AutoReplyConfiguration);
                admMailboxParameters.AutoReplyConfiguration = admAutoReplyConfiguration;
            }

            if (modifications.CalendarSettingsModificationEnabled)
            {
                var calendarSettings = modifications.CalendarSettings;
                // Calendar settings are replaced as a whole. ConvertToCalendarAdmParameters builds
                // a new ADM object, and a null DTO yields one with constructor defaults instead of
                // skipping the change.
                admMailboxParameters.CalendarSettings = ConvertToCalendarAdmParameters(calendarSettings);
            }

            if (modifications.CalendarPermissionsModificationEnabled)
            {
                // Calendar permissions need the second mailbox parameters interface. If the cast
                // fails, the requested permission change is dropped without an error.
                IAdmExchangeMailboxParameters2 admMailboxParameters2 = null;
                try
                {
                    admMailboxParameters2 = (IAdmExchangeMailboxParameters2)admMailboxParameters;
                }
                catch (Exception)
                {
                    // try to cast to IAdmExchangeMailboxParameters2 - it is exist only on Exchange 2010 or later
                    // if not, intentionally skip Calendar permission configuration
                }
                if (admMailboxParameters2 != null)
                {
                    var admCalendarPermissions = admMailboxParameters2.CalendarPermissions;
                    ModifyCalendarPermissionCollection(admCalendarPermissions, modifications.CalendarPermissions);
                    admMailboxParameters2.CalendarPermissions = admCalendarPermissions;
                }
            }

            if (modifications.MailboxMembersModificationEnabled)
            {
                // A null member list is replaced by an empty array. The flagged change then leaves
                // only well-known principals in full access and Send As instead of failing.
                ApplyMailboxMembers(
                    modifications.MailboxMembers ?? new DirectoryObjectReference[0], admMailboxParameters);

            }

            // This runs after the members step. When both flags are set, it reads the rights
            // object that ApplyMailboxMembers assigned back.
            if (modifications.FullAccessPermissionsModificationEnabled)
                admMailboxParameters.MailboxRights =
                    ConvertToFullAccessTrusteesAdmParameters(modifications.FullAccessPermissions,
                        admMailboxParameters.MailboxRights);

            // Only flagged quota fields are written, on the object returned by StorageQuotas.
            ExchangeMailboxStorageQuotas storageQuotas = modifications.StorageQuotas;
            if (storageQuotas != null)
            {
                var admStorageQuotas = admMailboxParameters.StorageQuotas;
                ModifyMailboxStorageQuotasAdmParameters(admStorageQuotas, storageQuotas);
            }

            // The policy step always runs, but each policy inside it is still guarded by its own
            // flag.
            ConvertToMailboxPoliciesAdmParameters(admMailboxParameters, modifications);

            // Features are processed only when the DTO lists some. A null list leaves all features
            // unchanged.
            if (modifications.MailboxFeatures != null)
                ModifyAdmMailboxFeatures(admMailboxParameters, modifications);
        }

        /// <summary>
        /// Builds a new ADM calendar settings object. When the DTO is null, the object keeps its
        /// constructor defaults.
        /// </summary>
        private AdmExchangeMailboxCalendarSettings ConvertToCalendarAdmParameters(ExchangeMailboxCalendarSettings calendarSettings)
        {
            AdmExchangeMailboxCalendarSettings admCalendarParameters = 
                new AdmExchangeMailboxCalendarSettings();
            if (calendarSettings != null)
            {
                admCalendarParameters.AutomateProcessing = calendarSettings.AutomateProcessing;
                admCalendarParameters.AddNewRequestsTentatively = calendarSettings.AddNewRequestsTentatively;
                admCalendarParameters.ProcessExternalMeetingMessages = calendarSettings.ProcessExternalMeetingMessages;
                admCalendarParameters.RemoveForwardedMeetingNotifications = calendarSettings.RemoveForwardedMeetingNotifications;
                admCalendarParameters.RemoveOldMeetingMessages = calendarSettings.RemoveOldMeetingMessages;
            }

            return admCalendarParameters;
        }

        /// <summary>
        /// Replaces the whole permission list. Null input keeps the existing permissions, while an
        /// empty array clears them all because Clear runs before the loop. Each DTO permission is
        /// appended with its converted trustee and access right, so two DTO entries produce exactly
        /// two items. No well-known trustees are kept here.
        /// </summary>
        private void ModifyCalendarPermissionCollection(
            IAdmExchangeCalendarPermissionModificationCollection admCalendarPermissions,
            ExchangeCalendarPermission[] calendarPermissions)
        {
            if (calendarPermissions == null)
                return;

            admCalendarPermissions.Clear();
            for (int i = 0; i < calendarPermissions.Length; i++)
            {
                var permission = calendarPermissions[i];
                IAdmExchangeCalendarPermission admPermission = 
                    new AdmExchangeCalendarPermission(adsiConvert.ToAdmObjectReference(permission.Trustee), permission.AccessRight);

                admCalendarPermissions.Add(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, admPermission);
            }            
        }

        /// <summary>
        /// Gives mailbox members both full access and Send As. Existing full-access trustees are
        /// fetched with false as the second argument, merged with the members by the array overload
        /// of ModifyObjectReferenceCollection, which keeps well-known principals, and written back
        /// with the same false argument.
        /// </summary>
        private void ApplyMailboxMembers(DirectoryObjectReference[] mailboxMembers, IAdmExchangeMailboxParameters admMailboxParams)
        {
            // The hard cast requires the rights object to implement the second rights interface;
            // otherwise InvalidCastException propagates.
            IAdmExchangeMailboxRights2 admMailboxRights =
                    (IAdmExchangeMailboxRights2)admMailboxParams.MailboxRights;

            var fullMemberItems = admMailboxRights.GetTrusteesGrantedRights(
                                ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHT_FULLACCESS, false);
            var fullMemberTrustees = ModifyObjectReferenceCollection(fullMemberItems, mailboxMembers);
            admMailboxRights.SetTrusteesGrantedRights(fullMemberTrustees, ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHT_FULLACCESS,
                false);
            // The rights object and, below, the Send As collection are both assigned back to the
            // parameters after editing.
            admMailboxParams.MailboxRights = (IAdmExchangeMailboxRights)admMailboxRights;

            var admSendAs = admMailboxParams.SendAs;
            ModifyObjectReferenceCollection(admSendAs, mailboxMembers);
            admMailboxParams.SendAs = admSendAs;
        }

        /// <summary>
        /// Replaces the full-access trustee list with the DTO's trustees, keeping existing
        /// well-known principals, then applies auto-mapping per trustee. fullAccessPermissions and
        /// its FullAccessItems must be non-null because both are dereferenced. The same rights
        /// object is returned, and callers assign it to MailboxRights.
        /// </summary>
        private IAdmExchangeMailboxRights ConvertToFullAccessTrusteesAdmParameters(
            ExchangeFullAccessPermissions fullAccessPermissions, IAdmExchangeMailboxRights mailboxRights)
        {
            var fullAccessItems = fullAccessPermissions.FullAccessItems;
            int length = fullAccessItems.Length;
            DirectoryObjectReference[] trustees = new DirectoryObjectReference[length];
            for (int i = 0; i < length; i++)
            {
                trustees[i] = fullAccessItems[i].Trustee;
            }

            // Current trustees come from the one-argument GetTrusteesGrantedRights on the base
            // interface. The write uses the second interface, with IncludeInheritedPermissions
            // taken from the DTO.
            var fullMemberItems = mailboxRights.GetTrusteesGrantedRights(
                ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHT_FULLACCESS);
            var fullMemberTrustees = ModifyObjectReferenceCollection(fullMemberItems, trustees);
            IAdmExchangeMailboxRights2 admMailboxRights2 = (IAdmExchangeMailboxRights2)mailboxRights;
            admMailboxRights2.SetTrusteesGrantedRights(fullMemberTrustees, ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHT_FULLACCESS,
                fullAccessPermissions.IncludeInheritedPermissions);

            for (int i = 0; i < length; i++)
            {
                var fullAccessItem = fullAccessItems[i];
                trustees[i] = fullAccessItem.Trustee;
                // Auto-mapping is set only for items that specify it; a null AutoMapping leaves
                // the trustee's current setting alone. Each call converts the trustee to an ADM
                // reference again.
                if (fullAccessItem.AutoMapping != null)
                {
                    var admReference = adsiConvert.ToAdmObjectReference(fullAccessItem.Trustee);
                    var autoMappingValue = fullAccessItem.AutoMapping == null ? false :
                        (bool)fullAccessItem.AutoMapping;
                    admMailboxRights2.SetAutoMappingFor(admReference, autoMappingValue);
                }
            }
           
            return mailboxRights;
        }

        /// <summary>
        /// Writes only the flagged quota fields. Size values are converted back with
        /// ToAdmByteQuantifiedSize and cast to the ADM size interface.
        /// </summary>
        private void ModifyMailboxStorageQuotasAdmParameters(
            IAdmExchangeStorageQuotas admStorageQuotas, ExchangeMailboxStorageQuotas storageQuotasModifications)
        {
            if (storageQuotasModifications.UseDatabaseQuotaDefaultsModificationEnabled)
                admStorageQuotas.UseDatabaseQuotaDefaults = storageQuotasModifications.UseDatabaseQuotaDefaults;

            if (storageQuotasModifications.IssueWarningQuotaModificationEnabled)
                admStorageQuotas.IssueWarningQuota = (IAdmByteQuantifiedSize)
                    adsiConvert.ToAdmByteQuantifiedSize(storageQuotasModifications.IssueWarningQuota);

            if (storageQuotasModifications.ProhibitSendQuotaModificationEnabled)
                admStorageQuotas.ProhibitSendQuota = (IAdmByteQuantifiedSize)
                    adsiConvert.ToAdmByteQuantifiedSize(storageQuotasModifications.ProhibitSendQuota);

            if (storageQuotasModifications.ProhibitSendReceiveQuotaModificationEnabled)
                admStorageQuotas.ProhibitSendReceiveQuota = (IAdmByteQuantifiedSize)
                    adsiConvert.ToAdmByteQuantifiedSize(storageQuotasModifications.ProhibitSendReceiveQuota);

            if (storageQuotasModifications.UseDatabaseRetentionDefaultsModificationEnabled)
                admStorageQuotas.UseDatabaseRetentionDefaults = storageQuotasModifications.UseDatabaseRetentionDefaults;

            if (storageQuotasModifications.RetainDeletedItemsForModificationEnabled)
                admStorageQuotas.RetainDeletedItemsFor = storageQuotasModifications.RetainDeletedItemsFor;

            // RetainDeletedItemsUntilBackup is gated by DeletedItemRetentionModificationEnabled,
            // whose name differs from the property it controls.
            if (storageQuotasModifications.DeletedItemRetentionModificationEnabled)
                admStorageQuotas.RetainDeletedItemsUntilBackup = storageQuotasModifications.RetainDeletedItemsUntilBackup;
        }

        /// <summary>
        /// Each of the five policies is written only when its flag is set, with the identifier
        /// converted back to an ADM object reference.
        /// </summary>
        private void ConvertToMailboxPoliciesAdmParameters(
           IAdmExchangeMailboxParameters admMailboxParameters, ExchangeMailboxParameters mailboxParameters)
        {
            if (mailboxParameters.ManagedFolderMailboxPolicyModificationEnabled)
                admMailboxParameters.ManagedFolderMailboxPolicy = (IAdmObjectReference)
                    adsiConvert.ToAdmObjectReference(mailboxParameters.ManagedFolderMailboxPolicy);

            if (mailboxParameters.SharingPolicyModificationEnabled)
                admMailboxParameters.SharingPolicy = (IAdmObjectReference)
                    adsiConvert.ToAdmObjectReference(mailboxParameters.SharingPolicy);

            if (mailboxParameters.RoleAssignmentPolicyModificationEnabled)
                admMailboxParameters.RoleAssignmentPolicy = (IAdmObjectReference)
                    adsiConvert.ToAdmObjectReference(mailboxParameters.RoleAssignmentPolicy);

            if (mailboxParameters.RetentionPolicyModificationEnabled)
                admMailboxParameters.RetentionPolicy = (IAdmObjectReference)
                    adsiConvert.ToAdmObjectReference(mailboxParameters.RetentionPolicy);

            if (mailboxParameters.AddressBookPolicyModificationEnabled)
                admMailboxParameters.AddressBookPolicy = (IAdmObjectReference)
                    adsiConvert.ToAdmObjectReference(mailboxParameters.AddressBookPolicy);
        }

        /// <summary>
        /// Applies feature changes by matching each DTO feature to the ADM feature of the same
        /// type. Enabled is written first when flagged, then type-specific parameters. Most
        /// branches also set ADM modification flags alongside the values.
        /// </summary>
        private void ModifyAdmMailboxFeatures(IAdmExchangeMailboxParameters admMailboxParameters,
            ExchangeMailboxParameters modifications)
        {
            var admMailboxFeatures = admMailboxParameters.MailboxFeatures;

            foreach (var featureWrapper in modifications.MailboxFeatures)
            {
                IAdmExchangeMailboxFeature admMailboxFeature;
                // If the lookup throws, this feature is skipped. A DTO feature absent from the
                // mailbox is therefore ignored instead of failing the whole update.
                try
                {
                    admMailboxFeature = admMailboxFeatures.GetItemByType(featureWrapper.FeatureType);
                }
                catch (Exception)
                {
                    // feature can be available in write access mode only if it exists in mailbox parameters
                    continue;
                }

                // Later branches that check the ADM feature's Enabled state read it after this
                // optional assignment.
                if (featureWrapper.EnabledModificationEnabled)
                    admMailboxFeature.Enabled = featureWrapper.Enabled;                

                switch (featureWrapper.FeatureType)
                {
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_OWA:
                        {
                            var owaFeature = (ExchangeMailboxOwaFeature)featureWrapper;
                            var admOwaFeature = (IAdmExchangeMailboxOwaFeature)admMailboxFeature;
                            // The policy is written only when the DTO feature is enabled and its
                            // policy flag is set. Both ADM flags are then raised so the policy and
                            // the parameters are marked as modified.
                            if (owaFeature.Enabled && owaFeature.PolicyModificationEnabled)
                            {
                                admOwaFeature.Policy = (IAdmObjectReference)adsiConvert.ToAdmObjectReference(owaFeature.Policy);
                                admOwaFeature.PolicyModificationEnabled = true;
                                admOwaFeature.ParametersModificationsEnabled = true;
                            }                            
                            break;
                        }
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_EAS:
                        {
                            var easFeature = (ExchangeMailboxActiveSyncFeature)featureWrapper;
                            var admEasFeature = (IAdmExchangeMailboxActiveSyncFeature)admMailboxFeature;
                            if (easFeature.Enabled && easFeature.PolicyModificationEnabled)
                            {
                                admEasFeature.Policy = (IAdmObjectReference)adsiConvert.ToAdmObjectReference(easFeature.Policy);
                                admEasFeature.PolicyModificationEnabled = true;
                                admEasFeature.ParametersModificationsEnabled = true;
                            }
                            // Mobile device changes are applied only for a non-empty device list,
                            // whatever the Enabled state.
                            if (easFeature.MobileDevices != null && easFeature.MobileDevices.Length > 0)
                            {
                                UpdateExchangeMobileDevices(admEasFeature, easFeature.MobileDevices);
                            }

                            break;
                        }
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_OUTLOOK:
                        {
                            var outlookAppFeature = (ExchangeMailboxOutlookAppFeature)featureWrapper;
                            // The Outlook app policy lives on the ActiveSync feature, so both the
                            // policy and mobile device changes are written there. Unlike the
                            // ActiveSync branch, the DTO's Enabled value is not checked.
                            var admEasFeature = (IAdmExchangeMailboxActiveSyncFeature)admMailboxFeatures.GetItemByType(
                                ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_EAS);
                            if (outlookAppFeature.PolicyModificationEnabled)
                            {
                                admEasFeature.Policy = (IAdmObjectReference)adsiConvert.ToAdmObjectReference(outlookAppFeature.Policy);
                                admEasFeature.PolicyModificationEnabled = true;
                                admEasFeature.ParametersModificationsEnabled = true;
                            }
                            if (outlookAppFeature.MobileDevices != null && outlookAppFeature.MobileDevices.Length > 0)
                            {
                                UpdateExchangeMobileDevices(admEasFeature, outlookAppFeature.MobileDevices);
                            }
                            break;
                        }
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_UM:
                        {
                            var umFeature = (ExchangeMailboxUMFeature)featureWrapper;
                            var admUMFeature = (IAdmExchangeMailboxUnifiedMessagingFeature)admMailboxFeature;

                            // UM changes apply only when the DTO feature is enabled. Non-null
                            // FeatureEnableParameters take the enabling path; otherwise individual
                            // settings are updated on the existing feature.
                            if (umFeature.Enabled)
                            {
                                var enableFeatureParameters = umFeature.FeatureEnableParameters;
                                if (enableFeatureParameters != null)
                                {
                                    AdmExchangeEnableUMMailboxParams enableUMParams = new AdmExchangeEnableUMMailboxParams()
                                    {
                                        Policy = (IAdmObjectReference)adsiConvert.ToAdmObjectReference(enableFeatureParameters.Policy),
                                        E164Address = enableFeatureParameters.E164Address,
                                        SipResourceIdentifier = enableFeatureParameters.SipResourceIdentifier,
                                        PinExpired = enableFeatureParameters.PinExpired
                                    };
                                    // Automatic PIN generation is expressed by a null Pin.
                                    if (enableFeatureParameters.GeneratePinAutomatically)
                                    {
                                        enableUMParams.Pin = null;
                                    }
                                    else
                                    {
                                        enableUMParams.Pin = enableFeatureParameters.Pin;
                                    }
                                    enableUMParams.Extension = enableFeatureParameters.Extension;
                                    // Extension auto-generation is switched on exactly when no
                                    // extension is supplied, for example null or an empty string.
                                    enableUMParams.ExtensionAutoGenerationEnabled = String.IsNullOrEmpty(enableFeatureParameters.Extension);
                                    admUMFeature.EnableParameters = enableUMParams;
                                }
                                else
                                {
                                    // PIN reset values are copied into the ADM reset object, which
                                    // is assigned back. PinResetEnabled is set only when a reset
                                    // was requested.
                                    if (umFeature.PinResetEnabled)
                                    {
                                        var umResetPinParams = umFeature.PinResetParameters;
                                        var admResetPinParams = admUMFeature.PinResetParameters;

                                        admResetPinParams.GeneratePinAutomatically = umResetPinParams.GeneratePinAutomatically;
                                        admResetPinParams.Pin = umResetPinParams.Pin;
                                        admResetPinParams.PinExpired = umResetPinParams.PinExpired;
                                        admUMFeature.PinResetParameters = admResetPinParams;

                                        admUMFeature.PinResetEnabled = umFeature.PinResetEnabled;
                                    }
                                    if (umFeature.PolicyModificationEnabled)
                                    {
                                        admUMFeature.Policy = (IAdmObjectReference)adsiConvert.ToAdmObjectReference(umFeature.Policy);
                                    }
                                    if (umFeature.OperatorNumberModificationEnabled)
                                    {
                                        admUMFeature.OperatorNumber = umFeature.OperatorNumber;
                                    }
                                    if (umFeature.ExtensionsModificationEnabled)
                                    {
                                        admUMFeature.Extensions = ConvertToAdmUMProxyAddresses(umFeature.Extensions);
                                    }
                                    if (umFeature.AutomaticSpeechRecognitionEnabledModificationEnabled)
                                    {
                                        admUMFeature.AutomaticSpeechRecognitionEnabled = umFeature.AutomaticSpeechRecognitionEnabled;
                                    }
                                    if (umFeature.AllowUMCallsFromNonUsersFlagModificationEnabled)
                                    {
                                        admUMFeature.AllowUMCallsFromNonUsersFlag = umFeature.AllowUMCallsFromNonUsersFlag;
                                    }
                                    if (umFeature.FaxEnabledModificationEnabled)
                                    {
                                        admUMFeature.FaxEnabled = umFeature.FaxEnabled;
                                    }
                                    if (umFeature.AnonymousCallersCanLeaveMessagesModificationEnabled)
                                    {
                                        admUMFeature.AnonymousCallersCanLeaveMessages = umFeature.AnonymousCallersCanLeaveMessages;
                                    }
                                    if (umFeature.CallAnsweringRulesEnabledModificationEnabled)
                                    {
                                        admUMFeature.CallAnsweringRulesEnabled = umFeature.CallAnsweringRulesEnabled;
                                    }

                                    // The combined flag comes from the ADM feature's own per-field
                                    // flags plus PinResetEnabled. If none of them is true,
                                    // ParametersModificationsEnabled becomes false.
                                    admUMFeature.ParametersModificationsEnabled = admUMFeature.PolicyModificationEnabled ||
                                        admUMFeature.OperatorNumberModificationEnabled || admUMFeature.ExtensionsModificationEnabled ||
                                        admUMFeature.AutomaticSpeechRecognitionEnabledModificationEnabled ||
                                        admUMFeature.AllowUMCallsFromNonUsersFlagModificationEnabled || admUMFeature.FaxEnabledModificationEnabled ||
                                        admUMFeature.AnonymousCallersCanLeaveMessagesModificationEnabled ||
                                        admUMFeature.CallAnsweringRulesEnabledModificationEnabled ||
                                        admUMFeature.PinResetEnabled;
                                }
                            }

                            break;
                        }
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_POP3:
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_IMAP4:
                    {
                    // POP3 and IMAP4 share this branch. It reads the ADM feature's Enabled state,
                    // and each flagged field also raises ParametersModificationsEnabled.
                    var admProtocolFeature = (IAdmExchangeMailboxProtocolFeature)admMailboxFeature;
                    var protocolFeature = (ExchangeMailboxProtocolFeature)featureWrapper;
                    if (admProtocolFeature.Enabled)
                    {
                        if (protocolFeature.UseProtocolDefaultModificationEnabled)
                        {
                            admProtocolFeature.UseProtocolDefault = protocolFeature.UseProtocolDefault;
                            admProtocolFeature.ParametersModificationsEnabled = true;
                        }
                        if (protocolFeature.MessagesRetrievalMimeFormatModificationEnabled)
                        {
                            admProtocolFeature.MessagesRetrievalMimeFormat =
                                protocolFeature.MessagesRetrievalMimeFormat;
                            admProtocolFeature.ParametersModificationsEnabled = true;
                        }
                    }
                        break;
                }
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_ARCHIVE:
                {
                        var admArchiveFeature = (IAdmExchangeMailboxArchiveFeature)admMailboxFeature;
                        var archiveFeature = (ExchangeMailboxArchiveFeature)featureWrapper;
                        
                        // Archive changes depend on the ADM feature's Enabled state. Enable
                        // parameters take precedence over individual field edits.
                        if (admArchiveFeature.Enabled)
                        {
                            var archiveEnableFeatureParams = archiveFeature.FeatureEnableParameters;
                            if (archiveEnableFeatureParams != null)
                            {
                                AdmExchangeEnableArchiveMailboxParams enableArchiveParams = 
                                    new AdmExchangeEnableArchiveMailboxParams();
                                // The database is set from its DN only when one is given.
                                // Otherwise it stays unset on the new enable parameters.
                                if (!String.IsNullOrEmpty(archiveEnableFeatureParams.Database))
                                {
                                    enableArchiveParams.Database = AdmObjectReference.CreateFromDN(
                                        archiveEnableFeatureParams.Database);
                                }

                                admArchiveFeature.EnableParameters = enableArchiveParams;
                            }
                            else
                            {
                                if (archiveFeature.ArchiveNameModificationEnabled)
                                {
                                    admArchiveFeature.ArchiveName = archiveFeature.ArchiveName;
                                }
                                if (archiveFeature.ArchiveWarningQuotaModificationEnabled)
                                {
                                    admArchiveFeature.ArchiveWarningQuota = (IAdmByteQuantifiedSize)
                                        adsiConvert.ToAdmByteQuantifiedSize(archiveFeature.ArchiveWarningQuota);
                                }
                                if (archiveFeature.ArchiveQuotaModificationEnabled)
                                {
                                    admArchiveFeature.ArchiveQuota = (IAdmByteQuantifiedSize)
                                        adsiConvert.ToAdmByteQuantifiedSize(archiveFeature.ArchiveQuota);
                                }
                                // In the non-enabling path, ParametersModificationsEnabled is set
                                // to true even when no archive field was flagged.
                                admArchiveFeature.ParametersModificationsEnabled = true;
                            }
                        }

                        break;
                }
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_RETENTION_HOLD:
                        {
                            var admRetentionHoldFeature = (IAdmExchangeMailboxRetentionHoldFeature)admMailboxFeature;
                            var exchangeRetentionHoldFeature = (ExchangeMailboxRetentionHoldFeature)featureWrapper;

                            // Retention hold uses the DTO's Enabled state. The enabling path
                            // copies both dates into new enable parameters.
                            if (exchangeRetentionHoldFeature.Enabled)
                            {
                                var enableFeatureParams = exchangeRetentionHoldFeature.FeatureEnableParameters;
                                if (enableFeatureParams != null)
                                {
                                    AdmExchangeEnableRetentionHoldParams enableRetentionHoldParameters = 
                                        new AdmExchangeEnableRetentionHoldParams();
                                    enableRetentionHoldParameters.StartDate = enableFeatureParams.StartDate;
                                    enableRetentionHoldParameters.EndDate = enableFeatureParams.EndDate;
                                    admRetentionHoldFeature.EnableParameters = enableRetentionHoldParameters;
                                }
                                else
                                {
                                    // Each flagged date is written together with its ADM flag, and
                                    // ParametersModificationsEnabled is derived from the two date
                                    // flags.
                                    if (exchangeRetentionHoldFeature.StartDateModificationEnabled)
                                    {
                                        admRetentionHoldFeature.StartDate = exchangeRetentionHoldFeature.StartDate;
                                        admRetentionHoldFeature.StartDateModificationEnabled = true;
                                    }
                                    if (exchangeRetentionHoldFeature.EndDateModificationEnabled)
                                    {
                                        admRetentionHoldFeature.EndDate = exchangeRetentionHoldFeature.EndDate;
                                        admRetentionHoldFeature.EndDateModificationEnabled = true;
                                    }
                                    admRetentionHoldFeature.ParametersModificationsEnabled =
                                        admRetentionHoldFeature.StartDateModificationEnabled
                                        || admRetentionHoldFeature.EndDateModificationEnabled;
                                }
                            }

                            break;
                        }
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_LITIGATION_HOLD:
                        {
                            var admLitigationHoldFeature = (IAdmExchangeMailboxLitigationHoldFeature2)admMailboxFeature;
                            var exchangeLitigationHoldFeature = (ExchangeMailboxLitigationHoldFeature)featureWrapper;

                            // Enable parameters are checked before the Enabled state, so they are
                            // applied whatever Enabled holds. Field updates happen only for an
                            // enabled DTO feature.
                            var enableFeatureParams = exchangeLitigationHoldFeature.FeatureEnableParameters;
                            if (enableFeatureParams != null)
                            {
                                AdmExchangeEnableLitigationHoldParams enableLitigationHoldParameters =
                                    new AdmExchangeEnableLitigationHoldParams();

                                enableLitigationHoldParameters.Url = enableFeatureParams.Url;
                                enableLitigationHoldParameters.Comment = enableFeatureParams.Comment;
                                // DurationDays is included only for Exchange version
                                // ADM_EXCHANGE_VERSION10 or later, in both the enable path and the
                                // update path.
                                if (admMailboxParameters.ExchangeVersion >= ADM_EXCHANGE_VERSION_TYPE.ADM_EXCHANGE_VERSION10)
                                {
                                    enableLitigationHoldParameters.DurationDays = enableFeatureParams.DurationDays;
                                }

                                admLitigationHoldFeature.EnableParameters = enableLitigationHoldParameters;
                            }
                            else if (exchangeLitigationHoldFeature.Enabled)
                            {
                                if (exchangeLitigationHoldFeature.CommentModificationEnabled)
                                {
                                    admLitigationHoldFeature.Comment = exchangeLitigationHoldFeature.Comment;
                                    admLitigationHoldFeature.CommentModificationEnabled = true;
                                }
                                if (exchangeLitigationHoldFeature.UrlModificationEnabled)
                                {
                                    admLitigationHoldFeature.Url = exchangeLitigationHoldFeature.Url;
                                    admLitigationHoldFeature.UrlModificationEnabled = true;
                                }
                                if (admMailboxParameters.ExchangeVersion >= ADM_EXCHANGE_VERSION_TYPE.ADM_EXCHANGE_VERSION10
                                    && exchangeLitigationHoldFeature.DurationDaysModificationEnabled)
                                {
                                    admLitigationHoldFeature.DurationDays = exchangeLitigationHoldFeature.DurationDays;
                                    admLitigationHoldFeature.DurationDaysModificationEnabled = true;
                                }
                                // The combined flag repeats the three per-field conditions,
                                // including the version check, so a DurationDays flag on an older
                                // version does not count.
                                admLitigationHoldFeature.ParametersModificationsEnabled = admLitigationHoldFeature.CommentModificationEnabled
                                    || admLitigationHoldFeature.UrlModificationEnabled
                                    || (admMailboxParameters.ExchangeVersion >= ADM_EXCHANGE_VERSION_TYPE.ADM_EXCHANGE_VERSION10
                                        && admLitigationHoldFeature.DurationDaysModificationEnabled);
                            }

                            break;
                        }
                    }
                }
        }

        /// <summary>
        /// Maps each of thirteen feature types to a new wrapper of the matching class. Any other
        /// value throws WebApiException, which the read path lets propagate.
        /// </summary>
        private ExchangeMailboxFeature CreateMailboxFeatureWrapper(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM featureType)
        {
            switch (featureType)
	        {
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_OWA:
                    return new ExchangeMailboxOwaFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_EAS:
                    return new ExchangeMailboxActiveSyncFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_UM:
                    return new ExchangeMailboxUMFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_POP3:
                    return new ExchangeMailboxPop3Feature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_IMAP4:
                    return new ExchangeMailboxImapFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_ARCHIVE:
                    return new ExchangeMailboxArchiveFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_RETENTION_HOLD:
                    return new ExchangeMailboxRetentionHoldFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_LITIGATION_HOLD:
                    return new ExchangeMailboxLitigationHoldFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_MAPI:
                    return new ExchangeMailboxMapiFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_OMA:
                    return new ExchangeMailboxOmaFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_UIS:
                    return new ExchangeMailboxUisFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_UDN:
                    return new ExchangeMailboxUdnFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURE_OUTLOOK:
                    return new ExchangeMailboxOutlookAppFeature();
                default:
                    throw new WebApiException("Unexpected feature type");
            }
        }

        /// <summary>
        /// Replaces a collection's content with the client's references while keeping well-known
        /// principals the client cannot see. For example, existing [W, A] with client [B, W], where
        /// W is well-known, ends as [W, B]: A is dropped and W is not duplicated. A null client
        /// array leaves the collection untouched.
        /// </summary>
        private void ModifyObjectReferenceCollection(
            IAdmObjectReferenceModificationCollection admObjectReferences,
            DirectoryObjectReference[] objectReferences)
        {
            if (objectReferences == null)
                return;

            // First pass records the existing well-known entries and their SIDs, before Clear
            // empties the collection.
            List<IAdmObjectReference> wellKnownReferences = new List<IAdmObjectReference>();
            List<string> wellKnownReferenceSids = new List<string>();
            for (int i = 0; i < admObjectReferences.Count; i++)
            {
                ADS_PROPERTY_OPERATION_ENUM admOperation;
                var reference = admObjectReferences.GetItem(i, out admOperation);
                if (IsWellKnownSecurityPrincipal(reference))
                {
                    wellKnownReferences.Add(reference);
                    wellKnownReferenceSids.Add(reference.ObjectSid);
                }
            }

            // The kept well-known entries are appended first, so they come before the client's
            // references in the rebuilt collection.
            admObjectReferences.Clear();
            for (int i = 0; i < wellKnownReferences.Count; i++)
            {
                admObjectReferences.Add(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, wellKnownReferences[i]);
            }

            var converterReferences = ConvertToAdmObjectReferenceArray(objectReferences);
            for (int i = 0; i < converterReferences.Length; i++)
            {
                var reference = converterReferences[i];
                // A reference without a SID is always appended, since it cannot match a kept
                // well-known SID.
                if (String.IsNullOrEmpty(reference.ObjectSid) || !wellKnownReferenceSids.Contains(reference.ObjectSid))
                    admObjectReferences.Add(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, converterReferences[i]);
            }
        }

        /// <summary>
        /// Array counterpart used for mailbox rights. It returns a new array instead of editing in
        /// place. The client array must be non-null; the callers pass either an empty array or an
        /// array they built.
        /// </summary>
        private IAdmObjectReference[] ModifyObjectReferenceCollection(
            IAdmObjectReference[] admObjectReferences,
            DirectoryObjectReference[] objectReferences)
        {
            List<IAdmObjectReference> references = new List<IAdmObjectReference>();
            List<string> wellKnownReferenceSids = new List<string>();
            for (int i = 0; i < admObjectReferences.Length; i++)
            {
                var revference = admObjectReferences[i];
                if (IsWellKnownSecurityPrincipal(revference))
                {
                    wellKnownReferenceSids.Add(revference.ObjectSid);
                    references.Add(revference);
                }
            }

            for (int i = 0; i < objectReferences.Length; i++)
            {
                var reference = adsiConvert.ToAdmObjectReference(objectReferences[i]);
                // A converted client reference is added when it is not well-known or its SID is
                // not already kept, so each kept well-known SID appears once.
                if (!IsWellKnownSecurityPrincipal(reference) || !wellKnownReferenceSids.Contains(reference.ObjectSid))
                    references.Add(reference);
            }

            return references.ToArray();
        }

        /// <summary>
        /// Converts each DTO reference in order. Null input becomes an empty array, so
        /// ModifyObjectReferenceCollection can iterate without a check.
        /// </summary>
        private IAdmObjectReference[] ConvertToAdmObjectReferenceArray(DirectoryObjectReference[] objectReferences)
        {
            if (objectReferences == null)
                return new IAdmObjectReference[0];

            int count = objectReferences.Length;
            IAdmObjectReference[] admReferences = new IAdmObjectReference[count];

            for (int i = 0; i < count; i++)
            {
                admReferences[i] = adsiConvert.ToAdmObjectReference(objectReferences[i]);
            }

            return admReferences;
        }

        /// <summary>
        /// A reference counts as well-known only when it has a non-empty SID that
        /// WellKnownSecurityPrincipalInfo recognizes. References without a SID are never treated as
        /// well-known.
        /// </summary>
        private bool IsWellKnownSecurityPrincipal(IAdmObjectReference reference)
        {
            if (!String.IsNullOrEmpty(reference.ObjectSid) &&
                WellKnownSecurityPrincipalInfo.IsWellKnown(new Daldalio.Adaxes.Adsi.Sid(reference.ObjectSid)))
                return true;

            return false;
        }

        /// <summary>
        /// Write counterpart of ConvertFromAdmMailFlowSettings. Each of the four parts is optional
        /// in the DTO: a null part is skipped entirely, and within a part each field needs its
        /// flag.
        /// </summary>
        private void ModifyAdmMailFlowSettings(IAdmExchangeMailFlowSettings admMailFlowSettings, ExchangeMailFlowParameters mailFlowSettings)
        {
            if (mailFlowSettings == null)
                return;

            var deliveryOptions = mailFlowSettings.DeliveryOptions;
            if (deliveryOptions != null)
            {
                var admDeliveryOptions = admMailFlowSettings.DeliveryOptions;
                // The forwarding address is written only when flagged, converted back to an ADM
                // object reference.
                if (deliveryOptions.ForwardingAddressModificationEnabled)
                    admDeliveryOptions.ForwardingAddress =
                        (IAdmObjectReference)adsiConvert.ToAdmObjectReference(deliveryOptions.ForwardingAddress);

                if (deliveryOptions.DeliverToMailboxAndForwardModificationEnabled)
                    admDeliveryOptions.DeliverToMailboxAndForward = deliveryOptions.DeliverToMailboxAndForward;

                if (deliveryOptions.RecipientLimitsModificationEnabled)
                    admDeliveryOptions.RecipientLimits = deliveryOptions.RecipientLimits;
            }
            
            var messageDeliveryRestrictions = mailFlowSettings.MessageDeliveryRestrictions;
            if (messageDeliveryRestrictions != null)
            {
                var admMessageDeliveryRestrictions = admMailFlowSettings.MessageDeliveryRestrictions;
                // Sender lists use the read, edit and assign pattern with
                // ModifyObjectReferenceCollection, so well-known principals are kept.
                if (messageDeliveryRestrictions.AcceptMessagesOnlyFromModificationEnabled)
                {
                    var admAcceptMessagesOnlyFrom = admMessageDeliveryRestrictions.AcceptMessagesOnlyFrom;
                    ModifyObjectReferenceCollection(admAcceptMessagesOnlyFrom, messageDeliveryRestrictions.AcceptMessagesOnlyFrom);
                    admMessageDeliveryRestrictions.AcceptMessagesOnlyFrom = admAcceptMessagesOnlyFrom;
                }
                if (messageDeliveryRestrictions.RejectMessagesFromModificationEnabled)
                {
                    var admRejectMessagesFrom = admMessageDeliveryRestrictions.RejectMessagesFrom;
                    ModifyObjectReferenceCollection(admRejectMessagesFrom, messageDeliveryRestrictions.RejectMessagesFrom);
                    admMessageDeliveryRestrictions.RejectMessagesFrom = admRejectMessagesFrom;
                }

                if (messageDeliveryRestrictions.RequireSenderAuthenticationModificationEnabled)
                    admMessageDeliveryRestrictions.RequireSenderAuthentication =
                        messageDeliveryRestrictions.RequireSenderAuthentication;
            }

            var messageModeration = mailFlowSettings.MessageModeration;
            if (messageModeration != null)
            {
                var admMessageModeration = admMailFlowSettings.MessageModeration;
                if (messageModeration.ModerationEnabledModificationEnabled)
                    admMessageModeration.ModerationEnabled = messageModeration.ModerationEnabled;
                if (messageModeration.ModeratedByModificationEnabled)
                {
                    var admModeratedBy = admMessageModeration.ModeratedBy;
                    ModifyObjectReferenceCollection(admModeratedBy, messageModeration.ModeratedBy);
                    admMessageModeration.ModeratedBy = admModeratedBy;
                }
                if (messageModeration.BypassModerationFromModificationEnabled)
                {
                    var admBypassModerationFrom = admMessageModeration.BypassModerationFrom;
                    ModifyObjectReferenceCollection(admBypassModerationFrom, messageModeration.BypassModerationFrom);
                    admMessageModeration.BypassModerationFrom = admBypassModerationFrom;
                }

                if (messageModeration.SendModerationNotificationTypeModificationEnabled)
                    admMessageModeration.SendModerationNotificationType =
                        messageModeration.SendModerationNotificationType;
            }

            var messageSizeRestrictions = mailFlowSettings.MessageSizeRestrictions;
            if (messageSizeRestrictions != null)
            {
                var admMessageSizeRestrictions = admMailFlowSettings.MessageSizeRestrictions;
                // Size limits are converted back with ToAdmByteQuantifiedSize and cast to the ADM
                // size interface.
                if (messageSizeRestrictions.MaxReceiveSizeModificationEnabled)
                    admMessageSizeRestrictions.MaxReceiveSize =
                        (IAdmByteQuantifiedSize)adsiConvert.ToAdmByteQuantifiedSize(
                            messageSizeRestrictions.MaxReceiveSize);

                if (messageSizeRestrictions.MaxSendSizeModificationEnabled)
                    admMessageSizeRestrictions.MaxSendSize = (IAdmByteQuantifiedSize)
                        adsiConvert.ToAdmByteQuantifiedSize(messageSizeRestrictions.MaxSendSize);
            }
        }

        /// <summary>
        /// Builds a fresh UM address collection marked with OverrideOldValues and filled with
        /// appended entries in DTO order. A null array gives an empty collection that is still
        /// marked.
        /// </summary>
        private AdmExchangeUMProxyAddressModificationCollection ConvertToAdmUMProxyAddresses(
            ExchangeUMProxyAddress[] umProxyAddresses)
        {
            var umProxyAddressCollection = new AdmExchangeUMProxyAddressModificationCollection();
            umProxyAddressCollection.OverrideOldValues = true;

            if (umProxyAddresses != null)
            {
                foreach (ExchangeUMProxyAddress umProxyAddress in umProxyAddresses)
                {
                    // Each converted address is cast to the UM interface, so every DTO entry must
                    // report the UM address type.
                    umProxyAddressCollection.Add(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
                        (IAdmExchangeUMProxyAddress)ConvertToAdmProxyAddress(umProxyAddress));
                }
            }

            return umProxyAddressCollection;
        }

        private void ModifyAdmProxyAddresses(IAdmExchangeMailParameters admParameters, ExchangeProxyAddress[] proxyAddresses)
        {
            var admProxyAddresses = admParameters.EmailAddresses;
            // OverrideOldValues is false while the existing collection is cleared and refilled. It
            // is set to true only after every DTO address has been appended; keep this order when
            // changing the method. A null DTO array leaves the collection cleared.
            admProxyAddresses.OverrideOldValues = false;
            admProxyAddresses.Clear();

            if (proxyAddresses != null)
            {
                foreach (ExchangeProxyAddress proxyAddress in proxyAddresses)
                {
                    admProxyAddresses.Add(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
                        (IAdmExchangeProxyAddress)ConvertToAdmProxyAddress(proxyAddress));
                }
            }
            
            admProxyAddresses.OverrideOldValues = true;
            admParameters.EmailAddresses = admProxyAddresses;
        }

        /// <summary>
        /// Reverse of ConvertFromAdmProxyAddress. The DTO's AddressType picks the ADM class, and
        /// the DTO must be of the matching subclass or the cast throws. Null input returns null.
        /// IsPrimary is copied for every kind; validity is not.
        /// </summary>
        private AdmExchangeProxyAddress ConvertToAdmProxyAddress(ExchangeProxyAddress proxyAddress)
        {
            if (proxyAddress == null)
                return null;

            AdmExchangeProxyAddress admProxyAddress;
            switch (proxyAddress.AddressType)
            {
                case ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_SMTP:
                    admProxyAddress = new AdmExchangeSmtpProxyAddress(((ExchangeSmptProxyAddress)proxyAddress).Address);
                    break;
                case ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_UM:
                    var umProxyAddress = (ExchangeUMProxyAddress)proxyAddress;
                    admProxyAddress = new AdmExchangeUMProxyAddress(umProxyAddress.Extension, umProxyAddress.PhoneContext);
                    break;
                default:
                    var customProxyAddress = (ExchangeCustomProxyAddress)proxyAddress;
                    admProxyAddress = new AdmExchangeCustomProxyAddress(customProxyAddress.Prefix,
                        customProxyAddress.Address);
                    break;                   
            }

            admProxyAddress.IsPrimary = proxyAddress.IsPrimary;
            return admProxyAddress;
        }

        /// <summary>
        /// Updates the access state, wipe status and deletion flag of existing devices matched by
        /// DeviceId. Devices the client does not list, and client entries without a matching
        /// DeviceId, are left alone.
        /// </summary>
        private void UpdateExchangeMobileDevices(IAdmExchangeMailboxActiveSyncFeature admActiveSyncFeature, MailboxFeatures.ExchangeMobileDeviceParameters[] MobileDevices)
        {
            IAdmExchangeMobileDeviceCollection admMobileDevices = null;

            try
            {
                // The device list requires the second ActiveSync interface. The bare catch turns
                // any failure here into a WebApiException with a resource message.
                admMobileDevices = ((IAdmExchangeMailboxActiveSyncFeature2)admActiveSyncFeature).MobileDevices;
            }
            catch
            {
                throw new WebApiException(Daldalio.Adaxes.Adsi.Resources.Strings.AdaxesServiceNotSupportFeature);
            }

            if (admMobileDevices != null)
            {
                foreach (IAdmExchangeMobileDevice admMobileDevice in admMobileDevices)
                {
                    foreach (var mobileDevice in MobileDevices)
                    {
                        // Every client entry is compared against every device, so the cost grows
                        // with both counts. With duplicate client IDs, the later entry's values
                        // are written last.
                        if (admMobileDevice.DeviceId == mobileDevice.Id)
                        {
                            // Each field is written only when it differs from the device's current
                            // value.
                            if (admMobileDevice.DeviceAccessState != mobileDevice.AccessState)
                            {
                                admMobileDevice.DeviceAccessState = mobileDevice.AccessState;
                            }

                            if (admMobileDevice.WipeStatus != mobileDevice.WipeStatus)
                            {
                                admMobileDevice.WipeStatus = mobileDevice.WipeStatus;
                            }

                            if (admMobileDevice.IsWaitingForDeletion != mobileDevice.IsWaitingForDeletion)
                            {
                                admMobileDevice.IsWaitingForDeletion = mobileDevice.IsWaitingForDeletion;
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
