using System;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
    /// <summary>
    /// The action of deletion of directory object or exchange mailbox.
    /// </summary>
    [Serializable]
    public class DeleteObjectAction: TargetObjectAction
    {
        #region Constructor

        /// <summary>
        /// Creates delete action.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <param name="displayName">NAme in UI.</param>
        /// <param name="enabled">Is action enabled.</param>
        /// <param name="description">Description.</param>
        /// <param name="confirmation">Confirmation.</param>
        /// <param name="isCustomConfirmationEnabled">Is custom confirmation enabled.</param>
        /// <param name="iconIndex">Icon index.</param>
        /// <param name="targetObjectSelection">Filter of target objects.</param>
        public DeleteObjectAction(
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
            // This action adds no fields, so its behaviour comes entirely from TargetObjectAction
            // and this type code.
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_ACTION_TYPE_DELETE_OBJECT; }
        }
        #endregion //Properties
    }
}
