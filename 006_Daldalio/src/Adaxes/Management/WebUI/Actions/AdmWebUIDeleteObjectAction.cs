using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to delete the specified object.
    /// NOTE: This action can be applied only to AD objects.
    /// </summary>
    [XmlRootAttribute("deleteObject", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUIDeleteObjectAction : Parts.AdmWebUITargetObjectAction, IAdmWebUIDeleteObjectAction
    {
        #region Properties

        /// <summary>
        /// Gets ADM_WEBUI_ACTION_TYPE_DELETEOBJECT.
        /// </summary>
        [XmlIgnore]
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // The action kind is the only thing that sets this class apart from its target-object
            // base.
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_DELETE_OBJECT; }
        }

        #endregion
    }
}
