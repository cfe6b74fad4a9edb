/*
 * Abstract root of the action hierarchy. It stores the fields every action shares without
 * validating them, so any of the strings and accessControl may be null here. Subclasses add their
 * required parts and report their kind through ActionType.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public abstract class WebUIAction
    {
        private readonly string id;

        private readonly string displayName;

        private readonly bool enabled;

        private readonly string description;

        private readonly string confirmation;

        private readonly bool isCustomConfirmationEnabled;

        private readonly int iconIndex;

        private readonly AccessControlSettings accessControl;

        protected WebUIAction(string id, string displayName, bool enabled, string description, string confirmation, bool isCustomConfirmationEnabled, int iconIndex, AccessControlSettings accessControl)
        {
            this.id = id;
            this.displayName = displayName;
            this.enabled = enabled;
            this.description = description;
            this.confirmation = confirmation;
            this.isCustomConfirmationEnabled = isCustomConfirmationEnabled;
            this.iconIndex = iconIndex;
            this.accessControl = accessControl;
        }

        /// <summary>
        /// Each concrete subclass returns a fixed value. WebUIActionJsonConverter names this
        /// property through its PropertyName "ActionType" and maps the value back to a concrete
        /// class, so a subclass's value and its converter case must agree.
        /// </summary>
        public abstract ADM_WEBUI_ACTION_TYPE_ENUM ActionType { get; }

        public string Id => id;

        public string DisplayName => displayName;

        public bool Enabled => enabled;

        public string Description => description;

        public string Confirmation => confirmation;

        public bool IsCustomConfirmationEnabled => isCustomConfirmationEnabled;

        public int IconIndex => iconIndex;

        public AccessControlSettings AccessControl => accessControl;
    }
}
