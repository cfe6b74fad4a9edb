using System;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using ComponentArt.Web.UI;
using TreeViewNode = ComponentArt.Web.UI.TreeViewNode;
using TreeViewNodeCollection = ComponentArt.Web.UI.TreeViewNodeCollection;
using Daldalio.Adaxes.Web.Script;
using Resources;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// A TreeView control that allows to view a hierarchical structure of objects and to perform operations on them.
    /// </summary>
    [RequiredScript(typeof(BalloonExtender))]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/TreeView.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.TreeView")]
    public abstract class TreeView : ScriptControlBase, IPostBackEventHandler, INamingContainer, ITreeView
    {
        private const string defaultCssClass = "treeView";
        
        /// <summary>
        /// CSS class names are built from fixed prefixes so stylesheets can target the tree, its
        /// nodes and its panels by a predictable name.
        /// </summary>
        private const string treeViewCssClass = defaultCssClass + "-" + "treeView";
        private const string treeViewNodeCssClass = "treeNode" + "-" + "node";
        private const string treeViewSelectedNodeCssClass = "treeNode" + "-" + "selectedNode";
        private const string treeViewHoverNodeCssClass = "treeNode" + "-" + "hoverNode";

        private const string loadingPanelCssClass = defaultCssClass + "-" + "loadingPnl";
        private const string emptyPanelCssClass = defaultCssClass + "-" + "emptyPnl";
        private const string emptyLabelCssClass = defaultCssClass + "-" + "emptyLbl";

        /// <summary>
        /// A placeholder child makes the tree draw an expand sign on a node whose children have not
        /// been fetched yet; these values mark it as not a real node.
        /// </summary>
        private const string fakeNodeText = "FakeText";
        private const string fakeNodeValue = "FakeValue";
        
        private LoadingPanel loadingPanel;
        private Panel emptyContentPanel;
        private Label emptyContentLabel;
        
        private ComponentArt.Web.UI.TreeView treeView;

        private TreeViewDataSource dataSource;
        
        /// <summary>
        /// This TreeView's node selection event name.
        /// </summary>
        /// <seealso cref="NodeSelected"/>
        public const string NodeSelectedCommandName = "NodeSelected";

        /// <summary>
        /// Event keys are static object instances so all controls share the same key into their own
        /// Events list; identity, not value, is what matters.
        /// </summary>
        private static readonly object nodeSelectedEventKey = new object();
        private static readonly object commandEventKey = new object();

        private string selectedNodeExtraInfo;

        /// <summary>
        /// Occurs when the <c>Command</c> event is raised.
        /// </summary>
        public event CommandEventHandler Command
        {
            add
            {
                Events.AddHandler(commandEventKey, value);
            }
            remove
            {
                Events.RemoveHandler(commandEventKey, value);
            }
        }

        /// <summary>
        /// This control's class constructor.
        /// </summary>
        protected TreeView()
        {
            // Client state carries the selected node's extra info between browser and server, so
            // it must be on from construction.
            EnabledClientState = true;
        }

        #region IPostBackEventHandler

        /// <summary>
        /// Raises the <see cref="NodeSelected">NodeSelected</see> event
        /// </summary>
        /// <param name="eventArgument"></param>
        public void RaisePostBackEvent(string eventArgument)
        {
            // The event argument is ignored; the selection comes from client state loaded before
            // this call.
            OnNodeSelected();
        }

        #endregion

        #region Public events

        /// <summary>
        /// Occurs when a node is selected
        /// </summary>
        public event EventHandler<TreeViewNodeEventArgs> NodeSelected
        {
            add
            {
                Events.AddHandler(nodeSelectedEventKey, value);
            }
            remove
            {
                Events.RemoveHandler(nodeSelectedEventKey, value);
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the set of extra info strings identifying rendered tree nodes that do not provide
        /// node selection via ASP.NET post back (vs callback).
        /// </summary>
        public HashSet<string> CannotInitiatePostBackNodesExtraInfo
        {
            get
            {
                // Reading this creates the data source on first use, so it may be called before
                // CreateChildControls.
                return DataSource.CannotInitiatePostBackNodesExtraInfo;
            }
        }

        /// <summary>
        /// Gets or sets the extra info of the currently selected node
        /// </summary>
        public string SelectedNodeExtraInfo
        {
            get
            {
                return selectedNodeExtraInfo;
            }
            set
            {
                selectedNodeExtraInfo = value;
            }
        }

        #endregion

        #region Control overrides

        /// <summary>
        /// Creates inner controls
        /// </summary>
        protected override void CreateChildControls()
        {
            //TREEVIEW
            treeView = new ComponentArt.Web.UI.TreeView();
            // A fixed ID keeps the inner tree's client ID stable across postbacks.
            treeView.ID = "TV";

            treeView.CssClass = treeViewCssClass;
            // Slide and duration settings of None and zero make expand and collapse instant, with
            // no animation on the client.
            treeView.AutoAssignNodeIDs = true;
            treeView.ExpandNodeOnSelect = false;
            treeView.CollapseNodeOnSelect = false;
            treeView.ExpandSlide = SlideType.None;
            treeView.ExpandDuration = 0;
            treeView.CollapseSlide = SlideType.None;
            treeView.CollapseDuration = 0;
            treeView.KeyboardEnabled = true;
            treeView.ShowLines = true; 
            treeView.AutoScroll = true;
            treeView.NodeCssClass = treeViewNodeCssClass;
            treeView.SelectedNodeCssClass = treeViewSelectedNodeCssClass;
            treeView.HoverNodeCssClass = treeViewHoverNodeCssClass;
            // The same icon name serves as a default for every node type; AddNode overrides it per
            // node with the node's own icon.
            treeView.CollapseImageUrl = "unknown.small.png";
            treeView.ParentNodeImageUrl = "unknown.small.png";
            treeView.LeafNodeImageUrl = "unknown.small.png";
            treeView.ImagesBaseUrl = "~/Images/ObjectTypeIcons/";
            treeView.DefaultImageHeight=16;
            treeView.DefaultImageWidth = 16;
            treeView.LineImagesFolderUrl = "~/Images/TreeView";
            treeView.LineImageWidth = 19;
            treeView.LineImageHeight = 18;
            Controls.Add(treeView);

            // The loading panel starts hidden and is meant to be shown from client script while
            // nodes are fetched.
            Controls.Add(new LiteralControl("<center>"));
            {
                //LOADING PANEL
                loadingPanel = new LoadingPanel();
                Controls.Add(loadingPanel);
                loadingPanel.CssClass = loadingPanelCssClass;
                loadingPanel.Style.Add(HtmlTextWriterStyle.Display, "none");
                loadingPanel.Text = Strings.Loading;
            }
            Controls.Add(new LiteralControl("</center>"));

            // The empty panel starts hidden; LoadRootNodes shows it only when no root nodes were
            // added.
            emptyContentPanel = new Panel();
            Controls.Add(emptyContentPanel);
            emptyContentPanel.CssClass = emptyPanelCssClass;
            emptyContentPanel.Style.Add(HtmlTextWriterStyle.Display, "none");
            emptyContentLabel = new Label();
            emptyContentPanel.Controls.Add(emptyContentLabel);
            emptyContentLabel.CssClass = emptyLabelCssClass;
            emptyContentLabel.Text = Strings.NoObjects;
        }

        /// <summary>
        /// Called right before load the tree root nodes if they are not postponed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            // Child controls must exist before root nodes are added, because LoadRootNodes writes
            // into the inner tree and the empty panel.
            base.OnPreRender(e);

            //force building inner hierarchy
            EnsureChildControls();

            // Load nodes only if tree view's visible and the nodes' loading
            // is not postponed.
            if (Visible && !PostponeRootNodesLoading)
            {
                LoadRootNodes();
            }
        }


        /// <summary>
        /// Gets the HtmlTextWriterTag value that corresponds to this Web server control.
        /// This property is used primarily by control developers.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>
        /// Constructs the CSS class value
        /// </summary>
        /// <param name="cssClassBuilder">StringBuilder to append CSS class to</param>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);

            // The default class is appended after the base classes so every instance carries it
            // whatever CssClass the page sets.
            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
        }

        /// <summary>
        /// Builds client script descriptor for custom ECMAScript initialization of the client control
        /// </summary>
        /// <param name="descriptor">Descriptor to build</param>
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);

            // The client needs the callback key and saved data source state to fetch child nodes
            // later without a full postback.
            descriptor.AddProperty("callbackRequestHandlerKey", DataSource.CallbackRequestHandlerKey);
            descriptor.AddProperty("dataSourceState", DataSource.SaveState());
            descriptor.AddProperty("errorIconUrl", "error.small.png");
            // An empty argument is passed because the server reads the selection from client
            // state, not from the event argument.
            descriptor.AddProperty("postBackEventReference", Page.ClientScript.GetPostBackEventReference(this, ""));
            descriptor.AddProperty("treeViewVariableName", treeView.ClientObjectId);
        }

        /// <summary>
        /// Initializes directory tree view's client state when it is loaded from storage
        /// </summary>
        /// <param name="source">Client state</param>
        protected override void LoadClientState(string source)
        {
            // Client state is the selected node's extra info; null means no selection and
            // suppresses the NodeSelected event.
            selectedNodeExtraInfo = source;
        }

        /// <summary>
        /// Saves directory tree view's client state to storage
        /// </summary>
        /// <returns>Saved client state</returns>
        protected override string SaveClientState()
        {
            return selectedNodeExtraInfo;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets a value indicating whether a tree node is collapsed when the node is selected. 
        /// </summary>
        /// <returns>
        /// <c>true</c> if the value of Node.CollapseNodeOnSelect is true; otherwise, <c>false</c>. 
        /// </returns>
        [DefaultValue(false)]
        public bool CollapseNodeOnSelect
        {
            get
            {
                // These properties write straight into the inner tree, so it is created on demand
                // if not built yet.
                EnsureChildControls();
                return treeView.CollapseNodeOnSelect;
            }
            set
            {
                EnsureChildControls();
                treeView.CollapseNodeOnSelect = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a tree node is expanded when the node is selected.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the control automatically expands a node when the node 
        /// is selected; otherwise, <c>false</c>. The default value is <c>false</c>.
        /// </returns>
        [DefaultValue(false)]
        public bool ExpandNodeOnSelect
        {
            get
            {
                EnsureChildControls();
                return treeView.ExpandNodeOnSelect;
            }
            set
            {
                EnsureChildControls();
                treeView.ExpandNodeOnSelect = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control automatically posts back to the server 
        /// when you select an item.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the <see cref="TreeView"/> control automatically posts back to the server when an item is clicked; 
        /// otherwise, <c>false</c>. The default value is <c>false</c>.
        /// </returns>
        [ClientPropertyName("autoPostBackOnItemSelect")]
        [DefaultValue(false)]
        [ClientProperty]
        public bool AutoPostBackOnItemSelect
        {
            get
            {
                // Stored in view state so the setting survives postbacks; false when never set.
                return ViewStateAccessor.GetValue("AutoPostBackOnItemSelect", false);
            }
            set
            {
                ViewStateAccessor.SetValue("AutoPostBackOnItemSelect", value);
            }
        }

        /// <summary>
        /// Gets or sets the text that is displayed within the tree when there are no objects
        /// to display.
        /// </summary>
        /// <returns>
        /// A value indicating the text that is displayed within the TreeView when there are no
        /// objects to display.</returns>
        [DefaultValue("")]
        public string EmptyContentText
        {
            get
            {
                EnsureChildControls();
                return emptyContentLabel.Text;
            }
            set
            {
                EnsureChildControls();
                emptyContentLabel.Text = value;
            }
        }

        /// <summary>
        /// Specifies whether loading of the tree view root nodes on the server side is postponed.
        /// </summary>
        /// <returns>
        /// A value indicating whether it should be postponed.
        /// </returns>
        /// <remarks>
        /// Root nodes of the tree is loaded in <see cref="OnPreRender"/> if this is set to <c>false</c>.
        /// </remarks>
        public bool PostponeRootNodesLoading
        {
            get
            {
                return ViewStateAccessor.GetValue("PostponeRootNodesLoading", false);
            }
            set
            {
                ViewStateAccessor.SetValue("PostponeRootNodesLoading", value);
            }
        }

        #endregion

        #region Protected properties

        /// <summary>
        /// Gets the data source that provides tree node hierarchy.
        /// </summary>
        protected TreeViewDataSource DataSource
        {
            get
            {
                if (dataSource == null)
                {
                    // Created lazily once per control instance; derived classes decide the
                    // concrete type, and their DataSource casts rely on it.
                    dataSource = CreateDataSource();
                }
                return dataSource;
            } 
        }

        /// <summary>
        /// Creates the data source that provides tree node hierarchy.
        /// </summary>
        protected abstract TreeViewDataSource CreateDataSource();

        #endregion

        #region Protected methods

        /// <summary>
        /// Raises the <see cref="Command">Command</see> event and bubbles it up to the parent control.
        /// </summary>
        /// <param name="args"><see cref="CommandEventArgs"/> containing <c>CommandName</c> and <c>CommandArgument</c>.</param>
        protected virtual void OnCommand(CommandEventArgs args)
        {
            CommandEventHandler handler = Events[commandEventKey] as CommandEventHandler;
            if (handler != null)
            {
                handler(this, args);
            }
            // Bubbling lets a containing control handle the command even when nobody subscribed to
            // Command directly.
            RaiseBubbleEvent(this, args);
        }

        /// <summary>
        /// Raises the <c>NodeSelected</c> event.
        /// </summary>
        protected virtual void OnNodeSelected(TreeViewNodeEventArgs args)
        {
            EventHandler<TreeViewNodeEventArgs> handler = Events[nodeSelectedEventKey] as EventHandler<TreeViewNodeEventArgs>;
            if (handler != null)
            {
                handler(this, args);
            }
        }
        #endregion

        #region Private methods
        
        private void OnNodeSelected()
        {
            // A postback with no selected node raises neither event.
            if (selectedNodeExtraInfo == null)
            {
                return;
            }

            // NodeSelected goes first, then Command, so direct subscribers run before bubbled
            // handlers.
            OnNodeSelected(new TreeViewNodeEventArgs(selectedNodeExtraInfo));
            OnCommand(new CommandEventArgs(NodeSelectedCommandName, selectedNodeExtraInfo));
        }
        
        /// <summary>
        /// Loads and adds TreeView root nodes.
        /// </summary>
        private void LoadRootNodes()
        {
            // The current selection is passed so the data source can return the path to it already
            // expanded and marked selected.
            IList<TreeViewNodeInfo> nodesInfo = DataSource.FetchRootNodes(selectedNodeExtraInfo);
            foreach (TreeViewNodeInfo nodeInfo in nodesInfo)
            {
                AddNode(nodeInfo, treeView.Nodes);
            }
            // Checked after adding, so an empty result hides the tree and shows the empty text
            // instead.
            if (treeView.Nodes.Count == 0)
            {
                treeView.Style[HtmlTextWriterStyle.Display] = "none";
                // To emulate an empty data source we have to hide the tree view
                // and to show the "NoData" label.
                emptyContentPanel.Style[HtmlTextWriterStyle.Display] = "";
            }
        }

        /// <summary>
        /// Adds TreeView node and its children recursively to the target nodes collection.
        /// </summary>
        /// <param name="nodeInfo">The instance of the TreeViewNodeInfo class to create TreeView node from.</param>
        /// <param name="targetNodes">A tree view node collection to add a node to.</param>
        private void AddNode(TreeViewNodeInfo nodeInfo, TreeViewNodeCollection targetNodes)
        {
            TreeViewNode node = new TreeViewNode();
            node.Text = nodeInfo.Text;
            node.Expanded = nodeInfo.Expanded;
            node.ImageUrl = nodeInfo.Icon;
            node.ToolTip = nodeInfo.ToolTip;

            //node doesn't need subnodes
            node.Value = JavaScriptUtils.Serialize(nodeInfo.CloneWithoutSubnodes());

            //set node as selected
            if (nodeInfo.Selected)
            {
                treeView.SelectedNode = node;
            }

            //if node has subnodes
            if (nodeInfo.Nodes.Count > 0)
            {
                //add node's subnodes
                foreach (TreeViewNodeInfo subNode in nodeInfo.Nodes)
                {
                    AddNode(subNode, node.Nodes);
                }
            }
            //if node has to have a fake node
            else if (nodeInfo.AddFakeNode)
            {
                TreeViewNode fakeNode = new TreeViewNode();
                fakeNode.Text = fakeNodeText;
                fakeNode.Value = fakeNodeValue;
                node.Nodes.Add(fakeNode);
            }

            // The node is added after its whole subtree is built, so parents attach fully
            // populated children.
            targetNodes.Add(node);
        }

        #endregion

        #region IControl Members

        /// <summary>
        /// Explicit implementations forward the interface events to the real control events.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { this.Init += value; }

            remove { this.Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { this.Load += value; }

            remove { this.Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { this.PreRender += value; }

            remove { this.PreRender -= value; }
        }

        #endregion
    }


    /// <summary>
    /// Represents a directory tree view control.
    /// </summary>
    public abstract class DirectoryTreeView : TreeView, IDirectoryTreeView
    {
        #region Public properties

        /// <summary>
        /// Gets or sets the extra info values of root nodes to restrict view to.
        /// These nodes constitute the entire tree as root nodes don't support "up" navigation.
        /// </summary>
        public string[] CustomRootNodesExtraInfo
        {
            // These properties pass straight through to the data source, creating it on first
            // access.
            get { return DataSource.CustomRootNodesExtraInfo; }
            set { DataSource.CustomRootNodesExtraInfo = value; }
        }

        /// <summary>
        /// Gets or sets the filter which is used in the FetchChildNodes operation used by
        /// the tree view. Can be <c>null</c> to indicate there is no additional filtering
        /// related to the filter operation used by the tree view.
        /// </summary>
        public string FetchChildNodesFilter
        {
            get { return DataSource.FetchChildNodesFilter; }
            set { DataSource.FetchChildNodesFilter = value; }
        }

        /// <summary>
        /// Gets or sets the maximum number of objects tree view gets from AD.
        /// </summary>
        public int SizeLimit
        {
            get
            {
                return DataSource.SizeLimit;
            }
            set
            {
                DataSource.SizeLimit = value;
            }
        }

        #endregion

        #region Protected properties

        /// <summary>
        /// Gets the data source that provides tree node hierarchy.
        /// </summary>
        protected new DirectoryTreeViewDataSource DataSource
        {
            // The cast holds only while the subclass creates a DirectoryTreeViewDataSource or a
            // type derived from it.
            get { return (DirectoryTreeViewDataSource) base.DataSource; }
        }

        #endregion

        #region IControl Members

        event EventHandler IControl.Init
        {
            add { this.Init += value; }
            remove { this.Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { this.Load += value; }
            remove { this.Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { this.PreRender += value; }
            remove { this.PreRender -= value; }
        }

        #endregion
    }


    /// <summary>
    /// Represents a directory tree view control that is used to browse AD hierarchy.
    /// </summary>
    /// <remarks>
    /// Allows to specify to display AD domain objects.
    /// </remarks>
    public class BrowseDirectoryTreeView : DirectoryTreeView, IBrowseDirectoryTreeView
    {
        #region Public properties

        /// <summary>
        /// Returns <c>true</c> if AD domain objects are displayed by tree view, or <c>false</c> otherwise.
        /// </summary>
        public bool DisplayDomains
        {
            get { return DataSource.DisplayDomains; }
            set { DataSource.DisplayDomains = value; }
        }

        /// <summary>
        /// Returns a reference to the object that specifies settings used to display domain objects 
        /// in the tree view control.
        /// </summary>
        public BrowseDirectoryDisplayDomainsSettings DisplayDomainsSettings
        {
            get { return DataSource.DisplayDomainsSettings; }
        }

        /// <summary>
        /// Gets or sets a boolean value indicating whether tree view displays Business Units root node.
        /// </summary>
        public bool DisplayBusinessUnitsNode
        {
            get
            {
                return DataSource.DisplayBusinessUnitsNode;
            }
            set
            {
                DataSource.DisplayBusinessUnitsNode = value;
            }
        }

        #endregion

        #region Protected properties

        /// <summary>
        /// Gets the data source that provides tree node hierarchy.
        /// </summary>
        protected new BrowseDirectoryTreeViewDataSource DataSource
        {
            // Valid because CreateDataSource below always returns this type.
            get { return (BrowseDirectoryTreeViewDataSource) base.DataSource; }
        }


        #endregion

        #region Protected methods

        protected override TreeViewDataSource CreateDataSource()
        {
            // The data source is given the current request context, so it must be created during a
            // request.
            return new BrowseDirectoryTreeViewDataSource(HttpContextImpl.GetCurrent(Context));
        }
        
        #endregion

        #region IControl Members

        event EventHandler IControl.Init
        {
            add { this.Init += value; }
            remove { this.Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { this.Load += value; }
            remove { this.Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { this.PreRender += value; }
            remove { this.PreRender -= value; }
        }

        #endregion
    }
}
