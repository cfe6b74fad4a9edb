/*
 * Holds the configuration of a change-password Web UI action. Shared action settings go to the
 * TargetObjectAction base, while the password-settings and custom-message customizations are kept
 * here and exposed read-only beside a fixed action type.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
	using System;
	using Interop.Adsi.Management.WebUI.Actions;
	using Parts;


	public class ChangePasswordAction : TargetObjectAction
{
	CustomMessageCustomization customMessageCustomization;
	ChangePasswordSettingsCustomization parametersCustomization;

	public ChangePasswordAction(
		string id,
		string displayName,
		bool enabled,
		string description,
		string confirmation,
		bool isCustomConfirmationEnabled,
		int iconIndex,
		TargetObjectSelection targetObjectSelection,
		ChangePasswordSettingsCustomization parametersCustomization,
		CustomMessageCustomization customMessageCustomization,
		AccessControlSettings accessControl)
		: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled,
			   iconIndex, targetObjectSelection, accessControl)
	{
		// The base constructor has already run by this point, so a null here throws after the
		// shared arguments were handed to the base. Both objects are required because their
		// getters return them without any check.
		if (parametersCustomization == null)
			throw new ArgumentNullException("parametersCustomization");
		if (customMessageCustomization == null)
			throw new ArgumentNullException("customMessageCustomization");

		this.parametersCustomization = parametersCustomization;
		this.customMessageCustomization = customMessageCustomization;
	}

	public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
	{
		get
		{
			return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CHANGE_PASSWORD;
		}
	}

	public CustomMessageCustomization CustomMessageCustomization
	{
		get { return customMessageCustomization; }
	}

	public ChangePasswordSettingsCustomization ParametersCustomization
	{
		get { return parametersCustomization; }
	}
}
}
