namespace Daldalio.Adaxes.Web.Home
{
    using System;

    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Configuration.Home;
    using Daldalio.Adaxes.Web.Common;

    /// <summary>
    /// Represents an action with a link to the configured URL.
    /// </summary>
    public class ExternalLinkHomeAction : HomeAction
    {
        #region variables

        string externalUrl;
        private bool openInNewWindow;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalLinkHomeAction"/> class using the specified configuration element.
        /// </summary>
        /// <param name="actionElement">The configuration element containing home action parameters.</param>
        /// <param name="context">The current HTTP context.</param>
        /// <exception cref="ArgumentNullException">Either <paramref name="actionElement"/> or <paramref name="context"/> is a <see langword="null"/> reference.</exception>
        /// <exception cref="ObjectAccessDeniedException">Failed to use some of the configured Adaxes schema objects because of insufficient access rights.</exception>
        public ExternalLinkHomeAction(ExternalLinkHomeActionElement actionElement, IHttpContext context)
            : base(actionElement)
        {
            if (actionElement == null)
            {
                throw new ArgumentNullException("actionElement");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Value references in the configured URL are resolved for the current user before the
            // URL is checked.
            this.externalUrl = HomeActionsHelper.ResolveValueReferences(actionElement.ExternalUrl, context);

            Uri url;
            if (!Uri.TryCreate(this.externalUrl, UriKind.Absolute, out url)
                && Uri.TryCreate("http://" + this.externalUrl, UriKind.Absolute, out url))
            {
                this.externalUrl = "http://" + this.externalUrl;
            }

            this.openInNewWindow = actionElement.OpenInNewWindow;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalLinkHomeAction"/> class with the specified 
        /// id, name and external URL.
        /// </summary>
        /// <param name="id">The action id.</param>
        /// <param name="name">The action name.</param>
        /// <param name="externalUrl">The external URL.</param>
        internal ExternalLinkHomeAction(Guid id, string name, string externalUrl)
            : base(id, name)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(externalUrl, "externalUrl");

            this.externalUrl = externalUrl;
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets the path to this action's UI control ascx file.
        /// </summary>
        public override string ControlPath
        {
            // No control path: selecting the action follows HomePageLinkUrl directly.
            get { return null; }
        }

        /// <summary>
        /// Gets the confirmation message when clicking this action's link.
        /// </summary>
        public override string HomePageLinkConfirmation
        {
            get { return this.Confirmation; }
        }

        /// <summary>
        /// Gets the URL to which the user is redirected when selecting this action.
        /// </summary>
        public override string HomePageLinkUrl
        {
            get
            {
                return this.externalUrl;
            }
        }

        /// <summary>
        /// Gets information about the target window that can be applied to the hyperlink redirecting to this action.
        /// </summary>
        public override string HomePageLinkTarget
        {
            get
            {
                if (this.openInNewWindow)
                {
                    // "_blank" opens the link in a new browser window; an empty target keeps the
                    // current one.
                    return "_blank";
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Gets information about the action's icon.
        /// </summary>
        public override OperationIconInfo IconInfo
        {
            get
            {
                return new OperationIconInfo(OperationIconType.Standard, 5);
            }
        }

        /// <summary>
        /// Gets the external URL.
        /// </summary>
        public string ExternalUrl
        {
            get { return this.externalUrl; }
        }

        /// <summary>
        /// Gets a value indicating whether the link should be opened in a new window.
        /// </summary>
        public bool OpenInNewWindow
        {
            get { return this.openInNewWindow; }
            set { this.openInNewWindow = value; }
        }
        #endregion
    }
}
