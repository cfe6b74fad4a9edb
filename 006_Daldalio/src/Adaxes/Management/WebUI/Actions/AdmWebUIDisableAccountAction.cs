using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to disable account
    /// which is the current target in the action context.
    /// </summary>
    [XmlRootAttribute("disableAccount", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUIDisableAccountAction : Parts.AdmWebUITargetObjectAction,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIDisableAccountAction
    {
        #region Constructors

        /// <summary>
        /// Required by XmlSerializer for loading the action from XML.
        /// </summary>
        public AdmWebUIDisableAccountAction()
        {
        }

        /// <summary>
        /// No extra state; all values go to the base.
        /// </summary>
        public AdmWebUIDisableAccountAction(Guid id, string displayName, string description, string confirmation,
            bool enabled)
            : base(id, displayName, description, confirmation, enabled)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets ADM_WEBUI_ACTION_TYPE_DISABLEACCOUNT.
        /// </summary>
        [XmlIgnore]
        public override Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // Constant, and excluded from the XML through XmlIgnore.
            get { return Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_DISABLE_ACCOUNT; }
        }

        #endregion
    }
}
