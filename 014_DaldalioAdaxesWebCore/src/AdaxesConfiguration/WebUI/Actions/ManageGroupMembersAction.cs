/*
 * Describes a Web UI action for managing the members of a group chosen through a
 * TargetGroupSelection. It derives from WebUIAction directly and keeps the group selection and the
 * ManageGroupMembersSettings itself. Both are required: the constructor rejects null for either
 * one. The base constructor runs before these checks, so the base has already received its
 * arguments when a null here throws.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;

    public class ManageGroupMembersAction : WebUIAction
    {
        /// <summary>
        /// Set only in the constructor, so neither this field nor manageMembersSettings is ever
        /// null on a constructed instance.
        /// </summary>
        private TargetGroupSelection targetGroupSelection;

        private ManageGroupMembersSettings manageMembersSettings;

        public ManageGroupMembersAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetGroupSelection targetGroupSelection,
            ManageGroupMembersSettings manageMembersSettings,
            AccessControlSettings accessControl)
            : base(
                  id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                  accessControl)
        {
            // The checks run in order, so if both arguments are null the exception names
            // targetGroupSelection.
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

        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MANAGE_GROUP_MEMBERS; }
        }

        public TargetGroupSelection TargetGroupSelection
        {
            get { return this.targetGroupSelection; }
        }

        public ManageGroupMembersSettings ManageMembersSettings
        {
            get { return this.manageMembersSettings; }
        }
    }
}
