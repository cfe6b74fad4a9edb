/*
 * Describes a Web UI action that opens a configured link instead of working on a selected object.
 * It derives directly from WebUIAction, so no target selection is passed to the base. The URL and
 * the open-in-new flag are stored as given and exposed read-only.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;

    public class ExternalLinkAction : WebUIAction
    {
        /// <summary>
        /// Neither parsed nor checked, so a null, empty or malformed value passes through
        /// unchanged.
        /// </summary>
        private readonly string linkUrl;

        /// <summary>
        /// Read back through OpenInNew; nothing in this class acts on it.
        /// </summary>
        private readonly bool openInNew;

        public ExternalLinkAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            string linkUrl,
            bool openInNew,
            AccessControlSettings accessControl)
            : base(
                  id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                  accessControl)
        {
            this.linkUrl = linkUrl;
            this.openInNew = openInNew;
        }

        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_EXTERNAL_LINK; }
        }

        public string LinkUrl
        {
            get { return this.linkUrl; }
        }

        public bool OpenInNew
        {
            get { return this.openInNew; }
        }
    }
}
