/*
 * Describes a Web UI action that runs the custom command identified by customCommandId against the
 * objects picked by its TargetObjectSelection. It also carries an optional CustomCommandDto, which
 * can be given at construction or filled in once later through the property setter. Its settings
 * customization is never null after construction.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using System;
    using Newtonsoft.Json;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;

    public class CustomCommandAction : TargetObjectAction
    {
        private readonly Guid customCommandId;

        /// <summary>
        /// Not readonly, because the CustomCommandInfo setter may assign it after construction.
        /// </summary>
        private CustomCommandDto customCommandInfo;

        private readonly CustomCommandSettingsCustomization settingsCustomization;

        public CustomCommandAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            Guid customCommandId,
            CustomCommandDto customCommandInfo,
            CustomCommandSettingsCustomization settingsCustomization,
            AccessControlSettings accessControl)
            : base(
                  id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                  targetObjectSelection, accessControl)
        {
            this.customCommandId = customCommandId;
            this.customCommandInfo = customCommandInfo;
            // A null argument is replaced with a customization built from false and null, so
            // SettingsCustomization never returns null.
            this.settingsCustomization = settingsCustomization ?? new CustomCommandSettingsCustomization(false, null);
        }

        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CUSTOM_COMMAND; }
        }

        public Guid CustomCommandId
        {
            get { return this.customCommandId; }
        }

        /// <summary>
        /// Newtonsoft.Json reads and writes this property under the name "$$customCommandInfo"
        /// instead of the property's own name.
        /// </summary>
        [JsonProperty("$$customCommandInfo")]
        public CustomCommandDto CustomCommandInfo
        {
            get
            {
                return this.customCommandInfo;
            }

            set
            {
                // The value can be written only once. Assigning while a value is already held
                // throws, even if the new value is the same object. Assigning while the field is
                // null is allowed, including assigning null again.
                if (this.customCommandInfo != null)
                {
                    throw new InvalidOperationException();
                }

                this.customCommandInfo = value;
            }
        }

        public CustomCommandSettingsCustomization SettingsCustomization
        {
            get { return this.settingsCustomization; }
        }
    }
}
