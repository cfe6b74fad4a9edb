using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
    /// <summary>
    /// Action of Exchange mailbox conversion.
    /// </summary>
    [Serializable]
    public class ConvertMailboxAction : TargetObjectAction
    {
        /// <summary>
        /// The mailbox type is not checked against the enum range and is exposed read-only.
        /// </summary>
        private ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxType;

        /// <summary>
        /// Creates an instance of the conversion action.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <param name="displayName">Name in UI.</param>
        /// <param name="enabled">Is action enabled.</param>
        /// <param name="description">Description.</param>
        /// <param name="confirmation">Confirmation.</param>
        /// <param name="isCustomConfirmationEnabled">Is custom confirmation enabled.</param>
        /// <param name="iconIndex">Icon index.</param>
        /// <param name="targetObjectSelection">Selection of target objects.</param>
        /// <param name="mailboxType">Mailbox type.</param>
        public ConvertMailboxAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxType
            )
            : base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                targetObjectSelection)
        {
            this.mailboxType = mailboxType;
        }

        #region Properties

        /// <summary>
        /// Type of the action.
        /// </summary>
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // Each action class reports a fixed action type, and this is how the portal tells the
            // kinds of action apart.
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_ACTION_TYPE_CONVERT_MAILBOX; }
        }

        /// <summary>
        /// Mailbox type.
        /// </summary>
        public ADM_MAILBOXTYPEFORCONVERSION_ENUM MailboxType
        {
            get { return mailboxType; }
        }
        #endregion //Properties
    }
}
