/*
 * Converts web interface configuration in both directions between the IAdm* interop interfaces and
 * the web layer's settings objects. The Read* and Create* methods build settings objects from
 * interop objects, and the Write* methods copy settings back into interop objects, usually field
 * by field. Derived converters implement the two abstract hooks, and the public entry points call
 * them only after checking for nulls and filtering out other configuration kinds. Many groups of
 * settings have newer "2" or "3" interfaces, which are often probed with a Ping call first; when
 * one is missing, reads fall back to defaults and writes either skip the value or throw
 * NotSupportedException naming the service host. Writing a directory object view reuses existing
 * section objects by Id and keeps stored parameters of property items the web side cannot model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Management.WebUI.Exchange;
using Daldalio.Adaxes.Management.WebUI.O365;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.O365;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Infrastructure.Resources;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Base class for converters that handle one web interface type configuration. Static helpers
    /// need only their arguments. Instance helpers also use the shared Context: Context.AdsiConvert
    /// turns object references, column settings and recurrence patterns into their interop form and
    /// back, and Context.Service.DnsHostName goes into NotSupportedException messages.
    /// </summary>
    public abstract class WebUITypeConfigurationConverter : ConfigurationConverter
    {
        /// <summary>
        /// Hook for derived converters. The public ConvertFromAdmConfiguration calls it only after
        /// both arguments are non-null and the source implements IAdmWebUITypeConfiguration, so
        /// implementers can assume both.
        /// </summary>
        protected abstract void ConvertFromAdmConfiguration(IAdmWebUITypeConfiguration source, WebUITypeConfigurationParameters target);

        /// <summary>
        /// Hook for the opposite direction. The public ConvertToAdmConfiguration calls it only
        /// after the null checks pass and the source is a WebUITypeConfigurationParameters.
        /// </summary>
        protected abstract void ConvertToAdmConfiguration(WebUITypeConfigurationParameters source, IAdmWebUITypeConfiguration target);



        /// <summary>
        /// The context goes to the base class. Instance helpers below reach it through Context, so
        /// a converter must be built with a context that carries both AdsiConvert and Service.
        /// </summary>
        protected WebUITypeConfigurationConverter(ConfigurationConverterContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Sealed, so a derived converter cannot skip the null checks or the type filter. A source
        /// that is not a type configuration is ignored and the target is left untouched. The target
        /// is cast directly, so passing a type configuration with any other kind of parameters
        /// object raises InvalidCastException.
        /// </summary>
        public sealed override void ConvertFromAdmConfiguration(IAdmWebUIConfiguration source, WebUIConfigurationParameters target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            // The "as" cast gives null instead of throwing, and that null selects the silent
            // return below.
            IAdmWebUITypeConfiguration typeConfiguration = source as IAdmWebUITypeConfiguration;
            if (typeConfiguration == null)
            {
                return;
            }

            this.ConvertFromAdmConfiguration(typeConfiguration, (WebUITypeConfigurationParameters)target);
        }

        /// <summary>
        /// Mirrors the method above, except that here the web-side source decides whether anything
        /// happens. It is not sealed, so a derived class may replace it. The interop target is cast
        /// directly and must implement IAdmWebUITypeConfiguration once the source passes the
        /// filter.
        /// </summary>
        public override void ConvertToAdmConfiguration(WebUIConfigurationParameters source, IAdmWebUIConfiguration target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            // A parameters object of another kind leads to an early return, so this converter
            // leaves configurations it does not handle alone.
            WebUITypeConfigurationParameters typeConfiguration = source as WebUITypeConfigurationParameters;
            if (typeConfiguration == null)
            {
                return;
            }

            this.ConvertToAdmConfiguration(typeConfiguration, (IAdmWebUITypeConfiguration)target);
        }

        /// <summary>
        /// Returns the extended interface only if both the cast and the probe call succeed;
        /// otherwise it returns null. Callers must treat null as "extended features unavailable",
        /// not as an error. A null argument is the only case that throws.
        /// </summary>
        protected static IAdmWebUITypeConfiguration2 GetAdmConfiguration2(IAdmWebUITypeConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            IAdmWebUITypeConfiguration2 configuration2 = configuration as IAdmWebUITypeConfiguration2;
            if (configuration2 == null)
            {
                return null;
            }

            try
            {
                // A successful cast alone is not accepted. The probe call must also finish, and
                // any exception from it is swallowed and reported as null.
                configuration2.PingIAdmWebUITypeConfiguration2();
            }
            catch (Exception)
            {
                return null;
            }

            return configuration2;
        }

        /// <summary>
        /// Copies the create-mailbox settings field by field. The default mailbox database id is
        /// stored as a string and is parsed by ConvertToGuid, so a null, empty or malformed id all
        /// become null. For example, a malformed id that is read here and then written back through
        /// WriteCreateExchangeMailboxSettings is stored as null.
        /// </summary>
        protected static CreateExchangeMailboxSettings ReadCreateExchangeMailboxSettings(IAdmWebUICreateExchangeMailboxSettings source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return new CreateExchangeMailboxSettings(
                source.CustomAliasEnabled,
                source.CustomAlias,
                source.AliasHidden,
                source.DefaultMailboxDBEnabled,
                ConvertToGuid(source.DefaultMailboxDBId),
                source.TargetMailboxDBHidden);
        }

        /// <summary>
        /// Inverse of the read above. A null database Guid is written as null, and a present one is
        /// written in the hyphenated "D" form produced by ConvertToString.
        /// </summary>
        protected static void WriteCreateExchangeMailboxSettings(IAdmWebUICreateExchangeMailboxSettings target, CreateExchangeMailboxSettings source)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            target.CustomAliasEnabled = source.CustomAliasEnabled;
            target.CustomAlias = source.CustomAlias;
            target.AliasHidden = source.AliasHidden;
            target.DefaultMailboxDBEnabled = source.DefaultMailboxDBEnabled;
            target.DefaultMailboxDBId = ConvertToString(source.DefaultMailboxDBId);
            target.TargetMailboxDBHidden = source.TargetMailboxDBHidden;
        }

        /// <summary>
        /// Both database ids are parsed with ConvertToGuid. The constructor takes archive before
        /// mailbox database and pairs each limit's hidden flag before its value, which differs from
        /// the write order below, so keep these positional arguments in this order when editing.
        /// </summary>
        protected static MoveExchangeMailboxSettings ReadMoveExchangeMailboxSettings(IAdmWebUIMoveExchangeMailboxSettings source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return new MoveExchangeMailboxSettings(
                source.MoveMailboxMode,
                source.MoveMailboxModeHidden,
                ConvertToGuid(source.TargetArchiveDBId),
                source.TargetArchiveDBHidden,
                ConvertToGuid(source.TargetMailboxDBId),
                source.TargetMailboxDBHidden,
                source.BadItemLimitHidden,
                source.BadItemLimit,
                source.LargeItemLimitHidden,
                source.LargeItemLimit);
        }

        /// <summary>
        /// Each value is written next to its hidden flag. Guid ids go through ConvertToString, so
        /// an id read as null is stored as null.
        /// </summary>
        protected static void WriteMoveExchangeMailboxSettings(IAdmWebUIMoveExchangeMailboxSettings target, MoveExchangeMailboxSettings source)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            target.MoveMailboxMode = source.MoveMailboxMode;
            target.MoveMailboxModeHidden = source.MoveMailboxModeHidden;
            
            target.TargetMailboxDBId = ConvertToString(source.TargetMailboxDBId);
            target.TargetMailboxDBHidden = source.TargetMailboxDBHidden;

            target.TargetArchiveDBId = ConvertToString(source.TargetArchiveDBId);
            target.TargetArchiveDBHidden = source.TargetArchiveDBHidden;

            target.BadItemLimit = source.BadItemLimit;
            target.BadItemLimitHidden = source.BadItemLimitHidden;

            target.LargeItemLimit = source.LargeItemLimit;
            target.LargeItemLimitHidden = source.LargeItemLimitHidden;
        }

        /// <summary>
        /// Builds the full Exchange properties snapshot for one recipient type. The type only
        /// affects the General, MailFlow and MailboxFeatures groups; every other group is copied as
        /// stored. Sub-objects are used without null checks, and several are cast to their "2"
        /// interfaces directly, so a source that lacks one throws.
        /// </summary>
        protected static ExchangePropertiesSettings ReadExchangePropertiesSettings(
            IAdmWebUIExchangePropertiesSettings source, ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // General flags that do not apply to this recipient type come back false, whatever is
            // stored; see CreateGeneralSettings.
            ExchangeGeneralPropertiesSettings generalSettings = CreateGeneralSettings(source.General, recipientType);

            IAdmWebUIExchangeEmailAddressesSettings admEmailAddressesSettings = source.EmailAddresses;
            ExchangeEmailAddressesSettings emailAddressesSettings = new ExchangeEmailAddressesSettings(
                admEmailAddressesSettings.AutoUpdateBasedOnPolicyEnabled,
                admEmailAddressesSettings.EmailAddressesEnabled);

            IAdmWebUIExchangeMailboxUsageSettings admMailboxUsageSettings = source.MailboxUsage;
            ExchangeMailboxUsageSettings mailboxUsageSettings = new ExchangeMailboxUsageSettings(
                admMailboxUsageSettings.DeletedItemsRetentionEnabled,
                admMailboxUsageSettings.LastLogonEnabled,
                admMailboxUsageSettings.StorageQuotasEnabled,
                admMailboxUsageSettings.UsageInfoEnabled);

            ExchangeMailTipSettings mailTipSettings = new ExchangeMailTipSettings(source.MailTip.Enabled);

            IAdmWebUIExchangeDelegationSettings admDelegationSettings = source.Delegation;
            // Direct cast. The full-access sub-settings on the extended interface may still be
            // null, and CreateFullAccessSettings handles that case.
            IAdmWebUIExchangeDelegationSettings2 admDelegationSettings2 = (IAdmWebUIExchangeDelegationSettings2)admDelegationSettings;
            ExchangeDelegationSettings delegationSettings = new ExchangeDelegationSettings(
                admDelegationSettings.FullAccessEnabled,
                source.Delegation.SendAsEnabled,
                admDelegationSettings.SendOnBehalfOfEnabled,
                CreateFullAccessSettings(admDelegationSettings2.FullAccessSettings));

            IAdmWebUIExchangeMessageDeliveryRestrictionsSettings admMessageDeliveryRestrictionsSettings = source.MessageDeliveryRestrictions;
            ExchangeMessageDeliveryRestrictionsSettings messageDeliveryRestrictionsSettings = new ExchangeMessageDeliveryRestrictionsSettings(
                admMessageDeliveryRestrictionsSettings.AcceptMessagesFromEnabled,
                admMessageDeliveryRestrictionsSettings.RejectMessagesFromEnabled);

            IAdmWebUIExchangeMessageApprovalSettings admMessageApprovalSettings = source.MessageApproval;
            ExchangeMessageApprovalSettings messageApprovalSettings = new ExchangeMessageApprovalSettings(
                admMessageApprovalSettings.ModerationSwitchEnabled,
                admMessageApprovalSettings.ModeratorsEnabled,
                admMessageApprovalSettings.DoNotRequireMsgApprovalEnabled,
                admMessageApprovalSettings.NotificationsEnabled);

            // Which mail-flow parts are read depends on the recipient type; see
            // CreateExchangePropertyMailFlow.
            ExchangeMailFlowSettings mailFlowSettings = CreateExchangePropertyMailFlow(source.MailFlow, recipientType);

            ExchangeCalendarSettings calendarSettings = new ExchangeCalendarSettings(source.Calendar.Enabled);

            IAdmWebUIExchangeAutomaticRepliesSettings admAutomaticRepliesSettings = source.AutomaticReplies;
            IAdmWebUIExchangeAutomaticRepliesSettings2 admAutomaticRepliesSettings2 = (IAdmWebUIExchangeAutomaticRepliesSettings2)admAutomaticRepliesSettings;
            // The first four flags come from the base interface and the last three from the "2"
            // interface, in the constructor's positional order.
            ExchangeAutomaticRepliesSettings automaticRepliesSettings = new ExchangeAutomaticRepliesSettings(
                admAutomaticRepliesSettings.AutomaticRepliesSwitchEnabled,
                admAutomaticRepliesSettings.InsideMyOrganizationEnabled,
                admAutomaticRepliesSettings.OutsideMyOrganizationEnabled,
                admAutomaticRepliesSettings.TimePeriodEnabled,
                admAutomaticRepliesSettings2.BlockCalendarEnabled,
                admAutomaticRepliesSettings2.AutoDeclineNewInvitationsEnabled,
                admAutomaticRepliesSettings2.DeclineAllMeetingsEnabled);

            // Mailbox features always read features and policies, while their nested mail flow
            // depends on the recipient type.
            ExchangeMailboxFeaturesSettings mailboxFeaturesSettings = CreateExchangePropertyMailboxFeatures(source.MailboxFeatures, recipientType);

            // The four newer groups are reachable only through the "2" interface. Each helper
            // below returns defaults when its sub-object is null.
            IAdmWebUIExchangePropertiesSettings2 source2 = (IAdmWebUIExchangePropertiesSettings2)source;
            ExchangeBookingDelegatesSettings bookingDelegatesSettings = CreateBookingDelegatesSettings(source2.BookingDelegates);
            ExchangeBookingPoliciesSettings bookingPoliciesSettings = CreateBookingPoliciesSettings(source2.BookingPolicies);
            ExchangeCalendarPermissionsSettings calendarPermissionsSettings = CreateCalendarPermissionsSettings(source2.CalendarPermissions);
            ExchangeMembersSettings membersSettings = CreateMembersSettings(source2.Members);

            // The constructor's argument order differs from the order the groups were read above,
            // for example mailbox usage comes before email addresses here. Match positions by the
            // constructor, not by the read sequence.
            ExchangePropertiesSettings exchangeProperties = new ExchangePropertiesSettings(
                generalSettings,
                mailboxUsageSettings,
                emailAddressesSettings,
                mailboxFeaturesSettings,
                mailFlowSettings,
                messageDeliveryRestrictionsSettings,
                messageApprovalSettings,
                calendarSettings,
                mailTipSettings,
                delegationSettings,
                automaticRepliesSettings,
                bookingDelegatesSettings,
                bookingPoliciesSettings,
                calendarPermissionsSettings,
                membersSettings);

            return exchangeProperties;
        }

        /// <summary>
        /// Writes every group through the private overload family. The compiler picks each overload
        /// by the static type of the sub-object. Unlike the read, no recipient type is involved, so
        /// every flag is written as held in the source, including ones that the read forced to
        /// false.
        /// </summary>
        protected static void WriteExchangePropertiesSettings(IAdmWebUIExchangePropertiesSettings target, ExchangePropertiesSettings source)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Each call resolves to a different private overload, and the nested groups recurse
            // further down.
            WriteExchangePropertiesSettings(target.General, source.General);
            WriteExchangePropertiesSettings(target.EmailAddresses, source.EmailAddresses);
            WriteExchangePropertiesSettings(target.MailboxUsage, source.MailboxUsage);
            WriteExchangePropertiesSettings(target.MailTip, source.MailTip);
            WriteExchangePropertiesSettings(target.Delegation, source.Delegation);
            WriteExchangePropertiesSettings(target.MessageDeliveryRestrictions, source.MessageDeliveryRestrictions);
            WriteExchangePropertiesSettings(target.MessageApproval, source.MessageApproval);
            WriteExchangePropertiesSettings(target.MailFlow, source.MailFlow);
            WriteExchangePropertiesSettings(target.Calendar, source.Calendar);
            WriteExchangePropertiesSettings(target.AutomaticReplies, source.AutomaticReplies);
            WriteExchangePropertiesSettings(target.MailboxFeatures, source.MailboxFeatures);

            // Direct cast to reach the newer groups. Their writers skip a null interop sub-object,
            // so data for a group the target does not expose is dropped.
            IAdmWebUIExchangePropertiesSettings2 target2 = (IAdmWebUIExchangePropertiesSettings2)target;
            WriteExchangePropertiesSettings(target2.BookingDelegates, source.BookingDelegates);
            WriteExchangePropertiesSettings(target2.BookingPolicies, source.BookingPolicies);
            WriteExchangePropertiesSettings(target2.CalendarPermissions, source.CalendarPermissions);
            WriteExchangePropertiesSettings(target2.Members, source.Members);
        }

        /// <summary>
        /// When the extended full-access sub-object is absent, the defaults are
        /// DoNotShowDefaultDelegatesEnabled false and AllowControlAutoMappingFeatureEnabled true,
        /// in the same positional order as the branch above.
        /// </summary>
        private static ExchangeFullAccessSettings CreateFullAccessSettings(IAdmWebUIExchangeFullAccessSettings admSettings)
        {
            if (admSettings != null)
            {
                return new ExchangeFullAccessSettings(
                    admSettings.DoNotShowDefaultDelegatesEnabled,
                    admSettings.AllowControlAutoMappingFeatureEnabled);
            }
            else
            {
                return new ExchangeFullAccessSettings(false, true);
            }
        }

        /// <summary>
        /// Maps the general flags through a fourteen-argument constructor. The positions are:
        /// alias, archive database, custom attributes, expansion server, hide from address lists,
        /// mailbox database, MAPI rich text, send delivery reports, send out-of-office to
        /// originator, simple display name, capacity, address book policy, linked master account,
        /// linked mailbox. Each case passes the stored value only where it applies and false
        /// elsewhere.
        /// </summary>
        private static ExchangeGeneralPropertiesSettings CreateGeneralSettings(
            IAdmWebUIExchangeGeneralPropertiesSettings generalSettings, ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType)
        {
            // The cast runs before the switch, so the "2" interface is required for every
            // recipient type, including those that fall to the default.
            IAdmWebUIExchangeGeneralPropertiesSettings2 generalSettings2 = (IAdmWebUIExchangeGeneralPropertiesSettings2)generalSettings;
            switch (recipientType)
            {
                // Mailbox and linked mailbox users keep eight stored flags: alias, archive
                // database, custom attributes, hide, mailbox database, simple display name and the
                // two linked flags. The other six are forced to false.
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAILBOX_USER:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.LINKED_MAILBOX:
                {
                    ExchangeGeneralPropertiesSettings result = new ExchangeGeneralPropertiesSettings(
                        generalSettings.AliasEnabled,
                        generalSettings.ArchiveDatabaseEnabled,
                        generalSettings.CustomAttributesEnabled,
                        false,
                        generalSettings.HideFromExAddressListEnabled,
                        generalSettings.MailboxDatabaseEnabled,
                        false,
                        false,
                        false,
                        generalSettings.SimpleDisplayNameEnabled,
                        false,
                        false,
                        generalSettings2.LinkedMasterAccountEnabled,
                        generalSettings2.LinkedMailboxEnabled);
                    return result;
                }

                // Distribution groups keep the same six flags as mailbox users without the two
                // linked flags, so linked master account and linked mailbox are always false here.
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.DISTRIBUTION_GROUP:
                {
                    ExchangeGeneralPropertiesSettings result = new ExchangeGeneralPropertiesSettings(
                        generalSettings.AliasEnabled,
                        generalSettings.ArchiveDatabaseEnabled,
                        generalSettings.CustomAttributesEnabled,
                        false,
                        generalSettings.HideFromExAddressListEnabled,
                        generalSettings.MailboxDatabaseEnabled,
                        false,
                        false,
                        false,
                        generalSettings.SimpleDisplayNameEnabled,
                        false,
                        false,
                        false,
                        false);
                    return result;
                }

                // Mail users and contacts keep alias, custom attributes, hide, mailbox database,
                // capacity and address book policy. For example, a stored ArchiveDatabaseEnabled
                // of true on a mail contact reads as false.
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_USER:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_CONTACT:
                {
                    ExchangeGeneralPropertiesSettings result = new ExchangeGeneralPropertiesSettings(
                        generalSettings.AliasEnabled,
                        false,
                        generalSettings.CustomAttributesEnabled,
                        false,
                        generalSettings.HideFromExAddressListEnabled,
                        generalSettings.MailboxDatabaseEnabled,
                        false,
                        false,
                        false,
                        false,
                        generalSettings2.CapacityEnabled,
                        generalSettings2.AddressBookPolicyEnabled,
                        false,
                        false);
                    return result;
                }

                // The three mail-enabled types keep only four flags: alias, custom attributes,
                // hide from address lists and MAPI rich text format.
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_ENABLED_USER:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_ENABLED_CONTACT:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_ENABLED_GROUP:
                {
                    ExchangeGeneralPropertiesSettings result = new ExchangeGeneralPropertiesSettings(
                        generalSettings.AliasEnabled,
                        false,
                        generalSettings.CustomAttributesEnabled,
                        false,
                        generalSettings.HideFromExAddressListEnabled,
                        false,
                        generalSettings.MapiRichTextFormatEnabled,
                        false,
                        false,
                        false,
                        false,
                        false,
                        false,
                        false);
                    return result;
                }

                // Room mailboxes keep seven flags, including expansion server, delivery reports
                // and out-of-office to originator, which no other case reads.
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ROOM_MAILBOX:
                {
                    ExchangeGeneralPropertiesSettings result = new ExchangeGeneralPropertiesSettings(
                        generalSettings.AliasEnabled,
                        false,
                        generalSettings.CustomAttributesEnabled,
                        generalSettings.ExpansionServerEnabled,
                        generalSettings.HideFromExAddressListEnabled,
                        false,
                        false,
                        generalSettings.SendDeliveryReportsEnabled,
                        generalSettings.SendOofMsgToOriginatorEnabled,
                        generalSettings.SimpleDisplayNameEnabled,
                        false,
                        false,
                        false,
                        false);
                    return result;
                }

                // Any other recipient type gets the parameterless constructor, so none of the
                // stored general flags are used.
                default:
                    return new ExchangeGeneralPropertiesSettings();
            }
        }

        /// <summary>
        /// A null sub-object, which is possible for the newer groups, yields the parameterless
        /// defaults instead of throwing. The three helpers below follow the same rule.
        /// </summary>
        private static ExchangeBookingDelegatesSettings CreateBookingDelegatesSettings(IAdmWebUIExchangeBookingDelegatesSettings admSettings)
        {
            if (admSettings != null)
            {
                return new ExchangeBookingDelegatesSettings(
                    admSettings.DelegatesEnabled,
                    admSettings.BookingRequestsEnabled,
                    admSettings.OutOfPolicyRequestsEnabled);
            }
            else
            {
                return new ExchangeBookingDelegatesSettings();
            }
        }

        /// <summary>
        /// Same null handling as the booking delegates helper: null gives defaults, otherwise only
        /// the Enabled flag is copied.
        /// </summary>
        private static ExchangeBookingPoliciesSettings CreateBookingPoliciesSettings(IAdmWebUIExchangeBookingPoliciesSettings admSettings)
        {
            if (admSettings != null)
            {
                return new ExchangeBookingPoliciesSettings(admSettings.Enabled);
            }
            else
            {
                return new ExchangeBookingPoliciesSettings();
            }
        }

        /// <summary>
        /// Null gives defaults; otherwise only Enabled is copied.
        /// </summary>
        private static ExchangeCalendarPermissionsSettings CreateCalendarPermissionsSettings(IAdmWebUIExchangeCalendarPermissionsSettings admSettings)
        {
            if (admSettings != null)
            {
                return new ExchangeCalendarPermissionsSettings(admSettings.Enabled);
            }
            else
            {
                return new ExchangeCalendarPermissionsSettings();
            }
        }

        /// <summary>
        /// Null gives defaults; otherwise only Enabled is copied. On read, Members counts only
        /// toward the distribution group's enabled check.
        /// </summary>
        private static ExchangeMembersSettings CreateMembersSettings(IAdmWebUIExchangeMembersSettings admSettings)
        {
            if (admSettings != null)
            {
                return new ExchangeMembersSettings(admSettings.Enabled);
            }
            else
            {
                return new ExchangeMembersSettings();
            }
        }

        /// <summary>
        /// Builds the top-level mail flow. Delivery options are left at their defaults for every
        /// recipient type on this path. Delivery restrictions are read only for the three
        /// mail-enabled types, and size restrictions are read for those plus room mailboxes. For
        /// example, ROOM_MAILBOX gets its stored size flags but default delivery restrictions.
        /// </summary>
        private static ExchangeMailFlowSettings CreateExchangePropertyMailFlow(
            IAdmWebUIExchangeMailFlowSettings admSettings, ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType)
        {
            // Built empty and never filled from admSettings in this method.
            ExchangeDeliveryOptionsSettings deliveryOptions = new ExchangeDeliveryOptionsSettings();

            ExchangeMessageDeliveryRestrictionsSettings messageDeliveryRestrictions;
            switch (recipientType)
            {
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_ENABLED_USER:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_ENABLED_CONTACT:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_ENABLED_GROUP:
                    {
                        // admSettings is used only inside these branches, so for other recipient
                        // types its sub-objects are never accessed.
                        IAdmWebUIExchangeMessageDeliveryRestrictionsSettings admOptions = admSettings.MessageDeliveryRestrictions;
                        messageDeliveryRestrictions = new ExchangeMessageDeliveryRestrictionsSettings(
                            admOptions.AcceptMessagesFromEnabled,
                            admOptions.RejectMessagesFromEnabled);
                        break;
                    }

                default:
                    messageDeliveryRestrictions = new ExchangeMessageDeliveryRestrictionsSettings();
                    break;
            }

            ExchangeMessageSizeRestrictionsSettings messageSizeRestrictions;
            switch (recipientType)
            {
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_ENABLED_USER:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_ENABLED_CONTACT:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_ENABLED_GROUP:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ROOM_MAILBOX:
                    {
                        // Room mailboxes join the mail-enabled types here but not in the
                        // delivery-restrictions switch above.
                        IAdmWebUIExchangeMessageSizeRestrictionsSettings admOptions = admSettings.MessageSizeRestrictions;
                        messageSizeRestrictions = new ExchangeMessageSizeRestrictionsSettings(
                            admOptions.MaxReceivingMessageSizeEnabled,
                            admOptions.MaxSendingMessageSizeEnabled);
                        break;
                    }

                default:
                    messageSizeRestrictions = new ExchangeMessageSizeRestrictionsSettings();
                    break;
            }

            return new ExchangeMailFlowSettings(deliveryOptions, messageDeliveryRestrictions, messageSizeRestrictions);
        }

        /// <summary>
        /// Features and policies are read for every recipient type. Only the nested mail flow
        /// depends on the type. The features sub-object is cast to its "2" interface directly to
        /// reach the mobile-device flags.
        /// </summary>
        private static ExchangeMailboxFeaturesSettings CreateExchangePropertyMailboxFeatures(
            IAdmWebUIExchangeMailboxFeaturesSettings admSettings, ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType)
        {
            IAdmWebUIExchangeFeaturesSettings admSectionFeatures = admSettings.Features;
            IAdmWebUIExchangeFeaturesSettings2 admSectionFeatures2 = (IAdmWebUIExchangeFeaturesSettings2)admSectionFeatures;
            ExchangeFeaturesSettings features = new ExchangeFeaturesSettings(
                admSectionFeatures.UnifiedMessagingEnabled,
                admSectionFeatures.ExchangeActiveSyncEnabled,
                admSectionFeatures.OwaForDevicesEnabled,
                admSectionFeatures.OutlookWebAppEnabled,
                admSectionFeatures.ImapEnabled,
                admSectionFeatures.Pop3Enabled,
                admSectionFeatures.MapiEnabled,
                admSectionFeatures.RetentionHoldEnabled,
                admSectionFeatures.LitigationHoldEnabled,
                admSectionFeatures.ArchivingEnabled,
                admSectionFeatures2.MobileDevicesEnabled,
                CreateMobileDevicesSettings(admSectionFeatures2.MobileDevicesSettings));

            // Uses a different type filter from the top-level mail flow, so the same recipient
            // type can get real values in one place and defaults in the other.
            ExchangeMailFlowSettings mailFlowSettings = CreateExchangeMailboxFeaturesMailFlow(admSettings.MailFlowSettings, recipientType);

            IAdmWebUIExchangePoliciesSettings admPolicies = admSettings.Policies;
            ExchangePoliciesSettings policies = new ExchangePoliciesSettings(
                admPolicies.AddressBookPolicyEnabled,
                admPolicies.ManagedFolderPolicyEnabled,
                admPolicies.RetentionPolicyEnabled,
                admPolicies.RoleAssignmentPolicyEnabled,
                admPolicies.SharingPolicyEnabled);

            return new ExchangeMailboxFeaturesSettings(policies, features, mailFlowSettings);
        }

        /// <summary>
        /// Reads only for mailbox users, distribution groups and linked mailboxes; every other type
        /// gets default mail-flow settings. For example, ROOM_MAILBOX gets its size restrictions in
        /// the top-level mail flow but all defaults here.
        /// </summary>
        private static ExchangeMailFlowSettings CreateExchangeMailboxFeaturesMailFlow(
            IAdmWebUIExchangeMailFlowSettings admSettings, ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType)
        {
            switch (recipientType)
            {
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAILBOX_USER:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.DISTRIBUTION_GROUP:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.LINKED_MAILBOX:
                    break;

                default:
                    return new ExchangeMailFlowSettings();
            }

            // Reached only after the filter above, so admSettings is used only for the three
            // listed types.
            IAdmWebUIExchangeDeliveryOptionsSettings admDelivery = admSettings.DeliveryOptions;
            ExchangeDeliveryOptionsSettings deliveryOptions = new ExchangeDeliveryOptionsSettings(
                admDelivery.ForwardingAddressEnabled,
                admDelivery.RecipientsLimitsEnabled);

            IAdmWebUIExchangeMessageDeliveryRestrictionsSettings admRestriction = admSettings.MessageDeliveryRestrictions;
            ExchangeMessageDeliveryRestrictionsSettings messageDeliveryRestrictions = new ExchangeMessageDeliveryRestrictionsSettings(
                admRestriction.AcceptMessagesFromEnabled,
                admRestriction.RejectMessagesFromEnabled);

            IAdmWebUIExchangeMessageSizeRestrictionsSettings admMsgRestriction = admSettings.MessageSizeRestrictions;
            ExchangeMessageSizeRestrictionsSettings messageSizeRestrictions = new ExchangeMessageSizeRestrictionsSettings(
                admMsgRestriction.MaxReceivingMessageSizeEnabled,
                admMsgRestriction.MaxSendingMessageSizeEnabled);

            return new ExchangeMailFlowSettings(deliveryOptions, messageDeliveryRestrictions, messageSizeRestrictions);
        }

        /// <summary>
        /// The mobile-device sub-object from the "2" features interface may be null, in which case
        /// the defaults are returned.
        /// </summary>
        private static ExchangeMobileDevicesSettings CreateMobileDevicesSettings(IAdmWebUIExchangeMobileDevicesSettings admSettings)
        {
            if (admSettings != null)
            {
                return new ExchangeMobileDevicesSettings(
                    admSettings.AllowOperationEnabled,
                    admSettings.BlockOperationEnabled,
                    admSettings.WipeOperationEnabled,
                    admSettings.DeleteOperationEnabled);
            }
            else
            {
                return new ExchangeMobileDevicesSettings();
            }
        }

        /// <summary>
        /// The private WriteExchangePropertiesSettings overloads form one family, each chosen by
        /// its parameter types. Most assume non-null arguments; only those for sub-objects that the
        /// newer interfaces may leave null check the interop side.
        /// </summary>
        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeMailboxFeaturesSettings adm, ExchangeMailboxFeaturesSettings data)
        {
            WriteExchangePropertiesSettings(adm.Policies, data.Policies);
            WriteExchangePropertiesSettings(adm.Features, data.Features);
            WriteExchangePropertiesSettings(adm.MailFlowSettings, data.MailFlowSettings);
        }

        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeFeaturesSettings adm, ExchangeFeaturesSettings data)
        {
            adm.OutlookWebAppEnabled = data.OutlookWebAppEnabled;
            adm.ExchangeActiveSyncEnabled = data.ExchangeActiveSyncEnabled;
            adm.OwaForDevicesEnabled = data.OwaForDevicesEnabled;
            adm.UnifiedMessagingEnabled = data.UnifiedMessagingEnabled;
            adm.MapiEnabled = data.MapiEnabled;
            adm.Pop3Enabled = data.Pop3Enabled;
            adm.ImapEnabled = data.ImapEnabled;
            adm.ArchivingEnabled = data.ArchivingEnabled;
            adm.RetentionHoldEnabled = data.RetentionHoldEnabled;
            adm.LitigationHoldEnabled = data.LitigationHoldEnabled;

            // The mobile-device flag and its sub-settings exist only on the "2" interface. The
            // nested writer ignores a null sub-object.
            IAdmWebUIExchangeFeaturesSettings2 adm2 = (IAdmWebUIExchangeFeaturesSettings2)adm;
            adm2.MobileDevicesEnabled = data.MobileDevicesEnabled;
            WriteExchangePropertiesSettings(adm2.MobileDevicesSettings, data.MobileDevicesSettings);
        }

        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangePoliciesSettings adm, ExchangePoliciesSettings data)
        {
            adm.ManagedFolderPolicyEnabled = data.ManagedFolderPolicyEnabled;
            adm.SharingPolicyEnabled = data.SharingPolicyEnabled;
            adm.RoleAssignmentPolicyEnabled = data.RoleAssignmentPolicyEnabled;
            adm.RetentionPolicyEnabled = data.RetentionPolicyEnabled;
            adm.AddressBookPolicyEnabled = data.AddressBookPolicyEnabled;
        }

        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeAutomaticRepliesSettings adm, ExchangeAutomaticRepliesSettings data)
        {
            adm.AutomaticRepliesSwitchEnabled = data.AutomaticRepliesSwitchEnabled;
            adm.TimePeriodEnabled = data.TimePeriodEnabled;
            adm.InsideMyOrganizationEnabled = data.InsideMyOrganizationEnabled;
            adm.OutsideMyOrganizationEnabled = data.OutsideMyOrganizationEnabled;

            // Direct cast; the three calendar-related reply flags exist only on the "2" interface.
            IAdmWebUIExchangeAutomaticRepliesSettings2 adm2 = (IAdmWebUIExchangeAutomaticRepliesSettings2)adm;
            adm2.BlockCalendarEnabled = data.BlockCalendarEnabled;
            adm2.AutoDeclineNewInvitationsEnabled = data.AutoDeclineNewInvitationsEnabled;
            adm2.DeclineAllMeetingsEnabled = data.DeclineAllMeetingsEnabled;
        }

        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeCalendarSettings adm, ExchangeCalendarSettings data)
        {
            adm.Enabled = data.Enabled;
        }

        /// <summary>
        /// Writes all three parts, so defaults produced on read for recipient types that skip them
        /// are stored as those defaults.
        /// </summary>
        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeMailFlowSettings adm, ExchangeMailFlowSettings data)
        {
            WriteExchangePropertiesSettings(adm.DeliveryOptions, data.DeliveryOptions);
            WriteExchangePropertiesSettings(adm.MessageSizeRestrictions, data.MessageSizeRestrictions);
            WriteExchangePropertiesSettings(adm.MessageDeliveryRestrictions, data.MessageDeliveryRestrictions);
        }

        /// <summary>
        /// A null interop sub-object means the target has nowhere to keep these flags, so the
        /// values are dropped without error.
        /// </summary>
        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeMobileDevicesSettings adm, ExchangeMobileDevicesSettings data)
        {
            if (adm != null)
            {
                adm.AllowOperationEnabled = data.AllowOperationEnabled;
                adm.BlockOperationEnabled = data.BlockOperationEnabled;
                adm.WipeOperationEnabled = data.WipeOperationEnabled;
                adm.DeleteOperationEnabled = data.DeleteOperationEnabled;
            }
        }

        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeMessageSizeRestrictionsSettings adm, ExchangeMessageSizeRestrictionsSettings data)
        {
            adm.MaxReceivingMessageSizeEnabled = data.MaxReceivingMessageSizeEnabled;
            adm.MaxSendingMessageSizeEnabled = data.MaxSendingMessageSizeEnabled;
        }

        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeDeliveryOptionsSettings adm, ExchangeDeliveryOptionsSettings data)
        {
            adm.ForwardingAddressEnabled = data.ForwardingAddressEnabled;
            adm.RecipientsLimitsEnabled = data.RecipientsLimitsEnabled;
        }

        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeMessageApprovalSettings adm, ExchangeMessageApprovalSettings data)
        {
            adm.ModerationSwitchEnabled = data.ModerationSwitchEnabled;
            adm.ModeratorsEnabled = data.ModeratorsEnabled;
            adm.DoNotRequireMsgApprovalEnabled = data.DoNotRequireMsgApprovalEnabled;
            adm.NotificationsEnabled = data.NotificationsEnabled;
        }

        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeMessageDeliveryRestrictionsSettings adm, ExchangeMessageDeliveryRestrictionsSettings data)
        {
            adm.AcceptMessagesFromEnabled = data.AcceptMessagesFromEnabled;
            adm.RejectMessagesFromEnabled = data.RejectMessagesFromEnabled;
        }

        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeDelegationSettings adm, ExchangeDelegationSettings data)
        {
            adm.SendAsEnabled = data.SendAsEnabled;
            adm.SendOnBehalfOfEnabled = data.SendOnBehalfOfEnabled;
            adm.FullAccessEnabled = data.FullAccessEnabled;

            // Full-access settings are reached through the "2" interface, and the writer below
            // skips them when they are null.
            WriteExchangePropertiesSettings(((IAdmWebUIExchangeDelegationSettings2)adm).FullAccessSettings, data.FullAccessSettings);
        }

        /// <summary>
        /// Skips a null interop object, matching the read side, which substitutes defaults in that
        /// case.
        /// </summary>
        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeFullAccessSettings adm, ExchangeFullAccessSettings data)
        {
            if (adm != null)
            {
                adm.DoNotShowDefaultDelegatesEnabled = data.DoNotShowDefaultDelegatesEnabled;
                adm.AllowControlAutoMappingFeatureEnabled = data.AllowControlAutoMappingFeatureEnabled;
            }
        }

        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeMailTipSettings adm, ExchangeMailTipSettings data)
        {
            adm.Enabled = data.Enabled;
        }

        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeMailboxUsageSettings adm, ExchangeMailboxUsageSettings data)
        {
            adm.UsageInfoEnabled = data.UsageInfoEnabled;
            adm.LastLogonEnabled = data.LastLogonEnabled;
            adm.StorageQuotasEnabled = data.StorageQuotasEnabled;
            adm.DeletedItemsRetentionEnabled = data.DeletedItemsRetentionEnabled;
        }

        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeEmailAddressesSettings adm, ExchangeEmailAddressesSettings data)
        {
            adm.EmailAddressesEnabled = data.EmailAddressesEnabled;
            adm.AutoUpdateBasedOnPolicyEnabled = data.AutoUpdateBasedOnPolicyEnabled;
        }

        /// <summary>
        /// Writes all fourteen flags whatever the recipient type. Values forced to false on read
        /// become stored false; for example, a configuration read as a mail contact and written
        /// back stores ArchiveDatabaseEnabled as false.
        /// </summary>
        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeGeneralPropertiesSettings adm, ExchangeGeneralPropertiesSettings data)
        {
            adm.AliasEnabled = data.AliasEnabled;
            adm.SimpleDisplayNameEnabled = data.SimpleDisplayNameEnabled;
            adm.HideFromExAddressListEnabled = data.HideFromExAddressListEnabled;
            adm.MailboxDatabaseEnabled = data.MailboxDatabaseEnabled;
            adm.ExpansionServerEnabled = data.ExpansionServerEnabled;
            adm.SendOofMsgToOriginatorEnabled = data.SendOofMsgToOriginatorEnabled;
            adm.SendDeliveryReportsEnabled = data.SendDeliveryReportsEnabled;
            adm.MapiRichTextFormatEnabled = data.MapiRichTextFormatEnabled;
            adm.ArchiveDatabaseEnabled = data.ArchiveDatabaseEnabled;
            adm.CustomAttributesEnabled = data.CustomAttributesEnabled;

            // The last four flags live only on the "2" interface.
            IAdmWebUIExchangeGeneralPropertiesSettings2 adm2 = (IAdmWebUIExchangeGeneralPropertiesSettings2)adm;
            adm2.CapacityEnabled = data.CapacityEnabled;
            adm2.AddressBookPolicyEnabled = data.AddressBookPolicyEnabled;
            adm2.LinkedMasterAccountEnabled = data.LinkedMasterAccountEnabled;
            adm2.LinkedMailboxEnabled = data.LinkedMailboxEnabled;
        }

        /// <summary>
        /// Null-skipping writers for the four newer groups, mirroring the readers that return
        /// defaults when these sub-objects are null.
        /// </summary>
        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeBookingDelegatesSettings adm, ExchangeBookingDelegatesSettings data)
        {
            if (adm != null)
            {
                adm.DelegatesEnabled = data.DelegatesEnabled;
                adm.BookingRequestsEnabled = data.BookingRequestsEnabled;
                adm.OutOfPolicyRequestsEnabled = data.OutOfPolicyRequestsEnabled;
            }
        }

        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeBookingPoliciesSettings adm, ExchangeBookingPoliciesSettings data)
        {
            if (adm != null)
            {
                adm.Enabled = data.Enabled;
            }
        }

        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeCalendarPermissionsSettings adm, ExchangeCalendarPermissionsSettings data)
        {
            if (adm != null)
            {
                adm.Enabled = data.Enabled;
            }
        }

        private static void WriteExchangePropertiesSettings(IAdmWebUIExchangeMembersSettings adm, ExchangeMembersSettings data)
        {
            if (adm != null)
            {
                adm.Enabled = data.Enabled;
            }
        }



        /// <summary>
        /// The enabled flag can only be narrowed: false stays false, and true is kept only if at
        /// least one group relevant to the recipient type has an enabled setting. A null settings
        /// object throws.
        /// </summary>
        protected static ExchangePropertiesSettingsRecipientType CreateExchangeSettingsRecipientType(
            bool enabled, ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType, ExchangePropertiesSettings propertiesSettings)
        {
            if (propertiesSettings == null)
            {
                throw new ArgumentNullException("propertiesSettings");
            }

            if (enabled)
            {
                enabled = IsExchangeSettingsRecipientTypeEnabled(recipientType, propertiesSettings);
            }
            return new ExchangePropertiesSettingsRecipientType(enabled, recipientType, propertiesSettings);
        }

        /// <summary>
        /// Lists which groups count for each recipient type. For example, a MAIL_CONTACT whose only
        /// enabled flags are in MailboxUsage returns false, because MailboxUsage is not in its
        /// list. Each group is cast to ExchangePropertiesSettingsContainer, so every group object
        /// must derive from it. Unlisted types return false.
        /// </summary>
        private static bool IsExchangeSettingsRecipientTypeEnabled(
            ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType, ExchangePropertiesSettings propertiesSettings)
        {
            switch (recipientType)
            {
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAILBOX_USER:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.LINKED_MAILBOX:
                    return IsExchangeSettingsMailboxUserEnabled(propertiesSettings);

                // Distribution groups count everything a mailbox user does, plus Members.
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.DISTRIBUTION_GROUP:
                    return IsExchangeSettingsMailboxUserEnabled(propertiesSettings)
                        || ((ExchangePropertiesSettingsContainer)propertiesSettings.Members).isAtLeastOneSettingsEnabled();

                // Mail users and contacts count seven groups, including calendar and both booking
                // groups, but not MailFlow or MailboxUsage.
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_USER:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_CONTACT:
                    return ((ExchangePropertiesSettingsContainer)propertiesSettings.General).isAtLeastOneSettingsEnabled()
                        || ((ExchangePropertiesSettingsContainer)propertiesSettings.EmailAddresses).isAtLeastOneSettingsEnabled()
                        || ((ExchangePropertiesSettingsContainer)propertiesSettings.Calendar).isAtLeastOneSettingsEnabled()
                        || ((ExchangePropertiesSettingsContainer)propertiesSettings.MailTip).isAtLeastOneSettingsEnabled()
                        || ((ExchangePropertiesSettingsContainer)propertiesSettings.Delegation).isAtLeastOneSettingsEnabled()
                        || ((ExchangePropertiesSettingsContainer)propertiesSettings.BookingDelegates).isAtLeastOneSettingsEnabled()
                        || ((ExchangePropertiesSettingsContainer)propertiesSettings.BookingPolicies).isAtLeastOneSettingsEnabled();

                // The mail-enabled types count only General, EmailAddresses, MailFlow and MailTip.
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_ENABLED_USER:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_ENABLED_CONTACT:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_ENABLED_GROUP:
                    return ((ExchangePropertiesSettingsContainer)propertiesSettings.General).isAtLeastOneSettingsEnabled()
                        || ((ExchangePropertiesSettingsContainer)propertiesSettings.EmailAddresses).isAtLeastOneSettingsEnabled()
                        || ((ExchangePropertiesSettingsContainer)propertiesSettings.MailFlow).isAtLeastOneSettingsEnabled()
                        || ((ExchangePropertiesSettingsContainer)propertiesSettings.MailTip).isAtLeastOneSettingsEnabled();

                // Room mailboxes count seven groups, including the top-level message delivery
                // restrictions and message approval groups, which no other type checks.
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ROOM_MAILBOX:
                    return ((ExchangePropertiesSettingsContainer)propertiesSettings.General).isAtLeastOneSettingsEnabled()
                        || ((ExchangePropertiesSettingsContainer)propertiesSettings.EmailAddresses).isAtLeastOneSettingsEnabled()
                        || ((ExchangePropertiesSettingsContainer)propertiesSettings.MailFlow).isAtLeastOneSettingsEnabled()
                        || ((ExchangePropertiesSettingsContainer)propertiesSettings.MailTip).isAtLeastOneSettingsEnabled()
                        || ((ExchangePropertiesSettingsContainer)propertiesSettings.Delegation).isAtLeastOneSettingsEnabled()
                        || ((ExchangePropertiesSettingsContainer)propertiesSettings.MessageDeliveryRestrictions).isAtLeastOneSettingsEnabled()
                        || ((ExchangePropertiesSettingsContainer)propertiesSettings.MessageApproval).isAtLeastOneSettingsEnabled();

                // Any type not listed leaves the switch and returns false below, which disables it
                // whatever the caller passed.
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// The eight groups shared by mailbox users, linked mailboxes and distribution groups. The
        /// checks short-circuit at the first group that has an enabled setting.
        /// </summary>
        private static bool IsExchangeSettingsMailboxUserEnabled(ExchangePropertiesSettings propertiesSettings)
        {
            return ((ExchangePropertiesSettingsContainer)propertiesSettings.General).isAtLeastOneSettingsEnabled()
                || ((ExchangePropertiesSettingsContainer)propertiesSettings.MailboxUsage).isAtLeastOneSettingsEnabled()
                || ((ExchangePropertiesSettingsContainer)propertiesSettings.EmailAddresses).isAtLeastOneSettingsEnabled()
                || ((ExchangePropertiesSettingsContainer)propertiesSettings.MailboxFeatures).isAtLeastOneSettingsEnabled()
                || ((ExchangePropertiesSettingsContainer)propertiesSettings.MailTip).isAtLeastOneSettingsEnabled()
                || ((ExchangePropertiesSettingsContainer)propertiesSettings.Delegation).isAtLeastOneSettingsEnabled()
                || ((ExchangePropertiesSettingsContainer)propertiesSettings.AutomaticReplies).isAtLeastOneSettingsEnabled()
                || ((ExchangePropertiesSettingsContainer)propertiesSettings.CalendarPermissions).isAtLeastOneSettingsEnabled();
        }



        /// <summary>
        /// The four mailbox-kind flags come from the "2" interface, which is cast directly, so the
        /// source must implement it.
        /// </summary>
        protected static MembersFilterSettings ReadMembersFilterSettings(IAdmWebUIMembersFilterSettings source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            var source2 = ((IAdmWebUIMembersFilterSettings2)source);
            var result = new MembersFilterSettings(
                source.SelectionFilterEnabled,
                source.UsersSearchEnabled,
                source.DisabledUsersSearchEnabled,
                source.EnabledUsersSearchEnabled,
                source.GroupsSearchEnabled,
                source.ContactsSearchEnabled,
                source.ComputersSearchEnabled,
                source.LdapFilterEnabled, 
                source.LdapFilter,
                source2.MailboxesEnabled,
                source2.LinkedMailboxesEnabled,
                source2.RoomMailboxesEnabled,
                source2.EquipmentMailboxesEnabled);
            return result;
        }

        /// <summary>
        /// A null source leaves the target unchanged instead of clearing it; only a null target
        /// throws. The group filter, reset-password, change-password and restore writers below
        /// follow the same rule.
        /// </summary>
        protected static void WriteMembersFilterSettings(IAdmWebUIMembersFilterSettings target, MembersFilterSettings source)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (source != null)
            {
                target.SelectionFilterEnabled = source.SelectionFilterEnabled;
                target.UsersSearchEnabled = source.UsersSearchEnabled;
                target.DisabledUsersSearchEnabled = source.DisabledUsersSearchEnabled;
                target.EnabledUsersSearchEnabled = source.EnabledUsersSearchEnabled;
                target.GroupsSearchEnabled = source.GroupsSearchEnabled;
                target.ContactsSearchEnabled = source.ContactsSearchEnabled;
                target.ComputersSearchEnabled = source.ComputersSearchEnabled;
                target.LdapFilterEnabled = source.LdapFilterEnabled;
                target.LdapFilter = source.LdapFilter;
                // The extended interface is cast only when there is a source to copy.
                var target2 = ((IAdmWebUIMembersFilterSettings2) target);
                target2.MailboxesEnabled = source.MailboxesEnabled;
                target2.LinkedMailboxesEnabled = source.LinkedMailboxesEnabled;
                target2.RoomMailboxesEnabled = source.RoomMailboxesEnabled;
                target2.EquipmentMailboxesEnabled = source.EquipmentMailboxesEnabled;
            }
        }

        /// <summary>
        /// Copies the group-type filter field by field, including the LDAP filter text and its
        /// enabled flag.
        /// </summary>
        protected static GroupFilterSettings ReadGroupFilterSettings(IAdmWebUIGroupFilterSettings source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            GroupFilterSettings result = new GroupFilterSettings(
                source.GroupTypeFilterEnabled,
                source.SearchForLocalGroupsEnabled,
                source.SearchForGlobalGroupsEnabled,
                source.SearchForUniversalGroupsEnabled,
                source.SearchForSecurityGroupsEnabled,
                source.SearchForDistributionGroupsEnabled,
                source.LdapFilterEnabled,
                source.LdapFilter);
            return result;
        }

        /// <summary>
        /// Null source means the target is not changed.
        /// </summary>
        protected static void WriteGroupFilterSettings(IAdmWebUIGroupFilterSettings target, GroupFilterSettings source)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (source != null)
            {
                target.GroupTypeFilterEnabled = source.GroupTypeFilterEnabled;
                target.SearchForLocalGroupsEnabled = source.SearchForLocalGroupsEnabled;
                target.SearchForGlobalGroupsEnabled = source.SearchForGlobalGroupsEnabled;
                target.SearchForUniversalGroupsEnabled = source.SearchForUniversalGroupsEnabled;
                target.SearchForSecurityGroupsEnabled = source.SearchForSecurityGroupsEnabled;
                target.SearchForDistributionGroupsEnabled = source.SearchForDistributionGroupsEnabled;
                target.LdapFilterEnabled = source.LdapFilterEnabled;
                target.LdapFilter = source.LdapFilter;
            }
        }

        /// <summary>
        /// Only the parameter list is converted, and customCommandInfo supplies the raw-to-typed
        /// conversion for each parameter id.
        /// </summary>
        protected static CustomCommandSettings ReadCustomCommandSettings(IAdmWebUICustomCommandSettings source, ICustomCommandInfo customCommandInfo)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (customCommandInfo == null)
            {
                throw new ArgumentNullException("customCommandInfo");
            }

            CustomCommandSettings result = new CustomCommandSettings(
                CreateCustomCommandParametersSettings(source.Parameters, customCommandInfo));

            return result;
        }

        /// <summary>
        /// A null source or an empty parameter list sets target.Parameters to null, so "no
        /// settings" and "no parameters" are stored the same way.
        /// </summary>
        protected static void WriteCustomCommandSettings(IAdmWebUICustomCommandSettings target, CustomCommandSettings source, ICustomCommandInfo customCommandInfo)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (customCommandInfo == null)
            {
                throw new ArgumentNullException("customCommandInfo");
            }

            if (source == null || source.Parameters.Length == 0)
            {
                target.Parameters = null;
                return;
            }

            List<IAdmWebUICustomCommandParameterSetting> admParameterSettings = new List<IAdmWebUICustomCommandParameterSetting>(source.Parameters.Length);
            // customCommandInfo must also implement ICustomCommandParameterValueConvert; otherwise
            // the cast throws InvalidCastException. The read side has the same requirement.
            ICustomCommandParameterValueConvert converter = (ICustomCommandParameterValueConvert)customCommandInfo;
            foreach (CustomCommandParameterSetting parameter in source.Parameters)
            {
                AdmWebUICustomCommandParameterSetting admSettings = new AdmWebUICustomCommandParameterSetting();
                admSettings.Id = parameter.Id;
                admSettings.IsOverridden = parameter.IsOverridden;
                admSettings.IsReadonly = parameter.IsReadonly;
                admSettings.IsVisible = parameter.IsVisible;
                // The converter is called only for a present default. A parameter without one
                // leaves DefaultValue at whatever the new object's constructor set.
                if (parameter.DefaultValue != null)
                {
                    admSettings.DefaultValue = converter.ConvertToRaw(parameter.Id, parameter.DefaultValue.GetValue());
                }
                admParameterSettings.Add(admSettings);
            }

            // Replaces the target's whole parameter array; settings not in the source are not
            // kept.
            target.Parameters = admParameterSettings.ToArray();
        }

        /// <summary>
        /// A parameter whose raw default the converter cannot turn into a value (null result) is
        /// dropped. For example, three stored parameters of which one does not convert give a
        /// two-element array, and writing that back stores only the two.
        /// </summary>
        private static CustomCommandParameterSetting[] CreateCustomCommandParametersSettings(IAdmWebUICustomCommandParameterSetting[] admParameterSettings, ICustomCommandInfo customCommandInfo)
        {
            List<CustomCommandParameterSetting> commandParameterSettings = new List<CustomCommandParameterSetting>(admParameterSettings.Length);
            ICustomCommandParameterValueConvert converter = (ICustomCommandParameterValueConvert)customCommandInfo;
            foreach (IAdmWebUICustomCommandParameterSetting parameter in admParameterSettings)
            {
                ParameterBaseValue defaultValue = converter.ConvertFromRaw(parameter.Id, parameter.DefaultValue);
                if (defaultValue != null)
                {
                    commandParameterSettings.Add(new CustomCommandParameterSetting(parameter.Id, parameter.IsOverridden, defaultValue, parameter.IsReadonly, parameter.IsVisible));
                }
            }
            return commandParameterSettings.ToArray();
        }

        /// <summary>
        /// The must-change and all-password option sub-objects are read without null checks.
        /// </summary>
        protected static ResetPasswordSettings ReadResetPasswordSettings(IAdmWebUIResetPasswordSettings source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            MustChangePasswordOptions mustChangeOptions = CreateMustChangePasswordOptions(source.MustChangePasswordOptions);
            AllPasswordOptions passwordOptions = CreateAllPasswordOptions(source.AllPasswordOptions);
            
            ResetPasswordSettings result = new ResetPasswordSettings(
                source.DefaultTemplate,
                source.IsPasswordReadOnly,
                source.IsGenerateLinkVisible,
                source.IsSpelloutLinkVisible,
                source.IsViewPasswordPolicyLinkVisible,
                source.IsUnlockAccountEnabled,
                source.IsSendSmsVerificationEnabled,
                source.Mode,
                source.IsModifyAccountOptionsEnabled,
                mustChangeOptions,
                passwordOptions);
            return result;
        }

        /// <summary>
        /// Null source is a no-op. The nested option objects are fetched from the target's getters
        /// and filled in place.
        /// </summary>
        protected static void WriteResetPasswordSettings(IAdmWebUIResetPasswordSettings target, ResetPasswordSettings source)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (source != null)
            {
                target.DefaultTemplate = source.DefaultTemplate;
                target.IsPasswordReadOnly = source.IsPasswordReadOnly;
                target.IsGenerateLinkVisible = source.IsGenerateLinkVisible;
                target.IsSpelloutLinkVisible = source.IsSpelloutLinkVisible;
                target.IsViewPasswordPolicyLinkVisible = source.IsViewPasswordPolicyLinkVisible;
                target.IsUnlockAccountEnabled = source.IsUnlockAccountEnabled;
                target.IsSendSmsVerificationEnabled = source.IsSendSmsVerificationEnabled;
                target.IsModifyAccountOptionsEnabled = source.IsModifyAccountOptionsEnabled;
                target.Mode = source.Mode;
                WriteMustChangePasswordOptions(target.MustChangePasswordOptions, source.MustChangePasswordOptions);
                WriteAllPasswordOptions(target.AllPasswordOptions, source.AllPasswordOptions);
            }
        }

        /// <summary>
        /// Reads the three must-change options. Null input is not checked here.
        /// </summary>
        private static MustChangePasswordOptions CreateMustChangePasswordOptions(IAdmWebUIMustChangePasswordOptions admSettings)
        {
            MustChangePasswordOptions result = new MustChangePasswordOptions(
                admSettings.IsVisible,
                admSettings.IsReadOnly,
                admSettings.MustChangePasswordAtNextLogonDefaultValue);
            return result;
        }

        /// <summary>
        /// Reads the six account-option defaults in constructor order.
        /// </summary>
        private static AllPasswordOptions CreateAllPasswordOptions(IAdmWebUIAllPasswordOptions admSettings)
        {
            AllPasswordOptions result = new AllPasswordOptions(
                admSettings.IsVisible,
                admSettings.IsReadOnly,
                admSettings.MustChangePasswordAtNextLogonDefaultValue,
                admSettings.CannotChangePasswordDefaultValue,
                admSettings.PasswordNeverExpiresDefaultValue,
                admSettings.LoadAccountOptionsForSingleUser);
            return result;
        }

        /// <summary>
        /// Written onto the object returned by the target getter; nothing is assigned back.
        /// </summary>
        private static void WriteMustChangePasswordOptions(IAdmWebUIMustChangePasswordOptions admParameters, MustChangePasswordOptions parameters)
        {
            admParameters.IsVisible = parameters.IsVisible;
            admParameters.IsReadOnly = parameters.IsReadOnly;
            admParameters.MustChangePasswordAtNextLogonDefaultValue = parameters.MustChangePasswordAtNextLogonDefaultValue;
        }

        private static void WriteAllPasswordOptions(IAdmWebUIAllPasswordOptions admParameters, AllPasswordOptions parameters)
        {
            admParameters.IsVisible = parameters.IsVisible;
            admParameters.IsReadOnly = parameters.IsReadOnly;
            admParameters.MustChangePasswordAtNextLogonDefaultValue = parameters.MustChangePasswordAtNextLogonDefaultValue;
            admParameters.CannotChangePasswordDefaultValue = parameters.CannotChangePasswordDefaultValue;
            admParameters.PasswordNeverExpiresDefaultValue = parameters.PasswordNeverExpiresDefaultValue;
            admParameters.LoadAccountOptionsForSingleUser = parameters.LoadAccountOptionsForSingleUser;
        }

        /// <summary>
        /// Change-password settings hold only the template and four visibility flags.
        /// </summary>
        protected static ChangePasswordSettings ReadChangePasswordSettings(IAdmWebUIChangePasswordSettings source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            ChangePasswordSettings result = new ChangePasswordSettings(
                source.DefaultTemplate,
                source.IsPasswordReadOnly,
                source.IsGenerateLinkVisible,
                source.IsSpelloutLinkVisible,
                source.IsViewPasswordPolicyLinkVisible);
            return result;
        }

        /// <summary>
        /// Null source is a no-op.
        /// </summary>
        protected static void WriteChangePasswordSettings(IAdmWebUIChangePasswordSettings target, ChangePasswordSettings source)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (source != null)
            {
                target.DefaultTemplate = source.DefaultTemplate;
                target.IsPasswordReadOnly = source.IsPasswordReadOnly;
                target.IsGenerateLinkVisible = source.IsGenerateLinkVisible;
                target.IsSpelloutLinkVisible = source.IsSpelloutLinkVisible;
                target.IsViewPasswordPolicyLinkVisible = source.IsViewPasswordPolicyLinkVisible;
            }
        }

        /// <summary>
        /// Defaults by position: no template, password editable, and the generate, spell-out and
        /// view-policy links all visible.
        /// </summary>
        protected static ChangePasswordSettings CreateDefaultChangePasswordSettings()
        {
            ChangePasswordSettings result = new ChangePasswordSettings(null, false, true, true, true);
            return result;
        }

        /// <summary>
        /// Copies the enabled flag and text as they are.
        /// </summary>
        protected static CustomMessage ReadCustomMessage(IAdmWebUICustomMessage source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return new CustomMessage(source.Enabled, source.Text);
        }

        /// <summary>
        /// An instance method, because the nested container selection converts object references
        /// through Context.
        /// </summary>
        protected RestoreObjectSettings ReadRestoreObjectSettings(IAdmWebUIRestoreObjectSettings source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            TargetContainerSelection targetContainerSelection = ReadTargetContainerSelection(source.TargetContainerSelection);

            return new RestoreObjectSettings(
                source.AlwaysUseOriginalName,
                source.AlwaysRestoreToLastKnownLocation,
                targetContainerSelection);
        }

        /// <summary>
        /// The nested selection is fetched, filled and then assigned back, so the change also goes
        /// through the property setter. The same get-fill-set pattern appears for other nested
        /// settings below.
        /// </summary>
        protected void WriteRestoreObjectSettings(IAdmWebUIRestoreObjectSettings target, RestoreObjectSettings source)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (source != null)
            {
                target.AlwaysUseOriginalName = source.AlwaysUseOriginalName;
                target.AlwaysRestoreToLastKnownLocation = source.AlwaysRestoreToLastKnownLocation;

                IAdmWebUITargetContainerSelection admTargetContainerSelction = target.TargetContainerSelection;
                WriteTargetContainerSelection(admTargetContainerSelction, source.TargetContainerSelection);
                target.TargetContainerSelection = admTargetContainerSelction;
            }
        }

        /// <summary>
        /// Container references are converted through Context.AdsiConvert. Column customization is
        /// read only from the extended interface and is null when that interface is unavailable.
        /// </summary>
        protected TargetContainerSelection ReadTargetContainerSelection(IAdmWebUITargetContainerSelection source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            DirectoryObjectReference defaultContainer = Context.AdsiConvert.ToDirectoryObjectReference(source.DefaultContainer);
            DirectoryObjectReference rootContainer = Context.AdsiConvert.ToDirectoryObjectReference(source.RootContainer);

            IAdmWebUITargetContainerSelection2 source2 = source as IAdmWebUITargetContainerSelection2;
            if (source2 != null)
            {
                try
                {
                    // The probe must succeed before the extended interface is used; any exception
                    // sets source2 back to null.
                    source2.PingIAdmWebUITargetContainerSelection2();
                }
                catch (Exception)
                {
                    source2 = null;
                }
            }

            // Left null for targets without the extended interface. WriteTargetContainerSelection
            // skips a null customization, so such a value can be written back without touching the
            // extended property.
            ColumnSettingsCustomization columnsCustomization = null;
            if (source2 != null)
            {
                columnsCustomization = ReadColumnSettingsCustomization(source2.ColumnsCustomization);
            }

            // The constructor order puts root before default container, which differs from the
            // interop property order.
            TargetContainerSelection result = new TargetContainerSelection(
                source.RootContainerEnabled,
                rootContainer,
                source.DefaultContainerEnabled,
                defaultContainer,
                source.DefaultContainerForceUseEnabled,
                source.SelectOnlyOrganizationalUnitsEnabled,
                source.LdapFilterEnabled, 
                source.LdapFilter,
                source.AutoStartSearchEnabled,
                source.ExcludeRootContainerSelectionEnabled, 
                columnsCustomization);

            return result;
        }

        /// <summary>
        /// Writes every plain field. A null ColumnsCustomization leaves the extended property
        /// untouched. A non-null one on a target without the extended interface throws
        /// NotSupportedException naming the service host. Here only a cast is checked, with no
        /// probe call.
        /// </summary>
        protected void WriteTargetContainerSelection(IAdmWebUITargetContainerSelection target, TargetContainerSelection source)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            target.RootContainerEnabled = source.RootContainerEnabled;
            target.ExcludeRootContainerSelectionEnabled = source.ExcludeRootContainerSelectionEnabled;
            target.RootContainer = Context.AdsiConvert.ToAdmObjectReference(source.RootContainer);
            target.DefaultContainerEnabled = source.DefaultContainerEnabled;
            target.DefaultContainerForceUseEnabled = source.DefaultContainerForceUseEnabled;
            target.DefaultContainer = Context.AdsiConvert.ToAdmObjectReference(source.DefaultContainer);
            target.SelectOnlyOrganizationalUnitsEnabled = source.SelectOnlyOrganizationalUnitsEnabled;
            target.LdapFilterEnabled = source.LdapFilterEnabled;
            target.LdapFilter = source.LdapFilter;
            target.AutoStartSearchEnabled = source.AutoStartSearchEnabled;

            if (source.ColumnsCustomization != null)
            {
                IAdmWebUITargetContainerSelection2 target2 = target as IAdmWebUITargetContainerSelection2;
                if (target2 == null)
                {
                    throw new NotSupportedException(string.Format(
                        CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, Context.Service.DnsHostName));
                }

                target2.ColumnsCustomization = WriteColumnSettingsCustomization(source.ColumnsCustomization);
            }
        }

        /// <summary>
        /// Defaults by position: root container off with none set, default container off with none
        /// set, force-use off, OU-only off, LDAP filter off with no text, auto-start search on,
        /// exclude-root off, and columns not overridden.
        /// </summary>
        protected static TargetContainerSelection CreateDefaultTargetContainerSelection()
        {
            return new TargetContainerSelection(
                false,
                null,
                false,
                null,
                false,
                false,
                false,
                null,
                true,
                false,
                new ColumnSettingsCustomization(false, null));
        }

        /// <summary>
        /// If no value is stored, or converting it gives null, the result is (false, null) and the
        /// stored OverrideDefaults is ignored. For example, OverrideDefaults true with no
        /// customized value reads as false.
        /// </summary>
        protected ColumnSettingsCustomization ReadColumnSettingsCustomization(IAdmWebUIColumnSettingsCustomization source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            ListViewColumns customizedValue = null;
            if (source.CustomizedValue != null)
            {
                customizedValue = Context.AdsiConvert.FromAdmColumnSettings(source.CustomizedValue);
            }

            return customizedValue == null
                        ? new ColumnSettingsCustomization(false, null)
                        : new ColumnSettingsCustomization(source.OverrideDefaults, customizedValue);
        }

        /// <summary>
        /// Builds a new interop object on each call. A null customized value is passed through as
        /// null, with OverrideDefaults kept as given.
        /// </summary>
        protected IAdmWebUIColumnSettingsCustomization WriteColumnSettingsCustomization(ColumnSettingsCustomization source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            IAdmColumnSettings customizedValue = null;
            if (source.CustomizedValue != null)
            {
                customizedValue = Context.AdsiConvert.ToAdmColumnSettings(source.CustomizedValue);
            }

            IAdmWebUIColumnSettingsCustomization result = new AdmWebUIColumnSettingsCustomization(
                source.OverrideDefaults,
                customizedValue);

            return result;
        }

        /// <summary>
        /// Sections are read by index, so the result keeps the stored order.
        /// </summary>
        protected DirectoryObjectView ReadDirectoryObjectView(IAdmWebUIDirectoryObjectView source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            IAdmWebUIDirectoryObjectViewSectionCollection admSections = source.Sections;
            int count = admSections.Count;
            List<DirectoryObjectViewSection> sections = new List<DirectoryObjectViewSection>();
            for (int i = 0; i < count; i++)
            {
                DirectoryObjectViewSection section = CreateSection(admSections.GetItem(i));
                if (section != null)
                {
                    sections.Add(section);
                }
            }

            DirectoryObjectView objectView = new DirectoryObjectView(source.NavigationLinksEnabled, sections.ToArray());
            return objectView;
        }

        /// <summary>
        /// The Id map and the list of reusable items are built before
        /// WriteDirectoryObjectViewSections clears the collection. Because they hold references,
        /// existing section objects and the stored parameters of items the web side cannot model
        /// outlive the clear and can be reused.
        /// </summary>
        protected void WriteDirectoryObjectView(IAdmWebUIDirectoryObjectView target, DirectoryObjectView source)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            target.NavigationLinksEnabled = source.NavigationLinksEnabled;

            IAdmWebUIDirectoryObjectViewSectionCollection targetObjectViewSections = target.Sections;
            Dictionary<string, IAdmWebUIDirectoryObjectViewSection> allDirectoryObjectViewSections = GetAllDirectoryObjectViewSectionsFromConfig(targetObjectViewSections);
            List<IAdmWebUIDirectoryPropertiesSectionItem> allPropertiesSectionItems = GetAllPropertiesSectionItems(targetObjectViewSections);

            WriteDirectoryObjectViewSections(targetObjectViewSections, source.Sections, allDirectoryObjectViewSections, allPropertiesSectionItems);
        }

        /// <summary>
        /// Variant that takes a separate prior value. Sections and reusable items are looked up in
        /// oldValue instead of target, and target's sections are cleared first. An empty source
        /// leaves target with no sections.
        /// </summary>
        protected void WriteDirectoryObjectView(IAdmWebUIDirectoryObjectView target, DirectoryObjectView source, IAdmWebUIDirectoryObjectView oldValue)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (oldValue == null)
            {
                throw new ArgumentNullException("oldValue");
            }

            target.NavigationLinksEnabled = source.NavigationLinksEnabled;

            // Both lookups are taken from oldValue before target is cleared below.
            List<IAdmWebUIDirectoryPropertiesSectionItem> allPropertiesSectionItems = GetAllPropertiesSectionItems(oldValue.Sections);
            Dictionary<string, IAdmWebUIDirectoryObjectViewSection> allSections = GetAllDirectoryObjectViewSectionsFromConfig(oldValue.Sections);
            target.Sections.Clear();

            if (source.Sections.Count == 0)
            {
                return;
            }

            foreach (DirectoryObjectViewSection section in source.Sections)
            {
                IAdmWebUIDirectoryObjectViewSection admSection;
                // A section with a null Id, or an Id not found among the old sections, gets a new
                // object from the target collection. A matched section reuses the old object,
                // keeping any state the web model does not carry.
                if (section.Id == null || !allSections.TryGetValue(section.Id, out admSection))
                {
                    try
                    {
                        admSection = target.Sections.Create(section.SectionType);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        throw new NotSupportedException();
                    }
                }

                WriteDirectoryObjectViewSection(admSection, section, allPropertiesSectionItems);
                target.Sections.Add(admSection);
            }
        }

        /// <summary>
        /// Dispatches on the stored section type. Additional-properties sections carry only the
        /// common fields. Unrecognized types are wrapped as UnknownDirectoryObjectViewSection,
        /// which keeps Id, title, description and visibility.
        /// </summary>
        private DirectoryObjectViewSection CreateSection(IAdmWebUIDirectoryObjectViewSection admSection)
        {
            switch (admSection.SectionType)
            {
                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_PROPERTIES:
                    return CreateSection((IAdmWebUIDirectoryPropertiesSection)admSection);
                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_ADDPROPERTIES:
                    return new AdditionalPropertiesSection(admSection.Id, admSection.Title, admSection.Description, admSection.HiddenByDefault);
                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_MEMBEROF:
                    return CreateSection((IAdmWebUIMemberOfSection)admSection);
                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_MEMBERS:
                    return CreateSection((IAdmWebUIMembersSection)admSection);
                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_EXCHANGEPROPERTIES:
                    return CreateSection((IAdmWebUIExchangePropertiesSection)admSection);
                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_O365PROPERTIES:
                    return CreateSection((IAdmWebUIO365PropertiesSection)admSection);
                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_CHILDOBJECTS:
                    return CreateSection((IAdmWebUIChildObjectsSection)admSection);
                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_MEMBERSHIP_TYPE:
                    return CreateSection((IAdmWebUIMembershipTypeSection)admSection);
                default:
                    return new UnknownDirectoryObjectViewSection(admSection.Id, admSection.Title, admSection.Description, admSection.HiddenByDefault);
            }
        }

        /// <summary>
        /// The items array has the stored count and order; each entry is converted on its own.
        /// </summary>
        private DirectoryPropertiesSection CreateSection(IAdmWebUIDirectoryPropertiesSection admSection)
        {
            IAdmWebUIDirectoryPropertiesSectionItemCollection admItems = admSection.Items;
            int count = admItems.Count;
            DirectoryPropertiesSectionItem[] items = new DirectoryPropertiesSectionItem[count];
            for (int i = 0; i < count; ++i)
            {
                items[i] = CreateDirectoryPropertySettings(admItems.GetItem(i));
            }

            DirectoryPropertiesSection result = new DirectoryPropertiesSection(
                admSection.Id,
                admSection.Title,
                admSection.Description,
                admSection.HiddenByDefault,
                admSection.IsEditable,
                items);
            return result;
        }

        /// <summary>
        /// An item without parameters keeps a null parameters object, which the writer later turns
        /// back into null.
        /// </summary>
        private DirectoryPropertiesSectionItem CreateDirectoryPropertySettings(IAdmWebUIDirectoryPropertiesSectionItem admItem)
        {
            if (admItem.Parameters != null)
            {
                return new DirectoryPropertiesSectionItem(admItem.Name, CreateDirectoryPropertyParameters(admItem.Parameters));
            }
            else
            {
                return new DirectoryPropertiesSectionItem(admItem.Name, null);
            }
        }

        /// <summary>
        /// Maps each parameters kind to its web-side class. Kinds not listed become the
        /// unknown-parameters object, which on write leads to reuse of the stored parameters for
        /// that item name.
        /// </summary>
        private DirectoryPropertiesSectionItemParams CreateDirectoryPropertyParameters(IAdmWebUIDirectoryPropertiesSectionItemParams admItemParams)
        {
            switch (admItemParams.ParametersType)
            {
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ACCOUNTOPTIONS:
                    return new DirectoryPropertiesSectionItemAccountOptionsParams(
                        ((IAdmWebUIDirectoryPropertiesSectionItemAccountOptionsParams)admItemParams).AccountOptions);
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_BOOL:
                    var boolParams = (IAdmWebUIDirectoryPropertiesSectionItemBoolParams)admItemParams;
                    return new DirectoryPropertiesSectionItemBoolParams(
                        boolParams.EditorMode,
                        boolParams.CustomTextForTrue,
                        boolParams.CustomTextForFalse);
                // The base container is converted through Context, and column customization comes
                // from the extended DN interface or is null.
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_DN:
                    IAdmWebUIDirectoryPropertiesSectionItemDNParams dnParams = ((IAdmWebUIDirectoryPropertiesSectionItemDNParams)admItemParams);
                    DirectoryObjectReference baseContainer = Context.AdsiConvert.ToDirectoryObjectReference(dnParams.BaseContainer);
                    ColumnSettingsCustomization columnsCustomization = ExtractColumnsCustomization(dnParams);
                    return new DirectoryPropertiesSectionItemDNParams(
                        dnParams.SelectUnderBaseContainerEnabled,
                        baseContainer,
                        dnParams.SelectSpecifiedObjectTypesEnabled,
                        dnParams.SelectEnabledUsersEnabled,
                        dnParams.SelectDisabledUsersEnabled,
                        dnParams.SelectSecurityGroupsEnabled,
                        dnParams.SelectDistributionGroupsEnabled,
                        dnParams.SelectContactsEnabled,
                        dnParams.SelectComputersEnabled,
                        dnParams.ObjectTypes,
                        dnParams.LdapFilterEnabled,
                        dnParams.LdapFilter,
                        dnParams.AutoStartSearchEnabled,
                        columnsCustomization);
                // Same selection fields as the DN case plus HideManagerCanUpdateMembership. Column
                // customization goes through the same helper, which takes the DN interface.
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_GROUPMANAGEDBY:
                    IAdmWebUIDirectoryPropertiesSectionItemGroupManagedByParams managedByParams = ((IAdmWebUIDirectoryPropertiesSectionItemGroupManagedByParams)admItemParams);
                    DirectoryObjectReference managedByBaseContainer = Context.AdsiConvert.ToDirectoryObjectReference(managedByParams.BaseContainer);
                    ColumnSettingsCustomization managedByColumnsCustomization = ExtractColumnsCustomization(managedByParams);
                    return new DirectoryPropertiesSectionItemGroupManagedByParams(
                        managedByParams.SelectUnderBaseContainerEnabled,
                        managedByBaseContainer,
                        managedByParams.SelectSpecifiedObjectTypesEnabled,
                        managedByParams.SelectEnabledUsersEnabled,
                        managedByParams.SelectDisabledUsersEnabled,
                        managedByParams.SelectSecurityGroupsEnabled,
                        managedByParams.SelectDistributionGroupsEnabled,
                        managedByParams.SelectContactsEnabled,
                        managedByParams.SelectComputersEnabled,
                        managedByParams.ObjectTypes,
                        managedByParams.LdapFilterEnabled,
                        managedByParams.LdapFilter,
                        managedByParams.AutoStartSearchEnabled,
                        managedByColumnsCustomization,
                        managedByParams.HideManagerCanUpdateMembership);
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_PRIMARYSECONDARY:
                    IAdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams primarySecondaryParams = ((IAdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams)admItemParams);
                    return new DirectoryPropertiesSectionItemPrimarySecondaryParams(primarySecondaryParams.DisplaySecondaryPropertyEnabled);
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_MULTILINE:
                    var multilineParams = (IAdmWebUIDirectoryPropertiesSectionItemMultilineParams)admItemParams;
                    return new DirectoryPropertiesSectionItemMultilineParams(multilineParams.UseMultilineEditor);
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_UNICODEPWD:
                    var unicodePwdParams = (IAdmWebUIDirectoryPropertiesSectionItemUnicodePwdParams)admItemParams;
                    return new DirectoryPropertiesSectionItemUnicodePwdParams(
                        unicodePwdParams.IsGenerateLinkVisible,
                        unicodePwdParams.IsSpelloutLinkVisible,
                        unicodePwdParams.IsViewPasswordPolicyLinkVisible);
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_BINARY:
                    var binaryParams = (IAdmWebUIDirectoryPropertiesSectionItemBinaryParams)admItemParams;
                    return new DirectoryPropertiesSectionItemBinaryParams(binaryParams.ContentType);
                default:
                    return new DirectoryPropertiesSectionItemUnknownParams();
            }
        }

        /// <summary>
        /// Returns null when the extended DN interface is missing or its probe throws, so column
        /// customization is optional here.
        /// </summary>
        private ColumnSettingsCustomization ExtractColumnsCustomization(IAdmWebUIDirectoryPropertiesSectionItemDNParams admDNParams)
        {
            IAdmWebUIDirectoryPropertiesSectionItemDNParams2 admDNParams2 = admDNParams as IAdmWebUIDirectoryPropertiesSectionItemDNParams2;
            if (admDNParams2 != null)
            {
                try
                {
                    admDNParams2.PingIAdmWebUIDirectoryPropertiesSectionItemDNParams2();
                }
                catch (Exception)
                {
                    admDNParams2 = null;
                }
            }

            ColumnSettingsCustomization columnsCustomization = null;
            if (admDNParams2 != null)
            {
                columnsCustomization = ReadColumnSettingsCustomization(admDNParams2.ColumnsCustomization);
            }

            return columnsCustomization;
        }

        /// <summary>
        /// Member-of sections carry one nested settings object along with the common fields.
        /// </summary>
        private DirectoryObjectViewSection CreateSection(IAdmWebUIMemberOfSection admSection)
        {
            ManageMemberOfSettings manageMemberOfSettings = CreateManageMemberOfSettings(admSection.ManageMemberOfSettings);
            return new MemberOfSection(admSection.Id, admSection.Title, admSection.Description, admSection.HiddenByDefault, manageMemberOfSettings);
        }

        /// <summary>
        /// The "2" interface is cast directly. The group filter goes through
        /// ReadGroupFilterSettings, which throws if FilterSettings is null.
        /// </summary>
        private ManageMemberOfSettings CreateManageMemberOfSettings(IAdmWebUIManageMemberOfSettings admSettings)
        {
            DisplayCheckboxOptions indirectMembershipOptions = CreateDisplayCheckboxOptions(admSettings.IndirectMembershipOptions);
            GroupFilterSettings filterSettings = ReadGroupFilterSettings(admSettings.FilterSettings);
            IAdmWebUIManageMemberOfSettings2 admSettings2 = (IAdmWebUIManageMemberOfSettings2)admSettings;
            ColumnSettingsCustomization columnsCustomization = null;
            if (admSettings2.ColumnsCustomization != null)
            {
                columnsCustomization = ReadColumnSettingsCustomization(admSettings2.ColumnsCustomization);
            }

            ManageMemberOfSettings manageMemberOfSettings =  new ManageMemberOfSettings(
                admSettings.IsAddGroupEnabled,
                admSettings.AddGroupAutoStartSearchEnabled,
                admSettings.IsRemoveGroupEnabled,
                indirectMembershipOptions,
                filterSettings,
                columnsCustomization);

            return manageMemberOfSettings;
        }

        /// <summary>
        /// Members sections reuse ReadManageGroupMembersSettings, the same reader that derived
        /// converters can call.
        /// </summary>
        private DirectoryObjectViewSection CreateSection(IAdmWebUIMembersSection admSection)
        {
            ManageGroupMembersSettings manageMembersSettings = ReadManageGroupMembersSettings(admSection.ManageMembersSettings);
            return new MembersSection(admSection.Id, admSection.Title, admSection.Description, admSection.HiddenByDefault, manageMembersSettings);
        }

        /// <summary>
        /// Per-recipient-type settings come from the extended interface. If the cast, the probe or
        /// the property read throws, or the list comes back null, the single legacy Parameters
        /// object is read once for each of a fixed set of types, each passed in as enabled and then
        /// narrowed.
        /// </summary>
        private static DirectoryObjectViewSection CreateSection(IAdmWebUIExchangePropertiesSection admSection)
        {
            // The fallback list has eight types. MAIL_ENABLED_GROUP is not among them, so the
            // fallback produces no entry for it.
            ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM[] recipientTypes = new ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM[]
                {
                    ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAILBOX_USER,
                    ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_ENABLED_USER,
                    ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_ENABLED_CONTACT,
                    ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ROOM_MAILBOX,
                    ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_USER,
                    ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.MAIL_CONTACT,
                    ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.DISTRIBUTION_GROUP,
                    ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.LINKED_MAILBOX
                };
            
            IAdmWebUIExchangePropertiesSettingsRecipientType[] admSettingsRecipientTypeList = null;
            try
            {
                IAdmWebUIExchangePropertiesSection2 source2 = (IAdmWebUIExchangePropertiesSection2)admSection;
                source2.PingIAdmWebUIExchangePropertiesSection2();
                admSettingsRecipientTypeList = source2.RecipientTypeSettings;
            }
            catch(Exception)
            { 
            }

            var recipientTypeSettings = new List<ExchangePropertiesSettingsRecipientType>();
            if (admSettingsRecipientTypeList != null)
            {
                foreach (IAdmWebUIExchangePropertiesSettingsRecipientType admRecipientTypeSettings in admSettingsRecipientTypeList)
                {
                    // The recipient type and enabled flag come from each stored entry, and the
                    // stored enabled flag is still narrowed by
                    // CreateExchangeSettingsRecipientType.
                    ExchangePropertiesSettings settings = ReadExchangePropertiesSettings(admRecipientTypeSettings.ExchangePropertiesSettings, admRecipientTypeSettings.RecipientType);

                    recipientTypeSettings.Add(CreateExchangeSettingsRecipientType(admRecipientTypeSettings.Enabled, admRecipientTypeSettings.RecipientType, settings));
                }
            }
            else
            {
                foreach (ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType in recipientTypes)
                {
                    ExchangePropertiesSettings settings = ReadExchangePropertiesSettings(admSection.Parameters, recipientType);

                    // Each fallback entry starts as enabled, so whether it ends up enabled depends
                    // only on its flags.
                    recipientTypeSettings.Add(CreateExchangeSettingsRecipientType(true, recipientType, settings));                                        
                }
            }

            ExchangePropertiesSection result = new ExchangePropertiesSection(
                admSection.Id,
                admSection.Title,
                admSection.Description,
                admSection.HiddenByDefault,
                admSection.IsEditable,
                recipientTypeSettings.ToArray());
            return result;
        }

        /// <summary>
        /// Settings are read through ReadO365PropertiesSettings, which may change the interop
        /// source; see that method.
        /// </summary>
        private static DirectoryObjectViewSection CreateSection(IAdmWebUIO365PropertiesSection admSection)
        {
            O365PropertiesSettings settings = ReadO365PropertiesSettings(admSection.Parameters);

            O365PropertiesSection result = new O365PropertiesSection(
                admSection.Id,
                admSection.Title,
                admSection.Description,
                admSection.HiddenByDefault,
                admSection.IsEditable,
                settings);

            return result;
        }

        /// <summary>
        /// Column customization is read only when the extended interface passes its probe and its
        /// value is non-null; otherwise it stays null.
        /// </summary>
        private DirectoryObjectViewSection CreateSection(IAdmWebUIChildObjectsSection admSection)
        {
            ChildObjectsFilterSettings filterParameters = CreateChildObjectsFilterSettings(admSection.FilterSettings);

            IAdmWebUIChildObjectsSection2 admSection2 = admSection as IAdmWebUIChildObjectsSection2;
            if (admSection2 != null)
            {
                try
                {
                    admSection2.PingIAdmWebUIChildObjectsSection2();
                }
                catch (Exception)
                {
                    admSection2 = null;
                }
            }

            ColumnSettingsCustomization columnsCustomization = null;
            if (admSection2 != null && admSection2.ColumnsCustomization != null)
            {
                columnsCustomization = ReadColumnSettingsCustomization(admSection2.ColumnsCustomization);
            }

            ChildObjectsSection result = new ChildObjectsSection(
                admSection.Id,
                admSection.Title,
                admSection.Description,
                admSection.HiddenByDefault,
                filterParameters,
                columnsCustomization);
            return result;
        }

        /// <summary>
        /// The schedule default goes through Context, which is why this path uses instance methods.
        /// </summary>
        private DirectoryObjectViewSection CreateSection(IAdmWebUIMembershipTypeSection admSection)
        {
            MembershipTypeSettings membershipTypeSettings = CreateMembershipTypeSettings(admSection.MembershipTypeSettings);
            UpdateScheduleSettings updateScheduleSettings = CreateUpdateScheduleSettings(admSection.UpdateScheduleSettings);

            MembershipTypeSection result = new MembershipTypeSection(
                admSection.Id,
                admSection.Title,
                admSection.Description,
                admSection.HiddenByDefault,
                admSection.IsEditable,
                membershipTypeSettings,
                updateScheduleSettings);
            return result;
        }

        /// <summary>
        /// A null sub-object gives the parameterless defaults instead of throwing.
        /// </summary>
        protected static DisplayCheckboxOptions CreateDisplayCheckboxOptions(IAdmWebUIDisplayCheckboxOptions admSettings)
        {
            if (admSettings == null)
            {
                return new DisplayCheckboxOptions();
            }
            else
            {
                return new DisplayCheckboxOptions(admSettings.DefaultValue, admSettings.IsReadOnly, admSettings.IsHidden);
            }
        }

        /// <summary>
        /// Copies the child-object filter. The interop object must be non-null.
        /// </summary>
        private static ChildObjectsFilterSettings CreateChildObjectsFilterSettings(IAdmWebUIChildObjectsFilterSettings admSettings)
        {
            ChildObjectsFilterSettings result = new ChildObjectsFilterSettings(
                admSettings.ObjectTypesEnabled,
                admSettings.ObjectTypes,
                admSettings.ShowIndirectChildrenEnabled,
                admSettings.LdapFilterEnabled,
                admSettings.LdapFilter);
            return result;
        }

        /// <summary>
        /// Visibility, read-only state and the default membership type, copied as they are.
        /// </summary>
        private static MembershipTypeSettings CreateMembershipTypeSettings(IAdmWebUIMembershipTypeSettings admSettings)
        {
            MembershipTypeSettings result = new MembershipTypeSettings(
                admSettings.IsVisible,
                admSettings.IsReadOnly,
                admSettings.DefaultValue);
            return result;
        }

        /// <summary>
        /// The default recurrence pattern is converted through Context.AdsiConvert.
        /// </summary>
        private UpdateScheduleSettings CreateUpdateScheduleSettings(IAdmWebUIUpdateScheduleSettings admSettings)
        {
            UpdateScheduleSettings result = new UpdateScheduleSettings(
                admSettings.IsVisible,
                admSettings.IsReadOnly,
                Context.AdsiConvert.FromAdmRecurrencePattern(admSettings.DefaultValue));
            return result;
        }

        /// <summary>
        /// Reads two flags; called only when the "3" interface returns a non-null object.
        /// </summary>
        private static RuleBasedMembershipSettings CreateRuleBasedMembershipSettings(IAdmWebUIRuleBasedMembershipSettings admSettings)
        {
            RuleBasedMembershipSettings result = new RuleBasedMembershipSettings(
                admSettings.IsDisplayUpdatedTime,
                admSettings.IsAllowTriggeringUpdateManually);
            return result;
        }

        /// <summary>
        /// Clears the collection and rebuilds it in source order, reusing an existing section
        /// object when its Id is in allSections. If creating a new section throws
        /// ArgumentOutOfRangeException or returns null, NotSupportedException is thrown.
        /// </summary>
        private void WriteDirectoryObjectViewSections(
            IAdmWebUIDirectoryObjectViewSectionCollection admSections,
            ReadOnlyCollection<DirectoryObjectViewSection> objectViewSections,
            Dictionary<string, IAdmWebUIDirectoryObjectViewSection> allSections,
            List<IAdmWebUIDirectoryPropertiesSectionItem> allUnknownPropertySectionItems)
        {
            // Clearing first matters: reused objects are re-added below, so keeping old entries
            // would duplicate them.
            admSections.Clear();
            foreach (DirectoryObjectViewSection section in objectViewSections)
            {
                IAdmWebUIDirectoryObjectViewSection admSection;
                if (section.Id == null || !allSections.TryGetValue(section.Id, out admSection))
                {
                    try
                    {
                        admSection = admSections.Create(section.SectionType);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        admSection = null;                        
                    }

                    if (admSection == null)
                    {
                        throw new NotSupportedException();
                    }
                }

                WriteDirectoryObjectViewSection(admSection, section, allUnknownPropertySectionItems);
                admSections.Add(admSection);
            }
        }

        /// <summary>
        /// Collects items from properties sections whose parameters are of a kind other than
        /// account options, bool, DN or primary/secondary; items without parameters are skipped.
        /// The write path can reuse these items' stored parameters when the web side marks an item
        /// as unknown.
        /// </summary>
        private static List<IAdmWebUIDirectoryPropertiesSectionItem> GetAllPropertiesSectionItems(IAdmWebUIDirectoryObjectViewSectionCollection admObjectViewSections)
        {
            List<IAdmWebUIDirectoryPropertiesSectionItem> result = new List<IAdmWebUIDirectoryPropertiesSectionItem>();
            foreach (IAdmWebUIDirectoryObjectViewSection admSection in admObjectViewSections)
            {
                if (admSection.SectionType == ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_PROPERTIES)
                {
                    foreach (IAdmWebUIDirectoryPropertiesSectionItem item in ((IAdmWebUIDirectoryPropertiesSection)admSection).Items)
                    {
                        if (item.Parameters != null)
                        {
                            switch (item.Parameters.ParametersType)
                            {
                                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ACCOUNTOPTIONS:
                                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_BOOL:
                                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_DN:
                                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_PRIMARYSECONDARY:
                                    break;
                                default:
                                    result.Add(item);
                                    break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps sections by Id. Dictionary.Add throws ArgumentException on a duplicate Id and
        /// ArgumentNullException on a null Id.
        /// </summary>
        private static Dictionary<string, IAdmWebUIDirectoryObjectViewSection> GetAllDirectoryObjectViewSectionsFromConfig(IAdmWebUIDirectoryObjectViewSectionCollection admObjectViewSections)
        {
            Dictionary<string, IAdmWebUIDirectoryObjectViewSection> result = new Dictionary<string, IAdmWebUIDirectoryObjectViewSection>();
            foreach (IAdmWebUIDirectoryObjectViewSection admSection in admObjectViewSections)
            {
                result.Add(admSection.Id, admSection);
            }
            return result;
        }

        /// <summary>
        /// Common fields are written first. Additional-properties and unknown sections have no case
        /// in the switch, so only these three fields change for them.
        /// </summary>
        private void WriteDirectoryObjectViewSection(IAdmWebUIDirectoryObjectViewSection admSection, DirectoryObjectViewSection section, List<IAdmWebUIDirectoryPropertiesSectionItem> allUnknownPropertySectionItems)
        {
            admSection.HiddenByDefault = section.HiddenByDefault;
            admSection.Title = section.Title;
            admSection.Description = section.Description;

            switch (section.SectionType)
            {
                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_PROPERTIES:
                    WriteDirectoryObjectViewSection((IAdmWebUIDirectoryPropertiesSection)admSection, (DirectoryPropertiesSection)section, allUnknownPropertySectionItems);
                    break;
                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_MEMBEROF:
                    WriteDirectoryObjectViewSection((IAdmWebUIMemberOfSection)admSection, (MemberOfSection)section);
                    break;
                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_MEMBERS:
                    WriteDirectoryObjectViewSection((IAdmWebUIMembersSection)admSection, (MembersSection)section);
                    break;
                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_EXCHANGEPROPERTIES:
                    WriteDirectoryObjectViewSection((IAdmWebUIExchangePropertiesSection)admSection, (ExchangePropertiesSection)section);
                    break;
                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_O365PROPERTIES:
                    WriteDirectoryObjectViewSection((IAdmWebUIO365PropertiesSection)admSection, (O365PropertiesSection)section);
                    break;
                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_CHILDOBJECTS:
                    WriteDirectoryObjectViewSection((IAdmWebUIChildObjectsSection)admSection, (ChildObjectsSection)section);
                    break;
                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_MEMBERSHIP_TYPE:
                    WriteDirectoryObjectViewSection((IAdmWebUIMembershipTypeSection)admSection, (MembershipTypeSection)section);
                    break;
            }
        }

        /// <summary>
        /// Items are cleared and rebuilt in source order, and each one is a new object created from
        /// the collection.
        /// </summary>
        private void WriteDirectoryObjectViewSection(IAdmWebUIDirectoryPropertiesSection admSection, DirectoryPropertiesSection section, List<IAdmWebUIDirectoryPropertiesSectionItem> allUnknownPropertySectionItems)
        {
            admSection.IsEditable = section.IsEditable;
            admSection.Items.Clear();
            foreach (DirectoryPropertiesSectionItem property in section.Items)
            {
                IAdmWebUIDirectoryPropertiesSectionItem admProperty = admSection.Items.Create();
                
                // Find returns the first stored item with the same name, or null. Removing it
                // means each stored item is used at most once; for example, two items named alike
                // match the first and then the second stored item.
                IAdmWebUIDirectoryPropertiesSectionItem admUnknownProperty = allUnknownPropertySectionItems.Find(delegate(IAdmWebUIDirectoryPropertiesSectionItem x)
                {
                    return x.Name == property.Name;
                });

                allUnknownPropertySectionItems.Remove(admUnknownProperty);
                
                admProperty.Name = property.Name;
                if (property.Parameters != null)
                {
                    // Stored parameters are reused only when the web side marks the item UNKNOWN
                    // and a stored item with parameters matched. Otherwise new parameters of the
                    // web-side kind are created and filled.
                    if (admUnknownProperty != null
                        && admUnknownProperty.Parameters != null
                        && property.Parameters.ParametersType == ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_UNKNOWN)
                    {
                        admProperty.Parameters = admUnknownProperty.Parameters;
                    }
                    else
                    {
                        try
                        {
                            admProperty.Parameters = admProperty.CreateParameters(property.Parameters.ParametersType);
                            WriteDirectoryPropertiesSectionParameters(admProperty.Parameters, property.Parameters);
                        }
                        catch (ArgumentOutOfRangeException e)
                        {
                            throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, Context.Service.DnsHostName), e);
                        }
                    }
                }
                else
                {
                    admProperty.Parameters = null;
                }

                admSection.Items.Add(admProperty);
            }
        }

        /// <summary>
        /// Copies the fields of one parameters kind onto the matching interop interface. Kinds not
        /// listed throw NotSupportedException.
        /// </summary>
        private void WriteDirectoryPropertiesSectionParameters(IAdmWebUIDirectoryPropertiesSectionItemParams admParameters, DirectoryPropertiesSectionItemParams parameters)
        {
            switch (parameters.ParametersType)
            {
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ACCOUNTOPTIONS:
                    IAdmWebUIDirectoryPropertiesSectionItemAccountOptionsParams admAoParams = (IAdmWebUIDirectoryPropertiesSectionItemAccountOptionsParams)admParameters;
                    DirectoryPropertiesSectionItemAccountOptionsParams aoParams = (DirectoryPropertiesSectionItemAccountOptionsParams)parameters;
                    admAoParams.AccountOptions = aoParams.AccountOptions;
                    break;
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_BOOL:
                    IAdmWebUIDirectoryPropertiesSectionItemBoolParams admBoolParams = (IAdmWebUIDirectoryPropertiesSectionItemBoolParams)admParameters;
                    DirectoryPropertiesSectionItemBoolParams boolParams = (DirectoryPropertiesSectionItemBoolParams)parameters;
                    admBoolParams.EditorMode = boolParams.EditorMode;
                    admBoolParams.CustomTextForTrue = boolParams.CustomTextForTrue;
                    admBoolParams.CustomTextForFalse = boolParams.CustomTextForFalse;
                    break;
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_DN:
                    IAdmWebUIDirectoryPropertiesSectionItemDNParams admDNParams = (IAdmWebUIDirectoryPropertiesSectionItemDNParams)admParameters;
                    DirectoryPropertiesSectionItemDNParams dnParams = (DirectoryPropertiesSectionItemDNParams)parameters;
                    WriteDirectoryPropertiesSectionParameters(admDNParams, dnParams);
                    break;
                // Writes the selection fields shared with the DN case, then the extra flag.
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_GROUPMANAGEDBY:
                    var admAmbParams = (IAdmWebUIDirectoryPropertiesSectionItemGroupManagedByParams)admParameters;
                    var ambParams = (DirectoryPropertiesSectionItemGroupManagedByParams)parameters;
                    WriteDirectoryPropertiesSectionParameters(admAmbParams, ambParams);
                    admAmbParams.HideManagerCanUpdateMembership = ambParams.HideManagerCanUpdateMembership;
                    break;
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_PRIMARYSECONDARY:
                    var admPsParams = (IAdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams)admParameters;
                    DirectoryPropertiesSectionItemPrimarySecondaryParams psParams = (DirectoryPropertiesSectionItemPrimarySecondaryParams)parameters;
                    admPsParams.DisplaySecondaryPropertyEnabled = psParams.DisplaySecondaryPropertyEnabled;
                    break;
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_MULTILINE:
                    var admMultiLineParams = (IAdmWebUIDirectoryPropertiesSectionItemMultilineParams)admParameters;
                    DirectoryPropertiesSectionItemMultilineParams multilineParams = (DirectoryPropertiesSectionItemMultilineParams)parameters;
                    admMultiLineParams.UseMultilineEditor = multilineParams.UseMultilineEditor;
                    break;
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_UNICODEPWD:
                    var admUnicodePwdParams = (IAdmWebUIDirectoryPropertiesSectionItemUnicodePwdParams)admParameters;
                    DirectoryPropertiesSectionItemUnicodePwdParams unicodePwdParams = (DirectoryPropertiesSectionItemUnicodePwdParams)parameters;
                    admUnicodePwdParams.IsGenerateLinkVisible = unicodePwdParams.IsGenerateLinkVisible;
                    admUnicodePwdParams.IsSpelloutLinkVisible = unicodePwdParams.IsSpelloutLinkVisible;
                    admUnicodePwdParams.IsViewPasswordPolicyLinkVisible = unicodePwdParams.IsViewPasswordPolicyLinkVisible;
                    break;
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_BINARY:
                    var admBinaryParams = (IAdmWebUIDirectoryPropertiesSectionItemBinaryParams)admParameters;
                    DirectoryPropertiesSectionItemBinaryParams binaryParams = (DirectoryPropertiesSectionItemBinaryParams)parameters;
                    admBinaryParams.ContentType = binaryParams.ContentType;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Only IsEditable is written when there are no per-type settings, or when the extended
        /// interface fails its cast or probe. In the second case the per-type settings are dropped
        /// without error.
        /// </summary>
        private static void WriteDirectoryObjectViewSection(IAdmWebUIExchangePropertiesSection admSection, ExchangePropertiesSection section)
        {
            admSection.IsEditable = section.IsEditable;

            if (section.RecipientTypeSettings.Length == 0)
            {
                return;
            }

            IAdmWebUIExchangePropertiesSection2 target2;
            try
            {
                target2 = (IAdmWebUIExchangePropertiesSection2)admSection;
                target2.PingIAdmWebUIExchangePropertiesSection2();
            }
            catch (Exception)
            {
                return;
            }

            // The existing array's length is used only as a capacity hint; its contents are
            // replaced.
            List<IAdmWebUIExchangePropertiesSettingsRecipientType> admSettingsRecipientTypeList = new List<IAdmWebUIExchangePropertiesSettingsRecipientType>(target2.RecipientTypeSettings.Length);
            foreach (ExchangePropertiesSettingsRecipientType recipientTypeSettings in section.RecipientTypeSettings)
            {                
                // A new object is built for each recipient type, so values missing from the source
                // are not carried over from the previously stored settings.
                IAdmWebUIExchangePropertiesSettings exchangeAdmSettings = new AdmWebUIExchangePropertiesSettings();
                WriteExchangePropertiesSettings(exchangeAdmSettings, recipientTypeSettings.ExchangePropertiesSettings);

                var admSettingsRecipientType = new AdmWebUIExchangePropertiesSettingsRecipientType(
                    recipientTypeSettings.Enabled,
                    recipientTypeSettings.RecipientType,
                    exchangeAdmSettings);

                admSettingsRecipientTypeList.Add(admSettingsRecipientType);
            }

            // Replaces the whole per-type array in one assignment.
            target2.RecipientTypeSettings = admSettingsRecipientTypeList.ToArray();
        }

        /// <summary>
        /// Writes DN selection fields; object types are copied into a new array and the base
        /// container is converted through Context.
        /// </summary>
        private void WriteDirectoryPropertiesSectionParameters(IAdmWebUIDirectoryPropertiesSectionItemDNParams admParam, DirectoryPropertiesSectionItemDNParams parameters)
        {
            admParam.SelectUnderBaseContainerEnabled = parameters.SelectUnderBaseContainerEnabled;
            admParam.BaseContainer = Context.AdsiConvert.ToAdmObjectReference(parameters.BaseContainer);
            admParam.SelectSpecifiedObjectTypesEnabled = parameters.SelectSpecifiedObjectTypesEnabled;
            admParam.SelectEnabledUsersEnabled = parameters.SelectEnabledUsersEnabled;
            admParam.SelectDisabledUsersEnabled = parameters.SelectDisabledUsersEnabled;
            admParam.SelectSecurityGroupsEnabled = parameters.SelectSecurityGroupsEnabled;
            admParam.SelectDistributionGroupsEnabled = parameters.SelectDistributionGroupsEnabled;
            admParam.SelectContactsEnabled = parameters.SelectContactsEnabled;
            admParam.SelectComputersEnabled = parameters.SelectComputersEnabled;
            admParam.ObjectTypes = parameters.ObjectTypes.ToArray();
            admParam.LdapFilterEnabled = parameters.LdapFilterEnabled;
            admParam.LdapFilter = parameters.LdapFilter;
            admParam.AutoStartSearchEnabled = parameters.AutoStartSearchEnabled;
            // If the extended interface fails its cast or probe, a customization with
            // OverrideDefaults true throws, while one with OverrideDefaults false is dropped,
            // since it would not change the default columns.
            if (parameters.ColumnsCustomization != null)
            {
                IAdmWebUIDirectoryPropertiesSectionItemDNParams2 admDNParams2 = admParam as IAdmWebUIDirectoryPropertiesSectionItemDNParams2;
                if (admDNParams2 != null)
                {
                    try
                    {
                        admDNParams2.PingIAdmWebUIDirectoryPropertiesSectionItemDNParams2();
                    }
                    catch (Exception)
                    {
                        admDNParams2 = null;
                    }
                }

                if (admDNParams2 == null)
                {
                    if (parameters.ColumnsCustomization.OverrideDefaults)
                    {
                        throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, Context.Service.DnsHostName));
                    }
                }
                else
                {
                    admDNParams2.ColumnsCustomization = WriteColumnSettingsCustomization(parameters.ColumnsCustomization);
                }
            }
        }

        /// <summary>
        /// The settings are fetched, filled and assigned back through the setter.
        /// </summary>
        private void WriteDirectoryObjectViewSection(IAdmWebUIMemberOfSection admSection, MemberOfSection section)
        {
            IAdmWebUIManageMemberOfSettings admSettings = admSection.ManageMemberOfSettings;
            WriteManageMemberOfSettings(admSettings, section.ManageMemberOfSettings);
            admSection.ManageMemberOfSettings = admSettings;
        }

        /// <summary>
        /// Nested options and filter follow the same get-fill-set pattern. Column customization is
        /// written only when present, through a direct cast to the "2" interface.
        /// </summary>
        private void WriteManageMemberOfSettings(IAdmWebUIManageMemberOfSettings admSettings, ManageMemberOfSettings settings)
        {
            admSettings.IsAddGroupEnabled = settings.IsAddGroupEnabled;
            admSettings.AddGroupAutoStartSearchEnabled = settings.AddGroupAutoStartSearchEnabled;
            admSettings.IsRemoveGroupEnabled = settings.IsRemoveGroupEnabled;

            IAdmWebUIDisplayCheckboxOptions admIndirectMembershipOptions = admSettings.IndirectMembershipOptions;
            WriteDisplayCheckboxOptions(admIndirectMembershipOptions, settings.IndirectMembershipOptions);
            admSettings.IndirectMembershipOptions = admIndirectMembershipOptions;

            IAdmWebUIGroupFilterSettings admFilterSettings = admSettings.FilterSettings;
            WriteGroupFilterSettings(admFilterSettings, settings.FilterSettings);
            admSettings.FilterSettings = admFilterSettings;

            if (settings.ColumnsCustomization != null)
            {
                ((IAdmWebUIManageMemberOfSettings2)admSettings).ColumnsCustomization = WriteColumnSettingsCustomization(settings.ColumnsCustomization);
            }
        }

        /// <summary>
        /// Does nothing if either side is null, matching the reader that returns defaults for a
        /// null interop object.
        /// </summary>
        protected static void WriteDisplayCheckboxOptions(IAdmWebUIDisplayCheckboxOptions admParameters, DisplayCheckboxOptions parameters)
        {
            if (admParameters == null || parameters == null)
            {
                return;
            }

            admParameters.DefaultValue = parameters.DefaultValue;
            admParameters.IsHidden = parameters.IsHidden;
            admParameters.IsReadOnly = parameters.IsReadOnly;
        }

        /// <summary>
        /// Get-fill-set on the members settings; the writer throws if either object is null.
        /// </summary>
        private void WriteDirectoryObjectViewSection(IAdmWebUIMembersSection admSection, MembersSection section)
        {
            IAdmWebUIManageGroupMembersSettings admSettings = admSection.ManageMembersSettings;
            WriteManageGroupMembersSettings(admSettings, section.ManageMembersSettings);
            admSection.ManageMembersSettings = admSettings;
        }

        /// <summary>
        /// Both nested settings objects use get-fill-set.
        /// </summary>
        private void WriteDirectoryObjectViewSection(IAdmWebUIMembershipTypeSection admSection, MembershipTypeSection section)
        {
            admSection.IsEditable = section.IsEditable;

            IAdmWebUIMembershipTypeSettings admMembershipTypeSettings = admSection.MembershipTypeSettings;
            WriteMembershipTypeSettings(admMembershipTypeSettings, section.MembershipTypeSettings);
            admSection.MembershipTypeSettings = admMembershipTypeSettings;

            IAdmWebUIUpdateScheduleSettings admUpdateScheduleSettings = admSection.UpdateScheduleSettings;
            WriteUpdateScheduleSettings(admUpdateScheduleSettings, section.UpdateScheduleSettings);
            admSection.UpdateScheduleSettings = admUpdateScheduleSettings;
        }

        private static void WriteMembershipTypeSettings(IAdmWebUIMembershipTypeSettings admSettings, MembershipTypeSettings settings)
        {
            admSettings.IsReadOnly = settings.IsReadOnly;
            admSettings.IsVisible = settings.IsVisible;
            admSettings.DefaultValue = settings.DefaultValue;
        }

        /// <summary>
        /// The recurrence pattern is converted through Context before it is stored.
        /// </summary>
        private void WriteUpdateScheduleSettings(IAdmWebUIUpdateScheduleSettings admSettings, UpdateScheduleSettings settings)
        {
            admSettings.IsReadOnly = settings.IsReadOnly;
            admSettings.IsVisible = settings.IsVisible;
            admSettings.DefaultValue = Context.AdsiConvert.ToAdmRecurrencePattern(settings.DefaultValue);
        }

        /// <summary>
        /// Column customization needs the extended interface; this checks only the cast, with no
        /// probe, and throws NotSupportedException naming the host when it is missing.
        /// </summary>
        private void WriteDirectoryObjectViewSection(IAdmWebUIChildObjectsSection admSection, ChildObjectsSection section)
        {
            IAdmWebUIChildObjectsFilterSettings admFilterSettings = admSection.FilterSettings;
            WriteChildObjectsFilterParameters(admFilterSettings, section.FilterSettings);
            admSection.FilterSettings = admFilterSettings;

            if (section.ColumnsCustomization != null)
            {
                IAdmWebUIChildObjectsSection2 admSection2 = admSection as IAdmWebUIChildObjectsSection2;
                if (admSection2 == null)
                {
                    throw new NotSupportedException(string.Format(
                        CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, Context.Service.DnsHostName));
                }

                admSection2.ColumnsCustomization = WriteColumnSettingsCustomization(section.ColumnsCustomization);
            }
        }

        /// <summary>
        /// Builds a new interop object from the two flags, so the whole rule-based setting is
        /// replaced on write.
        /// </summary>
        private static IAdmWebUIRuleBasedMembershipSettings CreateRuleBasedMembershipSettings(RuleBasedMembershipSettings parameters)
        {
            return new AdmWebUIRuleBasedMembershipSettings(
                parameters.IsDisplayUpdatedTime,
                parameters.IsAllowTriggeringUpdateManually);
        }

        /// <summary>
        /// Object types are copied into a new array.
        /// </summary>
        private static void WriteChildObjectsFilterParameters(IAdmWebUIChildObjectsFilterSettings admParameters, ChildObjectsFilterSettings parameters)
        {
            admParameters.ObjectTypesEnabled = parameters.ObjectTypesEnabled;
            admParameters.ObjectTypes = parameters.ObjectTypes.ToArray();
            admParameters.ShowIndirectChildrenEnabled = parameters.ShowIndirectChildrenEnabled;
            admParameters.LdapFilterEnabled = parameters.LdapFilterEnabled;
            admParameters.LdapFilter = parameters.LdapFilter;
        }

        /// <summary>
        /// The settings are filled in place and assigned back. A SerializationException from that
        /// assignment becomes NotSupportedException naming the host.
        /// </summary>
        private void WriteDirectoryObjectViewSection(IAdmWebUIO365PropertiesSection admSection, O365PropertiesSection section)
        {
            admSection.IsEditable = section.IsEditable;

            IAdmWebUIO365PropertiesSettings admSettings = admSection.Parameters;
            WriteO365PropertiesSettings(admSettings, section.Parameters);

            try
            {
                admSection.Parameters = admSettings;
            }
            catch (SerializationException e)
            {
                throw new NotSupportedException(string.Format(
                    CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, Context.Service.DnsHostName), e);
            }
        }

        /// <summary>
        /// When DisplayOnlySpecificFields is false, four flags on the interop source are set to
        /// true before being read, so the result shows every field. This read changes the source
        /// object.
        /// </summary>
        protected static O365PropertiesSettings ReadO365PropertiesSettings(IAdmWebUIO365PropertiesSettings source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            IAdmWebUIO365LicensesSettings admLicensesSettings = source.Licenses;
            IAdmWebUIO365LicensesSettings2 admLicensesSettings2 = (IAdmWebUIO365LicensesSettings2)admLicensesSettings;

            // For example, a source with DisplayOnlySpecificFields false and TenantEnabled false
            // reads as TenantEnabled true, and that value stays on the source.
            if (!source.DisplayOnlySpecificFields)
            {
                source.TenantEnabled = true;
                source.LocationEnabled = true;
                source.SignInStatusEnabled = true;
                admLicensesSettings.Enabled = true;
            }

            IAdmWebUIO365SkuSettings[] admCustomizedSkus = admLicensesSettings2.CustomizedSkus;
            List<O365SkuSettings> customizedSkus = new List<O365SkuSettings>(admCustomizedSkus.Length);
            // SKU customizations are read only when the service supports service modification;
            // otherwise the list stays empty even if SKUs are stored.
            if (admLicensesSettings2.ServicesModificationSupported)
            {
                foreach (IAdmWebUIO365SkuSettings admSkuSettings in admCustomizedSkus)
                {
                    IAdmWebUIO365ServiceSettings[] admSettingsServices = admSkuSettings.Services;
                    List<O365ServiceSettings> services = new List<O365ServiceSettings>(admSettingsServices.Length);

                    foreach (IAdmWebUIO365ServiceSettings admServiceSettings in admSettingsServices)
                    {
                        var service = new O365ServiceSettings(
                            admServiceSettings.ServiceName,
                            admServiceSettings.DefaultState,
                            admServiceSettings.Visible);
                        services.Add(service);
                    }

                    var skuSettings = new O365SkuSettings(admSkuSettings.SkuPartNumber, services.ToArray());
                    customizedSkus.Add(skuSettings);
                }
            }

            // VisibleLicensesFilter and VisibleLicenses come from the base interface; the last
            // three values come from the "2" interface.
            O365LicensesSettings licensesSettings = new O365LicensesSettings(
                admLicensesSettings.Enabled,
                admLicensesSettings.VisibleLicensesFilter,
                admLicensesSettings.VisibleLicenses,
                admLicensesSettings2.ServicesModificationAllowed,
                admLicensesSettings2.DisplayLicenseCount,
                customizedSkus.ToArray());

            IAdmWebUIO365PropertiesSettings2 source2 = (IAdmWebUIO365PropertiesSettings2)source;
            O365PropertiesSettings settings = new O365PropertiesSettings(
                source.TenantEnabled,
                source.LocationEnabled,
                source.SignInStatusEnabled,
                licensesSettings,
                source2.LastDirSyncTimeEnabled);

            return settings;
        }

        /// <summary>
        /// Sets DisplayOnlySpecificFields to true every time, so the written flags are kept exactly
        /// as given. The read side forces flags on only when this is false.
        /// </summary>
        protected static void WriteO365PropertiesSettings(IAdmWebUIO365PropertiesSettings target, O365PropertiesSettings source)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            target.DisplayOnlySpecificFields = true;

            target.TenantEnabled = source.TenantEnabled;
            target.LocationEnabled = source.LocationEnabled;
            target.SignInStatusEnabled = source.SignInStatusEnabled;
            ((IAdmWebUIO365PropertiesSettings2)target).LastDirSyncTimeEnabled = source.LastDirSyncTimeEnabled;

            IAdmWebUIO365LicensesSettings admLicensesSettings = target.Licenses;
            admLicensesSettings.Enabled = source.Licenses.Enabled;
            admLicensesSettings.VisibleLicensesFilter = source.Licenses.VisibleLicensesFilter;
            // Copies the visible licenses into a new array.
            admLicensesSettings.VisibleLicenses = source.Licenses.VisibleLicenses.ToArray();

            IAdmWebUIO365LicensesSettings2 admLicensesSettings2 = (IAdmWebUIO365LicensesSettings2)admLicensesSettings;
            admLicensesSettings2.ServicesModificationAllowed = source.Licenses.ServicesModificationAllowed;
            admLicensesSettings2.DisplayLicenseCount = source.Licenses.DisplayLicenseCount;

            // Each SKU and service becomes a new interop object, so stored SKUs that are missing
            // from the source are removed.
            List<IAdmWebUIO365SkuSettings> admSkus = new List<IAdmWebUIO365SkuSettings>(source.Licenses.CustomizedSkus.Count);
            foreach (O365SkuSettings skuSettings in source.Licenses.CustomizedSkus)
            {
                List<IAdmWebUIO365ServiceSettings> admServices = new List<IAdmWebUIO365ServiceSettings>(skuSettings.Services.Count);
                foreach (O365ServiceSettings serviceSettings in skuSettings.Services)
                {
                    var admService = new AdmWebUIO365ServiceSettings();
                    admService.ServiceName = serviceSettings.ServiceName;
                    admService.DefaultState = serviceSettings.DefaultState;
                    admService.Visible = serviceSettings.Visible;
                    admServices.Add(admService);
                }

                var admSkuSettings = new AdmWebUIO365SkuSettings();
                admSkuSettings.SkuPartNumber = skuSettings.SkuPartNumber;
                admSkuSettings.Services = admServices.ToArray();
                admSkus.Add(admSkuSettings);
            }

            // An empty SKU list is stored as null, not as an empty array.
            admLicensesSettings2.CustomizedSkus = admSkus.Count > 0 ? admSkus.ToArray() : null;
        }

        /// <summary>
        /// The "2" and "3" interfaces are cast directly. Column customization and rule-based
        /// membership stay null when their interop values are null.
        /// </summary>
        protected ManageGroupMembersSettings ReadManageGroupMembersSettings(IAdmWebUIManageGroupMembersSettings source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            DisplayCheckboxOptions indirectMembershipOptions = CreateDisplayCheckboxOptions(source.IndirectMembershipOptions);
            MembersFilterSettings filterSettings = ReadMembersFilterSettings(source.FilterSettings);

            IAdmWebUIManageGroupMembersSettings2 source2 = (IAdmWebUIManageGroupMembersSettings2)source;
            ColumnSettingsCustomization columnsCustomization = null;
            if (source2.ColumnsCustomization != null)
            {
                columnsCustomization = ReadColumnSettingsCustomization(source2.ColumnsCustomization);
            }

            IAdmWebUIManageGroupMembersSettings3 source3 = (IAdmWebUIManageGroupMembersSettings3)source;
            RuleBasedMembershipSettings ruleBasedMembershipSettings = null;
            if (source3.RuleBasedMembershipSettings != null)
            {
                ruleBasedMembershipSettings = CreateRuleBasedMembershipSettings(source3.RuleBasedMembershipSettings);
            }
            
            ManageGroupMembersSettings result = new ManageGroupMembersSettings(
                source.IsAddMemberEnabled,
                source.AddMemberAutoStartSearchEnabled,
                source.IsRemoveMemberEnabled,
                indirectMembershipOptions,
                filterSettings,
                columnsCustomization, 
                ruleBasedMembershipSettings);

            return result;
        }

        /// <summary>
        /// Rule-based membership and column customization are written only when non-null, so a null
        /// value leaves whatever the target already holds.
        /// </summary>
        protected void WriteManageGroupMembersSettings(IAdmWebUIManageGroupMembersSettings target, ManageGroupMembersSettings source)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            target.IsAddMemberEnabled = source.IsAddMemberEnabled;
            target.AddMemberAutoStartSearchEnabled = source.AddMemberAutoStartSearchEnabled;
            target.IsRemoveMemberEnabled = source.IsRemoveMemberEnabled;

            IAdmWebUIDisplayCheckboxOptions admIndirectMembershipOptions = target.IndirectMembershipOptions;
            WriteDisplayCheckboxOptions(admIndirectMembershipOptions, source.IndirectMembershipOptions);
            target.IndirectMembershipOptions = admIndirectMembershipOptions;

            IAdmWebUIMembersFilterSettings admFilterSettings = target.FilterSettings;
            WriteMembersFilterSettings(admFilterSettings, source.FilterSettings);
            target.FilterSettings = admFilterSettings;

            if (source.RuleBasedMembershipSettings != null)
            {
                ((IAdmWebUIManageGroupMembersSettings3)target).RuleBasedMembershipSettings = CreateRuleBasedMembershipSettings(source.RuleBasedMembershipSettings);
            }

            if (source.ColumnsCustomization != null)
            {
                ((IAdmWebUIManageGroupMembersSettings2)target).ColumnsCustomization = WriteColumnSettingsCustomization(source.ColumnsCustomization);
            }
        }

        /// <summary>
        /// Formats as "D": 32 hexadecimal digits in 8-4-4-4-12 groups separated by hyphens, without
        /// braces, using the invariant culture. A null Guid gives null.
        /// </summary>
        private static string ConvertToString(Guid? guid)
        {
            if (!guid.HasValue)
            {
                return null;
            }

            return guid.Value.ToString("D", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null, empty or unparseable strings give null instead of throwing. Guid.TryParse accepts
        /// the "D" form, so output from ConvertToString parses back to the same value.
        /// </summary>
        private static Guid? ConvertToGuid(string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return null;
            }

            Guid value;
            if (!Guid.TryParse(str, out value))
            {
                return null;
            }

            return value;
        }
    }
}
