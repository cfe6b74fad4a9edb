using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Management.WebUI;
using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Common.Configuration.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Web.Common.Configuration.Operations;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    /// <summary>
    /// Common wrapper class for web ui configuration entities
    /// </summary>
    public partial class AdmWebUITypeConfigurationWrapper : AdmWebUIConfigurationWrapper, IAdmWebUITypeConfigurationWrapper
    {
        /// <summary>
        /// Writes information about operations
        /// </summary>
        /// <param name="admOperation">Target operaion intance</param>
        /// <param name="operation">Source configuration of operation</param>
        private void WriteOperation(IAdmWebUIOperation admOperation, OperationConfiguration operation)
        {
            admOperation.Enabled = operation.Enabled;

            // A missing group index or order priority ends the write here, so the visibility
            // customizations and the persisted flag below are left as they were on the service
            // object; only Enabled is copied.
            if (operation.GroupIndex == null || operation.OrderPriority == null)
            {
                return;
            }

            // Both nullables are known to hold values at this point, so GetValueOrDefault returns
            // the real value. The setter runs only when the value differs, which leaves an
            // unchanged index untouched on the service object.
            if (admOperation.GroupIndex != operation.GroupIndex.GetValueOrDefault())
            {
                admOperation.GroupIndex = operation.GroupIndex.Value;
            }

            // Same rule as the group index: the order priority is assigned only when it differs
            // from the current one.
            if (admOperation.OrderPriority != operation.OrderPriority.GetValueOrDefault())
            {
                admOperation.OrderPriority = operation.OrderPriority.Value;
            }

            // The whole array is replaced, so any object type customization absent from the source
            // is dropped from the service object.
            admOperation.ObjectTypeVisibilityCustomizations =
                operation.ObjectTypeVisibilityCustomizations
                .Select(c => new AdmWebUIOperationVisibilityObjectTypeCustomization(c.ObjectType, c.DisplayMode))
                .Cast<IAdmWebUIOperationVisibilityObjectTypeCustomization>().ToArray();

            // Replaced as a whole like the object type customizations; an empty source list clears
            // them all.
            admOperation.GridViewVisibilityCustomizations =
                operation.GridViewVisibilityCustomizations
                .Select(c => new AdmWebUIOperationVisibilityGridViewCustomization(c.GridViewComponent, c.DisplayMode))
                .Cast<IAdmWebUIOperationVisibilityGridViewCustomization>().ToArray();

            // Both the cast and the ping call can throw on a service whose operation object lacks
            // the newer interface. Any exception means IsPersisted is not set and the write still
            // counts as done.
            try
            {
                var admOperationPersistable = (IAdmWebUIOperation2)admOperation;
                // The cast alone does not prove support, so the ping must succeed before
                // IsPersisted is written.
                admOperationPersistable.PingIAdmWebUIOperation2();
                admOperationPersistable.IsPersisted = true;
            }
            catch (Exception)
            {
                // It's not modern Adaxes Service version, don't support IAdmWebUIOperation2
            }
        }

        /// <summary>
        /// Writes information about MyApprovals and MyRequests actions settings
        /// </summary>
        /// <param name="admParameters">Target MyApprovalsRequestsSettings instance</param>
        /// <param name="parameters">Source configuration of of MyApprovalsRequestsSettings</param>
        private void WriteMyApprovalsRequestsSettings(IAdmWebUIMyApprovalsRequestsSettings2 admParameters, MyApprovalsRequestsSettings parameters)
        {
            // Every flag is copied as given, with no check of how the flags relate to each other.
            admParameters.MyApprovalsShowEnabled = parameters.MyApprovalsShowEnabled;
            admParameters.MyApprovalsHideEmptyEnabled = parameters.MyApprovalsHideEmptyEnabled;
            admParameters.MyRequestsShowEnabled = parameters.MyRequestsShowEnabled;
            admParameters.MyRequestsHideEmptyEnabled = parameters.MyRequestsHideEmptyEnabled;
            admParameters.MyRequestsShowOnTopEnabled = parameters.MyRequestsShowOnTopEnabled;
            admParameters.MyRequestsEnsureVisibleEnabled = parameters.MyRequestsEnsureVisibleEnabled;
            admParameters.MyRequestsDoNotDisplayOnSlidingPaneEnabled = parameters.MyRequestsDoNotDisplayOnSlidingPaneEnabled;
        }

        /// <summary>
        /// Writes information about actions groups
        /// </summary>
        /// <param name="admGroups">Target IAdmWebUIActionGroupCollection instance</param>
        /// <param name="groups">Source configuration of actions groups</param>
        /// <param name="allActions">(Cached) Ripened actions, as (API) Automation Object from Id</param>
        private void WriteActionsGroups(IAdmWebUIActionGroupCollection admGroups, ReadOnlyCollection<ActionGroup> groups, Dictionary<string, IAdmWebUIAction> allActions, Dictionary<Guid, AdmCustomCommandInfoWrapper> customCommandInfoWrappers)
        {
            // The groups are rebuilt from scratch, so their final order and contents follow the
            // source list exactly. Existing group actions stay reachable only through the
            // allActions dictionary, which was built before this clear.
            admGroups.Clear();

            foreach (var group in groups)
            {
                // Create only builds the group; it becomes part of the collection when Add runs
                // after its actions are written.
                var admGroup = admGroups.Create();
                admGroup.Enabled = group.Enabled;
                admGroup.DisplayName = group.DisplayName;
                WriteActionsItems(admGroup.Actions, group.Actions, allActions, customCommandInfoWrappers);
                admGroups.Add(admGroup);
            }
        }

        /// <summary>
        /// Writes information about base actions settings.
        /// </summary>
        /// <param name="admAction">Target base action instance</param>
        /// <param name="action">Source configuration of base action</param>
        private void WriteBaseActionsSettings(IAdmWebUIAction admAction, WebUIAction action)
        {
            admAction.DisplayName = action.DisplayName;
            admAction.Enabled = action.Enabled;
            admAction.Description = action.Description;
            admAction.Confirmation = action.Confirmation;
            admAction.IconIndex = action.IconIndex;
            admAction.IsCustomConfirmationEnabled = action.IsCustomConfirmationEnabled;
        }

        /// <summary>
        /// Writes information about actions settings
        /// </summary>
        /// <param name="admConfiguration">Target configuration instance</param>
        /// <param name="parameters">Source configuration</param>
        private void WriteActionsSettings(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters, Dictionary<Guid, AdmCustomCommandInfoWrapper> customCommandInfoWrappers)
        {
            // With no actions settings in the source, nothing is written and the service
            // configuration keeps its current actions, groups and approval settings.
            var actionsSettings = parameters.ActionsSettings;

            if (actionsSettings == null)
            {
                return;
            }

            var admActionsSettings = admConfiguration.ActionsSettings;

            // Dictionaries of all actions
            var allActions = GetAllActionsFromConfig(admActionsSettings);

            // Top level actions are written before groups, with both drawing on the same
            // dictionary of existing service actions.
            WriteActionsItems(admActionsSettings.Actions, actionsSettings.Actions, allActions, customCommandInfoWrappers);
            WriteActionsGroups(admActionsSettings.Groups, actionsSettings.Groups, allActions, customCommandInfoWrappers);
            // The settings are handled through the newer interface so that all seven flags can be
            // written, then assigned back under the older interface type the property expects.
            var admMyApprovalsRequestsSettings = (IAdmWebUIMyApprovalsRequestsSettings2)admActionsSettings.MyApprovalsRequestsSettings;
            WriteMyApprovalsRequestsSettings(admMyApprovalsRequestsSettings, actionsSettings.MyApprovalsRequestsSettings);
            admActionsSettings.MyApprovalsRequestsSettings = (IAdmWebUIMyApprovalsRequestsSettings)admMyApprovalsRequestsSettings;

            // The edits above are made on the object read from the configuration, and this
            // assignment is what hands them back to it.
            admConfiguration.ActionsSettings = admActionsSettings;   // Strictly required!
        }

        /// <summary>
        /// Ripples known actions into dictionaries
        /// </summary>
        private Dictionary<string, IAdmWebUIAction> GetAllActionsFromConfig(IAdmWebUIActionsSettings admActionsSettings)
        {
            // Keys are action Ids taken from both the top level list and every group, so one Id
            // must not appear twice. Dictionary.Add throws ArgumentException on a duplicate.
            Dictionary<string, IAdmWebUIAction> allActions = new Dictionary<string, IAdmWebUIAction>();

            foreach (IAdmWebUIAction admAction in admActionsSettings.Actions)
            {
                allActions.Add(admAction.Id, admAction);
            }

            foreach (IAdmWebUIActionGroup admActionGroup in admActionsSettings.Groups)
            {
                foreach (IAdmWebUIAction admAction in admActionGroup.Actions)
                {
                    allActions.Add(admAction.Id, admAction);
                }
            }

            return allActions;
        }

        /// <summary>
        /// Writes information about target container selection.
        /// </summary>
        /// <param name="admTargetContainerSelection">Target target container selection instance</param>
        /// <param name="targetContainerSelection">Source configuration of target container selection</param>
        private void WriteTargetContainerSelection(IAdmWebUITargetContainerSelection admTargetContainerSelection, TargetContainerSelection targetContainerSelection)
        {
            admTargetContainerSelection.RootContainerEnabled = targetContainerSelection.RootContainerEnabled;
            admTargetContainerSelection.ExcludeRootContainerSelectionEnabled = targetContainerSelection.ExcludeRootContainerSelectionEnabled;
            // Both container references go through the ADSI converter, so the service receives its
            // own object reference type rather than the web model value.
            admTargetContainerSelection.RootContainer = (IAdmObjectReference)Context.AdsiConvert.ToAdmObjectReference(targetContainerSelection.RootContainer);
            admTargetContainerSelection.DefaultContainerEnabled = targetContainerSelection.DefaultContainerEnabled;
            admTargetContainerSelection.DefaultContainerForceUseEnabled = targetContainerSelection.DefaultContainerForceUseEnabled;
            admTargetContainerSelection.DefaultContainer = (IAdmObjectReference)Context.AdsiConvert.ToAdmObjectReference(targetContainerSelection.DefaultContainer);
            admTargetContainerSelection.SelectOnlyOrganizationalUnitsEnabled = targetContainerSelection.SelectOnlyOrganizationalUnitsEnabled;
            admTargetContainerSelection.LdapFilterEnabled = targetContainerSelection.LdapFilterEnabled;
            admTargetContainerSelection.LdapFilter = targetContainerSelection.LdapFilter;
            admTargetContainerSelection.AutoStartSearchEnabled = targetContainerSelection.AutoStartSearchEnabled;

            // If column customization isn't null try to persist it
            if (targetContainerSelection.ColumnsCustomization != null)
            {
                var admColumnCustomization = admTargetContainerSelection as IAdmWebUITargetContainerSelection2;
                if (admColumnCustomization == null)
                {
                    // Rather than dropping the columns without notice, the write fails and names
                    // the service host whose version lacks the feature.
                    throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, Context.Service.DnsHostName));
                }
                admColumnCustomization.ColumnsCustomization = CreateAdmColumnCustomization(targetContainerSelection.ColumnsCustomization);

            }
        }

        /// <summary>
        /// Writes information about target object selection.
        /// </summary>
        /// <param name="admTargetObjectSelection">Target target object selection instance</param>
        /// <param name="targetObjectSelection">Source configuration of target object selection</param>
        private void WriteTargetObjectSelection(IAdmWebUITargetObjectSelection admTargetObjectSelection, TargetObjectSelection targetObjectSelection)
        {
            admTargetObjectSelection.SelectionType = targetObjectSelection.SelectionType;
            admTargetObjectSelection.SpecificObject = (IAdmObjectReference)Context.AdsiConvert.ToAdmObjectReference(targetObjectSelection.SpecificObject);
            admTargetObjectSelection.MultipleSelectionEnabled = targetObjectSelection.MultipleSelectionEnabled;
            admTargetObjectSelection.BaseContainerEnabled = targetObjectSelection.BaseContainerEnabled;
            admTargetObjectSelection.BaseContainer = (IAdmObjectReference)Context.AdsiConvert.ToAdmObjectReference(targetObjectSelection.BaseContainer);
            admTargetObjectSelection.AllowedObjectTypesEnabled = targetObjectSelection.AllowedObjectTypesEnabled;
            // The allowed types are copied into a new array, so later changes to the source
            // collection do not reach the service object.
            admTargetObjectSelection.AllowedObjectTypes = targetObjectSelection.AllowedObjectTypes.ToArray();
            admTargetObjectSelection.LdapFilterEnabled = targetObjectSelection.LdapFilterEnabled;
            admTargetObjectSelection.LdapFilter = targetObjectSelection.LdapFilter;
            admTargetObjectSelection.AutoStartSearchEnabled = targetObjectSelection.AutoStartSearchEnabled;

            // If column customization isn't null try to persist it
            if (targetObjectSelection.ColumnsCustomization != null)
            {
                var admColumnCustomization = admTargetObjectSelection as IAdmWebUITargetObjectSelection2;
                if (admColumnCustomization == null)
                {
                    throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, Context.Service.DnsHostName));
                }
                admColumnCustomization.ColumnsCustomization = CreateAdmColumnCustomization(targetObjectSelection.ColumnsCustomization);
            }
        }

        /// <summary>
        /// Writes information about target group selection.
        /// </summary>
        /// <param name="admTargetGroupSelection">Target target group selection instance</param>
        /// <param name="targetGroupSelection">Source configuration of target group selection</param>
        private void WriteTargetGroupSelection(IAdmWebUITargetGroupSelection admTargetGroupSelection, TargetGroupSelection targetGroupSelection)
        {
            admTargetGroupSelection.SelectionType = targetGroupSelection.SelectionType;
            admTargetGroupSelection.SpecificGroup = (IAdmObjectReference)Context.AdsiConvert.ToAdmObjectReference(targetGroupSelection.SpecificGroup);
            admTargetGroupSelection.MultipleSelectionEnabled = targetGroupSelection.MultipleSelectionEnabled;
            admTargetGroupSelection.BaseContainerEnabled = targetGroupSelection.BaseContainerEnabled;
            admTargetGroupSelection.BaseContainer = (IAdmObjectReference)Context.AdsiConvert.ToAdmObjectReference(targetGroupSelection.BaseContainer);

            // The filter settings are read, changed and then assigned back, because changes made
            // to the fetched object are not kept unless it is set again.
            var filterSettings = admTargetGroupSelection.FilterSettings;
            WriteGroupFilterParameters(filterSettings, targetGroupSelection.FilterSettings);
            admTargetGroupSelection.FilterSettings = filterSettings;

            admTargetGroupSelection.AutoStartSearchEnabled = targetGroupSelection.AutoStartSearchEnabled;

            // If column customization isn't null try to persist it
            if (targetGroupSelection.ColumnsCustomization != null)
            {
                var admColumnCustomization = admTargetGroupSelection as IAdmWebUITargetGroupSelection2;
                if (admColumnCustomization == null)
                {
                    throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, Context.Service.DnsHostName));
                }
                admColumnCustomization.ColumnsCustomization = CreateAdmColumnCustomization(targetGroupSelection.ColumnsCustomization);
            }
        }

        /// <summary>
        /// Writes information about view customization
        /// </summary>
        /// <param name="admViewCustomization">Adaxes view customization instance</param>
        /// <param name="viewCustomization">Local copy of view customization instance</param>
        private void WriteViewCustomization(IAdmWebUIViewCustomization admViewCustomization, ViewCustomization viewCustomization)
        {
            admViewCustomization.OverrideDefaults = viewCustomization.OverrideDefaults;
            // With overriding switched on, the whole customized view is written from the source.
            if (viewCustomization.OverrideDefaults)
            {
                WriteDirectoryObjectView(admViewCustomization.CustomizedView, viewCustomization.CustomizedView);
            }
            else
            {
                // With overriding switched off, the sections of the customized view are emptied
                // instead of being kept, so a stale layout is not stored.
                admViewCustomization.CustomizedView.Sections.Clear();
            }
        }

        /// <summary>
        /// Writes information about form customization.
        /// </summary>
        /// <param name="admFormCustomization">Target form customization instance</param>
        /// <param name="formCustomization">Source configuration of form customization</param>
        private void WriteFormCustomization(IAdmWebUIFormCustomization admFormCustomization, FormCustomization formCustomization)
        {
            // A form customization is written as a view customization first, then the predefined
            // fields are added on top.
            WriteViewCustomization(admFormCustomization, formCustomization);
            // The predefined fields are replaced as a whole array of key and value pairs; an empty
            // source list clears them all.
            admFormCustomization.PredefinedFields =
                formCustomization.PredefinedFields.Select(f => new AdmWebUIKeyStringItem { Key = f.Key, Value = f.Value })
                .Cast<IAdmWebUIKeyStringItem>().ToArray();
        }

        /// <summary>
        /// Writes information about restore object settings customization.
        /// </summary>
        /// <param name="admRestoreObjectSettingsCustomization">Target restore object settings customization instance</param>
        /// <param name="restoreObjectSettingsCustomization">Source configuration of restore object settings customization</param>
        private void WriteRestoreObjectSettingsCustomization(IAdmWebUIRestoreObjectSettingsCustomization admRestoreObjectSettingsCustomization, RestoreObjectSettingsCustomization restoreObjectSettingsCustomization)
        {
            admRestoreObjectSettingsCustomization.OverrideDefaults = restoreObjectSettingsCustomization.OverrideDefaults;

            // Read, change and assign back, as with filter settings. The customized value is
            // written even when OverrideDefaults is false.
            var restoreObjectSettings = admRestoreObjectSettingsCustomization.CustomizedValue;
            WriteRestoreObjectParameters(restoreObjectSettings, restoreObjectSettingsCustomization.CustomizedValue);
            admRestoreObjectSettingsCustomization.CustomizedValue = restoreObjectSettings;
        }

        /// <summary>
        /// Writes information about generic action.
        /// </summary>
        /// <param name="admAction">Target action instance</param>
        /// <param name="action">Source configuration of action</param>
        private void WriteCreateObjectAction(IAdmWebUICreateObjectAction admAction, CreateObjectAction action)
        {
            // Each action writer sets the shared base settings first, then its type specific
            // fields and sub objects.
            WriteBaseActionsSettings(admAction, action);
            admAction.ObjectType = action.ObjectType;
            admAction.IsDisplayNewObject = action.IsDisplayNewObject;
            WriteTargetContainerSelection(admAction.TargetContainerSelection, action.TargetContainerSelection);
            WriteFormCustomization(admAction.FormCustomization, action.FormCustomization);
        }

        /// <summary>
        /// Writes information about modify object action.
        /// </summary>
        /// <param name="admAction">Target action instance</param>
        /// <param name="action">Source configuration of action</param>
        private void WriteModifyObjectAction(IAdmWebUIModifyObjectAction admAction, ModifyObjectAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            admAction.ObjectType = action.ObjectType;
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
            WriteFormCustomization(admAction.FormCustomization, action.FormCustomization);
        }

        /// <summary>
        /// Writes information about copy object action.
        /// </summary>
        /// <param name="admAction">Target action instance</param>
        /// <param name="action">Source configuration of action</param>
        private void WriteCopyObjectAction(IAdmWebUICopyObjectAction admAction, CopyObjectAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            admAction.ObjectType = action.ObjectType;
            admAction.IsDisplayNewObject = action.IsDisplayNewObject;
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
            WriteTargetContainerSelection(admAction.TargetContainerSelection, action.TargetContainerSelection);
            WriteFormCustomization(admAction.FormCustomization, action.FormCustomization);
        }

        /// <summary>
        /// Writes information about view object action.
        /// </summary>
        /// <param name="admAction">Target action instance</param>
        /// <param name="action">Source configuration of action</param>
        private void WriteViewObjectAction(IAdmWebUIViewObjectAction admAction, ViewObjectAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            admAction.ObjectType = action.ObjectType;
            admAction.IsViewInWizard = action.IsViewInWizard;
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
            WriteViewCustomization(admAction.ViewCustomization, action.ViewCustomization);
        }

        /// <summary>
        /// Writes information about reset password action.
        /// </summary>
        /// <param name="admAction">Target action instance</param>
        /// <param name="action">Source configuration of action</param>
        private void WriteResetPasswordAction(IAdmWebUIResetPasswordAction admAction, ResetPasswordAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
            // Reset password always writes its parameters customization, unlike change password,
            // which writes it only when the service supports it.
            WriteResetPasswordSettingsCustomization(admAction.ParametersCustomization, action.ParametersCustomization);
            WriteCustomMessageCustomization(admAction.CustomMessageCustomization, action.CustomMessageCustomization);
        }

        /// <summary>
        /// Writes information about custom message settings.
        /// </summary>
        /// <param name="admCustomMessageCustomization">Target custom message customization instance</param>
        /// <param name="customMessageCustomization">Source configuration of customization</param>
        private void WriteCustomMessageCustomization(IAdmWebUICustomMessageCustomization admCustomMessageCustomization, CustomMessageCustomization customMessageCustomization)
        {
            admCustomMessageCustomization.OverrideDefaults = customMessageCustomization.OverrideDefaults;

            // Only Enabled and Text are copied into the existing message object. The object is
            // assigned back, because the edit is not kept otherwise.
            var customMessage = admCustomMessageCustomization.CustomizedValue;
            customMessage.Enabled = customMessageCustomization.CustomizedValue.Enabled;
            customMessage.Text = customMessageCustomization.CustomizedValue.Text;
            admCustomMessageCustomization.CustomizedValue = customMessage;
        }

        /// <summary>
        /// Writes information about change password action.
        /// </summary>
        /// <param name="admAction">Target action instance</param>
        /// <param name="action">Source configuration of action</param>
        private void WriteChangePasswordAction(IAdmWebUIChangePasswordAction admAction, ChangePasswordAction action)
        {
            // The as cast yields null instead of throwing. In that case, and when the ping below
            // throws, the parameters customization is skipped and the rest of the action is still
            // written.
            var admAction2 = admAction as IAdmWebUIChangePasswordAction2;
            var hasParametersCustomization = false;
            try
            {
                if (admAction2 != null)
                {
                    admAction2.PingAdmWebUIChangePasswordAction2();
                    hasParametersCustomization = true;
                }
            }
            catch (Exception)
            {
                //It's not modern Adaxes. Our action object doesn't support IAdmWebUIChangePasswordAction2
            }

            // The flag is set only after a successful ping, so admAction2 is non-null whenever
            // this branch runs.
            if(hasParametersCustomization)
            {
                // Parameters are written before the base settings here, while the other writers
                // put base settings first.
                WriteChangePasswordSettingsCustomization(admAction2.ParametersCustomization, action.ParametersCustomization);
            }

            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
            WriteCustomMessageCustomization(admAction.CustomMessageCustomization, action.CustomMessageCustomization);
        }

        /// <summary>
        /// Writes information about enable account action.
        /// </summary>
        /// <param name="admAction">Target action instance</param>
        /// <param name="action">Source configuration of action</param>
        private void WriteEnableAccountAction(IAdmWebUIEnableAccountAction admAction, EnableAccountAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
        }

        /// <summary>
        /// Writes information about disable account action.
        /// </summary>
        /// <param name="admAction">Target action instance</param>
        /// <param name="action">Source configuration of action</param>
        private void WriteDisableAccountAction(IAdmWebUIDisableAccountAction admAction, DisableAccountAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
        }

        /// <summary>
        /// Writes information about unlock account action.
        /// </summary>
        /// <param name="admAction">Target action instance</param>
        /// <param name="action">Source configuration of action</param>
        private void WriteUnlockAccountAction(IAdmWebUIUnlockAccountAction admAction, UnlockAccountAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
        }

        /// <summary>
        /// Writes information about move object action.
        /// </summary>
        /// <param name="admAction">Target action instance</param>
        /// <param name="action">Source configuration of action</param>
        private void WriteMoveObjectAction(IAdmWebUIMoveObjectAction admAction, MoveObjectAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
            WriteTargetContainerSelection(admAction.TargetContainerSelection, action.TargetContainerSelection);
        }

        /// <summary>
        /// Writes information about add group member action.
        /// </summary>
        /// <param name="admAction">Target action instance</param>
        /// <param name="action">Source configuration of action</param>
        private void WriteAddGroupMemberAction(IAdmWebUIAddGroupMemberAction admAction, AddGroupMemberAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
            WriteTargetGroupSelection(admAction.TargetGroupSelection, action.TargetGroupSelection);
        }

        /// <summary>
        /// Writes information about remove group member action.
        /// </summary>
        /// <param name="admAction">Target action instance</param>
        /// <param name="action">Source configuration of action</param>
        private void WriteRemoveGroupMemberAction(IAdmWebUIRemoveGroupMemberAction admAction, RemoveGroupMemberAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
            WriteTargetGroupSelection(admAction.TargetGroupSelection, action.TargetGroupSelection);
        }

        /// <summary>
        /// Writes information about manage group membership action.
        /// </summary>
        /// <param name="admAction">Target action instance</param>
        /// <param name="action">Source configuration of action</param>
        private void WriteManageGroupMembershipAction(IAdmWebUIManageGroupMembersAction admAction, ManageGroupMembersAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetGroupSelection(admAction.TargetGroupSelection, action.TargetGroupSelection);

            // The members settings are read, changed and assigned back, as with filter settings.
            var manageMembersSettings = admAction.ManageMembersSettings;
            WriteManageGroupMembersSettings(manageMembersSettings, action.ManageMembersSettings);
            admAction.ManageMembersSettings = manageMembersSettings;
        }

        /// <summary>
        /// Writes information about delete object action.
        /// </summary>
        /// <param name="admAction">Target action instance</param>
        /// <param name="action">Source configuration of action</param>
        private void WriteDeleteObjectAction(IAdmWebUIDeleteObjectAction admAction, DeleteObjectAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
        }

        /// <summary>
        /// Writes information about create exchange mailbox action.
        /// </summary>
        /// <param name="admAction">Target action instance</param>
        /// <param name="action">Source configuration of object creation wizard</param>
        private void WriteCreateExchangeMailboxAction(IAdmWebUICreateExchangeMailboxAction admAction, CreateExchangeMailboxAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
            WriteCreateExchangeMailboxParametersCustomization(admAction.ParametersCustomization, action.ParametersCustomization);
        }

        /// <summary>
        /// Writes information about modify exchange properties action.
        /// </summary>
        /// <param name="admAction">Target action instance</param>
        /// <param name="action">Source configuration of object creation wizard</param>
        private void WriteModifyExchangePropertiesAction(IAdmWebUIModifyExchangePropertiesAction admAction, ModifyExchangePropertiesAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
            try
            {
                // A failed cast or a failed ping both lead to the fallback, which writes the same
                // value through the older property name as it stands.
                var admAction2 = (IAdmWebUIModifyExchangePropertiesAction2)admAction;
                admAction2.PingIAdmWebUIModifyExchangePropertiesAction2();
                admAction2.RecipientType = action.RecipientType;
            }
            catch (Exception)
            {
                //It's not modern Adaxes. Our action object doesn't support IAdmWebUIModifyExchangePropertiesAction2
                admAction.RecipeintType = action.RecipientType;
            }

            // Read, change and assign back, so that the Exchange settings are handed back to the
            // action object.
            var admExchangeSettings = admAction.Parameters;
            WriteExchangePropertiesSettings(admExchangeSettings, action.Parameters);
            admAction.Parameters = admExchangeSettings;
        }
    }
}
