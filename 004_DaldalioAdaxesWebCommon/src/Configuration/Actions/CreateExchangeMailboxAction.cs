using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
    /// <summary>
    /// Action of Exchange mailbox creation.
    /// </summary>
	[Serializable]
    public class CreateExchangeMailboxAction : TargetObjectAction
	{
        #region Fields

		private CreateExchangeMailboxSettingsCustomization parametersCustomization;
        #endregion //Fields

        #region Constructor

        /// <summary>
        /// Creates an instance of the action of Exchange mailbox creation.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <param name="displayName">Name in UI.</param>
        /// <param name="enabled">Is action enabled.</param>
        /// <param name="description">Description.</param>
        /// <param name="confirmation">Confirmation.</param>
        /// <param name="isCustomConfirmationEnabled">Is custom confirmation enabled.</param>
        /// <param name="iconIndex">Icon index.</param>
        /// <param name="targetObjectSelection">Selection of target objects.</param>
        /// <param name="parametersCustomization">Customization of Exchange mailbox creation settings.</param>
        public CreateExchangeMailboxAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            CreateExchangeMailboxSettingsCustomization parametersCustomization
            )
            :
                base(
                    id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                    targetObjectSelection)
        {
            // The mailbox creation settings are required, so ParametersCustomization never returns
            // null.
            if (parametersCustomization == null)
            {
                throw new ArgumentNullException("parametersCustomization");
            }
            this.parametersCustomization = parametersCustomization;
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Type of the action.
        /// </summary>
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_ACTION_TYPE_CREATE_MAILBOX; }
        }

        /// <summary>
        /// Customization of Exchange mailbox create settings.
        /// </summary>
        public CreateExchangeMailboxSettingsCustomization ParametersCustomization
        {
            get { return parametersCustomization; }
        }

        #endregion //Properties
    }
}
