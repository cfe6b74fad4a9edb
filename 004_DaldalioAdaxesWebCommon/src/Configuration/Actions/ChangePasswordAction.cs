using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;


namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
    /// <summary>
    /// Action of user password changing.
    /// </summary>
    [Serializable]
    public class ChangePasswordAction : TargetObjectAction
    {
        #region Fields
        private CustomMessageCustomization customMessageCustomization;
        private ChangePasswordSettingsCustomization parametersCustomization;
        #endregion //Fields

        #region Constructor

        /// <summary>
        /// Creates an action of user password changing. 
        /// </summary>
        /// <param name="id">ID.</param>
        /// <param name="displayName">Name in UI.</param>
        /// <param name="enabled">Is action enabled.</param>
        /// <param name="description">Description.</param>
        /// <param name="confirmation">Confirmation.</param>
        /// <param name="isCustomConfirmationEnabled">Is custom confirmation enabled.</param>
        /// <param name="iconIndex">Icon index.</param>
        /// <param name="targetObjectSelection">Selection of target objects.</param>
        /// <param name="parametersCustomization">Customization of password change settings.</param>
        /// <param name="customMessageCustomization">Custom message customization.</param>
        public ChangePasswordAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            ChangePasswordSettingsCustomization parametersCustomization,
            CustomMessageCustomization customMessageCustomization
            )
            : base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                targetObjectSelection)
        {
            // Both customizations are required, so the properties below never return null.
            if (parametersCustomization == null)
            {
                throw new ArgumentNullException("parametersCustomization");
            }
            if (customMessageCustomization == null)
            {
                throw new ArgumentNullException("customMessageCustomization");
            }
            this.parametersCustomization = parametersCustomization;
            this.customMessageCustomization = customMessageCustomization;
        }

        #endregion //Constructor
        #region Properties

        /// <summary>
        /// Type of the action.
        /// </summary>
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CHANGE_PASSWORD; }
        }

        /// <summary>
        /// Custom message customization.
        /// </summary>
        public CustomMessageCustomization CustomMessageCustomization
        {
            get { return customMessageCustomization; }
        }

        /// <summary>
        /// Customization of password change settings.
        /// </summary>
        public ChangePasswordSettingsCustomization ParametersCustomization
        {
            get { return parametersCustomization; }
        }
        #endregion //Properties
    }

}
