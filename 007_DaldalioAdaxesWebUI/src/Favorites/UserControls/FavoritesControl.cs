/*
 * Code-behind for an ASP.NET user control that shows one favorites container and lets the user
 * create, rename, move or delete containers. Each of these actions is passed to a presenter, which
 * is built on first use and gets this control as its view. OnInit attaches the click and selection
 * handlers to buttons that sit inside rollup buttons. OnLoad runs the presenter's Load and then
 * shows the description only at the root. InitLocalizationResources sets the localized texts, and
 * BuildScriptDescriptor sends client IDs and a delete confirmation text to the client-side
 * component. Child controls are looked up by string ID, so these IDs must match the markup.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Favorites.Controls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.Favorites.Controls;
using Button = Daldalio.Adaxes.Web.UI.Common.Controls.Button;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;
using View = Daldalio.Adaxes.Web.Favorites.UserControls.IFavoritesControl;
using Presenter = Daldalio.Adaxes.Web.Favorites.UserControls.FavoritesControlPresenter;
using Label = System.Web.UI.WebControls.Label;

namespace Daldalio.Adaxes.Web.UI.Favorites.UserControls
{
    /// <summary>
    /// These two attributes link the control to its client script file and to the client component
    /// type that BuildScriptDescriptor configures.
    /// </summary>
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Favorites/FavoritesControl.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.FavoritesControl")]
    public class FavoritesControl : ScriptUserControlBase, View, IControl
    {
        #region Presenter

        /// <summary>
        /// Backing field for the Presenter property; it stays null until the presenter is first
        /// needed.
        /// </summary>
        private Presenter presenter;

        private Presenter Presenter
        {
            get
            {
                // The presenter is created on first access and given this control as its view, so
                // OnLoad or any event handler can be the first to create it.
                if (presenter == null)
                    presenter = new Presenter(this);

                return presenter;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The path is read from the grid's target container; an empty list means the root, and
        /// OnLoad relies on that to show the description.
        /// </summary>
        public System.Collections.Generic.IList<string> CurrentContainerPath
        {
            get
            {
                return Grid.TargetFavoriteContainerPath;
            }
        }

        public string CurrentContainerName
        {
            get
            {
                return NameLabel.Text;
            }
            set
            {
                // The label gets the HTML-encoded value, so the getter returns the encoded text;
                // for example "A&B" is shown as "A&amp;B".
                NameLabel.Text = HttpUtility.HtmlEncode(value);
                // The rename box is filled only on the first request; on a postback it keeps what
                // the user typed instead of being reset to the current name.
                if (!IsPostBack)
                {
                    this.FindRenameTextBox().Text = value;
                }
            }
        }

        /// <summary>
        /// Shows or hides the whole actions panel through its Visible flag.
        /// </summary>
        public bool DisplayActionLinks
        {
            get
            {
                return ActionsPanel.Visible;
            }
            set
            {
                ActionsPanel.Visible = value;
            }
        }

        /// <summary>
        /// Shows or hides the panel for creating a new container.
        /// </summary>
        public bool DisplayCreateNewPanel
        {
            get
            {
                return CreateNewPanel.Visible;
            }
            set
            {
                CreateNewPanel.Visible = value;
            }
        }

        #endregion

        #region Controls

        /// <summary>
        /// Gives a readable name to the CRBtn field, which holds the create button and the new-name
        /// text box.
        /// </summary>
        private RollupButton CreateRollupButton
        {
            get { return this.CRBtn; }
        }

        /// <summary>
        /// Gives a readable name to the RRBtn field, which holds the rename text box, its validator
        /// and the rename button.
        /// </summary>
        private RollupButton RenameRollupButton
        {
            get { return RRBtn; }
        }

        #endregion

        #region Events

        protected override void OnInit(EventArgs e)
        {
            // The handlers are attached during Init so that the postback events for these buttons
            // reach them later in the page lifecycle.
            base.OnInit(e);

            // The create button is found by its ID inside the rollup button; the ID must match the
            // markup for the handler to be attached.
            Button createButton = CreateRollupButton.FindControl("CreateButton") as Button;
            createButton.Click += CreateButton_Click;
            this.FindRenameButton().Click += RenameButton_Click;
            MoveContainerRollupButton.TreeViewNodeSelected += MoveContainerRollupButton_TreeViewNodeSelected;
            DeleteCurrentContainerLinkButton.Click += DeleteCurrentContainerLinkButton_Click;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            // If validation failed, for example because the required-name check on the rename box
            // did not pass, the handler returns without calling the presenter.
            if (!Page.IsValid)
                return;

            // The name typed into the create box is passed to the presenter unchanged.
            Presenter.AddContainer(((TextBox)CreateRollupButton.FindControl("NewContainerNameTextBox")).Text);
        }

        private void DeleteCurrentContainerLinkButton_Click(object sender, EventArgs e)
        {
            Presenter.DeleteCurrentContainer();
        }

        private void MoveContainerRollupButton_TreeViewNodeSelected(object sender, TreeViewNodeEventArgs e)
        {
            string extraInfo = e.NodeExtraInfo;

            // If a node has no extra info, or its extra info does not yield a path, the move is
            // ignored without any message.
            if (extraInfo == null)
                return;

            System.Collections.Generic.IList<string> containerPath;
            if (!FavoritesTreeViewDataSource.TryExtractPathFromExtraInfo(extraInfo, out containerPath))
                return;

            // The path taken from the selected tree node becomes the target for moving the current
            // container.
            Presenter.MoveCurrentContainer(containerPath);
        }

        private void RenameButton_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
                return;

            // The renamed value is read from the same box that the CurrentContainerName setter
            // fills on the first request.
            Presenter.RenameContainer(this.FindRenameTextBox().Text);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The presenter loads its data first; the description label is then shown only when
            // the grid's current path is empty, that is, at the root.
            Presenter.Load();
            DescriptionLabel.Visible = CurrentContainerPath.Count == 0;
        }

        #endregion

        #region Misc

        /// <summary>
        /// Sets the localized texts of controls that sit inside the rollup buttons; each control is
        /// found by its string ID.
        /// </summary>
        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();

            Button createNewItemButton = CreateRollupButton.FindControl("CreateButton") as Button;
            createNewItemButton.Text = global::Resources.Strings.Create;

            Label enterNewNameLabel = (Label)RenameRollupButton.FindControl("EnterNewNameLabel");
            enterNewNameLabel.Text = global::Resources.Strings.PleaseEnterNewName;

            RequiredFieldValidator renameRequiredValidator = (RequiredFieldValidator)RenameRollupButton.FindControl("RenameRequiredValidator");
            renameRequiredValidator.ErrorMessage = global::Resources.Strings.ObjectNameRequired;

            ValidatorCalloutExtender renameRequiredValidatorEx = (ValidatorCalloutExtender)RenameRollupButton.FindControl("RenameRequiredValidatorEx");
            renameRequiredValidatorEx.ErrorDescription = global::Resources.Strings.PleaseSpecifyObjectName;

            Button renameButton = this.FindRenameButton();
            renameButton.Text = global::Resources.Strings.Rename;
            // Button widths come from resource strings, parsed with the invariant culture so that
            // a value like "80px" parses the same way whatever the current culture.
            renameButton.Width = new Unit(global::Resources.Strings.RenameButtonWidth, CultureInfo.InvariantCulture);

            MoveContainerRollupButton.SubmitButtonText = global::Resources.Strings.Move;
            MoveContainerRollupButton.SubmitButtonWidth = new Unit(global::Resources.Strings.MoveButtonWidth, CultureInfo.InvariantCulture);
        }

        private Button FindRenameButton()
        {
            return RenameRollupButton.FindControl("RenameButton") as Button;
        }

        private TextBox FindRenameTextBox()
        {
            return RenameRollupButton.FindControl("RenameTextBox") as TextBox;
        }

        #endregion

        /// <summary>
        /// Sends the client IDs of the child controls to the client component so its script can
        /// find them in the rendered page.
        /// </summary>
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                // A null descriptor is rejected before the base class or any AddProperty call uses
                // it.
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);

            descriptor.AddProperty("createContainerRollupButtonID", CreateRollupButton.ClientID);
            descriptor.AddProperty("newContainerNameTextBoxID", CreateRollupButton.FindControl("NewContainerNameTextBox").ClientID);
            // The rename and delete properties are added only when those controls are visible, so
            // the client component does not get them when they are hidden.
            if (RenameRollupButton.Visible)
            {
                descriptor.AddComponentProperty("renameRollupButton", RenameRollupButton.ClientID);
                descriptor.AddElementProperty("renameTextBox", RenameRollupButton.FindControl("RenameTextBox").ClientID);
            }
            if (DeleteCurrentContainerLinkButton.Visible)
                descriptor.AddElementProperty("deleteCurrentContainerLink", DeleteCurrentContainerLinkButton.ClientID);

            // The confirmation text is built from a local resource template with NameLabel.Text
            // inserted, and that text is already HTML-encoded by the CurrentContainerName setter.
            descriptor.AddProperty(
                    "deleteConfirmation",
                    string.Format(CultureInfo.CurrentCulture, (string)GetLocalResourceObject("DeleteConfirmationTemplate"), NameLabel.Text));
        }

        #region Designer Generated Code
        /// <summary>
        /// Panel that DisplayCreateNewPanel shows or hides.
        /// </summary>
        protected global::System.Web.UI.WebControls.Panel CreateNewPanel;

        /// <summary>
        /// CRBtn control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Daldalio.Adaxes.Web.UI.Common.Controls.RollupButton CRBtn;

        /// <summary>
        /// NameLabel control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label NameLabel;

        /// <summary>
        /// ActionsPanel control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel ActionsPanel;

        /// <summary>
        /// RRBtn control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Daldalio.Adaxes.Web.UI.Common.Controls.RollupButton RRBtn;

        /// <summary>
        /// MoveContainerRollupButton control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Daldalio.Adaxes.Web.UI.Favorites.Controls.FavoritesRollupButton MoveContainerRollupButton;

        /// <summary>
        /// DeleteItem control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DeleteItem;

        /// <summary>
        /// DeleteCurrentContainerLinkButton control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.LinkButton DeleteCurrentContainerLinkButton;

        /// <summary>
        /// DescriptionLabel control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label DescriptionLabel;

        /// <summary>
        /// Grid control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Daldalio.Adaxes.Web.UI.Favorites.Controls.FavoritesGridView Grid;

        #region IControl explicit implementation

        /// <summary>
        /// The IControl lifecycle events forward to the control's own Init, Load and PreRender
        /// events, so code that holds the control only as IControl can still subscribe to them.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { Init += value; }
            remove { Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { Load += value; }
            remove { Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { PreRender += value; }
            remove { PreRender -= value; }
        }

        #endregion

        #endregion
    }
}
