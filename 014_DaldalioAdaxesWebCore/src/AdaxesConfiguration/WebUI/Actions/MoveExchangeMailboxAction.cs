/*
 * Describes a Web UI action that moves mailboxes of the objects picked by its
 * TargetObjectSelection. The only extra state is a MoveExchangeMailboxSettingsCustomization, which
 * must not be null and is exposed read-only.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;

    public class MoveExchangeMailboxAction : TargetObjectAction
    {
        /// <summary>
        /// Written only in the constructor, so it keeps the non-null value checked there.
        /// </summary>
        private MoveExchangeMailboxSettingsCustomization parametersCustomization;

        public MoveExchangeMailboxAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            MoveExchangeMailboxSettingsCustomization parametersCustomization,
            AccessControlSettings accessControl)
            : base(
                  id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                  targetObjectSelection, accessControl)
        {
            // Null is rejected with no default substituted, so callers must always build a
            // customization, even an empty one.
            if (parametersCustomization == null)
            {
                throw new ArgumentNullException("parametersCustomization");
            }

            this.parametersCustomization = parametersCustomization;
        }

        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MOVE_EXCHANGE_MAILBOX; }
        }

        public MoveExchangeMailboxSettingsCustomization ParametersCustomization
        {
            get { return this.parametersCustomization; }
        }
    }
}
