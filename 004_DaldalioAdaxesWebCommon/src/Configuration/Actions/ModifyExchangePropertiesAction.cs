using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
    /// <summary>
    /// Action of Exchange mailbox or contact properties change.
    /// </summary>
    [Serializable]
    public class ModifyExchangePropertiesAction : TargetObjectAction
    {
        #region Fields

        /// <summary>
        /// The recipient type is an enum and is not range-checked, while the settings object must
        /// not be null.
        /// </summary>
        private readonly ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType;

        private ExchangePropertiesSettings parameters;
        #endregion //Fields

        #region Constructor

        /// <summary>
        /// Creates an instance of the action of Exchange mailbox or contact properties change.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <param name="displayName">Name in UI.</param>
        /// <param name="enabled">Is action enabled.</param>
        /// <param name="description">Description.</param>
        /// <param name="confirmation">Confirmation.</param>
        /// <param name="isCustomConfirmationEnabled">Is custom confirmation enabled.</param>
        /// <param name="iconIndex">Icon index.</param>
        /// <param name="targetObjectSelection">Selection of target objects.</param>
        /// <param name="recipientType">Type of recipient.</param>
        /// <param name="parameters">Exchange properties settings.</param>
        public ModifyExchangePropertiesAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType,
            ExchangePropertiesSettings parameters)
            :
                base(
                id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                targetObjectSelection)
        {
            // Only the settings are null-checked; the recipient type is a value type and cannot be
            // null.
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            this.recipientType = recipientType;
            this.parameters = parameters;
        }
        #endregion //Constructor
        #region Properties

        /// <summary>
        /// Type of the action.
        /// </summary>
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_ACTION_TYPE_EXCHANGE_PROPERTIES; }
        }

        /// <summary>
        /// Type of the recipient.
        /// </summary>
        public ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM RecipientType
        {
            get { return recipientType; }
        }

        /// <summary>
        /// Exchange properties settings.
        /// </summary>
        public ExchangePropertiesSettings Parameters
        {
            get { return parameters; }
        }
        #endregion //Properties
    }
}
