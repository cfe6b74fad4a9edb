using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;


namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
    /// <summary>
    ///     Action of adding group member.
    /// </summary>
    [Serializable]
    public class AddGroupMemberAction : TargetObjectGroupAction
    {
        #region Constructor

        /// <summary>
        ///     Creates an action to add group members.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <param name="displayName">Name in UI.</param>
        /// <param name="enabled">Is action enabled.</param>
        /// <param name="description">Description.</param>
        /// <param name="confirmation">Confirmation.</param>
        /// <param name="isCustomConfirmationEnabled">Is custom confirmation enabled.</param>
        /// <param name="iconIndex">Icon index.</param>
        /// <param name="targetObjectSelection">Selection of target objects.</param>
        /// <param name="targetGroupSelection">Selection of target groups.</param>
        public AddGroupMemberAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            TargetGroupSelection targetGroupSelection)
            : base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                targetObjectSelection,
                targetGroupSelection)
        {
        }

        #endregion //Constructors

        #region Properties

        /// <summary>
        ///     Type of the action.
        /// </summary>
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // Target object and group selections are validated, if at all, by
            // TargetObjectGroupAction; this class adds none of its own.
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_ACTION_TYPE_ADD_GROUP_MEMBER; }
        }
        #endregion //Properties
    }
}
