/*
 * Describes a Web UI action that removes the objects picked by a TargetObjectSelection from a
 * group picked by a TargetGroupSelection. Both selections and the shared settings go unchanged to
 * TargetObjectGroupAction, and this class adds only its action type.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;

    public class RemoveGroupMemberAction : TargetObjectGroupAction
    {
        public RemoveGroupMemberAction(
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
            : base(
                  id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                  targetObjectSelection, targetGroupSelection, accessControl)
        {
        }

        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // This value is the only member this class adds to TargetObjectGroupAction.
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_REMOVE_GROUP_MEMBER; }
        }
    }
}
