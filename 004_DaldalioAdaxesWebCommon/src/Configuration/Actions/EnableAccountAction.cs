using System;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;


namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
    /// <summary>
    /// Account enabling action.
    /// </summary>
    [Serializable]
    public class EnableAccountAction: TargetObjectAction
    {
        #region Constructor

        /// <summary>
        /// Creates account enable action.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <param name="displayName">Name in UI.</param>
        /// <param name="enabled">Is action enabled.</param>
        /// <param name="description">Description.</param>
        /// <param name="confirmation">Confirmation.</param>
        /// <param name="isCustomConfirmationEnabled">Is custom confirmation enabled.</param>
        /// <param name="iconIndex">Icon index.</param>
        /// <param name="targetObjectSelection">Filter of target objects.</param>
        public EnableAccountAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection)
            : base(
            id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
            targetObjectSelection)
        { }
        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Type of the action.
        /// </summary>
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // Apart from this type code, the class is the same as DisableAccountAction.
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_ACTION_TYPE_ENABLE_ACCOUNT; }
        }
        #endregion //Properties
    }
}
