/*
 * Describes a Web UI action that edits recipient properties of the objects picked by its
 * TargetObjectSelection. It pairs a recipient type from ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM
 * with an ExchangePropertiesSettings that holds the parameters. The settings object is required.
 * The recipient type is stored with no range check, so any integer cast to the enum is accepted.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange;

    public class ModifyExchangePropertiesAction : TargetObjectAction
    {
        private readonly ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType;

        /// <summary>
        /// Assigned only in the constructor, after the null check, so it is never null on a
        /// constructed instance.
        /// </summary>
        private ExchangePropertiesSettings parameters;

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
            ExchangePropertiesSettings parameters,
            AccessControlSettings accessControl)
            : base(
                  id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                  targetObjectSelection, accessControl)
        {
            // Only the settings are checked. The recipient type is a value type and cannot be
            // null, but it is not compared against the enum's defined members either.
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            this.recipientType = recipientType;
            this.parameters = parameters;
        }

        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_EXCHANGE_PROPERTIES; }
        }

        public ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM RecipientType
        {
            get { return this.recipientType; }
        }

        public ExchangePropertiesSettings Parameters
        {
            get { return this.parameters; }
        }
    }
}
