/*
 * Converts the web interface's action configuration in both directions between the Adsi management
 * objects and the web-side model. Reading builds ActionsSettings from the groups, the top-level
 * actions and the approvals/requests flags. Writing clears and rebuilds those Adsi collections
 * from the model. Both directions dispatch on ActionType to a typed overload per action kind, and
 * share helpers for target selections, forms, views and access control. Many Adsi interfaces have
 * a numbered "2" variant; the code casts to it and calls its Ping method, treats any exception as
 * "not available", and then falls back or skips that data.
 */
namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;

	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Utils.ValueReferences;
	using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
	using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
	using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions;
	using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;
	using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
	using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange;
	using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.O365;
	using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections;
	using Daldalio.Adaxes.Web.Core.Common;
	using Daldalio.Adaxes.Web.Core.Directory;
	using Daldalio.Adaxes.Web.Core.Utils;
	using Daldalio.Adaxes.Web.Core.Utils.DI;

	using Adsi = Daldalio.Adaxes.Interop.Adsi;

	/// <summary>
	/// Registered under both interfaces, so the container can resolve this class either as a
	/// generic configuration converter or as the dedicated actions converter.
	/// </summary>
	[ServiceRegistration(typeof(IConfigurationConverter))]
	[ServiceRegistration(typeof(IActionsSettingsConverter))]
	public class ActionSettingsConverter : WebUITypeConfigurationConverter, IActionsSettingsConverter
	{
		/// <summary>
		/// Turns raw bytes of Blob and Image properties into the view value stored on predefined
		/// fields; used only while reading predefined field values.
		/// </summary>
		private readonly IBinaryPropertyViewValueConverter binaryPropertyViewValueConverter;
		/// <summary>
		/// Converts each action's access control block in both directions; reached only when the
		/// action supports the IAdmWebUIAction2 interface (see GetIAdmWebUIAction2).
		/// </summary>
		private readonly IAccessControlSettingsConverter accessControlSettingsConverter;

		public ActionSettingsConverter(
			ConfigurationConverterContext context,
			IBinaryPropertyViewValueConverter binaryPropertyViewValueConverter,
			IAccessControlSettingsConverter accessControlSettingsConverter)
			: base(context)
		{
			// Both dependencies are checked here, so the conversion methods below use the fields
			// without null checks.
			ExceptionHelper.ThrowIfNull(binaryPropertyViewValueConverter, "binaryPropertyViewValueConverter");
			ExceptionHelper.ThrowIfNull(accessControlSettingsConverter, "accessControlSettingsConverter");

			this.binaryPropertyViewValueConverter = binaryPropertyViewValueConverter;
			this.accessControlSettingsConverter = accessControlSettingsConverter;
		}

		/// <summary>
		/// Public entry for reading a standalone actions settings object; it shares
		/// CreateActionsSettings with the protected override, so both paths produce the same model
		/// for the same input.
		/// </summary>
		public ActionsSettings ConvertFromAdmConfiguration(Adsi.Management.WebUI.IAdmWebUIActionsSettings admSettings)
		{
			if (admSettings == null)
			{
				throw new ArgumentNullException("admSettings");
			}

			return CreateActionsSettings(admSettings);
		}

		/// <summary>
		/// Only the ActionsSettings part of the type configuration is read and stored on the
		/// target; other members of target are not touched here.
		/// </summary>
		protected override void ConvertFromAdmConfiguration(
			Adsi.Management.WebUI.IAdmWebUITypeConfiguration source,
			WebUITypeConfigurationParameters target)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			if (target == null)
			{
				throw new ArgumentNullException("target");
			}

			target.ActionsSettings = CreateActionsSettings(source.ActionsSettings);
		}

		/// <summary>
		/// Writes the model's actions back into the type configuration; when the source has no
		/// ActionsSettings, WriteActionsSettings returns without changing the Adsi configuration.
		/// </summary>
		protected override void ConvertToAdmConfiguration(
			WebUITypeConfigurationParameters source,
			Adsi.Management.WebUI.IAdmWebUITypeConfiguration target)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			if (target == null)
			{
				throw new ArgumentNullException("target");
			}

			WriteActionsSettings(target, source);
		}

		/// <summary>
		/// Builds the model in three steps: groups, then top-level actions, then the
		/// approvals/requests flags. Groups keep their full count. Top-level actions whose
		/// conversion returns null, which happens for a custom command action whose command cannot
		/// be resolved, are dropped, so the model can hold fewer actions than the Adsi collection.
		/// </summary>
		private ActionsSettings CreateActionsSettings(Adsi.Management.WebUI.IAdmWebUIActionsSettings admSettings)
		{
			var admGroups = admSettings.Groups;

			var countGroups = admGroups.Count;
			// Sized to the Adsi count because CreateActionGroup never returns null; each slot is
			// filled by its index.
			var groups = new ActionGroup[countGroups];
			for (int i = 0; i < countGroups; i++)
			{
				groups[i] = CreateActionGroup(admGroups.GetItem(i));
			}

			var admActions = admSettings.Actions;
			var countActions = admActions.Count;
			// A list rather than an array because null results are skipped; for example, five Adsi
			// actions, one of them a custom command with an unknown command, give four model
			// actions.
			var actions = new List<WebUIAction>();
			for (int i = 0; i < countActions; i++)
			{
				WebUIAction action = CreateWebUIAction(admActions.GetItem(i));
				if (action != null)
				{
					actions.Add(action);
				}
			}

			// This direct cast has no Ping fallback, so the settings object must support the
			// second approvals/requests interface, which supplies the extra MyRequests flags
			// passed below.
			var admMyApprovalsRequestsSettings = (Adsi.Management.WebUI.Actions.IAdmWebUIMyApprovalsRequestsSettings2)admSettings.MyApprovalsRequestsSettings;
			var myApprovalsRequestsSettings = new MyApprovalsRequestsSettings(
				admMyApprovalsRequestsSettings.MyApprovalsShowEnabled,
				admMyApprovalsRequestsSettings.MyApprovalsHideEmptyEnabled,
				admMyApprovalsRequestsSettings.MyRequestsShowEnabled,
				admMyApprovalsRequestsSettings.MyRequestsHideEmptyEnabled,
				admMyApprovalsRequestsSettings.MyRequestsShowOnTopEnabled,
				admMyApprovalsRequestsSettings.MyRequestsEnsureVisibleEnabled,
				admMyApprovalsRequestsSettings.MyRequestsDoNotDisplayOnSlidingPaneEnabled);

			// The constructor takes actions first, then groups, then the flags object, the reverse
			// of the order in which they were built above.
			return new ActionsSettings(actions.ToArray(), groups.ToArray(), myApprovalsRequestsSettings);
		}

		/// <summary>
		/// Converts one group and its nested actions through the same dispatcher as top-level
		/// actions. Actions that convert to null are left out, but the group itself is always
		/// returned, even when it ends up with no actions.
		/// </summary>
		private ActionGroup CreateActionGroup(Adsi.Management.WebUI.Actions.IAdmWebUIActionGroup admSettings)
		{
			var admActions = admSettings.Actions;

			var countActions = admActions.Count;
			var actions = new List<WebUIAction>(countActions);
			for (int i = 0; i < countActions; i++)
			{
				WebUIAction action = CreateWebUIAction(admActions.GetItem(i));
				if (action != null)
				{
					actions.Add(action);
				}
			}

			return new ActionGroup(admSettings.Enabled, admSettings.DisplayName, actions.ToArray());
		}

		/// <summary>
		/// Dispatches on ActionType and casts to the matching Adsi interface; the static type of
		/// each cast picks the typed CreateWebUIAction overload at compile time. A type not listed
		/// here goes to CreateUnknownWebUIAction, which keeps only the common fields and access
		/// control.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIAction webUIAction)
		{
			switch (webUIAction.ActionType)
			{
				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CREATE_OBJECT:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUICreateObjectAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_OBJECT:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIModifyObjectAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_COPY_OBJECT:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUICopyObjectAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_VIEW_OBJECT:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIViewObjectAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESET_PASSWORD:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIResetPasswordAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CHANGE_PASSWORD:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIChangePasswordAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_ENABLE_ACCOUNT:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIEnableAccountAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_DISABLE_ACCOUNT:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIDisableAccountAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_UNLOCK_ACCOUNT:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIUnlockAccountAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MOVE_OBJECT:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIMoveObjectAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_ADD_GROUP_MEMBER:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIAddGroupMemberAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_REMOVE_GROUP_MEMBER:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIRemoveGroupMemberAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MANAGE_GROUP_MEMBERS:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIManageGroupMembersAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_DELETE_OBJECT:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIDeleteObjectAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CREATE_EXCHANGE_MAILBOX:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUICreateExchangeMailboxAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_EXCHANGE_PROPERTIES:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIModifyExchangePropertiesAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MOVE_EXCHANGE_MAILBOX:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIMoveExchangeMailboxAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_O365_PROPERTIES:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIModifyO365PropertiesAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_SEND_SMS:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUISendSmsAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CUSTOM_COMMAND:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUICustomCommandAction)webUIAction);
				
				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_EXTERNAL_LINK:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIExternalLinkAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESTORE_OBJECT:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIRestoreObjectAction)webUIAction);
				
				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CONVERT_MAILBOX:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIConvertMailboxAction)webUIAction);

				case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESET_MULTIFACTOR_AUTHENTICATION:
					return CreateWebUIAction((Adsi.Management.WebUI.Actions.IAdmWebUIResetMultifactorAuthenticationAction)webUIAction);
				
				default:
					return CreateUnknownWebUIAction(webUIAction);
			}
		}

		/// <summary>
		/// Every typed overload passes the same common fields first, in the same order: Id, display
		/// name, enabled flag, description, confirmation text, custom-confirmation flag and icon
		/// index. Create-object actions then add a target container, a form customization, the
		/// object type and the display-new-object flag.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUICreateObjectAction admAction)
		{
			FormCustomization formCustomization = CreateFormCustomization(admAction.FormCustomization);
			TargetContainerSelection targetContainerSelection = ReadTargetContainerSelection(admAction.TargetContainerSelection);
			// Null when the action lacks the IAdmWebUIAction2 interface; the model constructors
			// receive that null unchanged, here and in every other overload.
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new CreateObjectAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetContainerSelection,
				formCustomization,
				admAction.ObjectType,
				admAction.IsDisplayNewObject,
				accessControlSettings);
		}

		/// <summary>
		/// Modify-object actions use a target object selection instead of a target container; in
		/// this constructor the object type comes before the form customization, unlike
		/// CreateObjectAction.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIModifyObjectAction admAction)
		{
			FormCustomization formCustomization = CreateFormCustomization(admAction.FormCustomization);
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new ModifyObjectAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				admAction.ObjectType,
				formCustomization,
				accessControlSettings);
		}

		/// <summary>
		/// Copy-object actions carry both selections: the source object and the destination
		/// container. Copy settings depend on the second copy-action interface and fall back to
		/// defaults (see CreateCopyObjectSettings).
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUICopyObjectAction admAction)
		{
			FormCustomization formCustomization = CreateFormCustomization(admAction.FormCustomization);
			TargetContainerSelection targetContainerSelection = ReadTargetContainerSelection(
				admAction.TargetContainerSelection);
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);
			CopyObjectSettings copyObjectSettings = CreateCopyObjectSettings(admAction);

			return new CopyObjectAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				targetContainerSelection,
				formCustomization,
				admAction.ObjectType,
				admAction.IsDisplayNewObject,
				accessControlSettings,
				copyObjectSettings);
		}

		/// <summary>
		/// The view customization is rebuilt from its OverrideDefaults flag and the view read from
		/// CustomizedView; the view is read even when OverrideDefaults is false.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIViewObjectAction admAction)
		{
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			var viewCustomization = admAction.ViewCustomization;
			var view = ReadDirectoryObjectView(viewCustomization.CustomizedView);
			var viewCustomization1 = new ViewCustomization(viewCustomization.OverrideDefaults, view);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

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
				viewCustomization1,
				admAction.IsViewInWizard,
				accessControlSettings);
		}

		/// <summary>
		/// Reset-password actions carry two customizations, parameters and message, each an
		/// OverrideDefaults flag plus a customized value.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIResetPasswordAction admAction)
		{
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);

			var settingsCustomization = CreateResetPasswordSettingsCustomization(admAction.ParametersCustomization);
			var messageCustomization =CreateCustomMessageCustomization(admAction.CustomMessageCustomization);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new ResetPasswordAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				settingsCustomization,
				messageCustomization,
				accessControlSettings);
		}

		/// <summary>
		/// Wraps the settings read from CustomizedValue together with the OverrideDefaults flag;
		/// the value is read whatever the flag says.
		/// </summary>
		private static ResetPasswordSettingsCustomization CreateResetPasswordSettingsCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUIResetPasswordSettingsCustomization admSettings)
		{
			var settings = ReadResetPasswordSettings(admSettings.CustomizedValue);
			return new ResetPasswordSettingsCustomization(admSettings.OverrideDefaults, settings);
		}

		/// <summary>
		/// Parameter customization exists only on the second change-password interface. When the
		/// as-cast gives null or its Ping throws, a default customization with OverrideDefaults
		/// false is used, so the model never receives a null parameter customization.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIChangePasswordAction admAction)
		{
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			var admCustomMessageCustomization = CreateCustomMessageCustomization(admAction.CustomMessageCustomization);

			// The as-cast yields null when the interface is not supported; the Ping inside try is
			// a second check, and any exception it raises leaves newVersion false.
			var admAction2 = admAction as Adsi.Management.WebUI.Actions.IAdmWebUIChangePasswordAction2;
			bool newVersion = false;
			try
			{
				if (admAction2 != null)
				{
					admAction2.PingAdmWebUIChangePasswordAction2();
					newVersion = true;
				}
			}
			catch (Exception)
			{
			}

			ChangePasswordSettingsCustomization admParametersCustomization;
			if (newVersion)
			{
				admParametersCustomization = CreateChangePasswordSettingsCustomization(admAction2.ParametersCustomization);
			}
			else
			{
				admParametersCustomization = CreateDefaultChangePasswordSettingsCustomization();
			}

			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new ChangePasswordAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				admParametersCustomization,
				admCustomMessageCustomization,
				accessControlSettings);
		}

		private static ChangePasswordSettingsCustomization CreateChangePasswordSettingsCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUIChangePasswordSettingsCustomization admSettings)
		{
			var settings = ReadChangePasswordSettings(admSettings.CustomizedValue);
			return new ChangePasswordSettingsCustomization(admSettings.OverrideDefaults, settings);
		}

		/// <summary>
		/// Used when the second change-password interface is unavailable; OverrideDefaults false
		/// together with the default settings stands in for a customization the Adsi object cannot
		/// supply.
		/// </summary>
		private static ChangePasswordSettingsCustomization CreateDefaultChangePasswordSettingsCustomization()
		{
			var settings = CreateDefaultChangePasswordSettings();
			return new ChangePasswordSettingsCustomization(false, settings);
		}

		/// <summary>
		/// Enable-account actions carry only a target object selection besides the common fields
		/// and access control.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIEnableAccountAction admAction)
		{
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new EnableAccountAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				accessControlSettings);
		}

		/// <summary>
		/// Same shape as the enable-account overload, built into a DisableAccountAction.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIDisableAccountAction admAction)
		{
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new DisableAccountAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				accessControlSettings);
		}

		/// <summary>
		/// Same shape again, built into an UnlockAccountAction.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIUnlockAccountAction admAction)
		{
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new UnlockAccountAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				accessControlSettings);
		}

		/// <summary>
		/// Move actions carry the object to move and the destination container selection.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIMoveObjectAction admAction)
		{
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			TargetContainerSelection targetContainerSelection = ReadTargetContainerSelection(
				admAction.TargetContainerSelection);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new MoveObjectAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				targetContainerSelection,
				accessControlSettings);
		}

		/// <summary>
		/// Group selection is converted before the object selection here, while the remove-member
		/// overload does the reverse; both constructors take the object selection first.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIAddGroupMemberAction admAction)
		{
			TargetGroupSelection admTargetGroupSelection = CreateTargetGroupSelection(admAction.TargetGroupSelection);
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new AddGroupMemberAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				admTargetGroupSelection,
				accessControlSettings);
		}

		/// <summary>
		/// Remove-member actions carry the same two selections as add-member actions.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIRemoveGroupMemberAction admAction)
		{
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			TargetGroupSelection admTargetGroupSelection = CreateTargetGroupSelection(admAction.TargetGroupSelection);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new RemoveGroupMemberAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				admTargetGroupSelection,
				accessControlSettings);
		}

		/// <summary>
		/// Manage-members actions target only a group; there is no object selection, and the
		/// membership settings come from ManageMembersSettings.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIManageGroupMembersAction admAction)
		{
			TargetGroupSelection admTargetGroupSelection = CreateTargetGroupSelection(admAction.TargetGroupSelection);
			var admMembershipSettings = ReadManageGroupMembersSettings(admAction.ManageMembersSettings);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new ManageGroupMembersAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				admTargetGroupSelection,
				admMembershipSettings,
				accessControlSettings);
		}

		/// <summary>
		/// Delete actions carry only the target object selection.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIDeleteObjectAction admAction)
		{
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new DeleteObjectAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				accessControlSettings);
		}

		/// <summary>
		/// The parameters customization wraps the mailbox creation settings with their
		/// OverrideDefaults flag.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUICreateExchangeMailboxAction admAction)
		{
			CreateExchangeMailboxSettingsCustomization admParametersCustomization =
				CreateCreateExchangeMailboxSettingsCustomization(admAction.ParametersCustomization);
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new CreateExchangeMailboxAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				admParametersCustomization,
				accessControlSettings);
		}

		private static CreateExchangeMailboxSettingsCustomization CreateCreateExchangeMailboxSettingsCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUICreateExchangeMailboxSettingsCustomization admSettings)
		{
			var settings = ReadCreateExchangeMailboxSettings(admSettings.CustomizedValue);
			return new CreateExchangeMailboxSettingsCustomization(admSettings.OverrideDefaults, settings);
		}

		/// <summary>
		/// The recipient type is read through the second Exchange-properties interface when both
		/// its cast and its Ping succeed; any exception falls back to the RecipeintType property of
		/// the base interface. The parameters are read with that recipient type, and a null
		/// Parameters object yields empty ExchangePropertiesSettings instead.
		/// </summary>
		private WebUIAction CreateWebUIAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIModifyExchangePropertiesAction admAction)
		{
			TargetObjectSelection targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);

			Adsi.Management.WebUI.Exchange.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType;
			try
			{
				// A direct cast, so an unsupported interface throws and lands in the same catch as
				// a failed Ping.
				var admAction1 =
					(Adsi.Management.WebUI.Actions.IAdmWebUIModifyExchangePropertiesAction2)admAction;
				admAction1.PingIAdmWebUIModifyExchangePropertiesAction2();
				recipientType = admAction1.RecipientType;
			}
			catch (Exception)
			{
				recipientType = admAction.RecipeintType;
			}

			var parameters = admAction.Parameters != null
				? ReadExchangePropertiesSettings(admAction.Parameters, recipientType)
				: new ExchangePropertiesSettings();
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new ModifyExchangePropertiesAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				recipientType,
				parameters,
				accessControlSettings);
		}

		/// <summary>
		/// The mailbox type is copied as it stands; this action has no parameter customization.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIConvertMailboxAction admAction)
		{
			var targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new ConvertMailboxAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				admAction.MailboxType,
				accessControlSettings);
		}

		/// <summary>
		/// Move-mailbox actions carry a target object selection and a parameters customization read
		/// through CreateMoveExchangeMailboxSettingsCustomization.
		/// </summary>
		private WebUIAction CreateWebUIAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIMoveExchangeMailboxAction admAction)
		{
			var targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			var admParametersCustomization = CreateMoveExchangeMailboxSettingsCustomization(
				admAction.ParametersCustomization);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new MoveExchangeMailboxAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				admParametersCustomization,
				accessControlSettings);
		}

		/// <summary>
		/// Wraps the move settings read from CustomizedValue with the OverrideDefaults flag.
		/// </summary>
		private static MoveExchangeMailboxSettingsCustomization CreateMoveExchangeMailboxSettingsCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUIMoveExchangeMailboxSettingsCustomization admSettings)
		{
			var admValue = ReadMoveExchangeMailboxSettings(admSettings.CustomizedValue);

			return new MoveExchangeMailboxSettingsCustomization(admSettings.OverrideDefaults, admValue);
		}

		/// <summary>
		/// O365 property actions carry a parameters customization and a target object selection.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIModifyO365PropertiesAction admAction)
		{
			var parameters = CreateO365PropertiesSettingsCustomization(admAction.ParametersCustomization);
			var targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new ModifyO365PropertiesAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				parameters,
				accessControlSettings);
		}

		private static O365PropertiesSettingsCustomization CreateO365PropertiesSettingsCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUIO365PropertiesSettingsCustomization admSettings)
		{
			var admCustomizedValue = ReadO365PropertiesSettings(admSettings.CustomizedValue);

			return new O365PropertiesSettingsCustomization(admSettings.OverrideDefaults, admCustomizedValue);
		}

		/// <summary>
		/// SMS actions carry a default text and a flag forcing that text; both are copied
		/// unchanged.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUISendSmsAction admAction)
		{
			var admTargetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new SendSmsAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				admTargetObjectSelection,
				admAction.DefaultSmsText,
				admAction.ForceUseDefaultSmsText,
				accessControlSettings);
		}

		/// <summary>
		/// Returns null when the command cannot be resolved from its Id; both callers drop null
		/// results from the model. The settings customization is read only through the second
		/// custom-command interface after a successful Ping, and otherwise stays null.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUICustomCommandAction admAction)
		{
			// Despite its name, this holds the resolved command info, which is also passed to the
			// settings customization reader below.
			var customCommandId = Context.GetCustomCommandInfo(admAction.CustomCommandId);
			if (customCommandId == null)
			{
				return null;
			}

			var targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			CustomCommandSettingsCustomization customCommandSettingsCustomization = null;
			var admAction2 = admAction as Adsi.Management.WebUI.Actions.IAdmWebUICustomCommandAction2;
			if (admAction2 != null)
			{
				bool newVersion = false;
				try
				{
					admAction2.PingIAdmWebUICustomCommandAction2();
					newVersion = true;
				}
				catch (Exception)
				{
				}

				if (newVersion)
				{
					customCommandSettingsCustomization = CreateCustomCommandSettingsCustomization(
						admAction2.SettingsCustomization, customCommandId);
				}
			}

			var accessControlSettings = CreateAccessControlSettings(admAction);

			// The command Id string is parsed into a Guid; a string that is not in a Guid format
			// makes the Guid constructor throw FormatException. The argument after the Guid is
			// passed as null.
			return new CustomCommandAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				new Guid(admAction.CustomCommandId),
				null,
				customCommandSettingsCustomization,
				accessControlSettings);
		}

		/// <summary>
		/// External links have no target selection; only the URL and the open-in-new flag are added
		/// to the common fields.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIExternalLinkAction admAction)
		{
			var accessControlSettings = CreateAccessControlSettings(admAction);

			return new ExternalLinkAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				admAction.LinkUrl,
				admAction.OpenInNew,
				accessControlSettings);
		}

		/// <summary>
		/// The command info is handed to ReadCustomCommandSettings together with the customized
		/// value; the OverrideDefaults flag is copied separately.
		/// </summary>
		private static CustomCommandSettingsCustomization CreateCustomCommandSettingsCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUICustomCommandSettingsCustomization admSettings,
			ICustomCommandInfo customCommandInfo)
		{
			var settings = ReadCustomCommandSettings(
				admSettings.CustomizedValue, customCommandInfo);
			return new CustomCommandSettingsCustomization(admSettings.OverrideDefaults, settings);
		}

		/// <summary>
		/// Restore actions carry a target object selection and a restore settings customization.
		/// </summary>
		private WebUIAction CreateWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIRestoreObjectAction admAction)
		{
			var targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			var restoreObjectSettingsCustomization =
				CreateRestoreObjectSettingsCustomization(admAction.RestoreObjectSettingsCustomization);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new RestoreObjectAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				restoreObjectSettingsCustomization,
				accessControlSettings);
		}

		/// <summary>
		/// Wraps the restore settings read from CustomizedValue with the OverrideDefaults flag.
		/// </summary>
		private RestoreObjectSettingsCustomization CreateRestoreObjectSettingsCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUIRestoreObjectSettingsCustomization admSettings)
		{
			var settings = ReadRestoreObjectSettings(admSettings.CustomizedValue);
			return new RestoreObjectSettingsCustomization(admSettings.OverrideDefaults, settings);
		}

		/// <summary>
		/// Multifactor reset actions carry only the target object selection.
		/// </summary>
		private WebUIAction CreateWebUIAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIResetMultifactorAuthenticationAction admAction)
		{
			var targetObjectSelection = CreateTargetObjectSelection(admAction.TargetObjectSelection);
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new ResetMultifactorAuthenticationAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				targetObjectSelection,
				accessControlSettings);
		}

		/// <summary>
		/// Fallback for action types the dispatcher does not list: only the common fields and
		/// access control are kept, so any type-specific data on the Adsi object is absent from the
		/// model.
		/// </summary>
		private WebUIAction CreateUnknownWebUIAction(Adsi.Management.WebUI.Actions.IAdmWebUIAction admAction)
		{
			AccessControlSettings accessControlSettings = CreateAccessControlSettings(admAction);

			return new UnknownAction(
				admAction.Id,
				admAction.DisplayName,
				admAction.Enabled,
				admAction.Description,
				admAction.Confirmation,
				admAction.IsCustomConfirmationEnabled,
				admAction.IconIndex,
				accessControlSettings);
		}

		/// <summary>
		/// Reads the view and the predefined fields. Fields from the IAdmWebUIFormCustomization2
		/// interface can hold several typed values each. If that interface is unavailable, or it
		/// gives no fields, the legacy key/string list is read instead, where each field has a
		/// single string value. So an empty newer list plus a non-empty legacy list yields the
		/// legacy fields.
		/// </summary>
		private FormCustomization CreateFormCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUIFormCustomization admSettings)
		{
			var view = ReadDirectoryObjectView(admSettings.CustomizedView);
			Adsi.Management.WebUI.Actions.IAdmWebUIFormCustomization2 admSettings2 = null;
			var newScheme = false;
			try
			{
				// Cast and Ping share one try block; either failing leaves newScheme false and
				// admSettings2 unused.
				admSettings2 = (Adsi.Management.WebUI.Actions.IAdmWebUIFormCustomization2)admSettings;
				admSettings2.PingIAdmWebUIFormCustomization2();
				newScheme = true;
			}
			catch (Exception)
			{
			}

			PredefinedField[] predefinedFields = null;
			if (newScheme)
			{
				predefinedFields = CreatePredefinedFields(admSettings2.PredefinedFields);
			}

			if (predefinedFields == null || predefinedFields.Length == 0)
			{
				predefinedFields = CreatePredefinedFields(admSettings.PredefinedFields);
			}

			return new FormCustomization(admSettings.OverrideDefaults, view, predefinedFields);
		}

		/// <summary>
		/// Converts fields from the IAdmWebUIPredefinedField array; each value is converted
		/// separately with the field's property name, so the schema type lookup runs once per
		/// value. Length is read directly, so the array is expected to be non-null, unlike the
		/// legacy overload.
		/// </summary>
		private PredefinedField[] CreatePredefinedFields(Adsi.Management.WebUI.Base.IAdmWebUIPredefinedField[] admPredefinedFields)
		{
			int count = admPredefinedFields.Length;
			var predefinedFields = new PredefinedField[count];

			for (int i = 0; i < count; i++)
			{
				Adsi.Management.WebUI.Base.IAdmWebUIPredefinedField admField = admPredefinedFields[i];
				string propertyName = admField.PropertyName;
				PredefinedFieldValue[] predefinedFieldValues = CreatePredefinedFieldValues(propertyName, admField.Values);
				predefinedFields[i] = new PredefinedField(propertyName, predefinedFieldValues);
			}

			return predefinedFields;
		}

		/// <summary>
		/// Legacy fields: a null array gives an empty result, and each key/string item becomes a
		/// field holding exactly one value.
		/// </summary>
		private PredefinedField[] CreatePredefinedFields(Adsi.Management.WebUI.Base.IAdmWebUIKeyStringItem[] admPredefinedFields)
		{
			if (admPredefinedFields == null)
			{
				return Array.Empty<PredefinedField>();
			}

			int count = admPredefinedFields.Length;
			var predefinedFields = new PredefinedField[count];

			for (int i = 0; i < count; i++)
			{
				Adsi.Management.WebUI.Base.IAdmWebUIKeyStringItem admField = admPredefinedFields[i];
				string propertyName = admField.Key;
				PredefinedFieldValue predefinedFieldValue = CreatePredefinedFieldValue(propertyName, admField.Value);
				predefinedFields[i] = new PredefinedField(propertyName, new[] { predefinedFieldValue });
			}

			return predefinedFields;
		}

		/// <summary>
		/// Produces one model value per Adsi value, keeping count and order; null entries are
		/// handled by CreatePredefinedFieldValue.
		/// </summary>
		private PredefinedFieldValue[] CreatePredefinedFieldValues(string propertyName, Adsi.Cache.IADsPropertyValue[] admValues)
		{
			int count = admValues.Length;
			var values = new PredefinedFieldValue[count];

			for (int i = 0; i < count; i++)
			{
				values[i] = CreatePredefinedFieldValue(propertyName, admValues[i]);
			}

			return values;
		}

		/// <summary>
		/// Starts from the schema type of the property. A null Adsi value gives a null value with
		/// that type. Otherwise the raw value is extracted, prepared for binary properties, and
		/// converted to the web value, and it is marked Reference when stored as a case-ignore
		/// string or when its string form contains value references.
		/// </summary>
		private PredefinedFieldValue CreatePredefinedFieldValue(string propertyName, Adsi.Cache.IADsPropertyValue adsValue)
		{
			var type = Context.DirectorySchema.GetPropertyType(propertyName);
			object value = null;

			if (adsValue != null)
			{
				try
				{
					var adsiValue = AdsPropertyValue.ExtractValue(adsValue, false);
					var preparedValue = PreparePredefinedFieldValue(propertyName, adsiValue);
					value = Context.PropertyValueConverter.FromAdsiValue(propertyName, preparedValue);

					// asString is null when the converted value is not a string.
					var asString = value as string;
					// The ADS type check looks at how the value is stored, so any value stored as
					// a case-ignore string becomes a Reference, whatever type the schema gives the
					// property.
					var isReference = adsValue.ADsType == Adsi.Cache.ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING ||
						ValueReferenceExpression.ContainsValueReferences(asString);
					if (isReference)
					{
						type = DirectoryPropertyType.Reference;
					}
				}
				catch (Exception)
				{
					// A failed conversion does not abort the read; the field keeps its schema type
					// with a null value.
					value = null;
				}
			}

			return new PredefinedFieldValue(type, value);
		}

		/// <summary>
		/// Legacy values are plain strings. Strings containing value references become Reference
		/// values unchanged, whatever the schema says; otherwise the schema type decides how the
		/// string is parsed.
		/// </summary>
		private PredefinedFieldValue CreatePredefinedFieldValue(string propertyName, string valueAsString)
		{
			if (ValueReferenceExpression.ContainsValueReferences(valueAsString))
			{
				return new PredefinedFieldValue(DirectoryPropertyType.Reference, valueAsString);
			}

			var type = Context.DirectorySchema.GetPropertyType(propertyName);
			object value;
			switch (type)
			{
				// A timestamp string that cannot be parsed is kept as a Reference holding the raw
				// text instead of failing the read.
				case DirectoryPropertyType.Timestamp:
					try
					{
						value = ConvertTimestampFromString(valueAsString);
					}
					catch (Exception)
					{
						return new PredefinedFieldValue(DirectoryPropertyType.Reference, valueAsString);
					}

					break;
				case DirectoryPropertyType.Blob:
				case DirectoryPropertyType.Image:
					// The string is hex-decoded to bytes and turned into the full view value; no
					// try surrounds this, so an exception from decoding reaches the caller.
					value = binaryPropertyViewValueConverter.ConvertToFullViewValue(Transform.FromHexString(valueAsString));
					break;
				// Properties the schema cannot type are kept as Reference strings.
				case DirectoryPropertyType.Unknown:
				case DirectoryPropertyType.Undefined:
					type = DirectoryPropertyType.Reference;
					value = valueAsString;
					break;
				// Every other type keeps the raw string together with its schema type.
				default:
					value = valueAsString;
					break;
			}

			return new PredefinedFieldValue(type, value);
		}

		/// <summary>
		/// Parses the legacy text form of a timestamp. Null or empty gives null. The word never and
		/// the two numeric spellings map to TimestampKind.Never, and unspecified or 0 map to
		/// TimestampKind.Unspecified, all compared case-insensitively. Anything else must match
		/// yyyy-MM-dd HH:mm:ss exactly in the invariant culture, or ParseExact throws
		/// FormatException, which the string overload above turns into a Reference value.
		/// </summary>
		private static object ConvertTimestampFromString(string valueAsString)
		{
			if (string.IsNullOrEmpty(valueAsString))
			{
				return null;
			}

			if (string.Equals(valueAsString, "never", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(valueAsString, "0x7FFFFFFFFFFFFFFF", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(valueAsString, "9223372036854775807", StringComparison.OrdinalIgnoreCase))
			{
				return new Timestamp(TimestampKind.Never);
			}

			if (string.Equals(valueAsString, "unspecified", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(valueAsString, "0", StringComparison.OrdinalIgnoreCase))
			{
				return new Timestamp(TimestampKind.Unspecified);
			}

			// After parsing with AdjustToUniversal, SpecifyKind forces the result to Kind Utc, so
			// Timestamp always receives a UTC-kind DateTime from this path.
			var dateTime = DateTime.SpecifyKind(
				DateTime.ParseExact(valueAsString, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal),
				DateTimeKind.Utc);
			return new Timestamp(dateTime);
		}

		/// <summary>
		/// Only Blob and Image properties are changed. A string containing value references passes
		/// through untouched; otherwise the value is taken as a byte array, which is null when it
		/// is any other type, and turned into the full view value. Values of all other property
		/// types are returned unchanged.
		/// </summary>
		private object PreparePredefinedFieldValue(string propertyName, object adsValue)
		{
			var type = Context.DirectorySchema.GetPropertyType(propertyName);
			if (type == DirectoryPropertyType.Blob || type == DirectoryPropertyType.Image)
			{
				var asString = adsValue as string;
				if (asString != null && ValueReferenceExpression.ContainsValueReferences(asString))
				{
					return adsValue;
				}

				var asArray = adsValue as byte[];
				return binaryPropertyViewValueConverter.ConvertToFullViewValue(asArray);
			}

			return adsValue;
		}

		/// <summary>
		/// Wraps the custom message read from CustomizedValue with the OverrideDefaults flag.
		/// </summary>
		private static CustomMessageCustomization CreateCustomMessageCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUICustomMessageCustomization admSettings)
		{
			var settings = ReadCustomMessage(admSettings.CustomizedValue);
			return new CustomMessageCustomization(admSettings.OverrideDefaults, settings);
		}

		/// <summary>
		/// Converts the base container and the specific object into directory references. Column
		/// customization is read only when the object supports IAdmWebUITargetObjectSelection2 and
		/// its Ping succeeds; if the Ping or the column read throws, columns stay null and the rest
		/// of the selection is still returned.
		/// </summary>
		private TargetObjectSelection CreateTargetObjectSelection(
			Adsi.Management.WebUI.Actions.IAdmWebUITargetObjectSelection admSettings)
		{
			var baseContainer = Context.AdsiConvert.ToDirectoryObjectReference(admSettings.BaseContainer);
			var specificObject = Context.AdsiConvert.ToDirectoryObjectReference(admSettings.SpecificObject);

			ColumnSettingsCustomization columnSettingsCustomization = null;
			var admTargetObjectSelection2 = admSettings as Adsi.Management.WebUI.Actions.IAdmWebUITargetObjectSelection2;
			if (admTargetObjectSelection2 != null)
			{
				try
				{
					admTargetObjectSelection2.PingIAdmWebUITargetObjectSelection2();
					columnSettingsCustomization = ReadColumnSettingsCustomization(
						admTargetObjectSelection2.ColumnsCustomization);
				}
				catch (Exception)
				{
				}
			}

			return new TargetObjectSelection(
				admSettings.SelectionType,
				admSettings.BaseContainerEnabled,
				baseContainer,
				specificObject,
				admSettings.AutoStartSearchEnabled,
				admSettings.AllowedObjectTypesEnabled,
				admSettings.AllowedObjectTypes,
				admSettings.LdapFilterEnabled,
				admSettings.LdapFilter,
				admSettings.MultipleSelectionEnabled,
				columnSettingsCustomization);
		}

		/// <summary>
		/// Returns null when the IAdmWebUIAction2 interface is unavailable, so models read from
		/// such objects carry no access control settings.
		/// </summary>
		private AccessControlSettings CreateAccessControlSettings(
			Adsi.Management.WebUI.Actions.IAdmWebUIAction admAction)
		{
			var admAction2 = GetIAdmWebUIAction2(admAction);
			if (admAction2 == null)
			{
				return null;
			}

			var admAccessControl = admAction2.AccessControl;
			return accessControlSettingsConverter.ConvertFromAdmConfiguration(admAccessControl);
		}

		/// <summary>
		/// Returns default CopyObjectSettings when the second copy-action interface cannot be cast
		/// or pinged; otherwise both checkbox option sets are read from its CopyObjectSettings.
		/// </summary>
		private static CopyObjectSettings CreateCopyObjectSettings(
			Adsi.Management.WebUI.Actions.IAdmWebUICopyObjectAction admAction)
		{
			Adsi.Management.WebUI.Actions.IAdmWebUICopyObjectAction2 admAction2;
			try
			{
				admAction2 = (Adsi.Management.WebUI.Actions.IAdmWebUICopyObjectAction2)admAction;
				admAction2.PingIAdmWebUICopyObjectAction2();
			}
			catch (Exception)
			{
				return new CopyObjectSettings();
			}

			return new CopyObjectSettings(
				CreateDisplayCheckboxOptions(admAction2.CopyObjectSettings.CopyGroupMembersOptions),
				CreateDisplayCheckboxOptions(admAction2.CopyObjectSettings.CopyGroupMembershipOptions));
		}

		/// <summary>
		/// Shared check for IAdmWebUIAction2: a direct cast and a Ping in one try. Any exception,
		/// including a failed cast, yields null, which both access control methods treat as no
		/// access control support.
		/// </summary>
		private static Adsi.Management.WebUI.Actions.IAdmWebUIAction2 GetIAdmWebUIAction2(Adsi.Management.WebUI.Actions.IAdmWebUIAction admAction)
		{
			try
			{
				var admAction2 = (Adsi.Management.WebUI.Actions.IAdmWebUIAction2)admAction;
				admAction2.PingIAdmWebUIAction2();
				return admAction2;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Like CreateTargetObjectSelection, but the Ping and the column read are separate steps:
		/// only a failed Ping clears admAction2, and the column read after it runs outside any try.
		/// </summary>
		private TargetGroupSelection CreateTargetGroupSelection(
			Adsi.Management.WebUI.Actions.IAdmWebUITargetGroupSelection admSettings)
		{
			var baseContainer = Context.AdsiConvert.ToDirectoryObjectReference(admSettings.BaseContainer);
			var specificGroup = Context.AdsiConvert.ToDirectoryObjectReference(admSettings.SpecificGroup);
			var filterSettings = ReadGroupFilterSettings(admSettings.FilterSettings);

			var admAction2 = admSettings as Adsi.Management.WebUI.Actions.IAdmWebUITargetGroupSelection2;
			if (admAction2 != null)
			{
				try
				{
					admAction2.PingIAdmWebUITargetGroupSelection2();
				}
				catch (Exception)
				{
					admAction2 = null;
				}
			}

			ColumnSettingsCustomization columnsCustomization = null;
			if (admAction2 != null)
			{
				columnsCustomization = ReadColumnSettingsCustomization(admAction2.ColumnsCustomization);
			}

			return new TargetGroupSelection(
				admSettings.SelectionType,
				specificGroup,
				admSettings.MultipleSelectionEnabled,
				admSettings.BaseContainerEnabled,
				baseContainer,
				filterSettings,
				admSettings.AutoStartSearchEnabled,
				columnsCustomization);
		}

		/// <summary>
		/// Writes the model into the type configuration. Existing Adsi actions are indexed by Id
		/// before WriteActionsItems and WriteActionsGroups clear their collections; after the
		/// clears the old objects could no longer be found, so this order is what lets them be
		/// reused. Top-level actions are written before groups, and the settings object is assigned
		/// back to the configuration at the end.
		/// </summary>
		private void WriteActionsSettings(
			Adsi.Management.WebUI.IAdmWebUITypeConfiguration admConfiguration,
			WebUITypeConfigurationParameters parameters)
		{
			var settings = parameters.ActionsSettings;
			if (settings == null)
			{
				// With no model settings the Adsi configuration is left exactly as it was.
				return;
			}

			var admSettings = admConfiguration.ActionsSettings;
			var allActions = GetAllActionsFromConfig(admSettings);
			WriteActionsItems(admSettings.Actions, settings.Actions, allActions);
			WriteActionsGroups(admSettings.Groups, settings.Groups, allActions);

			// The approvals/requests settings are read, changed and assigned back; the direct cast
			// requires the second interface, as on the read side.
			var admMyApprovalsRequestsSettings = (Adsi.Management.WebUI.Actions.IAdmWebUIMyApprovalsRequestsSettings2)admSettings.MyApprovalsRequestsSettings;
			WriteMyApprovalsRequestsSettings(admMyApprovalsRequestsSettings, settings.MyApprovalsRequestsSettings);
			admSettings.MyApprovalsRequestsSettings = admMyApprovalsRequestsSettings;

			admConfiguration.ActionsSettings = admSettings;
		}

		/// <summary>
		/// Indexes every action in the top-level list and in every group by Id. Dictionary.Add
		/// throws ArgumentException when two actions share an Id, including one top-level and one
		/// in a group, and ArgumentNullException for a null Id, so Ids must be unique and present
		/// across the whole settings object.
		/// </summary>
		private static Dictionary<string, Adsi.Management.WebUI.Actions.IAdmWebUIAction> GetAllActionsFromConfig(Adsi.Management.WebUI.IAdmWebUIActionsSettings admActionsSettings)
		{
			Dictionary<string, Adsi.Management.WebUI.Actions.IAdmWebUIAction> allActions = new Dictionary<string, Adsi.Management.WebUI.Actions.IAdmWebUIAction>();
			foreach (Adsi.Management.WebUI.Actions.IAdmWebUIAction admAction in admActionsSettings.Actions)
			{
				allActions.Add(admAction.Id, admAction);
			}

			foreach (Adsi.Management.WebUI.Actions.IAdmWebUIActionGroup admGroup in admActionsSettings.Groups)
			{
				foreach (Adsi.Management.WebUI.Actions.IAdmWebUIAction admAction in admGroup.Actions)
				{
					allActions.Add(admAction.Id, admAction);
				}
			}

			return allActions;
		}

		/// <summary>
		/// Copies the seven flags one to one; the caller assigns the object back afterwards.
		/// </summary>
		private static void WriteMyApprovalsRequestsSettings(
			Adsi.Management.WebUI.Actions.IAdmWebUIMyApprovalsRequestsSettings2 admParameters,
			MyApprovalsRequestsSettings parameters)
		{
			admParameters.MyApprovalsShowEnabled = parameters.MyApprovalsShowEnabled;
			admParameters.MyApprovalsHideEmptyEnabled = parameters.MyApprovalsHideEmptyEnabled;

			admParameters.MyRequestsShowEnabled = parameters.MyRequestsShowEnabled;
			admParameters.MyRequestsHideEmptyEnabled = parameters.MyRequestsHideEmptyEnabled;

			admParameters.MyRequestsShowOnTopEnabled = parameters.MyRequestsShowOnTopEnabled;
			admParameters.MyRequestsEnsureVisibleEnabled = parameters.MyRequestsEnsureVisibleEnabled;
			admParameters.MyRequestsDoNotDisplayOnSlidingPaneEnabled = parameters.MyRequestsDoNotDisplayOnSlidingPaneEnabled;
		}

		/// <summary>
		/// Rebuilds the groups from scratch: the collection is cleared, then each model group gets
		/// a new Adsi group whose actions are written with the shared Id index, so an action moved
		/// into a group keeps its existing Adsi object.
		/// </summary>
		private void WriteActionsGroups(
			Adsi.Management.WebUI.Actions.IAdmWebUIActionGroupCollection admGroups,
			System.Collections.ObjectModel.ReadOnlyCollection<ActionGroup> groups,
			Dictionary<string, Adsi.Management.WebUI.Actions.IAdmWebUIAction> allActions)
		{
			admGroups.Clear();
			foreach (var group in groups)
			{
				// Each group's fields and actions are written before Add puts it into the
				// collection.
				var admGroup = admGroups.Create();
				admGroup.Enabled = group.Enabled;
				admGroup.DisplayName = group.DisplayName;

				WriteActionsItems(admGroup.Actions, group.Actions, allActions);
				admGroups.Add(admGroup);
			}
		}

		/// <summary>
		/// Rebuilds one action collection. Each model action reuses the Adsi action with the same
		/// Id from the index, or gets a new one from Create when the Id is null or not indexed. If
		/// Create rejects the action type with ArgumentOutOfRangeException, NotSupportedException
		/// is thrown, which stops the write after the collection has already been cleared.
		/// </summary>
		private void WriteActionsItems(
			Adsi.Management.WebUI.Actions.IAdmWebUIActionCollection admActions,
			System.Collections.ObjectModel.ReadOnlyCollection<WebUIAction> actions,
			Dictionary<string, Adsi.Management.WebUI.Actions.IAdmWebUIAction> allActions)
		{
			admActions.Clear();
			foreach (var action in actions)
			{
				Adsi.Management.WebUI.Actions.IAdmWebUIAction admAction;

				try
				{
					// A reused object keeps any properties the model does not carry, since only
					// the fields written below are overwritten.
					if (action.Id == null || !allActions.TryGetValue(action.Id, out admAction))
					{
						admAction = admActions.Create(action.ActionType);
					}
				}
				catch (ArgumentOutOfRangeException)
				{
					admAction = null;
				}

				if (admAction == null)
				{
					throw new NotSupportedException();
				}

				// Each branch casts both the Adsi object and the model object, so a reused Adsi
				// action and the model action with the same Id must be of matching kinds, or the
				// cast throws InvalidCastException.
				switch (action.ActionType)
				{
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CREATE_OBJECT:
						WriteCreateObjectAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUICreateObjectAction)admAction, (CreateObjectAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_OBJECT:
						WriteModifyObjectAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIModifyObjectAction)admAction, (ModifyObjectAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_COPY_OBJECT:
						WriteCopyObjectAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUICopyObjectAction)admAction, (CopyObjectAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_VIEW_OBJECT:
						WriteViewObjectAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIViewObjectAction)admAction, (ViewObjectAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESET_PASSWORD:
						WriteResetPasswordAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIResetPasswordAction)admAction, (ResetPasswordAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CHANGE_PASSWORD:
						WriteChangePasswordAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIChangePasswordAction)admAction, (ChangePasswordAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_ENABLE_ACCOUNT:
						WriteEnableAccountAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIEnableAccountAction)admAction, (EnableAccountAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_DISABLE_ACCOUNT:
						WriteDisableAccountAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIDisableAccountAction)admAction,
							(DisableAccountAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_UNLOCK_ACCOUNT:
						WriteUnlockAccountAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIUnlockAccountAction)admAction, (UnlockAccountAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MOVE_OBJECT:
						WriteMoveObjectAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIMoveObjectAction)admAction, (MoveObjectAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_ADD_GROUP_MEMBER:
						WriteAddGroupMemberAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIAddGroupMemberAction)admAction, (AddGroupMemberAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_REMOVE_GROUP_MEMBER:
						WriteRemoveGroupMemberAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIRemoveGroupMemberAction)admAction,
							(RemoveGroupMemberAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MANAGE_GROUP_MEMBERS:
						WriteManageGroupMembershipAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIManageGroupMembersAction)admAction,
							(ManageGroupMembersAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_DELETE_OBJECT:
						WriteDeleteObjectAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIDeleteObjectAction)admAction, (DeleteObjectAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CREATE_EXCHANGE_MAILBOX:
						WriteCreateExchangeMailboxAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUICreateExchangeMailboxAction)admAction,
							(CreateExchangeMailboxAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_EXCHANGE_PROPERTIES:
						WriteModifyExchangePropertiesAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIModifyExchangePropertiesAction)admAction,
							(ModifyExchangePropertiesAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MOVE_EXCHANGE_MAILBOX:
						WriteMoveExchangeMailboxAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIMoveExchangeMailboxAction)admAction,
							(MoveExchangeMailboxAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_O365_PROPERTIES:
						WriteModifyO365PropertiesAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIModifyO365PropertiesAction)admAction,
							(ModifyO365PropertiesAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_SEND_SMS:
						WriteSendSmsAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUISendSmsAction)admAction, (SendSmsAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CUSTOM_COMMAND:
						// The Id is written first as a hyphenated Guid string (format D) and then
						// used to look up the command info. The lookup can return null for an
						// unknown command, and that value is passed on unchanged.
						var admCustomCommandAction = (Adsi.Management.WebUI.Actions.IAdmWebUICustomCommandAction)admAction;
						var customCommandAction = (CustomCommandAction)action;
						admCustomCommandAction.CustomCommandId =
							customCommandAction.CustomCommandId.ToString("D", CultureInfo.InvariantCulture);
						var customCommandInfo = Context.GetCustomCommandInfo(admCustomCommandAction.CustomCommandId);
						WriteCustomCommandAction(admCustomCommandAction, customCommandAction, customCommandInfo);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_EXTERNAL_LINK:
						WriteExternalLinkAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIExternalLinkAction)admAction, (ExternalLinkAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESTORE_OBJECT:
						WriteRestoreObjectAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIRestoreObjectAction)admAction, (RestoreObjectAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CONVERT_MAILBOX:
						WriteConvertMailboxAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIConvertMailboxAction)admAction, (ConvertMailboxAction)action);
						break;
					case Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESET_MULTIFACTOR_AUTHENTICATION:
						WriteResetMultifactorAuthenticationAction(
							(Adsi.Management.WebUI.Actions.IAdmWebUIResetMultifactorAuthenticationAction)admAction, (ResetMultifactorAuthenticationAction)action);
						break;
					// Unlisted action types get only the common fields and access control written.
					default:
						WriteBaseActionsSettings(admAction, action);
						break;
				}

				// Reused and new actions are both added here, so the rebuilt collection follows
				// the model's order.
				admActions.Add(admAction);
			}
		}

		/// <summary>
		/// Common fields first, then the type fields, then the target container and form, which are
		/// written into the objects the Adsi action exposes.
		/// </summary>
		private void WriteCreateObjectAction(
			Adsi.Management.WebUI.Actions.IAdmWebUICreateObjectAction admAction,
			CreateObjectAction action)
		{
			WriteBaseActionsSettings(admAction, action);
			admAction.ObjectType = action.ObjectType;
			admAction.IsDisplayNewObject = action.IsDisplayNewObject;

			WriteTargetContainerSelection(admAction.TargetContainerSelection, action.TargetContainerSelection);
			WriteFormCustomization(admAction.FormCustomization, action.FormCustomization);
		}

		/// <summary>
		/// Same sequence as the create-object writer, with a target object selection in place of
		/// the container and no display-new-object flag.
		/// </summary>
		private void WriteModifyObjectAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIModifyObjectAction admAction,
			ModifyObjectAction action)
		{
			WriteBaseActionsSettings(admAction, action);
			admAction.ObjectType = action.ObjectType;

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
			WriteFormCustomization(admAction.FormCustomization, action.FormCustomization);
		}

		/// <summary>
		/// Writes both selections and the form, then copy settings, which need the second
		/// copy-action interface.
		/// </summary>
		private void WriteCopyObjectAction(
			Adsi.Management.WebUI.Actions.IAdmWebUICopyObjectAction admAction,
			CopyObjectAction action)
		{
			WriteBaseActionsSettings(admAction, action);
			admAction.ObjectType = action.ObjectType;
			admAction.IsDisplayNewObject = action.IsDisplayNewObject;

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
			WriteTargetContainerSelection(admAction.TargetContainerSelection, action.TargetContainerSelection);
			WriteFormCustomization(admAction.FormCustomization, action.FormCustomization);
			WriteCopyObjectSettings(admAction, action.CopyObjectSettings);
		}

		/// <summary>
		/// Skipped entirely when the second copy-action interface cannot be cast or pinged. A null
		/// model value resets the Adsi side to a new default settings object; otherwise both option
		/// sets are read, changed and assigned back, and then the settings object itself is
		/// assigned back.
		/// </summary>
		private static void WriteCopyObjectSettings(
			Adsi.Management.WebUI.Actions.IAdmWebUICopyObjectAction admAction,
			CopyObjectSettings copyObjectSettings)
		{
			Adsi.Management.WebUI.Actions.IAdmWebUICopyObjectAction2 admAction2;
			try
			{
				admAction2 = (Adsi.Management.WebUI.Actions.IAdmWebUICopyObjectAction2)admAction;
				admAction2.PingIAdmWebUICopyObjectAction2();
			}
			catch (Exception)
			{
				return;
			}

			if (copyObjectSettings == null)
			{
				admAction2.CopyObjectSettings = new Daldalio.Adaxes.Management.WebUI.Base.AdmWebUICopyObjectSettings();
				return;
			}

			var admCopyObjectSettings = admAction2.CopyObjectSettings;

			var admCopyGroupMembersOptions = admCopyObjectSettings.CopyGroupMembersOptions;
			WriteDisplayCheckboxOptions(admCopyGroupMembersOptions, copyObjectSettings.CopyGroupMembersOptions);
			admCopyObjectSettings.CopyGroupMembersOptions = admCopyGroupMembersOptions;

			var admCopyGroupMembershipOptions = admCopyObjectSettings.CopyGroupMembershipOptions;
			WriteDisplayCheckboxOptions(admCopyGroupMembershipOptions, copyObjectSettings.CopyGroupMembershipOptions);
			admCopyObjectSettings.CopyGroupMembershipOptions = admCopyGroupMembershipOptions;

			admAction2.CopyObjectSettings = admCopyObjectSettings;
		}

		/// <summary>
		/// Writes the wizard flag and the view customization along with the target selection.
		/// </summary>
		private void WriteViewObjectAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIViewObjectAction admAction,
			ViewObjectAction action)
		{
			WriteBaseActionsSettings(admAction, action);
			admAction.ObjectType = action.ObjectType;
			admAction.IsViewInWizard = action.IsViewInWizard;

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
			WriteViewCustomization(admAction.ViewCustomization, action.ViewCustomization);
		}

		/// <summary>
		/// Writes the parameters and message customizations after the common fields and the target
		/// selection.
		/// </summary>
		private void WriteResetPasswordAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIResetPasswordAction admAction,
			ResetPasswordAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
			WriteResetPasswordSettingsCustomization(admAction.ParametersCustomization, action.ParametersCustomization);
			WriteCustomMessageCustomization(admAction.CustomMessageCustomization, action.CustomMessageCustomization);
		}

		/// <summary>
		/// Only Enabled and Text of the message are copied; the customized value is read, changed
		/// and assigned back.
		/// </summary>
		private static void WriteCustomMessageCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUICustomMessageCustomization admCustomMessageCustomization,
			CustomMessageCustomization customMessageCustomization)
		{
			admCustomMessageCustomization.OverrideDefaults = customMessageCustomization.OverrideDefaults;
			var admCustomMessage = admCustomMessageCustomization.CustomizedValue;
			admCustomMessage.Enabled = customMessageCustomization.CustomizedValue.Enabled;
			admCustomMessage.Text = customMessageCustomization.CustomizedValue.Text;
			admCustomMessageCustomization.CustomizedValue = admCustomMessage;
		}

		/// <summary>
		/// The parameter customization is written only through the second change-password
		/// interface; when it is missing, the model's ParametersCustomization is not stored. Here
		/// the parameters are written before the common fields, unlike the other Write methods.
		/// </summary>
		private void WriteChangePasswordAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIChangePasswordAction admAction,
			ChangePasswordAction action)
		{
			var admAction2 = admAction as Adsi.Management.WebUI.Actions.IAdmWebUIChangePasswordAction2;
			bool newVersion = false;
			try
			{
				if (admAction2 != null)
				{
					admAction2.PingAdmWebUIChangePasswordAction2();
					newVersion = true;
				}
			}
			catch (Exception)
			{
			}

			if (newVersion)
			{
				WriteChangePasswordSettingsCustomization(admAction2.ParametersCustomization, action.ParametersCustomization);
			}

			WriteBaseActionsSettings(admAction, action);

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
			WriteCustomMessageCustomization(admAction.CustomMessageCustomization, action.CustomMessageCustomization);
		}

		/// <summary>
		/// Enable, disable and unlock writers share this shape: common fields plus the target
		/// object selection.
		/// </summary>
		private void WriteEnableAccountAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIEnableAccountAction admAction,
			EnableAccountAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
		}

		private void WriteDisableAccountAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIDisableAccountAction admAction,
			DisableAccountAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
		}

		private void WriteUnlockAccountAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIUnlockAccountAction admAction,
			UnlockAccountAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
		}

		/// <summary>
		/// Writes the object to move and the destination container.
		/// </summary>
		private void WriteMoveObjectAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIMoveObjectAction admAction,
			MoveObjectAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
			WriteTargetContainerSelection(admAction.TargetContainerSelection, action.TargetContainerSelection);
		}

		/// <summary>
		/// Add and remove member writers share this shape: common fields, object selection, then
		/// group selection.
		/// </summary>
		private void WriteAddGroupMemberAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIAddGroupMemberAction admAction,
			AddGroupMemberAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
			WriteTargetGroupSelection(admAction.TargetGroupSelection, action.TargetGroupSelection);
		}

		private void WriteRemoveGroupMemberAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIRemoveGroupMemberAction admAction,
			RemoveGroupMemberAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
			WriteTargetGroupSelection(admAction.TargetGroupSelection, action.TargetGroupSelection);
		}

		/// <summary>
		/// Membership settings are read, changed and assigned back; the group selection is written
		/// into the object the action exposes.
		/// </summary>
		private void WriteManageGroupMembershipAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIManageGroupMembersAction admAction,
			ManageGroupMembersAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			WriteTargetGroupSelection(admAction.TargetGroupSelection, action.TargetGroupSelection);
			var admMembershipSettings = admAction.ManageMembersSettings;
			WriteManageGroupMembersSettings(admMembershipSettings, action.ManageMembersSettings);
			admAction.ManageMembersSettings = admMembershipSettings;
		}

		private void WriteDeleteObjectAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIDeleteObjectAction admAction,
			DeleteObjectAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
		}

		private void WriteCreateExchangeMailboxAction(
			Adsi.Management.WebUI.Actions.IAdmWebUICreateExchangeMailboxAction admAction,
			CreateExchangeMailboxAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
			WriteCreateExchangeMailboxParametersCustomization(admAction.ParametersCustomization, action.ParametersCustomization);
		}

		/// <summary>
		/// The recipient type goes through the second Exchange-properties interface when cast and
		/// Ping succeed, and otherwise through RecipeintType, matching the read side. The
		/// parameters are then read, updated and assigned back.
		/// </summary>
		private void WriteModifyExchangePropertiesAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIModifyExchangePropertiesAction admAction,
			ModifyExchangePropertiesAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
			try
			{
				var admAction1 = (Adsi.Management.WebUI.Actions.IAdmWebUIModifyExchangePropertiesAction2)admAction;
				admAction1.PingIAdmWebUIModifyExchangePropertiesAction2();
				admAction1.RecipientType = action.RecipientType;
			}
			catch (Exception)
			{
				admAction.RecipeintType = action.RecipientType;
			}

			var admParameters = admAction.Parameters;
			WriteExchangePropertiesSettings(admParameters, action.Parameters);
			admAction.Parameters = admParameters;
		}

		/// <summary>
		/// Writes the target selection and the move parameters customization.
		/// </summary>
		private void WriteMoveExchangeMailboxAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIMoveExchangeMailboxAction admAction,
			MoveExchangeMailboxAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
			WriteMoveExchangeMailboxParametersCustomization(admAction.ParametersCustomization, action.ParametersCustomization);
		}

		private void WriteModifyO365PropertiesAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIModifyO365PropertiesAction admAction,
			ModifyO365PropertiesAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
			WriteO365PropertiesSettingsCustomization(admAction.ParametersCustomization, action.ParametersCustomization);
		}

		/// <summary>
		/// Writes the default SMS text and its force flag after the target selection.
		/// </summary>
		private void WriteSendSmsAction(
			Adsi.Management.WebUI.Actions.IAdmWebUISendSmsAction admAction,
			SendSmsAction action)
		{
			WriteBaseActionsSettings(admAction, action);
			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
			admAction.DefaultSmsText = action.DefaultSmsText;
			admAction.ForceUseDefaultSmsText = action.ForceUseDefaultSmsText;
		}

		/// <summary>
		/// The settings customization is written only when the second custom-command interface
		/// answers its Ping; the customization object is updated and assigned back. The command
		/// info comes from the lookup in WriteActionsItems.
		/// </summary>
		private void WriteCustomCommandAction(
			Adsi.Management.WebUI.Actions.IAdmWebUICustomCommandAction admAction,
			CustomCommandAction action,
			ICustomCommandInfo customCommandInfo)
		{
			WriteBaseActionsSettings(admAction, action);
			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);

			var admAction2 = admAction as Adsi.Management.WebUI.Actions.IAdmWebUICustomCommandAction2; 
			if (admAction2 != null)
			{
				bool newScheme = false;
				try
				{
					admAction2.PingIAdmWebUICustomCommandAction2();
					newScheme = true;
				}
				catch (Exception)
				{
				}

				if (newScheme)
				{
					var admCustomCommandSettingsCustomization = admAction2.SettingsCustomization;
					WriteCustomCommandSettingsCustomization(admCustomCommandSettingsCustomization
						, action.SettingsCustomization, customCommandInfo);
					admAction2.SettingsCustomization = admCustomCommandSettingsCustomization; 
				}
			}
		}

		/// <summary>
		/// OverrideDefaults is set directly; the customized value is updated with the command info
		/// and assigned back.
		/// </summary>
		private static void WriteCustomCommandSettingsCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUICustomCommandSettingsCustomization admSettingsCustomization,
			CustomCommandSettingsCustomization settingsCustomization,
			ICustomCommandInfo customCommandInfo)
		{
			admSettingsCustomization.OverrideDefaults = settingsCustomization.OverrideDefaults;
			var admCustomizedValue = admSettingsCustomization.CustomizedValue;
			WriteCustomCommandSettings(admCustomizedValue, settingsCustomization.CustomizedValue, customCommandInfo);
			admSettingsCustomization.CustomizedValue = admCustomizedValue;
		}

		/// <summary>
		/// External links have no target selection; only the two link fields follow the common
		/// fields.
		/// </summary>
		private void WriteExternalLinkAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIExternalLinkAction admAction,
			ExternalLinkAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			admAction.OpenInNew = action.OpenInNew;
			admAction.LinkUrl = action.LinkUrl;
		}

		private void WriteRestoreObjectAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIRestoreObjectAction admAction,
			RestoreObjectAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
			WriteRestoreObjectSettingsCustomization(admAction.RestoreObjectSettingsCustomization, action.RestoreObjectSettingsCustomization);
		}

		/// <summary>
		/// Sets OverrideDefaults, then reads, updates and assigns back the restore settings value.
		/// </summary>
		private void WriteRestoreObjectSettingsCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUIRestoreObjectSettingsCustomization admRestoreObjectSettingsCustomization,
			RestoreObjectSettingsCustomization restoreObjectSettingsCustomization)
		{
			admRestoreObjectSettingsCustomization.OverrideDefaults = restoreObjectSettingsCustomization.OverrideDefaults;
			var admCustomizedValue = admRestoreObjectSettingsCustomization.CustomizedValue;
			WriteRestoreObjectSettings(admCustomizedValue, restoreObjectSettingsCustomization.CustomizedValue);
			admRestoreObjectSettingsCustomization.CustomizedValue = admCustomizedValue;
		}

		/// <summary>
		/// Writes the target selection and copies the mailbox type.
		/// </summary>
		private void WriteConvertMailboxAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIConvertMailboxAction admAction,
			ConvertMailboxAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
			admAction.MailboxType = action.MailboxType;
		}

		private void WriteResetMultifactorAuthenticationAction(
			Adsi.Management.WebUI.Actions.IAdmWebUIResetMultifactorAuthenticationAction admAction,
			ResetMultifactorAuthenticationAction action)
		{
			WriteBaseActionsSettings(admAction, action);

			WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
		}

		/// <summary>
		/// Writes the fields every action type shares and then access control; every typed Write
		/// method and the default branch go through it. The Id is not set here.
		/// </summary>
		private void WriteBaseActionsSettings(Adsi.Management.WebUI.Actions.IAdmWebUIAction admAction, WebUIAction action)
		{
			admAction.DisplayName = action.DisplayName;
			admAction.Enabled = action.Enabled;
			admAction.Description = action.Description;
			admAction.Confirmation = action.Confirmation;
			admAction.IconIndex = action.IconIndex;
			admAction.IsCustomConfirmationEnabled = action.IsCustomConfirmationEnabled;

			WriteAccessControlSettings(admAction, action.AccessControl);
		}

		/// <summary>
		/// Does nothing when IAdmWebUIAction2 is unavailable, so the model's access control is then
		/// not stored; otherwise the converter writes into the action's AccessControl object.
		/// </summary>
		private void WriteAccessControlSettings(Adsi.Management.WebUI.Actions.IAdmWebUIAction admAction, AccessControlSettings accessControl)
		{
			var admAction2 = GetIAdmWebUIAction2(admAction);
			if (admAction2 == null)
			{
				return;
			}

			var admAccessControl = admAction2.AccessControl;
			accessControlSettingsConverter.WriteToAdmConfiguration(admAccessControl, accessControl);
		}

		/// <summary>
		/// This writer and the three after it follow one pattern: set OverrideDefaults, read
		/// CustomizedValue, update it, and assign it back.
		/// </summary>
		private static void WriteO365PropertiesSettingsCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUIO365PropertiesSettingsCustomization admParameters,
			O365PropertiesSettingsCustomization parameters)
		{
			admParameters.OverrideDefaults = parameters.OverrideDefaults;
			var admCustomizedValue = admParameters.CustomizedValue;
			WriteO365PropertiesSettings(admCustomizedValue, parameters.CustomizedValue);
			admParameters.CustomizedValue = admCustomizedValue;
		}

		private static void WriteCreateExchangeMailboxParametersCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUICreateExchangeMailboxSettingsCustomization admParameters,
			CreateExchangeMailboxSettingsCustomization parameters)
		{
			admParameters.OverrideDefaults = parameters.OverrideDefaults;
			var admCustomizedValue = admParameters.CustomizedValue;
			WriteCreateExchangeMailboxSettings(admCustomizedValue, parameters.CustomizedValue);
			admParameters.CustomizedValue = admCustomizedValue;
		}

		private static void WriteMoveExchangeMailboxParametersCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUIMoveExchangeMailboxSettingsCustomization admParameters,
			MoveExchangeMailboxSettingsCustomization parameters)
		{
			admParameters.OverrideDefaults = parameters.OverrideDefaults;
			var admCustomizedValue = admParameters.CustomizedValue;
			WriteMoveExchangeMailboxSettings(admCustomizedValue, parameters.CustomizedValue);
			admParameters.CustomizedValue = admCustomizedValue;
		}

		private static void WriteResetPasswordSettingsCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUIResetPasswordSettingsCustomization admParameters,
			ResetPasswordSettingsCustomization parameters)
		{
			admParameters.OverrideDefaults = parameters.OverrideDefaults;
			var admCustomizedValue = admParameters.CustomizedValue;
			WriteResetPasswordSettings(admCustomizedValue, parameters.CustomizedValue);
			admParameters.CustomizedValue = admCustomizedValue;
		}
		
		/// <summary>
		/// Called only when the second change-password interface is available.
		/// </summary>
		private static void WriteChangePasswordSettingsCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUIChangePasswordSettingsCustomization admParameters,
			ChangePasswordSettingsCustomization parameters)
		{
			admParameters.OverrideDefaults = parameters.OverrideDefaults;
			var admCustomizedValue = admParameters.CustomizedValue;
			WriteChangePasswordSettings(admCustomizedValue, parameters.CustomizedValue);
			admParameters.CustomizedValue = admCustomizedValue;
		}

		/// <summary>
		/// Copies every selection field; references are converted back with ToAdmObjectReference,
		/// and the allowed object types are copied into a new array. Columns are written only when
		/// the model has them, and then need IAdmWebUITargetObjectSelection2, found by an as-cast
		/// with no Ping; without it a NotSupportedException names the service host. Null model
		/// columns leave the Adsi columns as they were.
		/// </summary>
		private void WriteTargetObjectSelection(
			Adsi.Management.WebUI.Actions.IAdmWebUITargetObjectSelection admTargetObjectSelection,
			TargetObjectSelection targetObjectSelection)
		{
			admTargetObjectSelection.SelectionType = targetObjectSelection.SelectionType;

			admTargetObjectSelection.SpecificObject = Context.AdsiConvert.ToAdmObjectReference(targetObjectSelection.SpecificObject);
			admTargetObjectSelection.MultipleSelectionEnabled = targetObjectSelection.MultipleSelectionEnabled;

			admTargetObjectSelection.BaseContainerEnabled = targetObjectSelection.BaseContainerEnabled;
			admTargetObjectSelection.BaseContainer = Context.AdsiConvert.ToAdmObjectReference(targetObjectSelection.BaseContainer);

			admTargetObjectSelection.AllowedObjectTypesEnabled = targetObjectSelection.AllowedObjectTypesEnabled;
			admTargetObjectSelection.AllowedObjectTypes = targetObjectSelection.AllowedObjectTypes.ToArray();

			admTargetObjectSelection.LdapFilterEnabled = targetObjectSelection.LdapFilterEnabled;
			admTargetObjectSelection.LdapFilter = targetObjectSelection.LdapFilter;

			admTargetObjectSelection.AutoStartSearchEnabled = targetObjectSelection.AutoStartSearchEnabled;

			if (targetObjectSelection.ColumnsCustomization != null)
			{
				var admTargetObjectSelection2 = admTargetObjectSelection as Adsi.Management.WebUI.Actions.IAdmWebUITargetObjectSelection2;
				if (admTargetObjectSelection2 == null)
				{
					throw new NotSupportedException(string.Format(
						CultureInfo.CurrentCulture,
						Daldalio.Adaxes.Adsi.Resources.Strings.AdaxesServiceNotSupportFeatureTemplate,
						Context.Service.DnsHostName));
				}

				admTargetObjectSelection2.ColumnsCustomization =
					WriteColumnSettingsCustomization(targetObjectSelection.ColumnsCustomization);
			}
		}

		/// <summary>
		/// Same as WriteTargetObjectSelection for groups, with the group filter settings read,
		/// changed and assigned back, and columns requiring IAdmWebUITargetGroupSelection2.
		/// </summary>
		private void WriteTargetGroupSelection(
			Adsi.Management.WebUI.Actions.IAdmWebUITargetGroupSelection admTargetGroupSelection,
			TargetGroupSelection targetGroupSelection)
		{
			admTargetGroupSelection.SelectionType = targetGroupSelection.SelectionType;

			admTargetGroupSelection.SpecificGroup = Context.AdsiConvert.ToAdmObjectReference(targetGroupSelection.SpecificGroup);
			admTargetGroupSelection.MultipleSelectionEnabled = targetGroupSelection.MultipleSelectionEnabled;

			admTargetGroupSelection.BaseContainerEnabled = targetGroupSelection.BaseContainerEnabled;
			admTargetGroupSelection.BaseContainer = Context.AdsiConvert.ToAdmObjectReference(targetGroupSelection.BaseContainer);

			var admGroupFilterSettings = admTargetGroupSelection.FilterSettings;
			WriteGroupFilterSettings(admGroupFilterSettings, targetGroupSelection.FilterSettings);
			admTargetGroupSelection.FilterSettings = admGroupFilterSettings;

			admTargetGroupSelection.AutoStartSearchEnabled = targetGroupSelection.AutoStartSearchEnabled;

			if (targetGroupSelection.ColumnsCustomization != null)
			{
				var admTargetGroupSelection2 = admTargetGroupSelection as Adsi.Management.WebUI.Actions.IAdmWebUITargetGroupSelection2;
				if (admTargetGroupSelection2 == null)
				{
					throw new NotSupportedException(string.Format(
						CultureInfo.CurrentCulture,
						Daldalio.Adaxes.Adsi.Resources.Strings.AdaxesServiceNotSupportFeatureTemplate,
						Context.Service.DnsHostName));
				}

				admTargetGroupSelection2.ColumnsCustomization =
					WriteColumnSettingsCustomization(targetGroupSelection.ColumnsCustomization);
			}
		}

		/// <summary>
		/// A form customization is first written as a view customization. Predefined fields are
		/// written only through IAdmWebUIFormCustomization2; without it the method returns after
		/// the view and leaves the Adsi fields untouched. With it, a new field array replaces that
		/// list and the legacy key/string list is set to null.
		/// </summary>
		private void WriteFormCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUIFormCustomization admFormCustomization,
			FormCustomization formCustomization)
		{
			WriteViewCustomization(admFormCustomization, formCustomization);

			Adsi.Management.WebUI.Actions.IAdmWebUIFormCustomization2 admFormCustomization2;
			try
			{
				admFormCustomization2 = (Adsi.Management.WebUI.Actions.IAdmWebUIFormCustomization2)admFormCustomization;
				admFormCustomization2.PingIAdmWebUIFormCustomization2();
			}
			catch (Exception)
			{
				return;
			}

			int count = formCustomization.PredefinedFields.Count;
			var predefinedFields = new Adsi.Management.WebUI.Base.IAdmWebUIPredefinedField[count];
			for (int i = 0; i < count; i++)
			{
				var field = formCustomization.PredefinedFields[i];
				// Each field gets a fresh Adsi object; its values are converted by
				// CreateAdsPropertyValues.
				predefinedFields[i] = new Daldalio.Adaxes.Management.WebUI.Base.AdmWebUIPredefinedField();
				predefinedFields[i].PropertyName = field.PropertyName;
				predefinedFields[i].Values = CreateAdsPropertyValues(field.Values);
			}

			admFormCustomization2.PredefinedFields = predefinedFields;
			// Clearing the legacy list means a later read of an empty newer list falls back to an
			// empty legacy list, giving no fields.
			admFormCustomization.PredefinedFields = null;
		}

		/// <summary>
		/// Builds one Adsi value per model value; null values stay as null slots, so count and
		/// positions match. Each non-null value is converted using its own Type, which may be
		/// Reference for value-reference strings, and the ADS type is derived from that same Type.
		/// </summary>
		private Adsi.Cache.IADsPropertyValue[] CreateAdsPropertyValues(PredefinedFieldValue[] values)
		{
			int count = values.Length;
			var admValues = new Adsi.Cache.IADsPropertyValue[count];

			for (int i = 0; i < count; i++)
			{
				var field = values[i];
				if (field.Value == null)
				{
					admValues[i] = null;
					continue;
				}

				var adsiValue = Context.PropertyValueConverter.ToAdsiValue(field.Type, field.Value);
				var adsType = Context.AdsiConvert.ToAdsType(field.Type);
				admValues[i] = new AdsPropertyValue(adsiValue, adsType);
			}

			return admValues;
		}

		/// <summary>
		/// With OverrideDefaults false, the sections of the customized view are cleared instead of
		/// written, so a customization that is switched off stores no sections.
		/// </summary>
		private void WriteViewCustomization(
			Adsi.Management.WebUI.Actions.IAdmWebUIViewCustomization admViewCustomization,
			ViewCustomization viewCustomization)
		{
			admViewCustomization.OverrideDefaults = viewCustomization.OverrideDefaults;

			if (viewCustomization.OverrideDefaults)
			{
				WriteDirectoryObjectView(admViewCustomization.CustomizedView, viewCustomization.CustomizedView);
			}
			else
			{
				admViewCustomization.CustomizedView.Sections.Clear();
			}
		}
	}
}
