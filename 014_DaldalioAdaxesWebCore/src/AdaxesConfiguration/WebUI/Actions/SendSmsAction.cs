/*
 * Describes a Web UI action that sends an SMS to the objects picked by its TargetObjectSelection.
 * It carries a default text and a flag that the property name ties to always using that text. Both
 * are stored as given and exposed read-only.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;

    public class SendSmsAction : TargetObjectAction
    {
        /// <summary>
        /// Stored without a check, so it may be null or empty.
        /// </summary>
        private readonly string defaultSmsText;

        /// <summary>
        /// Stored separately from defaultSmsText, with no check linking the two values.
        /// </summary>
        private readonly bool forceUseDefaultSmsText;

        public SendSmsAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            string defaultSmsText,
            bool forceUseDefaultSmsText,
            AccessControlSettings accessControl)
            : base(
                  id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                  targetObjectSelection, accessControl)
        {
            this.defaultSmsText = defaultSmsText;
            this.forceUseDefaultSmsText = forceUseDefaultSmsText;
        }

        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_SEND_SMS; }
        }

        public string DefaultSmsText
        {
            get { return this.defaultSmsText; }
        }

        public bool ForceUseDefaultSmsText
        {
            get { return this.forceUseDefaultSmsText; }
        }
    }
}
