/*
 * Describes a Web UI action that resets passwords of the objects picked by its
 * TargetObjectSelection. It holds two customizations, one for the reset parameters and one for a
 * custom message. Both are required at construction and exposed read-only.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;

    public class ResetPasswordAction : TargetObjectAction
    {
        private ResetPasswordSettingsCustomization parametersCustomization;

        /// <summary>
        /// Written only in the constructor after its null check, like parametersCustomization, so
        /// both are non-null on a constructed instance.
        /// </summary>
        private CustomMessageCustomization customMessageCustomization;

        public ResetPasswordAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            ResetPasswordSettingsCustomization parametersCustomization,
            CustomMessageCustomization customMessageCustomization,
            AccessControlSettings accessControl)
            : base(
                  id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                  targetObjectSelection, accessControl)
        {
            // Checked before customMessageCustomization, so if both are null the exception names
            // parametersCustomization.
            if (parametersCustomization == null)
            {
                throw new ArgumentNullException("parametersCustomization");
            }

            // Rejected as null with no default, so callers must always supply a message
            // customization, even when it overrides nothing.
            if (customMessageCustomization == null)
            {
                throw new ArgumentNullException("customMessageCustomization");
            }

            this.parametersCustomization = parametersCustomization;
            this.customMessageCustomization = customMessageCustomization;
        }

        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESET_PASSWORD; }
        }

        public ResetPasswordSettingsCustomization ParametersCustomization
        {
            get { return this.parametersCustomization; }
        }

        public CustomMessageCustomization CustomMessageCustomization
        {
            get { return this.customMessageCustomization; }
        }
    }
}
