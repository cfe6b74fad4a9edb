/*
 * Header for directory objects that have no specialised view: an icon, the name, an optional
 * description and the edit/rename links, filled by a SimpleDirectoryObjectHeaderPresenter created
 * in CreatePresenter.
 */
using System.Web;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.ManageDirectory;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    public class SimpleDirectoryObjectHeader :
        DirectoryObjectHeader<ISimpleDirectoryObjectHeader>,
        ISimpleDirectoryObjectHeader
    {
        protected Image ObjectIcon;
        protected Label NameLabel;
        protected ObjectActionsLinks ALinks;
        protected Label DescriptionLabel;

        /// <summary>
        /// Stores the HTML-encoded text and hides the label when the value is null or empty. The
        /// getter returns the encoded form.
        /// </summary>
        public string Description
        {
            set
            {
                DescriptionLabel.Text = HttpUtility.HtmlEncode(value);
                DescriptionLabel.Visible = !string.IsNullOrEmpty(DescriptionLabel.Text);
            }
            get { return DescriptionLabel.Text; }
        }

        #region  ViewState

        #endregion ViewState

        #region  Properties

        public string UnknownObjectIcon
        {
            get 
            {
                // the path to icon is relative to image uploader control and
                // therefore to aspx page
                return "unknown.big.png";
            }
        }

        /// <summary>
        /// Treats the current ImageUrl as the base path and combines it with the file name. A base
        /// of "~/img/" with "user.png" gives "~/img/user.png". The new value then becomes the base
        /// for any later call.
        /// </summary>
        public void SetObjectIconInfo(string iconFileName, string altText)
        {
            ObjectIcon.ImageUrl =
                System.Web.VirtualPathUtility.Combine(ObjectIcon.ImageUrl, iconFileName);
            ObjectIcon.AlternateText = altText;
        }

        #endregion  Properties

        #region  Protected Properties


        protected override string Name
        {
            get { return NameLabel.Text; }
            set { NameLabel.Text = value; }
        }
        protected override ObjectActionsLinks ObjectActionsLinks
        {
            get { return ALinks; }
        }

        #endregion  Protected Properties

        #region View Members Members

        /// <summary>
        /// Edit and rename visibility are forwarded to the ALinks control through
        /// ObjectActionsLinks.
        /// </summary>
        public bool EditLinkVisible
        {
            set { ObjectActionsLinks.EditLinkVisible = value; }
            get { return ObjectActionsLinks.EditLinkVisible; }
        }

        public bool RenameLinkVisible
        {
            set { ObjectActionsLinks.RenamingEnabled = value; }
            get { return ObjectActionsLinks.RenamingEnabled; }
        }

        #endregion  View Members Members

        #region  Public Methods

        /// <summary>
        /// Builds the generic presenter, typed to this view's interface.
        /// </summary>
        protected override DirectoryObjectHeaderPresenter<ISimpleDirectoryObjectHeader> CreatePresenter()
        {
            return new SimpleDirectoryObjectHeaderPresenter<ISimpleDirectoryObjectHeader>(this);
        }


        #endregion  Public Methods
        #region  Handlers



        #region Page Handlers


        #endregion  Page Handlers

        #region Components Handlers

        #endregion Components Handlers

        #endregion Handlers
    }
}
