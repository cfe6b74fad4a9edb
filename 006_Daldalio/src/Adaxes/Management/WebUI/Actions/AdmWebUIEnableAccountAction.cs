using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to enable account
    /// which is the current target in the action context.
    /// </summary>
    [XmlRootAttribute("enableAccount", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUIEnableAccountAction : Parts.AdmWebUITargetObjectAction,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIEnableAccountAction
    {
        #region Constructors

        /// <summary>
        /// Required by XmlSerializer for loading the action from XML.
        /// </summary>
        public AdmWebUIEnableAccountAction()
        {
        }

        /// <summary>
        /// No extra state; all values go to the base.
        /// </summary>
        public AdmWebUIEnableAccountAction(Guid id, string displayName, string description, string confirmation,
            bool enabled)
            : base(id, displayName, description, confirmation, enabled)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets ADM_WEBUI_ACTION_TYPE_ENABLEACCOUNT.
        /// </summary>
        [XmlIgnore]
        public override Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // Constant, and excluded from the XML through XmlIgnore.
            get { return Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_ENABLE_ACCOUNT; }
        }

        #endregion
    }
}
