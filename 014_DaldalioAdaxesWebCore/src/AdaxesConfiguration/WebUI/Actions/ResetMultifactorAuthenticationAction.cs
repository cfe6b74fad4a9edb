/*
 * Describes a Web UI action that resets multifactor authentication for the objects picked by its
 * TargetObjectSelection. All arguments are forwarded unchanged to TargetObjectAction, and the
 * class adds no state of its own.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;

    public class ResetMultifactorAuthenticationAction : TargetObjectAction
    {
        public ResetMultifactorAuthenticationAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            AccessControlSettings accessControl)
            : base(
                id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                targetObjectSelection, accessControl)
        {
        }

        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // Identifies this action's kind; it is the only behaviour the class adds to its base.
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESET_MULTIFACTOR_AUTHENTICATION; }
        }
    }
}
