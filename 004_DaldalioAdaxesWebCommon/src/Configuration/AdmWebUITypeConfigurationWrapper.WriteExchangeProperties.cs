/*
 * Copies web console settings from the configuration model onto the COM interfaces of a type
 * configuration: group member management, member and child object filters, O365 and Exchange
 * property sections, mailbox creation defaults and management operations. Most nested settings
 * follow one pattern: read the sub-object from the COM side, fill it through a helper, then assign
 * it back through the property setter. Newer fields are reached by explicit casts to interfaces
 * with a 2 suffix, which throw if the COM object lacks them. The Exchange section writer is the
 * exception: it probes for its newer interface and returns quietly if the probe fails. The
 * Exchange helpers form a tree of overloads named WriteExchangePropertiesSettings, and the
 * compiler picks each overload from the static types of its two arguments, so a new settings group
 * needs its own overload and a call from its parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Management.WebUI.Exchange;
using Daldalio.Adaxes.Management.WebUI.O365;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts;
using Daldalio.Adaxes.Web.Common.Configuration.Sections;
using Daldalio.Adaxes.Web.Common.Configuration.O365;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Configuration.Operations;
using Daldalio.Adaxes.Web.Common.Resources;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    /// <summary>
    /// Class containing methods for parsing web console configuration from COM interface
    /// </summary>
    public partial class AdmWebUITypeConfigurationWrapper : AdmWebUIConfigurationWrapper, IAdmWebUITypeConfigurationWrapper
    {
        /// <summary>
        /// Writes the group members page settings: three flags directly, then two nested objects
        /// through read, fill and assign back, and column customization only when the model has
        /// one. A null ColumnsCustomization therefore leaves the COM columns as they were.
        /// </summary>
        private void WriteManageGroupMembersSettings(IAdmWebUIManageGroupMembersSettings admSettings, ManageGroupMembersSettings settings)
        {
            admSettings.IsAddMemberEnabled = settings.IsAddMemberEnabled;
            admSettings.AddMemberAutoStartSearchEnabled = settings.AddMemberAutoStartSearchEnabled;
            admSettings.IsRemoveMemberEnabled = settings.IsRemoveMemberEnabled;

            // The nested options object is fetched, filled and then passed back to the setter, so
            // admSettings receives the updated object through its property rather than only
            // through the fetched reference.
            var admIndirectMembershipOptions = admSettings.IndirectMembershipOptions;
            WriteDisplayCheckboxOptions(admIndirectMembershipOptions, settings.IndirectMembershipOptions);
            admSettings.IndirectMembershipOptions = admIndirectMembershipOptions;

            var admMembersFilterSettings = admSettings.FilterSettings;
            WriteMembersFilterParameters(admMembersFilterSettings, settings.FilterSettings);
            admSettings.FilterSettings = admMembersFilterSettings;

            // Column customization lives on IAdmWebUIManageGroupMembersSettings2. The cast is only
            // reached when there is something to write, so a COM object lacking that interface
            // fails only in that case.
            if (settings.ColumnsCustomization != null)
            {
                ((IAdmWebUIManageGroupMembersSettings2)admSettings).ColumnsCustomization = CreateAdmColumnCustomization(settings.ColumnsCustomization);
            }
        }

        /// <summary>
        /// A null model leaves every COM filter field unchanged rather than resetting it. The first
        /// block maps the object-kind search switches and the LDAP filter text one to one.
        /// </summary>
        private static void WriteMembersFilterParameters(IAdmWebUIMembersFilterSettings admParameters, MembersFilterSettings parameters)
        {
            if (parameters != null)
            {
                admParameters.SelectionFilterEnabled = parameters.SelectionFilterEnabled;
                admParameters.UsersSearchEnabled = parameters.UsersSearchEnabled;
                admParameters.DisabledUsersSearchEnabled = parameters.DisabledUsersSearchEnabled;
                admParameters.EnabledUsersSearchEnabled = parameters.EnabledUsersSearchEnabled;
                admParameters.GroupsSearchEnabled = parameters.GroupsSearchEnabled;
                admParameters.ContactsSearchEnabled = parameters.ContactsSearchEnabled;
                admParameters.ComputersSearchEnabled = parameters.ComputersSearchEnabled;
                admParameters.LdapFilterEnabled = parameters.LdapFilterEnabled;
                admParameters.LdapFilter = parameters.LdapFilter;
                // The mailbox-type switches exist only on IAdmWebUIMembersFilterSettings2. If the
                // COM object does not implement it, the cast throws InvalidCastException after the
                // earlier fields have already been set.
                var admRadiantOne = (IAdmWebUIMembersFilterSettings2)admParameters;
                admRadiantOne.MailboxesEnabled = parameters.MailboxesEnabled;
                admRadiantOne.LinkedMailboxesEnabled = parameters.LinkedMailboxesEnabled;
                admRadiantOne.RoomMailboxesEnabled = parameters.RoomMailboxesEnabled;
                admRadiantOne.EquipmentMailboxesEnabled = parameters.EquipmentMailboxesEnabled;
            }
        }

        /// <summary>
        /// Unlike the members filter writer, this one has no null guard, so parameters and
        /// parameters.ObjectTypes must be non-null. ObjectTypes is turned into an array to match
        /// the COM property.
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
        /// Overload for O365 property sections; Exchange sections go to the overload of the same
        /// name below. IsEditable is written first, then the parameters go through fetch, fill and
        /// assign back.
        /// </summary>
        private void WriteDirectoryObjectViewSection(IAdmWebUIO365PropertiesSection admSection, O365PropertiesSection section)
        {
            admSection.IsEditable = section.IsEditable;
            var parameters = admSection.Parameters;
            WriteO365Parameters(parameters, section.Parameters);
            // A SerializationException from this setter is rethrown as NotSupportedException with
            // a message naming the service host from Context, so callers see an
            // unsupported-feature error. The original exception is kept as the inner exception.
            try
            {
                admSection.Parameters = parameters;
            }
            catch (SerializationException ex)
            {
                throw new NotSupportedException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, Context.Service.DnsHostName), ex);
            }
        }

        /// <summary>
        /// Writes the override flag and the customized O365 values, filling the customized value in
        /// place and reassigning it. parameters.CustomizedValue is passed on without a null check,
        /// and WriteO365Parameters dereferences it.
        /// </summary>
        private void WriteO365PropertiesSettingsCustomization(
            IAdmWebUIO365PropertiesSettingsCustomization admParameters,
            O365PropertiesSettingsCustomization parameters)
        {
            admParameters.OverrideDefaults = parameters.OverrideDefaults;
            IAdmWebUIO365PropertiesSettings admValue = admParameters.CustomizedValue;
            WriteO365Parameters(admValue, parameters.CustomizedValue);
            admParameters.CustomizedValue = admValue;
        }

        private void WriteO365Parameters(IAdmWebUIO365PropertiesSettings admParameters, O365PropertiesSettings parameters)
        {
            // DisplayOnlySpecificFields is set to true on every write; the model supplies no value
            // for it.
            admParameters.DisplayOnlySpecificFields = true;
            admParameters.TenantEnabled = parameters.TenantEnabled;
            admParameters.LocationEnabled = parameters.LocationEnabled;
            admParameters.SignInStatusEnabled = parameters.SignInStatusEnabled;
            ((IAdmWebUIO365PropertiesSettings2)admParameters).LastDirSyncTimeEnabled = parameters.LastDirSyncTimeEnabled;

            // License settings span two interfaces. The base one carries the enabled flag and the
            // visible-license filter, and IAdmWebUIO365LicensesSettings2 carries service
            // modification, license count display and per-SKU customizations. The cast throws if
            // the second interface is missing, after the base fields have been written.
            IAdmWebUIO365LicensesSettings admLicensesSettings = admParameters.Licenses;
            admLicensesSettings.Enabled = parameters.Licenses.Enabled;
            admLicensesSettings.VisibleLicensesFilter = parameters.Licenses.VisibleLicensesFilter;
            admLicensesSettings.VisibleLicenses = parameters.Licenses.VisibleLicenses.ToArray();
            IAdmWebUIO365LicensesSettings2 admLicensesSettings2 = (IAdmWebUIO365LicensesSettings2)admLicensesSettings;
            admLicensesSettings2.ServicesModificationAllowed = parameters.Licenses.ServicesModificationAllowed;
            admLicensesSettings2.DisplayLicenseCount = parameters.Licenses.DisplayLicenseCount;
            // Each customized SKU from the model is rebuilt as a new COM settings object with its
            // own array of service entries; existing entries on the COM side are not edited. For
            // example, a model with two SKUs, the first with three services and the second with
            // none, yields two AdmWebUISkuSettings objects holding arrays of three and zero
            // services.
            var admCustomizedSkus = new List<IAdmWebUIO365SkuSettings>(parameters.Licenses.CustomizedSkus.Count);
            foreach (var configSku in parameters.Licenses.CustomizedSkus)
            {
                var admServices = new List<IAdmWebUIO365ServiceSettings>(configSku.Services.Count);
                foreach (var configService in configSku.Services)
                {
                    admServices.Add(new AdmWebUIO365ServiceSettings
                    {
                        ServiceName = configService.ServiceName,
                        DefaultState = configService.DefaultState,
                        Visible = configService.Visible
                    });
                }

                admCustomizedSkus.Add(new AdmWebUIO365SkuSettings
                {
                    SkuPartNumber = configSku.SkuPartNumber,
                    Services = admServices.ToArray()
                });
            }
            
            // When there are zero customized SKUs, null is written rather than a zero-length
            // array.
            admLicensesSettings2.CustomizedSkus = admCustomizedSkus.Count > 0 ? admCustomizedSkus.ToArray() : null;
        }

        /// <summary>
        /// Writes the Exchange properties section. IsEditable is always written. The
        /// per-recipient-type settings are written only when the model has at least one entry and
        /// the COM object passes the probe for the newer section interface.
        /// </summary>
        private void WriteDirectoryObjectViewSection(IAdmWebUIExchangePropertiesSection admSection, ExchangePropertiesSection section)
        {
            admSection.IsEditable = section.IsEditable;
            // With no recipient type entries, nothing more is written, and the existing
            // per-recipient-type settings on the COM object stay as they are.
            if (section.RecipientTypeSettings.Length == 0)
            {
                return;
            }

            IAdmWebUIExchangePropertiesSection2 admExchangeSection;
            // The cast and the Ping call share one try block, and any exception makes the method
            // return silently. An object without IAdmWebUIExchangePropertiesSection2, or one whose
            // Ping call throws, leaves the recipient type settings unwritten instead of failing
            // the whole configuration write.
            try
            {
                admExchangeSection = (IAdmWebUIExchangePropertiesSection2)admSection;
                admExchangeSection.PingIAdmWebUIExchangePropertiesSection2();
            }
            catch (Exception)
            {
                return;
            }

            // The list capacity comes from the COM object's current array, while the items come
            // from the model. Capacity only affects allocation, so the resulting array length
            // equals the number of model entries.
            var list = new List<IAdmWebUIExchangePropertiesSettingsRecipientType>(admExchangeSection.RecipientTypeSettings.Length);
            foreach (var recipientTypeConfigurationData in section.RecipientTypeSettings)
            {
                // Each recipient type gets a newly created settings object filled by the overload
                // tree below, not the settings currently stored on the COM object. Its values
                // therefore come from the model, with a new object's defaults for anything the
                // tree does not write.
                IAdmWebUIExchangePropertiesSettings admExchangePropertiesSettings = new AdmWebUIExchangePropertiesSettings();
                WriteExchangePropertiesSettings(admExchangePropertiesSettings, recipientTypeConfigurationData.ExchangePropertiesSettings);
                list.Add(new AdmWebUIExchangePropertiesSettingsRecipientType(
                    recipientTypeConfigurationData.Enabled,
                    recipientTypeConfigurationData.RecipientType,
                    admExchangePropertiesSettings
                ));
            }

            // The whole array is replaced in one assignment, so recipient types absent from the
            // model are not carried over from the previous COM value.
            admExchangeSection.RecipientTypeSettings = list.ToArray();
        }

        /// <summary>
        /// Writes custom command operations first, then each configured operation onto its COM
        /// operation object, and finally assigns the settings object back. A null
        /// ManagementOperationsSettings leaves the COM configuration untouched.
        /// customCommandInfoWrappers is only passed through to WriteCustomCommands.
        /// </summary>
        private void WriteManagementOperationsSettings(
            IAdmWebUITypeConfiguration admConfiguration,
            WebUITypeConfigurationParameters parameters,
            Dictionary<Guid, AdmCustomCommandInfoWrapper> customCommandInfoWrappers)
        {
            ManagementOperationsSettings data = parameters.ManagementOperationsSettings;
            if (data == null)
            {
                return;
            }

            IAdmWebUIManagementOperationsSettings adm = admConfiguration.ManagementOperationsSettings;
            IAdmWebUICustomCommandOperationCollection admCustomCommandOperationCollection = adm.CustomCommandOperations;
            WriteCustomCommands(admCustomCommandOperationCollection, data.CustomCommandOperations, customCommandInfoWrappers);

            foreach (var operationParameters in data.Operations)
            {
                // The COM operation is looked up by type. A type the COM configuration does not
                // know returns null and aborts with a bare NotSupportedException, after the custom
                // commands and any earlier operations have already been written.
                IAdmWebUIOperation admOperation = adm.GetOperation(operationParameters.OperationType);
                if (admOperation == null)
                {
                    throw new NotSupportedException();
                }

                // The switch routes each operation to a WriteOperation overload typed for it. Both
                // sides are cast explicitly, so a model object whose runtime class does not match
                // its OperationType throws InvalidCastException. Restore object goes to its own
                // method with the uncast COM operation, and every other type falls to the general
                // overload.
                switch (operationParameters.OperationType)
                {
                    case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_ADD_MEMBERS:
                        WriteOperation((IAdmWebUIAddMembersOperation) admOperation, (AddMembersOperationConfiguration) operationParameters);
                        break;

                    case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_ADD_TO_GROUP:
                        WriteOperation((IAdmWebUIAddToGroupOperation) admOperation, (AddToGroupOperationConfiguration) operationParameters);
                        break;

                    case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CREATE:
                        WriteOperation((IAdmWebUICreateOperation)admOperation, (CreateOperationConfiguration)operationParameters);
                        break;

                    case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESET_PASSWORD:
                        WriteOperation((IAdmWebUIResetPasswordOperation)admOperation, (ResetPasswordOperationConfiguration)operationParameters);
                        break;

                    case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CHANGE_PASSWORD:
                        WriteOperation((IAdmWebUIChangePasswordOperation)admOperation, (ChangePasswordOperationConfiguration)operationParameters);
                        break;

                    case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESTORE_OBJECT:
                        WriteRestoreObjectOperation(admOperation, (RestoreObjectOperationConfiguration)operationParameters);
                        break;

                    case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CREATE_MAILBOX:
                        WriteOperation((IAdmWebUICreateMailboxOperation) admOperation, (CreateMailboxOperationConfiguration) operationParameters);
                        break;

                    case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MOVE_MAILBOX:
                        WriteOperation((IAdmWebUIMoveMailboxOperation) admOperation, (MoveMailboxOperationConfiguration) operationParameters);
                        break;

                    case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EDIT_EXCHANGE_PROPERTIES:
                        WriteOperation((IAdmWebUIEditExchangePropertiesOperation) admOperation, (EditExchangePropertiesOperationConfiguration) operationParameters);
                        break;

                    default:
                        WriteOperation(admOperation, operationParameters);
                        break;
                }
            }

            // Assigning adm back after all operations are written passes the whole updated
            // operations settings to the configuration setter in one step.
            admConfiguration.ManagementOperationsSettings = adm;
        }

        /// <summary>
        /// Uses the same override-plus-customized-value pattern as the O365 customization writer,
        /// applied to mailbox creation defaults. CustomizedValue on the model is not null-checked.
        /// </summary>
        private void WriteCreateExchangeMailboxParametersCustomization(
            IAdmWebUICreateExchangeMailboxSettingsCustomization admParameters,
            CreateExchangeMailboxSettingsCustomization parameters)
        {
            admParameters.OverrideDefaults = parameters.OverrideDefaults;
            IAdmWebUICreateExchangeMailboxSettings admValue = admParameters.CustomizedValue;
            WriteCreateExchangeMailboxParameters(admValue, parameters.CustomizedValue);
            admParameters.CustomizedValue = admValue;
        }

        /// <summary>
        /// Copies six mailbox creation fields one to one. The alias and database id are passed as
        /// they are, with no checks on their values.
        /// </summary>
        private void WriteCreateExchangeMailboxParameters(IAdmWebUICreateExchangeMailboxSettings admParameters, CreateExchangeMailboxSettings parameters)
        {
            admParameters.CustomAliasEnabled = parameters.CustomAliasEnabled;
            admParameters.CustomAlias = parameters.CustomAlias;
            admParameters.AliasHidden = parameters.AliasHidden;
            admParameters.DefaultMailboxDBEnabled = parameters.DefaultMailboxDBEnabled;
            admParameters.DefaultMailboxDBId = parameters.DefaultMailboxDBId;
            admParameters.TargetMailboxDBHidden = parameters.TargetMailboxDBHidden;
        }

        /// <summary>
        /// Root of the Exchange overload tree. Each call passes a matching pair of COM and model
        /// sub-objects, and the overload is picked from their static types. The last four groups
        /// live on IAdmWebUIExchangePropertiesSettings2, reached by a cast that throws if missing
        /// after the first eleven groups are written.
        /// </summary>
        private void WriteExchangePropertiesSettings(IAdmWebUIExchangePropertiesSettings adm, ExchangePropertiesSettings data)
        {
            WriteExchangePropertiesSettings(adm.General, data.General);
            WriteExchangePropertiesSettings(adm.EmailAddresses, data.EmailAddresses);
            WriteExchangePropertiesSettings(adm.MailboxUsage, data.MailboxUsage);
            WriteExchangePropertiesSettings(adm.MailTip, data.MailTip);
            WriteExchangePropertiesSettings(adm.Delegation, data.Delegation);
            WriteExchangePropertiesSettings(adm.MessageDeliveryRestrictions, data.MessageDeliveryRestrictions);
            WriteExchangePropertiesSettings(adm.MessageApproval, data.MessageApproval);
            WriteExchangePropertiesSettings(adm.MailFlow, data.MailFlow);
            WriteExchangePropertiesSettings(adm.Calendar, data.Calendar);
            WriteExchangePropertiesSettings(adm.AutomaticReplies, data.AutomaticReplies);
            WriteExchangePropertiesSettings(adm.MailboxFeatures, data.MailboxFeatures);
            var adm2 = (IAdmWebUIExchangePropertiesSettings2)adm;
            WriteExchangePropertiesSettings(adm2.BookingDelegates, data.BookingDelegates);
            WriteExchangePropertiesSettings(adm2.BookingPolicies, data.BookingPolicies);
            WriteExchangePropertiesSettings(adm2.CalendarPermissions, data.CalendarPermissions);
            WriteExchangePropertiesSettings(adm2.Members, data.Members);
        }

        /// <summary>
        /// Mailbox features split into three nested groups, each handled by its own overload; this
        /// level sets no flags itself.
        /// </summary>
        private void WriteExchangePropertiesSettings(IAdmWebUIExchangeMailboxFeaturesSettings adm, ExchangeMailboxFeaturesSettings data)
        {
            WriteExchangePropertiesSettings(adm.Policies, data.Policies);
            WriteExchangePropertiesSettings(adm.Features, data.Features);
            WriteExchangePropertiesSettings(adm.MailFlowSettings, data.MailFlowSettings);
        }

        /// <summary>
        /// Protocol and hold switches are copied one to one. The mobile device switch and its
        /// nested settings need IAdmWebUIExchangeFeaturesSettings2, and the earlier fields are
        /// already set if that cast throws.
        /// </summary>
        private void WriteExchangePropertiesSettings(IAdmWebUIExchangeFeaturesSettings adm, ExchangeFeaturesSettings data)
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
            var adm2 = (IAdmWebUIExchangeFeaturesSettings2)adm;
            adm2.MobileDevicesEnabled = data.MobileDevicesEnabled;
            // The nested mobile devices object may be null on the COM side, and the overload it
            // goes to checks for that. A null object skips the four operation flags, while
            // MobileDevicesEnabled above is still written.
            WriteExchangePropertiesSettings(adm2.MobileDevicesSettings, data.MobileDevicesSettings);
        }

        private void WriteExchangePropertiesSettings(IAdmWebUIExchangePoliciesSettings adm, ExchangePoliciesSettings data)
        {
            adm.ManagedFolderPolicyEnabled = data.ManagedFolderPolicyEnabled;
            adm.SharingPolicyEnabled = data.SharingPolicyEnabled;
            adm.RoleAssignmentPolicyEnabled = data.RoleAssignmentPolicyEnabled;
            adm.RetentionPolicyEnabled = data.RetentionPolicyEnabled;
            adm.AddressBookPolicyEnabled = data.AddressBookPolicyEnabled;
        }

        /// <summary>
        /// Four reply switches go on the base interface, then three calendar-related switches that
        /// require IAdmWebUIExchangeAutomaticRepliesSettings2. If that cast throws, the first four
        /// are already written.
        /// </summary>
        private void WriteExchangePropertiesSettings(IAdmWebUIExchangeAutomaticRepliesSettings adm, ExchangeAutomaticRepliesSettings data)
        {
            adm.AutomaticRepliesSwitchEnabled = data.AutomaticRepliesSwitchEnabled;
            adm.TimePeriodEnabled = data.TimePeriodEnabled;
            adm.InsideMyOrganizationEnabled = data.InsideMyOrganizationEnabled;
            adm.OutsideMyOrganizationEnabled = data.OutsideMyOrganizationEnabled;
            var adm2 = (IAdmWebUIExchangeAutomaticRepliesSettings2)adm;
            adm2.BlockCalendarEnabled = data.BlockCalendarEnabled;
            adm2.AutoDeclineNewInvitationsEnabled = data.AutoDeclineNewInvitationsEnabled;
            adm2.DeclineAllMeetingsEnabled = data.DeclineAllMeetingsEnabled;
        }

        private void WriteExchangePropertiesSettings(IAdmWebUIExchangeCalendarSettings adm, ExchangeCalendarSettings data)
        {
            adm.Enabled = data.Enabled;
        }

        /// <summary>
        /// Delegates to three nested groups and writes no flags itself. data is dereferenced
        /// without a null check, as in most overloads here.
        /// </summary>
        private void WriteExchangePropertiesSettings(IAdmWebUIExchangeMailFlowSettings adm, ExchangeMailFlowSettings data)
        {
            WriteExchangePropertiesSettings(adm.DeliveryOptions, data.DeliveryOptions);
            WriteExchangePropertiesSettings(adm.MessageSizeRestrictions, data.MessageSizeRestrictions);
            WriteExchangePropertiesSettings(adm.MessageDeliveryRestrictions, data.MessageDeliveryRestrictions);
        }

        /// <summary>
        /// One of two overloads in the tree that tolerate a null COM object. data is read only
        /// inside the check, so a null adm skips the method without touching data.
        /// </summary>
        private void WriteExchangePropertiesSettings(IAdmWebUIExchangeMobileDevicesSettings adm, ExchangeMobileDevicesSettings data)
        {
            if (adm != null)
            {
                adm.AllowOperationEnabled = data.AllowOperationEnabled;
                adm.BlockOperationEnabled = data.BlockOperationEnabled;
                adm.WipeOperationEnabled = data.WipeOperationEnabled;
                adm.DeleteOperationEnabled = data.DeleteOperationEnabled;
            }
        }

        private void WriteExchangePropertiesSettings(IAdmWebUIExchangeMessageSizeRestrictionsSettings adm, ExchangeMessageSizeRestrictionsSettings data)
        {
            adm.MaxReceivingMessageSizeEnabled = data.MaxReceivingMessageSizeEnabled;
            adm.MaxSendingMessageSizeEnabled = data.MaxSendingMessageSizeEnabled;
        }

        private void WriteExchangePropertiesSettings(IAdmWebUIExchangeDeliveryOptionsSettings adm, ExchangeDeliveryOptionsSettings data)
        {
            adm.ForwardingAddressEnabled = data.ForwardingAddressEnabled;
            adm.RecipientsLimitsEnabled = data.RecipientsLimitsEnabled;
        }

        private void WriteExchangePropertiesSettings(
            IAdmWebUIExchangeMessageApprovalSettings adm, ExchangeMessageApprovalSettings data)
        {
            adm.ModerationSwitchEnabled = data.ModerationSwitchEnabled;
            adm.ModeratorsEnabled = data.ModeratorsEnabled;
            adm.DoNotRequireMsgApprovalEnabled = data.DoNotRequireMsgApprovalEnabled;
            adm.NotificationsEnabled = data.NotificationsEnabled;
        }

        private void WriteExchangePropertiesSettings(IAdmWebUIExchangeMessageDeliveryRestrictionsSettings adm, ExchangeMessageDeliveryRestrictionsSettings data)
        {
            adm.AcceptMessagesFromEnabled = data.AcceptMessagesFromEnabled;
            adm.RejectMessagesFromEnabled = data.RejectMessagesFromEnabled;
        }

        /// <summary>
        /// Three delegation switches are written, then the full access sub-settings through
        /// IAdmWebUIExchangeDelegationSettings2. The cast throws if that interface is missing,
        /// while a null FullAccessSettings object is tolerated by the overload below.
        /// </summary>
        private void WriteExchangePropertiesSettings(IAdmWebUIExchangeDelegationSettings adm, ExchangeDelegationSettings data)
        {
            adm.SendAsEnabled = data.SendAsEnabled;
            adm.SendOnBehalfOfEnabled = data.SendOnBehalfOfEnabled;
            adm.FullAccessEnabled = data.FullAccessEnabled;
            var adm2 = (IAdmWebUIExchangeDelegationSettings2)adm;
            WriteExchangePropertiesSettings(adm2.FullAccessSettings, data.FullAccessSettings);
        }

        /// <summary>
        /// Like the mobile devices overload, a null COM object skips both flags, and data is read
        /// only inside the check.
        /// </summary>
        private void WriteExchangePropertiesSettings(IAdmWebUIExchangeFullAccessSettings adm, ExchangeFullAccessSettings data)
        {
            if (adm != null)
            {
                adm.DoNotShowDefaultDelegatesEnabled = data.DoNotShowDefaultDelegatesEnabled;
                adm.AllowControlAutoMappingFeatureEnabled = data.AllowControlAutoMappingFeatureEnabled;
            }
        }

        private void WriteExchangePropertiesSettings(IAdmWebUIExchangeMailTipSettings adm, ExchangeMailTipSettings data)
        {
            adm.Enabled = data.Enabled;
        }

        private void WriteExchangePropertiesSettings(IAdmWebUIExchangeMailboxUsageSettings adm, ExchangeMailboxUsageSettings data)
        {
            adm.UsageInfoEnabled  = data.UsageInfoEnabled;
            adm.LastLogonEnabled  = data.LastLogonEnabled;
            adm.StorageQuotasEnabled  = data.StorageQuotasEnabled;
            adm.DeletedItemsRetentionEnabled  = data.DeletedItemsRetentionEnabled;
        }

        private void WriteExchangePropertiesSettings(IAdmWebUIExchangeEmailAddressesSettings adm, ExchangeEmailAddressesSettings data)
        {
            adm.EmailAddressesEnabled = data.EmailAddressesEnabled;
            adm.AutoUpdateBasedOnPolicyEnabled = data.AutoUpdateBasedOnPolicyEnabled;
        }
    }
}
