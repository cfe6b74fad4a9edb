/*
 * Renders the action links for one directory object (edit, rename, move, delete, add to basket,
 * send mail, print, export and the favorite star) and hands the user's choices to an
 * ObjectActionsPresenter built around this control. The host must set TargetObjectContext before
 * load, because OnLoad, OnPreRender and the script descriptor all read its snapshot's ADSI path,
 * class or property list. OnInit wires the button events. OnLoad lets the presenter load, then
 * fills the export, favorite, rename and move controls and the print and edit URLs. OnPreRender
 * settles link visibility and CSS classes. SendFile and DisplayObject implement the
 * IObjectActionsControl side, turning results into a file download or a redirect.
 */
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using ComponentArt.Web.UI;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web;
    using Daldalio.Adaxes.Web.Export;
    using Daldalio.Adaxes.Web.Utils;
    using Daldalio.Adaxes.Web.Directory;
    using Daldalio.Adaxes.Web.ManageDirectory;
    using Daldalio.Adaxes.Web.UI.Controls;
    using Daldalio.Adaxes.Web.UI.Core;
    using Daldalio.Adaxes.Web.UI.Utils;
    using Resources;

    /// <summary>
    /// Represents a control with links for performing operations on a directory object.
    /// </summary>
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/UserControls/ManageDirectory/ObjectActionLinksControl.js")]
    [RequiredScript(typeof(CommonScripts))]
    [ClientScriptComponentType("Daldalio.Adaxes.ObjectActionLinksControl")]
    public class ObjectActionsLinks : ScriptUserControlBase, IObjectActionsControl
    {
        #region properties
        /// <summary>
        /// Kept in view state with a default of false. It is only applied in OnPreRender, where
        /// false hides the edit item; true never brings back an item that EditLinkVisible already
        /// hid.
        /// </summary>
        public bool EditingEnabled
        {
            get { return ViewStateAccessor.GetValue("EditingEnabled", false); }
            set { ViewStateAccessor.SetValue("EditingEnabled", value); }
        }

        /// <summary>
        /// These four flags read and write the Visible state of their list items directly and keep
        /// no value of their own. The star flag also decides which item gets the "last" CSS class
        /// in OnPreRender.
        /// </summary>
        public bool FavoriteTriggerEnabled
        {
            get { return StarItem.Visible; }
            set { StarItem.Visible = value; }
        }

        public bool RenamingEnabled
        {
            get { return RenameItem.Visible; }
            set { RenameItem.Visible = value; }
        }

        public bool MovingEnabled
        {
            get { return MoveItem.Visible; }
            set { MoveItem.Visible = value; }
        }

        public bool DeletingEnabled
        {
            get { return DeleteItem.Visible; }
            set { DeleteItem.Visible = value; }
        }

        /// <summary>
        /// A null or empty address hides the send-mail item in OnPreRender; any other value becomes
        /// the email parameter of the SendMail.aspx link.
        /// </summary>
        public string MailAddress
        {
            get { return mailAddress; }
            set { mailAddress = value; }
        }

        /// <summary>
        /// Returns the move rollup button's own root collection, so callers add roots to it instead
        /// of assigning a new one.
        /// </summary>
        public ICollection<BrowseDirectoryRoot> MoveTreeViewRoots
        {
            get { return MoveRollupButton.Roots; }
        }

        /// <summary>
        /// Must be set before OnLoad; its Snapshot supplies the path, class and property list read
        /// throughout this control.
        /// </summary>
        public DirectoryObjectContext TargetObjectContext
        {
            get { return targetObjectContext; }
            set { targetObjectContext = value; }
        }
        #endregion

        #region IObjectActionsControl interface

        /// <summary>
        /// An empty file name or content type throws, as does null content, but an empty byte array
        /// is accepted and passed on to FileSender.
        /// </summary>
        public void SendFile(string filename, string contentType, byte[] content)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(filename, "filename");
            ExceptionHelper.ThrowIfNullOrEmpty(contentType, "contentType");
            if (content == null)
                throw new ArgumentNullException("content");

            Web.UI.Utils.FileSender.Send(filename, contentType, content);
        }

        /// <summary>
        /// Redirects the current page to another one that is configured to display the specified
        /// directory object.
        /// </summary>
        /// <param name="objectPath">The ADSI path of the object to display.</param>
        /// <param name="useReadonlyMode">
        /// If <c>true</c> the object will be displayed in readonly mode, that is without editable controls.
        /// </param>
        public void DisplayObject(string objectPath, bool useReadonlyMode)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(objectPath, "objectPath");

            // Read-only mode goes to ViewObject.aspx. Otherwise the current request path is
            // reused, so the object opens in the same page with objectPath as its path parameter.
            string url = useReadonlyMode ? ResolveUrl("~/ViewObject.aspx") : Request.Path;
            url = UrlBuilder.BuildUrl(url, "path", objectPath);
            // This overload ends the current response, so code after a call to DisplayObject does
            // not run.
            Response.Redirect(url);
        }
        #endregion

        /// <summary>
        /// Unlike EditingEnabled, this toggles the edit item directly and is not saved in view
        /// state.
        /// </summary>
        public bool EditLinkVisible
        {
            get { return EditItem.Visible; }
            set { EditItem.Visible = value; }
        }

        #region accessors

        /// <summary>
        /// Created on first use and then reused; the presenter receives this control so it can
        /// reach the IObjectActionsControl members.
        /// </summary>
        private ObjectActionsPresenter Presenter
        {
            get
            {
                if (presenter == null)
                    presenter = new ObjectActionsPresenter(this);
                return presenter;
            }
        }

        #endregion

        // adds the properties that should be loaded for the target object
        public static void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
        {
            if (propertiesToLoad == null)
                throw new System.ArgumentNullException("propertiesToLoad");

            // objectGuid feeds the favorite star's object id in InitFavoriteImage; the presenter
            // then adds the properties it needs itself.
            propertiesToLoad.Add("objectGuid");
            ObjectActionsPresenter.AddPropertiesToLoad(propertiesToLoad);
        }

        #region event handlers

        /// <summary>
        /// <see cref="Control.OnInit"/>
        /// </summary>
        /// <param name="e"><see cref="Control.OnInit"/></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // we need to work with the found button, not the declared one
            Button renameButton = FindRenameButton();
            renameButton.Click += new EventHandler(RenameButon_Click);
            // Choosing a node in the move tree starts the move at once. Rename, delete,
            // add-to-basket and export clicks likewise go straight to the presenter.
            MoveRollupButton.SelectTreeViewNode += new EventHandler<SelectTreeViewNodeEventArgs>(
                MoveRollupButton_ObjectSelect);
            AddToBasketLinkButton.Click += new EventHandler(AddToBasketLink_Click);
            DeleteLinkButton.Click += new EventHandler(DeleteLinkButton_Click);
            ExportRollupButton.Export += new EventHandler<ExportEventArgs>(
                ExportRollupButton_Export);
        }

        /// <summary>
        /// <see cref="Control.OnLoad"/>
        /// </summary>
        /// <param name="e"><see cref="Control.OnLoad"/></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The presenter loads first, before the helpers below fill the controls from the
            // target object.
            Presenter.Load();

            InitExportRollupButton();
            InitFavoriteImage();
            InitRenamePanel();
            InitMoveRollupButton();

            // Both the print and edit URLs carry the target's ADSI path as the path query
            // parameter.
            PrintLink.NavigateUrl = UrlBuilder.BuildUrl(
                "~/PrintObject.aspx", "path", targetObjectContext.Snapshot.AdsPath);
            EditLink.NavigateUrl = UrlBuilder.BuildUrl(
                "~/EditObject.aspx", "path", targetObjectContext.Snapshot.AdsPath);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // EditingEnabled can only hide the edit item here; when it is true, the current
            // EditLinkVisible value stays as it is.
            if(!EditingEnabled)
                EditLinkVisible = false;

            // render the mail link only if we have an address
            if (String.IsNullOrEmpty(MailAddress))
                SendMailItem.Visible = false;
            else
            {
                SendMailItem.Visible = true;

                Dictionary<string, string> parameters = new Dictionary<string, string>();
                // RawUrl includes the query string, so the mail page can return to this exact
                // request.
                parameters.Add("ReturnUrl", Request.RawUrl);
                parameters.Add("email", MailAddress);
                SendMailLink.NavigateUrl = UrlBuilder.BuildUrl("~/SendMail.aspx", parameters);
            }
            
            // adaptive action links list
            if (StarItem.Visible)
                StarItem.CssClass = StarItem.CssClass + " last";
            else
                ExportItem.CssClass = ExportItem.CssClass + " last";
        }
        #endregion

        #region ScriptControl

        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
                throw new ArgumentNullException("descriptor");

            base.BuildScriptDescriptor(descriptor);

            // The client side gets rename references only when the inline rollup is used;
            // InitRenamePanel hides the rollup when the object's type has its own rename page.
            if (RenameRollupButton.Visible)
            {
                descriptor.AddComponentProperty("renameRollupButton", RenameRollupButton.ClientID);
                descriptor.AddElementProperty("newNameTextBox", FindNewNameTextBox().ClientID);
            }

            // The delete link element is registered only while its item is visible. The
            // confirmation message is always built, from the object name taken from its path.
            if (DeleteItem.Visible)
            {
                descriptor.AddElementProperty("deleteLinkButton", DeleteLinkButton.ClientID);
            }
            descriptor.AddProperty("deleteObjectMessage", String.Format(
                CultureInfo.CurrentCulture, Strings.ConfirmDeleteObjectTemplate,
                AdsiHelper.ExtractObjectName(TargetObjectContext.Snapshot.AdsPath)));
        }
        #endregion

        #region helpers

        // retrieves the control that is the new name text box for the rename rollup button
        private TextBox FindNewNameTextBox()
        {
            // Both lookups find a child by ID inside the rollup button and cast it. A missing
            // child yields null, and using that null throws later.
            return (TextBox) RenameRollupButton.FindControl("NewNameTextBox");
        }

        // retrieves the control that is the rename button for the rename rollup button
        private Button FindRenameButton()
        {
            return (Button) RenameRollupButton.FindControl("RenameButton");
        }

        private void InitExportRollupButton()
        {
            // Exports exactly one object, described by its ADSI path and class.
            ExportRollupButton.SetExportObjects(new DirectoryObjectInfo(
                TargetObjectContext.Snapshot.AdsPath, TargetObjectContext.Snapshot.Class));
        }

        private void InitFavoriteImage()
        {
            try
            {
                // objectGuid is read as a single byte array from the cached property list that
                // AddPropertiesToLoad requested.
                FavoritesExtender.ObjectId = AdsiHelper.GetSinglePropertyValue<byte[]>(TargetObjectContext.Snapshot.PropertyList, "objectGuid");
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // Only this COM error leaves the star without an object id; any other COM error is
                // rethrown.
                if (ex.ErrorCode == unchecked((int)0x8000500D))
                {
                    // the property is not found in the cache
                    FavoritesExtender.ObjectId = null;
                }
                else
                {
                    throw;
                }
            }
            FavoritesExtender.ObjectName = AdsiHelper.ExtractObjectName(TargetObjectContext.Snapshot.AdsPath);
            // Both icon URLs are resolved against the favorites image URL as a base path.
            FavoritesExtender.OnIconUrl = VirtualPathUtility.Combine(FavoritesImage.ImageUrl, "star.active.png");
            FavoritesExtender.OffIconUrl = VirtualPathUtility.Combine(FavoritesImage.ImageUrl, "star.png");
        }

        private void InitRenamePanel()
        {
            // use the configured renaming control for some object types
            string objectType = TargetObjectContext.Snapshot.Class;
            // When this class's configuration names an ObjectRenameControl, renaming switches from
            // the inline rollup to a link to RenameObject.aspx. A missing config entry or an empty
            // value keeps the rollup.
            DirectoryObjectType objectTypeConfig = WebConfig.Current.GetObjectType(objectType);

            if (objectTypeConfig != null &&
                !String.IsNullOrEmpty(objectTypeConfig.ObjectRenameControl))
            {
                RenameRollupButton.Visible = false;
                RenameObjectLink.Visible = true;
                RenameObjectLink.NavigateUrl = UrlBuilder.BuildUrl(
                    "~/RenameObject.aspx", "path", TargetObjectContext.Snapshot.AdsPath);
                // Plain "item" class, since no rollup button is rendered inside this item.
                RenameItem.CssClass = "item";
            }
            else
            {
                RenameRollupButton.Visible = true;
                RenameObjectLink.Visible = false;

                TextBox textBox = FindNewNameTextBox();
                // The text box starts with the current name, taken from the ADSI path.
                textBox.Text = AdsiHelper.ExtractObjectName(TargetObjectContext.Snapshot.AdsPath);

                // we need the proper style for the common control only
                RenameItem.CssClass = "item itemWithRollupButton";
            }
        }

        private void InitMoveRollupButton()
        {
            // Each load makes a new argument dictionary that gives the move tree the source path
            // and the allowed object types.
            MoveRollupButton.ConstructRootsArguments = new Dictionary<string, object>();
            MoveRollupButton.ConstructRootsArguments.Add("sourceObjectPath", TargetObjectContext.Snapshot.AdsPath);
            MoveRollupButton.ConstructRootsArguments.Add("objectTypes", MoveRollupButton.ObjectTypes);
        }

        // performs actual renaming
        private void RenameButon_Click(object sender, EventArgs e)
        {
            // An invalid page stops the rename before the new name reaches the presenter.
            if (!Page.IsValid)
                return;

            TextBox newNameTextBox = FindNewNameTextBox();
            Presenter.Rename(newNameTextBox.Text);
        }
        
        private void MoveRollupButton_ObjectSelect(object sender, SelectTreeViewNodeEventArgs e)
        {
            // The selected node's extra info is cast to DirectoryObjectExtraInfo, and its object
            // path, as a string, is the move destination.
            DirectoryObjectExtraInfo info = (DirectoryObjectExtraInfo)e.SelectedNodeInfo.ExtraInfo;
            Presenter.Move(info.ObjectInfo.Path.ToString());
        }

        private void DeleteLinkButton_Click(object sender, EventArgs e)
        {
            Presenter.Delete();
        }

        private void AddToBasketLink_Click(object sender, EventArgs e)
        {
            Presenter.AddToBasket();
        }

        private void ExportRollupButton_Export(object sender,ExportEventArgs e)
        {
            // Passes on the export provider chosen in the export rollup.
            Presenter.Export(e.Provider);
        }
        #endregion

        #region Data Members

        /// <summary>
        /// Stays null until the host sets TargetObjectContext.
        /// </summary>
        private Daldalio.Adaxes.Web.Directory.DirectoryObjectContext targetObjectContext = null;
        private Daldalio.Adaxes.Web.ManageDirectory.ObjectActionsPresenter presenter;
        private string mailAddress;

        /// <summary>
        /// Each Item panel wraps one action; the visibility properties above toggle these panels,
        /// not the links inside them.
        /// </summary>
        protected Daldalio.Adaxes.Web.UI.Controls.PanelWithoutID EditItem;
        protected Daldalio.Adaxes.Web.UI.Controls.HyperLinkWithoutID EditLink;
        protected Daldalio.Adaxes.Web.UI.Controls.PanelWithoutID RenameItem;
        protected Daldalio.Adaxes.Web.UI.Controls.RollupButton RenameRollupButton;
        protected System.Web.UI.WebControls.HyperLink RenameObjectLink;
        protected Daldalio.Adaxes.Web.UI.Controls.PanelWithoutID MoveItem;
        protected Daldalio.Adaxes.Web.UI.Controls.BrowseDirectoryRollupButton MoveRollupButton;
        protected Daldalio.Adaxes.Web.UI.Controls.PanelWithoutID DeleteItem;
        protected System.Web.UI.WebControls.LinkButton DeleteLinkButton;
        protected Daldalio.Adaxes.Web.UI.Controls.PanelWithoutID AddToBasketItem;
        protected System.Web.UI.WebControls.LinkButton AddToBasketLinkButton;
        protected Daldalio.Adaxes.Web.UI.Controls.PanelWithoutID SendMailItem;
        protected Daldalio.Adaxes.Web.UI.Controls.HyperLinkWithoutID SendMailLink;
        protected Daldalio.Adaxes.Web.UI.Controls.PanelWithoutID PrintItem;
        protected Daldalio.Adaxes.Web.UI.Controls.HyperLinkWithoutID PrintLink;
        protected Daldalio.Adaxes.Web.UI.Controls.PanelWithoutID ExportItem;
        protected Daldalio.Adaxes.Web.UI.Controls.ExportRollupButton ExportRollupButton;
        protected Daldalio.Adaxes.Web.UI.Controls.PanelWithoutID StarItem;
        protected System.Web.UI.WebControls.Image FavoritesImage;
        protected Daldalio.Adaxes.Web.UI.Controls.FavoriteTriggerExtender FavoritesExtender;
        #endregion
    }
}
