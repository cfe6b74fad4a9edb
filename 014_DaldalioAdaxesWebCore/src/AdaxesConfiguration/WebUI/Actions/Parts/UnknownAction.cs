/*
 * Concrete action with no fields beyond the common WebUIAction ones. Its ActionType is
 * ADM_WEBUI_ACTION_TYPE_UNKNOWN, the value that WebUIActionJsonConverter maps back to this class.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public class UnknownAction : WebUIAction
    {
        public UnknownAction(string id,
                             string displayName,
                             bool enabled,
                             string description,
                             string confirmation,
                             bool isCustomConfirmationEnabled,
                             int iconIndex,
                             AccessControlSettings accessControl)
            : base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, accessControl)
        {
        }

        /// <summary>
        /// Fixed per class rather than stored, so the type tag always matches the concrete class.
        /// </summary>
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType => ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_UNKNOWN;
    }
}
