using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
    /// <summary>
    /// Action for resetting multifactor authentication store.
    /// </summary>
    public class ResetMultifactorAuthenticationAction : TargetObjectAction
    {
        /// <summary>
        /// Creates an instance of the reset multifactor authentication action.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <param name="displayName">Name in UI.</param>
        /// <param name="enabled">Is action enabled.</param>
        /// <param name="description">Description.</param>
        /// <param name="confirmation">Confirmation.</param>
        /// <param name="isCustomConfirmationEnabled">Is custom confirmation enabled.</param>
        /// <param name="iconIndex">Icon index.</param>
        /// <param name="targetObjectSelection">Selection of target objects.</param>
        public ResetMultifactorAuthenticationAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection)
            : base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                targetObjectSelection) { }

        /// <summary>
        /// Type of the action.
        /// </summary>
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // This action adds no settings of its own, so the action type is the only thing that
            // sets it apart from its base class.
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_ACTION_TYPE_RESET_MULTIFACTOR_AUTHENTICATION; }
        }
    }
}
