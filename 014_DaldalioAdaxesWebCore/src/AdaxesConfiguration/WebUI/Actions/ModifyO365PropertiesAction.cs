/*
 * Describes a Web UI action that edits O365 properties of the objects picked by its
 * TargetObjectSelection. The only extra state is an O365PropertiesSettingsCustomization, which
 * must not be null and is exposed read-only.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;

    public class ModifyO365PropertiesAction : TargetObjectAction
    {
        /// <summary>
        /// Written only in the constructor, so it keeps the non-null value checked there.
        /// </summary>
        private O365PropertiesSettingsCustomization parametersCustomization;

        public ModifyO365PropertiesAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            O365PropertiesSettingsCustomization parametersCustomization,
            AccessControlSettings accessControl)
            : base(
                  id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                  targetObjectSelection, accessControl)
        {
            // Null is rejected outright. Unlike CustomCommandAction, which substitutes a default
            // for a missing customization, this class supplies none.
            if (parametersCustomization == null)
            {
                throw new ArgumentNullException("parametersCustomization");
            }

            this.parametersCustomization = parametersCustomization;
        }

        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_O365_PROPERTIES; }
        }

        public O365PropertiesSettingsCustomization ParametersCustomization
        {
            get { return this.parametersCustomization; }
        }
    }
}
