/*
 * Configuration record for an add-group-member Web UI action. Every constructor argument goes
 * unchanged to the TargetObjectGroupAction base, and the class itself only supplies a fixed action
 * type.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
using Interop.Adsi.Management.WebUI.Actions;

using Parts;


	public class AddGroupMemberAction : TargetObjectGroupAction
{
	public AddGroupMemberAction(
		string id,
		string displayName,
		bool enabled,
		string description,
		string confirmation,
		bool isCustomConfirmationEnabled,
		int iconIndex,
		TargetObjectSelection targetObjectSelection,
		TargetGroupSelection targetGroupSelection,
		AccessControlSettings accessControl)
		: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled,
			iconIndex, targetObjectSelection, targetGroupSelection, accessControl)
	{
	}

	public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
	{
		// The value is constant, so every instance reports this type whatever its other settings
		// are.
		get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_ADD_GROUP_MEMBER; }
	}
}
}
