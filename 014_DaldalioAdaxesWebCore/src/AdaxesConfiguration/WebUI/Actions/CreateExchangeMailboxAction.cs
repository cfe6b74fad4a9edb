/*
 * Configures the CreateExchangeMailboxAction Web UI action. The TargetObjectAction base gets the
 * shared settings, and the mailbox settings customization is held here and returned by
 * ParametersCustomization beside a fixed action type.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
	using System;
	using Interop.Adsi.Management.WebUI.Actions;
	using Parts;


	public class CreateExchangeMailboxAction : TargetObjectAction
{
	CreateExchangeMailboxSettingsCustomization parametersCustomization;

	public CreateExchangeMailboxAction(
		string id,
		string displayName,
		bool enabled,
		string description,
		string confirmation,
		bool isCustomConfirmationEnabled,
		int iconIndex,
		TargetObjectSelection targetObjectSelection,
		CreateExchangeMailboxSettingsCustomization parametersCustomization,
		AccessControlSettings accessControl)
		: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled,
			   iconIndex, targetObjectSelection, accessControl)
	{
		// This argument is required. The check runs after the base constructor, so a constructed
		// instance never has a null ParametersCustomization.
		if (parametersCustomization == null)
			throw new ArgumentNullException("parametersCustomization");

		this.parametersCustomization = parametersCustomization;
	}

	public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
	{
		get
		{
			return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CREATE_EXCHANGE_MAILBOX;
		}
	}

	public CreateExchangeMailboxSettingsCustomization ParametersCustomization
	{
		get { return parametersCustomization; }
	}
}
}
