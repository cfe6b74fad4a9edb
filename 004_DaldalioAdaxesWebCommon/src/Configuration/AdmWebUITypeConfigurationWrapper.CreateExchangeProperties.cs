/*
 * Turns web interface settings, read through COM interop interfaces, into the program's own
 * settings objects for Exchange recipient pages, directory property section items and web
 * operations. Each factory reads the interop object's flags and passes them by position into a
 * settings constructor. Where the interop object is null, or the recipient type does not use a
 * group of settings, a default-constructed settings object is used instead. Directory item
 * parameters and operations are dispatched on a type enumeration, and the interop object is cast
 * to a more specific interface for each listed value. The instance methods use the wrapper's
 * Context and column helpers, while the static ones depend only on their arguments.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts;
using Daldalio.Adaxes.Web.Common.Configuration.Operations;
using Daldalio.Adaxes.Web.Common.Configuration.Sections;
using Daldalio.Adaxes.Web.Common.Directory;
using AdmConst = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.AdmWebUIConst;
using AdmExchActiveSyncProps = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeFeaturesSettings2;
using AdmExchArbitration = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeArbitrationMailboxesContainer;
using AdmExchContactProps = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeContactPropsContainer;
using AdmExchContainerProps = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeContainerPropsContainer;
using AdmExchDDLProps = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeDynamicDistributionGroupContainer;
using AdmExchDeliveryOptionsProps = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeDeliveryOptionsSettings;
using AdmExchGeneralProps = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeGeneralPropertiesSettings;
using AdmExchGeneralProps2 = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeGeneralPropertiesSettings2;
using AdmExchGroupProps = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeGroupPropsContainer;
using AdmExchMailFlowProps = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeMailFlowSettings;
using AdmExchMailboxProps = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeMailboxPropsContainer;
using AdmExchMigrationBatchesProps = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeMigrationBatchesContainer;
using AdmExchMobileDevicesProps = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeMobileDevicesSettings;
using AdmExchOrgConfigContainer = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeOrganizationConfigContainer;
using AdmExchRemoteMailboxProps = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeRemoteMailboxPropsContainer;
using AdmExchTransportRulesProps = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeTransportRulesContainer;
using AdmExchTransportRuleProps = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIExchangeTransportRuleContainer;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    /// <summary>
    /// Represents a wrapper over a COM object that allows to access various properties of the 
    /// Web UI type configuration.
    /// </summary>
    public partial class AdmWebUITypeConfigurationWrapper : AdmWebUIConfigurationWrapper,
        IAdmWebUITypeConfigurationWrapper
    {

        #region Exchange property settings
        /// <summary>
        /// Builds mail flow settings from three parts, and the recipient type decides which parts
        /// are read from the interop object. For example, a contact gets its message size flags
        /// copied but gets default delivery restrictions. A mailbox type gets defaults for both
        /// parts.
        /// </summary>
        private static ExchangeMailFlowSettings CreateExchangePropertyMailFlow(
            AdmExchMailFlowProps admSettings, ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType)
        {
            // Delivery options are always default-constructed here and are never read from
            // admSettings, whatever the recipient type.
            ExchangeDeliveryOptionsSettings deliveryOptions = new ExchangeDeliveryOptionsSettings();
            ExchangeMessageDeliveryRestrictionsSettings restrictionsSettings;
            // Delivery restrictions are read only for users, groups and dynamic distribution
            // groups. For these types admSettings and its MessageDeliveryRestrictions must be
            // non-null, because neither is checked before use.
            if ((recipientType == ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_USER) ||
                (recipientType == ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_GROUP) ||
                (recipientType == ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_DYNAMIC_DISTRIBUTION_GROUP))
            {
                // The property is read once into a local, so the interop getter is called a single
                // time for both flags.
                var admRestrictSettings = admSettings.MessageDeliveryRestrictions;
                restrictionsSettings =
                    new ExchangeMessageDeliveryRestrictionsSettings(
                        admRestrictSettings.AcceptMessagesFromEnabled,
                        admRestrictSettings.RejectMessagesFromEnabled);
            }
            else
            {
                // Contacts and every other recipient type fall through to default restriction
                // settings, and admSettings.MessageDeliveryRestrictions is not touched for them.
                restrictionsSettings = new ExchangeMessageDeliveryRestrictionsSettings();
            }

            ExchangeMessageSizeRestrictionsSettings messageSizeRestrictionsSettings;
            // The size restriction list is the delivery restriction list plus contacts. A contact
            // therefore reads size limits but keeps default delivery restrictions.
            if ((recipientType == ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_USER) ||
                (recipientType == ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_GROUP) ||
                (recipientType == ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_DYNAMIC_DISTRIBUTION_GROUP) ||
                (recipientType == ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_CONTACT))
            {
                // The receiving flag is passed before the sending flag. Keep this order if the
                // constructor call is changed, since both arguments are plain booleans and
                // swapping them would still compile.
                var admMsgSizeSettings = admSettings.MessageSizeRestrictions;
                messageSizeRestrictionsSettings =
                    new ExchangeMessageSizeRestrictionsSettings(
                        admMsgSizeSettings.MaxReceivingMessageSizeEnabled,
                        admMsgSizeSettings.MaxSendingMessageSizeEnabled);
            }
            else
            {
                // Every type not listed above, including all mailbox kinds, gets default size
                // restriction settings.
                messageSizeRestrictionsSettings = new ExchangeMessageSizeRestrictionsSettings();
            }
            // The three parts are combined in the order delivery options, delivery restrictions,
            // size restrictions.
            return new ExchangeMailFlowSettings(deliveryOptions,
                restrictionsSettings, messageSizeRestrictionsSettings);
        }

        /// <summary>
        /// Assembles mailbox feature settings from three parts: the feature flags plus mobile
        /// device options, the mail flow settings built by CreateExchangeMailboxFeaturesMailFlow
        /// for the same recipient type, and the policy flags. admSettings and its Features and
        /// Policies are used without null checks.
        /// </summary>
        private static ExchangeMailboxFeaturesSettings CreateExchangePropertyMailboxFeatures(
            IAdmWebUIExchangeMailboxFeaturesSettings admSettings, ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType)
        {
            IAdmWebUIExchangeFeaturesSettings admFeaturesSettings = admSettings.Features;
            // This explicit cast asks the COM object for the second features interface. If the
            // object does not implement that interface, the cast throws InvalidCastException and
            // no settings are built.
            AdmExchActiveSyncProps admActiveSyncSettings = (AdmExchActiveSyncProps)admFeaturesSettings;
            ExchangeFeaturesSettings features = new ExchangeFeaturesSettings(
                admFeaturesSettings.UnifiedMessagingEnabled,
                admFeaturesSettings.ExchangeActiveSyncEnabled,
                admFeaturesSettings.OwaForDevicesEnabled,
                admFeaturesSettings.OutlookWebAppEnabled,
                admFeaturesSettings.ImapEnabled,
                admFeaturesSettings.Pop3Enabled,
                admFeaturesSettings.MapiEnabled,
                admFeaturesSettings.RetentionHoldEnabled,
                admFeaturesSettings.LitigationHoldEnabled,
                admFeaturesSettings.ArchivingEnabled,
                admActiveSyncSettings.MobileDevicesEnabled,
                CreateMobileDevicesSettings(admActiveSyncSettings.MobileDevicesSettings));
            // Mail flow here goes through CreateExchangeMailboxFeaturesMailFlow and not through
            // CreateExchangePropertyMailFlow above. Changes to one of them do not reach the other.
            ExchangeMailFlowSettings mailFlow =
                CreateExchangeMailboxFeaturesMailFlow(admSettings.MailFlowSettings, recipientType);
            // The five policy flags are passed positionally in the order address book, managed
            // folder, retention, role assignment and sharing.
            var admPolicySettings = admSettings.Policies;
            var policies = new ExchangePoliciesSettings(
                admPolicySettings.AddressBookPolicyEnabled,
                admPolicySettings.ManagedFolderPolicyEnabled,
                admPolicySettings.RetentionPolicyEnabled,
                admPolicySettings.RoleAssignmentPolicyEnabled,
                admPolicySettings.SharingPolicyEnabled);
            // Policies come first in the result, then features, then mail flow.
            return new ExchangeMailboxFeaturesSettings(policies, features, mailFlow);
        }

        /// <summary>
        /// Copies eight group search filter values straight across, including the LDAP filter text.
        /// There is no null check, so admSettings must be non-null.
        /// </summary>
        private static GroupFilterSettings CreateGroupFilterSettings(IAdmWebUIGroupFilterSettings admSettings)
        {
            return new GroupFilterSettings(
                admSettings.GroupTypeFilterEnabled,
                admSettings.SearchForLocalGroupsEnabled,
                admSettings.SearchForGlobalGroupsEnabled,
                admSettings.SearchForUniversalGroupsEnabled,
                admSettings.SearchForSecurityGroupsEnabled,
                admSettings.SearchForDistributionGroupsEnabled,
                admSettings.LdapFilterEnabled,
                admSettings.LdapFilter);
        }

        /// <summary>
        /// A null interop object yields default mobile device settings, so a features object
        /// without mobile device settings still produces a usable result.
        /// </summary>
        private static ExchangeMobileDevicesSettings CreateMobileDevicesSettings(AdmExchMobileDevicesProps admSettings)
        {
            // The four operation flags are passed in the order allow, block, wipe, delete.
            return admSettings != null
                       ? new ExchangeMobileDevicesSettings(
                             admSettings.AllowOperationEnabled,
                             admSettings.BlockOperationEnabled,
                             admSettings.WipeOperationEnabled,
                             admSettings.DeleteOperationEnabled)
                       : new ExchangeMobileDevicesSettings();
        }

        /// <summary>
        /// Converts full access options and substitutes fixed values when the interop object is
        /// null.
        /// </summary>
        private static ExchangeFullAccessSettings CreateFullAccessSettings(IAdmWebUIExchangeFullAccessSettings admSettings)
        {
            // In the null branch, the first argument (false) takes the place of
            // DoNotShowDefaultDelegatesEnabled and the second (true) takes the place of
            // AllowControlAutoMappingFeatureEnabled. Without settings, default delegates are
            // therefore shown and auto-mapping control is allowed.
            return admSettings != null 
                ?   new ExchangeFullAccessSettings(
                        admSettings.DoNotShowDefaultDelegatesEnabled,
                        admSettings.AllowControlAutoMappingFeatureEnabled)
                :   new ExchangeFullAccessSettings(false, true);
        }

        /// <summary>
        /// Selects which general property flags apply to a recipient type and forces every other
        /// flag to false. The fourteen constructor arguments are filled by position, as the calls
        /// below show: alias, archive database, custom attributes, expansion server, hide from
        /// address lists, mailbox database, MAPI rich text, delivery reports, out-of-office to
        /// originator, simple display name, capacity, address book policy, linked master account
        /// and linked mailbox.
        /// </summary>
        private static ExchangeGeneralPropertiesSettings CreateGeneralSettings(
            IAdmWebUIExchangeGeneralPropertiesSettings generalSettings,
            ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType)
        {
            // The cast runs before the switch, so it is attempted for every recipient type,
            // including public folders and the default case that never use it. If the second
            // interface is missing, even those cases throw.
            var admExchGeneralProps2 = (AdmExchGeneralProps2)generalSettings;
            // For example, with a room mailbox whose archive database flag is set, position two is
            // still passed as false, so the result hides archive database settings.
            switch (recipientType)
            {
                // Regular and shared mailboxes are the only cases that copy the two linked-account
                // flags, in positions thirteen and fourteen.
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAILBOX:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_SHARED_MAILBOX:
                    return new ExchangeGeneralPropertiesSettings(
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
                        admExchGeneralProps2.LinkedMasterAccountEnabled,
                        admExchGeneralProps2.LinkedMailboxEnabled);
                // Public folders copy the same flags as mailboxes, except the two linked-account
                // positions, which are forced to false.
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_PUBLIC_FOLDER:
                    return new ExchangeGeneralPropertiesSettings(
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
                // Room and equipment mailboxes drop archive database and simple display name. They
                // are the only cases that read capacity and address book policy, in positions
                // eleven and twelve.
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ROOM_MAILBOX:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_EQUIPMENT_MAILBOX:
                    return new ExchangeGeneralPropertiesSettings(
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
                        admExchGeneralProps2.CapacityEnabled,
                        admExchGeneralProps2.AddressBookPolicyEnabled,
                        false,
                        false);
                // Users, groups and dynamic distribution groups keep alias, custom attributes and
                // hide from address lists. They are the only cases that copy MAPI rich text
                // format, in position seven.
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_USER:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_GROUP:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_DYNAMIC_DISTRIBUTION_GROUP:
                    return new ExchangeGeneralPropertiesSettings(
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
                // Contacts are the only case that reads expansion server, delivery reports and
                // out-of-office-to-originator flags, in positions four, eight and nine.
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_CONTACT:
                    return new ExchangeGeneralPropertiesSettings(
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
                // Any recipient type not listed above, including values added to the enumeration
                // later, gets default general settings.
                default:
                    return new ExchangeGeneralPropertiesSettings();
            }
        }

        /// <summary>
        /// A null interop object yields default booking delegate settings. Otherwise three flags
        /// are copied in the order delegates, booking requests, out-of-policy requests.
        /// </summary>
        private static ExchangeBookingDelegatesSettings CreateBookingDelegatesSettings(
            IAdmWebUIExchangeBookingDelegatesSettings admSettings)
        {
            return admSettings != null
                ?   new ExchangeBookingDelegatesSettings(
                    admSettings.DelegatesEnabled,
                    admSettings.BookingRequestsEnabled,
                    admSettings.OutOfPolicyRequestsEnabled)
                :   new ExchangeBookingDelegatesSettings();
        }

        /// <summary>
        /// Copies the single Enabled flag, or uses default settings when the interop object is
        /// null.
        /// </summary>
        private static ExchangeBookingPoliciesSettings CreateBookingPoliciesSettings(
            IAdmWebUIExchangeBookingPoliciesSettings admSettings)
        {
            return admSettings != null
                ?   new ExchangeBookingPoliciesSettings(admSettings.Enabled)
                :   new ExchangeBookingPoliciesSettings();
        }

        /// <summary>
        /// Copies the single Enabled flag, or uses default settings when the interop object is
        /// null.
        /// </summary>
        private static ExchangeCalendarPermissionsSettings CreateCalendarPermissionsSettings(
            IAdmWebUIExchangeCalendarPermissionsSettings admSettings)
        {
            return admSettings != null
                ?   new ExchangeCalendarPermissionsSettings(admSettings.Enabled)
                :   new ExchangeCalendarPermissionsSettings();
        }

        /// <summary>
        /// Copies the single Enabled flag, or uses default settings when the interop object is
        /// null.
        /// </summary>
        private static ExchangeMembersSettings CreateMembersSettings(
            IAdmWebUIExchangeMembersSettings admSettings)
        {
            return admSettings != null
                ?   new ExchangeMembersSettings(admSettings.Enabled)
                :   new ExchangeMembersSettings();
        }
        #endregion

        #region Directory property settings
        /// <summary>
        /// Wraps one directory property section item by its name. Parameters are converted only
        /// when present and are left null otherwise.
        /// </summary>
        private DirectoryPropertiesSectionItem CreateDirectoryPropertySettings(
            IAdmWebUIDirectoryPropertiesSectionItem admItem)
        {
            // Parameters is read twice, once for the test and once for the conversion. Both reads
            // must return the same object for the branch to hold.
            return admItem.Parameters != null 
                ?   new DirectoryPropertiesSectionItem(
                        admItem.Name, 
                        CreateDirectoryPropertyParameters(admItem.Parameters))
                :   new DirectoryPropertiesSectionItem(
                        admItem.Name,
                        null);
        }

        /// <summary>
        /// Converts item parameters by switching on ParametersType and casting the interop object
        /// to the matching parameter interface. A type value that does not match its interface
        /// makes the cast throw InvalidCastException.
        /// </summary>
        private DirectoryPropertiesSectionItemParams CreateDirectoryPropertyParameters(
            IAdmWebUIDirectoryPropertiesSectionItemParams admItemParams)
        {
            switch (admItemParams.ParametersType)
            {
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ACCOUNTOPTIONS:
                    IAdmWebUIDirectoryPropertiesSectionItemAccountOptionsParams accOptions =
                        (IAdmWebUIDirectoryPropertiesSectionItemAccountOptionsParams)admItemParams;
                    return new DirectoryPropertiesSectionItemAccountOptionsParams(
                        accOptions.AccountOptions);
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_BOOLEAN:
                    IAdmWebUIDirectoryPropertiesSectionItemBoolParams boolParams =
                        (IAdmWebUIDirectoryPropertiesSectionItemBoolParams)admItemParams;
                    return new DirectoryPropertiesSectionItemBoolParams(
                        boolParams.EditorMode,
                        boolParams.CustomTextForTrue,
                        boolParams.CustomTextForFalse);
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_DN:
                    IAdmWebUIDirectoryPropertiesSectionItemDNParams dnParams =
                            (IAdmWebUIDirectoryPropertiesSectionItemDNParams)admItemParams;
                    // The interop base container value is converted through the wrapper's Context,
                    // which is why this method is an instance method.
                    DirectoryObjectReference baseContainer =
                            Context.AdsiConvert.ToDirectoryObjectReference(dnParams.BaseContainer);
                    // The result may be null when the extended DN interface is not available. The
                    // null is passed on to the DN parameter constructor as it is.
                    ColumnSettingsCustomization columnCustomization =
                        this.ExtractColumnsCustomization(dnParams);
                    return new DirectoryPropertiesSectionItemDNParams(
                        dnParams.SelectUnderBaseContainerEnabled,
                        baseContainer, dnParams.SelectSpecifiedObjectTypesEnabled, 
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
                        columnCustomization);
                // The group-managed-by parameters are passed to ExtractColumnsCustomization, which
                // takes DN parameters. This compiles only because the group-managed-by interface
                // derives from the DN parameters interface.
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_GROUPMANAGEDBY:
                    IAdmWebUIDirectoryPropertiesSectionItemGroupManagedByParams gmbParams =
                            (IAdmWebUIDirectoryPropertiesSectionItemGroupManagedByParams)admItemParams;
                    DirectoryObjectReference gmbBaseContainer =
                            Context.AdsiConvert.ToDirectoryObjectReference(gmbParams.BaseContainer);
                    ColumnSettingsCustomization gmbColumnCustomization =
                            this.ExtractColumnsCustomization(gmbParams);
                    // The arguments match the DN case in the same order, with the
                    // HideManagerCanUpdateMembership flag appended at the end.
                    return new DirectoryPropertiesSectionItemGroupManagedByParams(
                        gmbParams.SelectUnderBaseContainerEnabled,
                        gmbBaseContainer, gmbParams.SelectSpecifiedObjectTypesEnabled,
                        gmbParams.SelectEnabledUsersEnabled,
                        gmbParams.SelectDisabledUsersEnabled,
                        gmbParams.SelectSecurityGroupsEnabled,
                        gmbParams.SelectDistributionGroupsEnabled,
                        gmbParams.SelectContactsEnabled,
                        gmbParams.SelectComputersEnabled,
                        gmbParams.ObjectTypes,
                        gmbParams.LdapFilterEnabled,
                        gmbParams.LdapFilter,
                        gmbParams.AutoStartSearchEnabled,
                        gmbColumnCustomization,
                        gmbParams.HideManagerCanUpdateMembership);
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_PRIMARYSECONDARY:
                    IAdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams primSecParams =
                        (IAdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams)admItemParams;
                    return new DirectoryPropertiesSectionItemPrimarySecondaryParams(
                        primSecParams.DisplaySecondaryPropertyEnabled);
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_MULTILINE:
                    IAdmWebUIDirectoryPropertiesSectionItemMultilineParams mlParams =
                        (IAdmWebUIDirectoryPropertiesSectionItemMultilineParams)admItemParams;
                    return new DirectoryPropertiesSectionItemMultilineParams(mlParams.UseMultilineEditor);
                case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_UNICODEPWD:
                    IAdmWebUIDirectoryPropertiesSectionItemUnicodePwdParams pwdParams =
                        (IAdmWebUIDirectoryPropertiesSectionItemUnicodePwdParams)admItemParams;
                    return new DirectoryPropertiesSectionItemUnicodePwdParams(
                        pwdParams.IsGenerateLinkVisible,
                        pwdParams.IsSpelloutLinkVisible,
                        pwdParams.IsViewPasswordPolicyLinkVisible);
                // Any unlisted parameters type maps to an unknown-parameters object instead of
                // throwing, so callers always receive a non-null result.
                default:
                    return new DirectoryPropertiesSectionItemUnknownParams();
            }
        }

        /// <summary>
        /// Returns column customization only when the DN parameters object also provides the second
        /// interface and answers the ping call. In every other case it returns null.
        /// </summary>
        private ColumnSettingsCustomization ExtractColumnsCustomization(
            IAdmWebUIDirectoryPropertiesSectionItemDNParams admDNParams)
        {
            // The 'as' cast yields null when the COM object does not support the second interface,
            // so the code does not throw at this step.
            IAdmWebUIDirectoryPropertiesSectionItemDNParams2 admDNParams2 =
                    admDNParams as IAdmWebUIDirectoryPropertiesSectionItemDNParams2;
            if (admDNParams2 != null)
            {
                try
                {
                    // The ping call is used only to probe whether the interface works. Any
                    // exception it raises is treated as the interface being unavailable.
                    admDNParams2.PingIAdmWebUIDirectoryPropertiesSectionItemDNParams2();
                }
                catch (Exception)
                {
                    //
                    // For interop wrappers to old Adaxes versions
                    // that don't have these properties set
                    admDNParams2 = null;
                }
            }
            // Null is kept as the result whenever the probe above failed or the interface was
            // absent.
            ColumnSettingsCustomization columnsCustomization = null;
            if (admDNParams2 != null)
            {
                columnsCustomization =
                    this.CreateColumnSettingsCustomization(
                        admDNParams2.ColumnsCustomization);
            }
            // Callers pass this value straight into their parameter constructors, so they must
            // accept null.
            return columnsCustomization;
        }
        #endregion Directory property settings

        #region Operations
        //
        // See IAdmWebUIOperation.idl for the command type values
        //
        private Daldalio.Adaxes.Web.Common.Configuration.Operations.OperationConfiguration
            CreateWebUIOperation(IAdmWebUIOperation webUIOperation)
        {
            // Dispatches on OperationType and casts to the operation's specific interface. The
            // cast determines which CreateWebUIOperation overload the compiler binds. If an
            // operation's type value does not match its interface, the cast throws
            // InvalidCastException.
            switch (webUIOperation.OperationType)
            {
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_ADD_MEMBERS:
                    return CreateWebUIOperation((IAdmWebUIAddMembersOperation)webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_ADD_TO_GROUP:
                    return CreateWebUIOperation((IAdmWebUIAddToGroupOperation)webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CREATE:
                    return CreateWebUIOperation((IAdmWebUICreateOperation)webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CUSTOM_COMMAND:
                    return CreateWebUIOperation((IAdmWebUICustomCommandOperation)webUIOperation);
                // The enumeration member's name is used exactly as declared, so this case must
                // keep that spelling to compile.
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERREATION_RESET_PASSWORD:
                    return CreateWebUIOperation((IAdmWebUIResetPasswordOperation)webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CHANGE_PASSWORD:
                    return CreateWebUIOperation((IAdmWebUIChangePasswordOperation)webUIOperation);
                // The restore-object case calls a separately named method with the uncast
                // operation, so no interface cast happens here.
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_RESTORE_OBJECT:
                    return CreateWebUIRestoreObjectOperation(webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CREATE_MAILBOX:
                    return CreateWebUIOperation((IAdmWebUICreateMailboxOperation)webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MOVE_MAILBOX:
                    return CreateWebUIOperation((IAdmWebUIMoveMailboxOperation)webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_EDIT_EXCHANGE_PROPERTIES:
                    return CreateWebUIOperation((IAdmWebUIEditExchangePropertiesOperation)webUIOperation);
                // Every other operation type becomes a simple configuration that keeps the
                // original OperationType. The simple configuration has only the common fields:
                // enabled flag, view and grid customizations, group index and order priority.
                default:
                    OperationObjectTypeCustomization[] viewCustomization =
                        CreateOperationObjectViewCustomizationItems(webUIOperation);
                    OperationGridViewCustomization[] gridViewCustomization =
                        CreateOperationGridViewCustomizationItems(webUIOperation);
                    return new SimpleOperationConfiguration(
                        webUIOperation.OperationType,
                        webUIOperation.Enabled,
                        viewCustomization,
                        gridViewCustomization,
                        webUIOperation.GroupIndex,
                        webUIOperation.OrderPriority);
            }
        }

        /// <summary>
        /// Builds the add-members configuration by adding the member filter flag, the filter
        /// settings and the auto-start search flag to the common fields. The operation type is not
        /// passed, because the configuration class already identifies it.
        /// </summary>
        private static OperationConfiguration CreateWebUIOperation(
            IAdmWebUIAddMembersOperation webUIOperation)
        {
            OperationObjectTypeCustomization[] viewCustomization =
                CreateOperationObjectViewCustomizationItems(webUIOperation);
            OperationGridViewCustomization[] gridViewCustomization =
                CreateOperationGridViewCustomizationItems(webUIOperation);
            // Filter settings are converted even when FilterEnabled is false. The flag and the
            // settings are stored side by side.
            MembersFilterSettings filterSettings =
                CreateMembersFilterSettings(webUIOperation.FilterSettings);
            // The common arguments come first, in the same order as the simple configuration
            // without its type argument, followed by the three add-members values.
            return new AddMembersOperationConfiguration(
                webUIOperation.Enabled,
                viewCustomization,
                gridViewCustomization,
                webUIOperation.GroupIndex,
                webUIOperation.OrderPriority,
                webUIOperation.FilterEnabled,
                filterSettings,
                webUIOperation.AutoStartSearchEnabled);
        }
        #endregion Operations
    }
}
