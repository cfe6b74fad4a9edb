/*
 * Describes a Web UI action that deletes the objects picked by its TargetObjectSelection. It has
 * no state of its own: the constructor only forwards its arguments to TargetObjectAction, and the
 * class differs from its siblings only in the type it reports.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;

    public class DeleteObjectAction : TargetObjectAction
    {
        public DeleteObjectAction(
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
            // DisableAccountAction, EnableAccountAction and UnlockAccountAction have the same
            // constructor, so this value alone sets this class apart.
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_DELETE_OBJECT; }
        }
    }
}
