using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to
    /// reset multifactor authentication for user which is the current target in the action context.
    /// </summary>
    [XmlRootAttribute("resetMultifactorAuthentication", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUIResetMultifactorAuthenticationAction : Parts.AdmWebUITargetObjectAction,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIResetMultifactorAuthenticationAction
    {
        #region Constructors

        /// <summary>
        /// Required by XmlSerializer for loading the action from XML.
        /// </summary>
        public AdmWebUIResetMultifactorAuthenticationAction()
        {
        }

        /// <summary>
        /// No extra state; all values go to the base.
        /// </summary>
        public AdmWebUIResetMultifactorAuthenticationAction(Guid id, string displayName, string description, string confirmation,
            bool enabled)
            : base(id, displayName, description, confirmation, enabled)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets ADM_WEBUI_ACTION_TYPE_RESETMULTIFACTORAUTHENTICATION.
        /// </summary>
        [XmlIgnore]
        public override Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // Constant, and excluded from the XML through XmlIgnore.
            get { return Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESET_MULTIFACTOR_AUTHENTICATION; }
        }

        #endregion
    }
}
