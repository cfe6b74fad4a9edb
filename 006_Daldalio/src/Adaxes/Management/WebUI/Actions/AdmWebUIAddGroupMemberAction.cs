/*
 * Defines a web interface action that is stored as an addGroupMember XML element and reports the
 * add-group-member action type. It passes all its data to the group-targeted base class and adds
 * no state of its own.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    [XmlRoot("addGroupMember", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUIAddGroupMemberAction : AdmWebUITargetObjectGroupAction, IAdmWebUIAddGroupMemberAction
    {
        public AdmWebUIAddGroupMemberAction()
        {
        }

        public AdmWebUIAddGroupMemberAction(System.Guid id, string displayName, string description, string confirmation, bool enabled)
            :base(id, displayName, description, confirmation, enabled)
        {

        }

        #region AdmWebUIActionBase Overrides

        /// <summary>
        /// Not serialized, because the value is fixed by the class rather than read from XML.
        /// </summary>
        [XmlIgnore()]
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_ADD_GROUP_MEMBER; }
        }
        #endregion
    }
}
