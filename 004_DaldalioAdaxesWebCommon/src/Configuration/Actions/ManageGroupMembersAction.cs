using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Web.Common.Configuration.Base;


namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
    /// <summary>
    /// Action of directory group members management.
    /// </summary>
    public class ManageGroupMembersAction : WebUIAction
    {
        #region Fields
        /// <summary>
        /// Group selection is held here instead of in a target-object base, because this action
        /// derives straight from WebUIAction.
        /// </summary>
        private TargetGroupSelection targetGroupSelection;
        private ManageGroupMembersSettings manageMembersSettings;
        #endregion //Fields

        #region Constructor

        /// <summary>
        /// Creates an action to manage group members.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <param name="displayName">Name in UI.</param>
        /// <param name="enabled">Is action enabled.</param>
        /// <param name="description">Description.</param>
        /// <param name="confirmation">Confirmation.</param>
        /// <param name="isCustomConfirmationEnabled">Is custom confirmation enabled.</param>
        /// <param name="iconIndex">Icon index.</param>
        /// <param name="targetGroupSelection">Selection of target groups.</param>
        /// <param name="manageMembersSettings">Customization of group members management.</param>
        public ManageGroupMembersAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetGroupSelection targetGroupSelection,
            ManageGroupMembersSettings manageMembersSettings)
            : base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex)
        {
            // Both arguments are required, so the two properties never return null.
            if (targetGroupSelection == null)
            {
                throw new ArgumentNullException("targetGroupSelection");
            }
            if (manageMembersSettings == null)
            {
                throw new ArgumentNullException("manageMembersSettings");
            }
            this.targetGroupSelection = targetGroupSelection;
            this.manageMembersSettings = manageMembersSettings;

        }
        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Type of the action.
        /// </summary>
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_ACTION_TYPE_MANAGE_GROUP_MEMBERS; }
        }

        /// <summary>
        /// Selection of target groups.
        /// </summary>
        public TargetGroupSelection TargetGroupSelection
        {
            get { return targetGroupSelection; }
        }

        /// <summary>
        /// Customization of group members management.
        /// </summary>
        public ManageGroupMembersSettings ManageMembersSettings
        {
            get { return manageMembersSettings; }
        }
        #endregion //Properties
    }
}
