using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
    /// <summary>
    /// Action of directory object restore.
    /// </summary>
    public class RestoreObjectAction : TargetObjectAction
    {
        #region Fields

        private RestoreObjectSettingsCustomization restoreObjectSettingsCustomization;

        #endregion //Fields

        #region Constructor

        /// <summary>
        /// Creates an instance of the directory object restore action.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <param name="displayName">Name in UI.</param>
        /// <param name="enabled">Is action enabled.</param>
        /// <param name="description">Description.</param>
        /// <param name="confirmation">Confirmation.</param>
        /// <param name="isCustomConfirmationEnabled">Is custom confirmation enabled.</param>
        /// <param name="iconIndex">Icon index.</param>
        /// <param name="targetObjectSelection">Selection of target objects.</param>
        /// <param name="restoreObjectSettingsCustomization">Restore object settings.</param>
        public RestoreObjectAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            RestoreObjectSettingsCustomization restoreObjectSettingsCustomization
            )
            : base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                targetObjectSelection)
        {
            // The restore settings are required, so consumers can read
            // RestoreObjectSettingsCustomization without a null check.
            if (restoreObjectSettingsCustomization == null)
            {
                throw new ArgumentNullException("restoreObjectSettingsCustomization");
            }
            this.restoreObjectSettingsCustomization = restoreObjectSettingsCustomization;
        }
        #endregion //Constructor
        #region Properties

        /// <summary>
        /// Type of the action.
        /// </summary>
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // The action type is fixed for the class and does not depend on the restore settings.
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_ACTION_TYPE_RESTORE_OBJECT; }
        }

        /// <summary>
        /// Restore object settings.
        /// </summary>
        public RestoreObjectSettingsCustomization RestoreObjectSettingsCustomization
        {
            get { return restoreObjectSettingsCustomization; }
        }

        #endregion //Properties
    }
}
