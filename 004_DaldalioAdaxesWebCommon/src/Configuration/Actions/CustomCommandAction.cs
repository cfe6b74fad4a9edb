using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Web.Common.Configuration.Operations;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
    /// <summary>
    /// Action of custom command execution.
    /// </summary>
    public class CustomCommandAction : TargetObjectAction
    {
        #region Fields

        private readonly Guid customCommandId;
        /// <summary>
        /// This field is not readonly, so the setter below can fill it in after construction.
        /// </summary>
        private CustomCommandInfo customCommandInfo;
        private readonly CustomCommandSettingsCustomization settingsCustomization;

        #endregion //Fields

        #region Constructor

        /// <summary>
        /// Creates an instance of the action of custom command execution.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <param name="displayName">Name in UI.</param>
        /// <param name="enabled">Is action enabled.</param>
        /// <param name="description">Description.</param>
        /// <param name="confirmation">Confirmation.</param>
        /// <param name="isCustomConfirmationEnabled">Is custom confirmation enabled.</param>
        /// <param name="iconIndex">Icon index.</param>
        /// <param name="targetObjectSelection">Selection of target objects.</param>
        /// <param name="customCommandId">Custom command ID.</param>
        /// <param name="customCommandInfo">Custom command.</param>
        /// <param name="settingsCustomization">Custom command settings.</param>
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
            CustomCommandInfo customCommandInfo,
            CustomCommandSettingsCustomization settingsCustomization
            )
            : base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                targetObjectSelection)
        {
            this.customCommandId = customCommandId;
            this.customCommandInfo = customCommandInfo;
            // If no settings are passed, a default of (false, null) is used, so
            // SettingsCustomization never returns null.
            this.settingsCustomization = settingsCustomization ??
                                         new CustomCommandSettingsCustomization(false, null);
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Type of the action.
        /// </summary>
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_ACTION_TYPE_CUSTOM_COMMAND; }
        }

        /// <summary>
        /// Custom command ID.
        /// </summary>
        public Guid CustomCommandId
        {
            get { return customCommandId; }
        }

        /// <summary>
        /// Custom command.
        /// </summary>
        [JsonProperty("$$customCommandInfo")]
        public CustomCommandInfo CustomCommandInfo
        {
            get { return customCommandInfo; }
            set
            {
                // The setter only works while the value is null; once set, it cannot be replaced.
                if(customCommandInfo != null)
                {
                    // A second assignment throws even when the same value is passed again.
                    throw new InvalidOperationException();
                }
                // Assigning null while the value is still null is allowed and leaves the slot open
                // for a later set.
                customCommandInfo = value;
            }
        }

        /// <summary>
        /// Custom command settings.
        /// </summary>
        public CustomCommandSettingsCustomization SettingsCustomization
        {
            get { return settingsCustomization; }
        }
        #endregion //Properties
    }
}
