/*
 * Turns Web UI action objects from the interop layer into the web layer's WebUIAction model. The
 * first CreateWebUIAction reads ActionType, casts the object to the interface for that type and
 * calls the typed overload. Each typed overload turns nested settings into model objects through
 * helper Create methods, such as form customization and target object, container or group
 * selection. It then passes them, with the shared Id, DisplayName, Enabled, Description,
 * Confirmation, IsCustomConfirmationEnabled and IconIndex values, to the matching action
 * constructor. Types the switch does not list go to CreateUnknownWebUIAction.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Common.Configuration.Sections;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Actions;
namespace Daldalio.Adaxes.Web.Common.Configuration
{
	public partial class AdmWebUITypeConfigurationWrapper : AdmWebUIConfigurationWrapper,
		IAdmWebUITypeConfigurationWrapper
	{
		#region Private methods

		#region CreateWebUIAction

		/// <summary>
		/// Dispatches on the ActionType value, not on the object's runtime type. Overload choice
		/// happens at compile time, so each explicit cast is what sends the call to the typed
		/// overload. Passing the uncast webUIAction would pick this same method again and recurse
		/// without end.
		/// </summary>
		private Actions.Parts.WebUIAction CreateWebUIAction(IAdmWebUIAction webUIAction)
		{
			// ActionType has to agree with the interface the object implements. If a case's cast
			// fails, it throws InvalidCastException instead of falling through to the default
			// branch.
			switch (webUIAction.ActionType)
			{
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUICreateObjectAction:
					return CreateWebUIAction((IAdmWebUICreateObjectAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIModifyObjectAction:
					return CreateWebUIAction((IAdmWebUIModifyObjectAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUICopyObjectAction:
					return CreateWebUIAction((IAdmWebUICopyObjectAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIViewObjectAction:
					return CreateWebUIAction((IAdmWebUIViewObjectAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIResetPasswordAction:
					return CreateWebUIAction((IAdmWebUIResetPasswordAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIChangePasswordAction:
					return CreateWebUIAction((IAdmWebUIChangePasswordAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIEnableAccountAction:
					return CreateWebUIAction((IAdmWebUIEnableAccountAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIDisableAccountAction:
					return CreateWebUIAction((IAdmWebUIDisableAccountAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIUnlockAccountAction:
					return CreateWebUIAction((IAdmWebUIUnlockAccountAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIMoveObjectAction:
					return CreateWebUIAction((IAdmWebUIMoveObjectAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIAddGroupMemberAction:
					return CreateWebUIAction((IAdmWebUIAddGroupMemberAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIRemoveGroupMemberAction:
					return CreateWebUIAction((IAdmWebUIRemoveGroupMemberAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIManageGroupMembersAction:
					return CreateWebUIAction((IAdmWebUIManageGroupMembersAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIDeleteObjectAction:
					return CreateWebUIAction((IAdmWebUIDeleteObjectAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUICreateExchangeMailboxAction:
					return CreateWebUIAction((IAdmWebUICreateExchangeMailboxAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIModifyExchangePropertiesAction:
					return CreateWebUIAction((IAdmWebUIModifyExchangePropertiesAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIMoveExchangeMailboxAction:
					return CreateWebUIAction((IAdmWebUIMoveExchangeMailboxAction)webUIAction);
				// This enum member has no Action suffix, but it maps to the
				// IAdmWebUIModifyO365PropertiesAction interface.
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIModifyO365Properties:
					return CreateWebUIAction((IAdmWebUIModifyO365PropertiesAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUISendSms:
					return CreateWebUIAction((IAdmWebUISendSmsAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUICustomCommandAction:
					return CreateWebUIAction((IAdmWebUICustomCommandAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIExternalLinkAction:
					return CreateWebUIAction((IAdmWebUIExternalLinkAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIRestoreObjectAction:
					return CreateWebUIAction((IAdmWebUIRestoreObjectAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIConvertMailboxAction:
					return CreateWebUIAction((IAdmWebUIConvertMailboxAction)webUIAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.AdmWebUIResetMultifactorAuthenticationAction:
					return CreateWebUIAction((IAdmWebUIResetMultifactorAuthenticationAction)webUIAction);
				// Any ActionType value without a case, such as one added to the enum later, is
				// handed to CreateUnknownWebUIAction instead of throwing here.
				default:
					return CreateUnknownWebUIAction(webUIAction);
			}
		}

		/// <summary>
		/// Builds the form customization and the target container, then passes them with ObjectType
		/// and IsDisplayNewObject. In this constructor the container comes before the form
		/// customization.
		/// </summary>
		private Actions.Parts.WebUIAction CreateWebUIAction(IAdmWebUICreateObjectAction admAction)
		{
			FormCustomization formCustom = CreateFormCustomization(admAction.FormCustomization);
			TargetContainerSelection targetContainerSelection = CreateTargetContainerSelection(admAction.TargetContainerSelection);
			return new CreateObjectAction(admAction.Id, admAction.DisplayName, admAction.Enabled, admAction.Description, admAction.Confirmation, admAction.IsCustomConfirmationEnabled, admAction.IconIndex, targetContainerSelection, formCustom, admAction.ObjectType, admAction.IsDisplayNewObject);
		}

		private Actions.Parts.WebUIAction CreateWebUIAction(IAdmWebUIModifyObjectAction admAction)
		{
			FormCustomization formCustom = CreateFormCustomization(admAction.FormCustomization);
			TargetObjectSelection targetObjSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			// The argument order differs from CreateObjectAction: ObjectType comes before
			// formCustom here. Check each constructor's signature when adding parameters, because
			// same-typed arguments can be swapped silently.
			return new ModifyObjectAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjSelection,
				admAction.ObjectType,
				formCustom
				);
		}

		/// <summary>
		/// Copying needs both a source object selection and a destination container selection, plus
		/// the form customization for the new object.
		/// </summary>
		private Actions.Parts.WebUIAction CreateWebUIAction(IAdmWebUICopyObjectAction admAction)
		{
			FormCustomization formCustom = CreateFormCustomization(admAction.FormCustomization);
			TargetContainerSelection targetContainerSelection = CreateTargetContainerSelection(admAction.TargetContainerSelection);
			TargetObjectSelection targetObjSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			// The object selection is passed before the container selection, then the form
			// customization, ObjectType and IsDisplayNewObject, in the same tail order as
			// CreateObjectAction.
			return new CopyObjectAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjSelection,
				targetContainerSelection,
				formCustom,
				admAction.ObjectType,
				admAction.IsDisplayNewObject
				);
		}

		/// <summary>
		/// A view action carries a nested view customization. Its CustomizedView is turned into a
		/// DirectoryObjectView and wrapped with the OverrideDefaults flag, and IsViewInWizard is
		/// passed as the last argument.
		/// </summary>
		private Actions.Parts.WebUIAction CreateWebUIAction(IAdmWebUIViewObjectAction admAction)
		{
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			IAdmWebUIViewCustomization admViewCustom = admAction.ViewCustomization;
			Sections.DirectoryObjectView view = CreateDirectoryObjectView(admViewCustom.CustomizedView);
			// Pairs the OverrideDefaults flag with the converted view into a single model object
			// for the action.
			Actions.Parts.ViewCustomization viewCustom = new Actions.Parts.ViewCustomization(admViewCustom.OverrideDefaults, view);
			return new ViewObjectAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				admAction.ObjectType,
				viewCustom,
				admAction.IsViewInWizard
				);
		}

		/// <summary>
		/// Reset password converts two nested parts besides the target object: the reset parameters
		/// (ParametersCustomization) and the custom message settings.
		/// </summary>
		private Actions.Parts.WebUIAction CreateWebUIAction(IAdmWebUIResetPasswordAction admAction)
		{
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			ResetPasswordSettingsCustomization resetSettings = CreateResetPasswordSettingsCustomization(admAction.ParametersCustomization);
			CustomMessageCustomization msgSettings = CreateCustomMessageCustomization(admAction.CustomMessageCustomization);
			return new ResetPasswordAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				resetSettings,
				msgSettings
				);
		}

		/// <summary>
		/// Change password settings exist only on the extended IAdmWebUIChangePasswordAction2
		/// interface. This overload probes for that interface and falls back to default settings
		/// when the probe fails.
		/// </summary>
		private Actions.Parts.WebUIAction CreateWebUIAction(IAdmWebUIChangePasswordAction admAction)
		{
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			CustomMessageCustomization msgSettings = CreateCustomMessageCustomization(admAction.CustomMessageCustomization);
			// The as cast yields null when the object does not implement the extended interface,
			// which leaves extendedversion false.
			IAdmWebUIChangePasswordAction2 admChangePwdAction2 = admAction as IAdmWebUIChangePasswordAction2;
			bool extendedversion = false;
			// Even after the cast succeeds, extendedversion is set only after the ping call
			// returns normally. Any exception from the ping is swallowed, and the code falls back
			// to the default settings.
			try
			{
				if (admChangePwdAction2 != null)
				{
					admChangePwdAction2.PingAdmWebUIChangePasswordAction2();
					extendedversion = true;
				}
			}
			catch (Exception)
			{
				//failover
			}
			ChangePasswordSettingsCustomization chpwdSettings = null;
			// The flag chooses where the settings come from: converted from the extended
			// interface's ParametersCustomization, or built by
			// CreateDefaultChangePasswordSettingsCustomization. The action gets its settings from
			// one of these two factories.
			if (extendedversion == true)
			{
				chpwdSettings = CreateChangePasswordSettingsCustomization(admChangePwdAction2.ParametersCustomization);
			}
			else
			{
				chpwdSettings = CreateDefaultChangePasswordSettingsCustomization();
			}
			return new ChangePasswordAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				chpwdSettings,
				msgSettings
				);
		}

		/// <summary>
		/// Enable, disable and unlock actions have the same shape: only a target object selection
		/// on top of the shared fields.
		/// </summary>
		private Actions.Parts.WebUIAction CreateWebUIAction(IAdmWebUIEnableAccountAction admAction)
		{
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			return new EnableAccountAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection
				);
		}

		/// <summary>
		/// Same pattern as the enable overload, producing a DisableAccountAction.
		/// </summary>
		private Actions.Parts.WebUIAction CreateWebUIAction(IAdmWebUIDisableAccountAction admAction)
		{
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			return new DisableAccountAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection
				);
		}

		/// <summary>
		/// Same pattern as the enable overload, producing an UnlockAccountAction.
		/// </summary>
		private Actions.Parts.WebUIAction CreateWebUIAction(IAdmWebUIUnlockAccountAction admAction)
		{
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			return new UnlockAccountAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection
				);
		}

		/// <summary>
		/// A move needs the object to move and the destination container. They are passed in that
		/// order after the shared fields.
		/// </summary>
		private Actions.Parts.WebUIAction CreateWebUIAction(IAdmWebUIMoveObjectAction admAction)
		{
			TargetObjectSelection targetObject = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			TargetContainerSelection targetContainer = CreateTargetContainerSelection(admAction.TargetContainerSelection);
			return new MoveObjectAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObject,
				targetContainer
				);
		}

		/// <summary>
		/// The group selection is built first, but the constructor takes the object selection
		/// before the group. Keep that order if the arguments are changed.
		/// </summary>
		private Actions.Parts.WebUIAction CreateWebUIAction(IAdmWebUIAddGroupMemberAction admAction)
		{
			TargetGroupSelection group = CreateTargetGroupSelection(admAction.TargetGroupSelection);
			TargetObjectSelection obj = CreateTargetObjectSelection(admAction.TargetObjectSelection);

			return new AddGroupMemberAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				obj,
				group
				);
		}

		/// <summary>
		/// Mirrors the add-member overload with the same constructor argument order: object
		/// selection, then group selection.
		/// </summary>
		private Actions.Parts.WebUIAction CreateWebUIAction(IAdmWebUIRemoveGroupMemberAction admAction)
		{
			TargetObjectSelection obj = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			TargetGroupSelection group = CreateTargetGroupSelection(admAction.TargetGroupSelection);

			return new RemoveGroupMemberAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				obj,
				group
				);
		}

		/// <summary>
		/// Managing members has no target object selection. It combines the target group with the
		/// converted ManageMembersSettings.
		/// </summary>
		private Actions.Parts.WebUIAction CreateWebUIAction(IAdmWebUIManageGroupMembersAction admAction)
		{
			TargetGroupSelection group = CreateTargetGroupSelection(admAction.TargetGroupSelection);
			ManageGroupMembersSettings settings = CreateManageGroupMembersSettings(admAction.ManageMembersSettings);

			return new ManageGroupMembersAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				group,
				settings
				);
		}

		#endregion

		#endregion
	}
}
