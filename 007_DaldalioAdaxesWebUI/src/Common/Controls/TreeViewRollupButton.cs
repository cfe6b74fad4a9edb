namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Text;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Daldalio.Adaxes.Web.Common.Controls;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// A rollup button with embedded <see cref="TreeView"/>.
    /// </summary>
    [ClientScriptReference(
        ScriptFilePath = @"~/ClientSide/Common/TreeViewRollupButton.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.TreeViewRollupButton")]
    [RequiredScript(typeof(BalloonExtender))]
    public abstract class TreeViewRollupButton 
        : RollupButton, ITreeViewRollupButton
    {
        private const string cssClass = "treeRpBtn";

        private const string headerPanelCssClass = "treeRpBtn-headerPnl";

        private const string treeViewCssClass = "treeRpBtn-treeView";

        private const string footerCssClass = "treeRpBtn-footerPnl";

        private const string submitButtonCssClass = "treeRpBtn-submitBtn";

        private const string refreshButtonCssClass = "treeRpBtn-refreshBtn";

        private const string cancelButtonCssClass = "treeRpBtn-cancelBtn";

        private static readonly object treeViewNodeSelectedEventKey = new object();

        private Panel footerPanel;

        private Panel headerPanel;

        private ClientButton refreshButton;

        private Button submitButton;

        private ClientButton cancelButton;

        private Label titleLabel;

        private TreeView treeView;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="TreeViewRollupButton"/> class.
        /// </summary>
        protected TreeViewRollupButton()
        {
        }

        /// <summary>
        /// The tree view node selected events.
        /// </summary>
        public event EventHandler<TreeViewNodeEventArgs> TreeViewNodeSelected
        {
            add
            {
                this.Events.AddHandler(
                    treeViewNodeSelectedEventKey, 
                    value);
            }

            remove
            {
                this.Events.RemoveHandler(
                    treeViewNodeSelectedEventKey, 
                    value);
            }
        }

        /// <summary>
        /// "Init" event.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { this.Init += value; }

            remove { this.Init -= value; }
        }

        /// <summary>
        /// "Load" event.
        /// </summary>
        event EventHandler IControl.Load
        {
            add { this.Load += value; }

            remove { this.Load -= value; }
        }

        /// <summary>
        /// "PreRender" event.
        /// </summary>
        event EventHandler IControl.PreRender
        {
            add { this.PreRender += value; }

            remove { this.PreRender -= value; }
        }

        /// <summary>
        /// Gets the inner tree-view control.
        /// </summary>
        /// <value>The tree view.</value>
        ITreeView ITreeViewRollupButton.TreeView
        {
            get { return this.TreeView; }
        }

        /// <summary>
        /// Returns an <see cref="bool"/> value that
        /// indicates whether the event was handled.
        /// </summary>
        /// <param name="source">
        /// The source of the event.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        /// <returns>The result of event handling.</returns>
        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            // Stays null when neither the submit button nor a "NodeSelected" command from the tree
            // raised the event, so the event is passed on to the base class.
            TreeViewNodeEventArgs selectedNodeInfoArgs = null;

            if (source == this.submitButton)
            {
                // With no node selected the submit click is swallowed: returning true stops the
                // bubble and no TreeViewNodeSelected event fires.
                if (string.IsNullOrEmpty(this.treeView.SelectedNodeExtraInfo) == true)
                {
                    return true;
                }

                selectedNodeInfoArgs = new TreeViewNodeEventArgs(
                    this.treeView.SelectedNodeExtraInfo);
            }

            // The tree bubbles its own commands; only a CommandEventArgs whose name is exactly
            // "NodeSelected" (ordinal, case-sensitive) counts, and its argument is taken to be a
            // string.
            if (source == this.treeView)
            {
                CommandEventArgs eventArgs = args as CommandEventArgs;

                if (eventArgs != null &&
                    StringComparer.Ordinal.Equals(eventArgs.CommandName, "NodeSelected"))
                {
                    selectedNodeInfoArgs = new TreeViewNodeEventArgs(
                        (string)eventArgs.CommandArgument);
                }
            }
            
            // Both the submit click and a tree "NodeSelected" command end here, so handlers see
            // one event no matter which way the node was picked.
            if (selectedNodeInfoArgs != null)
            {
                this.OnTreeViewNodeSelected(selectedNodeInfoArgs);
                // Marks the event handled so it does not bubble further up to the page.
                return true;
            }

            // Everything else, such as commands with other names, bubbles up unchanged.
            return base.OnBubbleEvent(source, args);
        }

        /// <summary>
        /// Builds the CSS class list using the specified string builder for
        /// the main div element containing the rollup button.
        /// </summary>
        /// <param name="cssClassBuilder">
        /// The string builder used to create CSS classes.
        /// </param>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            // Validated here, before the base class is called, so a null builder is reported under
            // this parameter name.
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);

            // Added after the base classes so the tree-specific class follows the general rollup
            // button classes in the list.
            HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
        }

        /// <summary>
        /// Populates the content panel.
        /// </summary>
        /// <remarks>Intended for internal use.</remarks>
        protected override void PopulateContentPanel()
        {
            // Populate header panel

            this.headerPanel = new Panel();
            // Each panel is added to the content panel before its properties are set, so the order
            // of adding sets the rendered order: header, tree, footer.
            this.ContentPanel.Controls.Add(this.headerPanel);
            this.headerPanel.CssClass = headerPanelCssClass;

            this.titleLabel = new Label();
            this.headerPanel.Controls.Add(this.titleLabel);


            // The subclass supplies the concrete tree; its fixed ID keeps its client ID stable
            // across postbacks.
            this.treeView = this.CreateTreeView();
            this.treeView.ID = "TreeView";
            this.ContentPanel.Controls.Add(this.treeView);
            // Also carries the shared rollup content class, so common rollup styling applies to
            // the tree.
            this.treeView.CssClass =
                "rpBtn-cPanel-content " +
                treeViewCssClass;

            this.footerPanel = new Panel();
            this.ContentPanel.Controls.Add(this.footerPanel);
            this.footerPanel.CssClass =
                "rpBtn-cPanel-footer " + footerCssClass;

            // Must run after footerPanel is assigned, because PopulateFooterPanel reads it through
            // FooterPanel.
            this.PopulateFooterPanel();
        }

        /// <summary>
        /// Gets or sets the content minimum height.
        /// </summary>
        /// <value>The content minimum height.</value>
        [ClientPropertyName("contentMinimumHeight")]
        [ClientProperty]
        [DefaultValue(0)]
        public int ContentMinimumHeight
        {
            get
            {
                // Stored in view state, so the value survives postbacks; 0 when never set.
                return this.ViewStateAccessor.GetValue<int>(
                    "ContentMinimumHeight", 0);
            }

            set
            {
                this.ViewStateAccessor.SetValue<int>(
                    "ContentMinimumHeight", value);
            }
        }

        /// <summary>
        /// Gets or sets the content minimum width.
        /// </summary>
        /// <value>The content minimum width.</value>
        [DefaultValue(0)]
        [ClientProperty]
        [ClientPropertyName("contentMinimumWidth")]
        public int ContentMinimumWidth
        {
            get
            {
                return this.ViewStateAccessor.GetValue<int>(
                    "ContentMinimumWidth", 0);
            }

            set
            {
                this.ViewStateAccessor.SetValue<int>(
                    "ContentMinimumWidth", value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the root nodes of the
        /// tree view are loaded only after the rollup button is opened.
        /// </summary>
        /// <value>
        /// <c>true</c> if the root nodes are loaded only after opening;
        /// otherwise, <c>false</c>.
        /// </value>
        [ClientPropertyName("loadRootsOnlyAfterOpening")]
        [ClientProperty]
        [DefaultValue(false)]
        public bool LoadRootsOnlyAfterOpening
        {
            get
            {
                return this.ViewStateAccessor.GetValue<bool>(
                    "LoadRootsOnlyAfterOpening",
                    false);
            }

            set
            {
                // Builds the child controls first so treeView exists before it is assigned below.
                this.EnsureChildControls();

                this.ViewStateAccessor.SetValue<bool>(
                    "LoadRootsOnlyAfterOpening",
                    value);

                // The flag is kept in two places, view state and the tree; setting it only through
                // this property keeps them in step.
                this.treeView.PostponeRootNodesLoading = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether rollup button will show submit button.
        /// </summary>
        /// <value>
        ///   <c>true</c> if rollup button will show submit button; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool ShowSubmitButton
        {
            get
            {
                // Like the other button and title properties below, this reads the child control,
                // so the value lives in that control's state and creates the children on first
                // access.
                this.EnsureChildControls();
                return this.submitButton.Visible;
            }

            set
            {
                this.EnsureChildControls();
                this.submitButton.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether rollup button will show cancel button.
        /// </summary>
        /// <value>
        ///   <c>true</c> if rollup button will show cancel button; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool ShowCancelButton
        {
            get
            {
                this.EnsureChildControls();
                return this.cancelButton.Visible;
            }

            set
            {
                this.EnsureChildControls();
                this.cancelButton.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether inner refresh button is shown.
        /// </summary>
        /// <value>
        /// <c>true</c> if inner refresh button is shown; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool ShowRefreshButton
        {
            get
            {
                this.EnsureChildControls();
                return this.refreshButton.Visible;
            }

            set
            {
                this.EnsureChildControls();
                this.refreshButton.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets the text of submit button.
        /// </summary>
        /// <value>The text of submit button.</value>
        [DefaultValue("")]
        public string SubmitButtonText
        {
            get
            {
                this.EnsureChildControls();
                return this.submitButton.Text;
            }

            set
            {
                this.EnsureChildControls();
                this.submitButton.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the width of submit button.
        /// </summary>
        /// <value>The width of submit button.</value>
        [TypeConverter(typeof(UnitConverter))]
        [DefaultValue(typeof(Unit), "")]
        public Unit SubmitButtonWidth
        {
            get
            {
                this.EnsureChildControls();
                return this.submitButton.Width;
            }

            set
            {
                this.EnsureChildControls();
                this.submitButton.Width = value;
            }
        }

        /// <summary>
        /// Gets or sets the title text of the popup window.
        /// </summary>
        /// <value>The title.</value>
        [DefaultValue("")]
        public string Title
        {
            get
            {
                this.EnsureChildControls();
                return this.titleLabel.Text;
            }

            set
            {
                this.EnsureChildControls();
                this.titleLabel.Text = value;
            }
        }
    
        /// <summary>
        /// Gets inner header panel control.
        /// </summary>
        protected Panel HeaderPanel
        {
            // Derived classes add their own header content through this property, which also makes
            // sure the children exist.
            get
            {
                this.EnsureChildControls();
                return this.headerPanel;
            }
        }

        /// <summary>
        /// Gets inner footer panel control.
        /// </summary>
        protected Panel FooterPanel
        {
            get
            {
                this.EnsureChildControls();
                return this.footerPanel;
            }
        }

        /// <summary>
        /// Gets the inner tree-view control.
        /// </summary>
        public TreeView TreeView
        {
            get
            {
                this.EnsureChildControls();
                return this.treeView;
            }
        }

        /// <summary>
        /// Creates tree view control.
        /// </summary>
        /// <returns>Created tree view control.</returns>
        protected abstract TreeView CreateTreeView();

        /// <summary>
        /// Raises the <see cref="TreeViewNodeSelected"/> event.
        /// </summary>
        /// <param name="args">
        /// The <see cref="Daldalio.Adaxes.Web.Common.Controls.TreeViewNodeEventArgs"/>
        /// instance containing the event data.
        /// </param>
        protected virtual void OnTreeViewNodeSelected(TreeViewNodeEventArgs args)
        {
            // Handlers are kept in the control's Events list under a private static key rather
            // than in a delegate field.
            EventHandler<TreeViewNodeEventArgs> eventHandler =
                this.Events[treeViewNodeSelectedEventKey]
                    as EventHandler<TreeViewNodeEventArgs>;

            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }

        /// <summary>
        /// Populates the footer panel.
        /// </summary>
        /// <remarks>
        /// Intended for internal use only.
        /// </remarks>
        protected virtual void PopulateFooterPanel()
        {
            // Only the submit button is a server Button, so only its click posts back and reaches
            // OnBubbleEvent; refresh and cancel are ClientButtons.
            this.submitButton = new Button();
            // Short fixed IDs keep the generated client IDs stable for the client script.
            this.submitButton.ID = "SBtn";
            this.FooterPanel.Controls.Add(this.submitButton);
            this.submitButton.CssClass =
                "button defaultButton " +
                submitButtonCssClass;

            this.refreshButton = new ClientButton();
            this.refreshButton.ID = "RBtn";
            this.FooterPanel.Controls.Add(this.refreshButton);
            this.refreshButton.Text = global::Resources.Strings.Refresh;
            // The width comes from a resource string parsed with the invariant culture, so the
            // unit text reads the same whatever the UI culture.
            this.refreshButton.Width = new Unit(
                global::Resources.Strings.RefreshButtonWidth,
                CultureInfo.InvariantCulture);
            this.refreshButton.CssClass =
                "button " +
                    refreshButtonCssClass;

            this.cancelButton = new ClientButton();
            this.cancelButton.ID = "CBtn";
            this.FooterPanel.Controls.Add(this.cancelButton);
            this.cancelButton.Text = global::Resources.Strings.Cancel;
            this.cancelButton.CssClass =
                "button " +
                cancelButtonCssClass;
        }
    }
}
