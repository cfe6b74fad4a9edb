/*
 * Describes a Web UI action that restores the objects picked by its TargetObjectSelection. The
 * only extra state is a RestoreObjectSettingsCustomization, which must not be null and is exposed
 * read-only.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;

    public class RestoreObjectAction : TargetObjectAction
    {
        /// <summary>
        /// Written only in the constructor, so it keeps the non-null value checked there.
        /// </summary>
        private RestoreObjectSettingsCustomization restoreObjectSettingsCustomization;

        public RestoreObjectAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            RestoreObjectSettingsCustomization restoreObjectSettingsCustomization,
            AccessControlSettings accessControl)
            : base(
                  id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                  targetObjectSelection, accessControl)
        {
            // Null is rejected with no default substituted, unlike the settings customization
            // handled in CustomCommandAction.
            if (restoreObjectSettingsCustomization == null)
            {
                throw new ArgumentNullException("restoreObjectSettingsCustomization");
            }

            this.restoreObjectSettingsCustomization = restoreObjectSettingsCustomization;
        }

        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESTORE_OBJECT; }
        }

        public RestoreObjectSettingsCustomization RestoreObjectSettingsCustomization
        {
            get { return this.restoreObjectSettingsCustomization; }
        }
    }
}
