using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to open a document
    /// by the URL specified in the appropriate element.
    /// </summary>
    [XmlRoot("externalLink", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUIExternalLinkAction : Parts.AdmWebUIAction,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIExternalLinkAction
    {
        #region Properties

        /// <summary>
        /// Gets ADM_WEBUI_ACTION_TYPE_OPENEXTERNALLINK.
        /// </summary>
        [XmlIgnore]
        public override Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // Derives from the plain action base, so it carries no target object.
            get { return Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_EXTERNAL_LINK; }
        }

        /// <summary>
        /// Gets if the action will be resolved in a new window.
        /// </summary>
        [XmlAttribute("openInNew")]
        public bool OpenInNew
        {
            get
            {
                return this.openInNew;
            }
            // The setter is public because XmlSerializer needs it, even though the summary says
            // only "gets".
            set
            {
                this.openInNew = value;
            }
        }

        /// <summary>
        /// Gets the URL of the document which will be opened
        /// after the action execution.
        /// </summary>
        [XmlAttribute("linkUrl")]
        public string LinkUrl
        {
            get
            {
                return this.linkUrl;
            }
            // Stored as read from the linkUrl attribute, with no URL validation.
            set
            {
                this.linkUrl = value;
            }
        }
        #endregion

        #region Constructors

        public AdmWebUIExternalLinkAction()
        {
            // Nothing to do
        }
        #endregion

        #region Private Members

        /// <summary>
        /// False when the openInNew attribute is absent.
        /// </summary>
        private bool openInNew;
        /// <summary>
        /// Null when the linkUrl attribute is absent.
        /// </summary>
        private string linkUrl;

        #endregion
    }
}
