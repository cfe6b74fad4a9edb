using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original action implementation which lets user to move
    /// a selected AD object into another AD container.
    /// </summary>
    [XmlRootAttribute("moveObject", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUIMoveObjectAction : Parts.AdmWebUITargetObjectContainerAction, IAdmWebUIMoveObjectAction
    {
        #region Properties

        /// <summary>
        /// Gets ADM_WEBUI_ACTION_TYPE_MOVEOBJECT.
        /// </summary>
        [XmlIgnore]
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // The target object and the destination container both come from the container-action
            // base.
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MOVE_OBJECT; }
        }

        #endregion
    }
}
