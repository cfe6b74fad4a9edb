using System;

using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to remove
    /// the specified group member from the target group.
    /// </summary>
    [XmlRoot("removeGroupMember", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUIRemoveGroupMemberAction : Parts.AdmWebUITargetObjectGroupAction,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIRemoveGroupMemberAction
    {
        #region Constructors

        /// <summary>
        /// Required by XmlSerializer for loading the action from XML.
        /// </summary>
        public AdmWebUIRemoveGroupMemberAction()
        {
        }

        /// <summary>
        /// No extra state; the group and the member both come from the base.
        /// </summary>
        public AdmWebUIRemoveGroupMemberAction(Guid id, string displayName, string description, string confirmation,
             bool enabled)
            : base(id, displayName, description, confirmation, enabled)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets ADM_WEBUI_ACTION_TYPE_REMOVEGROUPMEMBER.
        /// </summary>
        [XmlIgnore]
        public override Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // Constant, and excluded from the XML through XmlIgnore.
            get { return Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_REMOVE_GROUP_MEMBER; }
        }

        #endregion
    }
}
