/*
 * Abstract base for web interface actions that stores the settings every action carries: id,
 * display name, enabled flag, description, confirmation text with its custom-confirmation flag,
 * and an icon index. Subclasses pass these through the protected constructor and report their kind
 * through ActionType. The base itself adds no behavior.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts {

    public abstract class WebUIAction {
        
        /// <summary>
        /// Arguments are stored without validation, so null strings and any icon index, including
        /// negative ones, are kept as given.
        /// </summary>
        protected WebUIAction(
            string id, 
            string displayName, 
            bool enabled, 
            string description, 
            string confirmation, 
            bool isCustomConfirmationEnabled, 
            int iconIndex) {
            this.id = id;
            this.displayName = displayName;
            this.enabled = enabled;
            this.description = description;
            this.confirmation = confirmation;
            this.isCustomConfirmationEnabled = isCustomConfirmationEnabled;
            this.iconIndex = iconIndex;
        }

        /// <summary>
        /// This is the only abstract member, and every concrete action must implement it to report
        /// its type.
        /// </summary>
        public abstract ADM_WEBUI_ACTION_TYPE_ENUM ActionType { get; }

        private readonly string id;
        public string Id {
            get {
                return this.id;
            }
        }

        private readonly string displayName;
        public string DisplayName {
            get {
                return this.displayName;
            }
        }

        private readonly bool enabled;
        public bool Enabled {
            get {
                return this.enabled;
            }
        }

        private readonly string description;
        public string Description {
            get {
                return this.description;
            }
        }

        private readonly string confirmation;
        public string Confirmation {
            get {
                return this.confirmation;
            }
        }

        private readonly bool isCustomConfirmationEnabled;
        public bool IsCustomConfirmationEnabled {
            get {
                return this.isCustomConfirmationEnabled;
            }
        }

        private readonly int iconIndex;
        public int IconIndex {
            get {
                return this.iconIndex;
            }
        }
    }
}
