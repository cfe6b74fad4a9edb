/*
 * Describes a Web UI action that unlocks the accounts picked by its TargetObjectSelection. All
 * arguments are forwarded unchanged to TargetObjectAction, and the class adds nothing but its
 * action type.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;

    public class UnlockAccountAction : TargetObjectAction
    {
        public UnlockAccountAction(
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
            // The constructor matches DisableAccountAction and EnableAccountAction, so this value
            // alone distinguishes this class.
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_UNLOCK_ACCOUNT; }
        }
    }
}
