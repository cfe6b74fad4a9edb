using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;


namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
    /// <summary>
    /// Action of link navigation.
    /// </summary>
    [Serializable]
    public class ExternalLinkAction : WebUIAction
    {
        #region Fields

        /// <summary>
        /// The URL is stored as given, with no null or format check.
        /// </summary>
        private readonly string linkUrl;
        private readonly bool openInNew;
        #endregion //Fields

        #region Constructor

        /// <summary>
        /// Creates an action to navigate to link.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <param name="displayName">Name in UI.</param>
        /// <param name="enabled">Is action enabled.</param>
        /// <param name="description">Description.</param>
        /// <param name="confirmation">Confirmation.</param>
        /// <param name="isCustomConfirmationEnabled">Is custom confirmation enabled.</param>
        /// <param name="iconIndex">Icon index.</param>
        /// <param name="linkUrl">Link URL.</param>
        /// <param name="openInNew">Open in new.</param>
        public ExternalLinkAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            string linkUrl,
            bool openInNew)
            : base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex)
        {
            // This action derives straight from WebUIAction, so it has no target object selection.
            this.linkUrl = linkUrl;
            this.openInNew = openInNew;
        }
        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Type of the action.
        /// </summary>
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_ACTION_TYPE_EXTERNAL_LINK; }
        }

        /// <summary>
        /// Link URL.
        /// </summary>
        public string LinkUrl
        {
            get { return linkUrl; }
        }

        /// <summary>
        /// Open in new.
        /// </summary>
        public bool OpenInNew
        {
            get { return openInNew; }
        }
        #endregion //Properties
    }
}
