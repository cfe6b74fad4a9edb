/*
 * Describes a Web UI action that moves the objects picked by a TargetObjectSelection into a
 * container picked by a TargetContainerSelection. Both selections and the shared settings are
 * forwarded unchanged to TargetObjectContainerAction, and this class adds only its action type.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;

    public class MoveObjectAction : TargetObjectContainerAction
    {
        public MoveObjectAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            TargetContainerSelection targetContainerSelection,
            AccessControlSettings accessControl)
            : base(
                  id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                  targetObjectSelection, targetContainerSelection, accessControl)
        {
        }

        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // This value sets this class apart from other TargetObjectContainerAction subclasses.
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MOVE_OBJECT; }
        }
    }
}
