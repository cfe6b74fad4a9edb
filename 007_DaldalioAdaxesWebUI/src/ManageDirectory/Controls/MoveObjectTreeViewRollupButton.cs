/*
 * Adapts the tree-view rollup button for moving objects. It supplies a MoveObjectTreeView as the
 * embedded tree, uses the Move resource string as the caption, and adds a panel with two header
 * links. The links are added after the base class has built the header, tree and footer, and the
 * class registers its own client script and component type.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    using Daldalio.Adaxes.Web.UI.Common;
    using Daldalio.Adaxes.Web.UI.Common.Controls;

    /// <summary>
    /// Rollup button containing <see cref="MoveObjectTreeView"/>.
    /// </summary>
    [ClientScriptReference(
        ScriptFilePath = @"~/ClientSide/ManageDirectory/MoveObjectTreeViewRollupButton.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.MoveObjectTreeViewRollupButton")]
    public class MoveObjectTreeViewRollupButton
        : TreeViewRollupButton
    {
        private const string buttonsHeaderPanelCssClass = "moveRpBtn-headerPnl-btnsPnl";

        private const string treeViewLinkCssClass = "moveRpBtn-headerPnl-tViewLnk";

        private const string listViewLinkCssClass = "moveRpBtn-headerPnl-lViewLnk";

        /// <summary>
        /// Gets the embedded tree-view control.
        /// </summary>
        /// <value>The embedded tree-view control.</value>
        public new MoveObjectTreeView TreeView
        {
            // The cast succeeds because CreateTreeView below always returns a MoveObjectTreeView,
            // and the base getter ensures child controls exist first.
            get { return (MoveObjectTreeView)base.TreeView; }
        }
        
        /// <summary>
        /// Gets the default button caption.
        /// </summary>
        /// <value>The default button caption.</value>
        protected override string DefaultCaption
        {
            get { return global::Resources.Strings.Move; }
        }

        /// <summary>
        /// Creates tree view control.
        /// </summary>
        /// <returns>Created tree view control.</returns>
        protected override global::Daldalio.Adaxes.Web.UI.Common.Controls.TreeView CreateTreeView()
        {
            return new MoveObjectTreeView();
        }

        /// <summary>
        /// Populates the content panel.
        /// </summary>
        /// <remarks>Intended for internal use.</remarks>
        protected override void PopulateContentPanel()
        {
            // This call must come first, because the header panel is only created during base
            // population; HeaderPanel would return null before that.
            base.PopulateContentPanel();

            Panel buttonsPanel = new Panel();
            this.HeaderPanel.Controls.Add(buttonsPanel);
            buttonsPanel.CssClass = buttonsHeaderPanelCssClass;

            HyperLink treeViewLink = new HyperLink();
            buttonsPanel.Controls.Add(treeViewLink);
            treeViewLink.CssClass =
                "button " +
                "inline-block " +
                treeViewLinkCssClass;
            // A script URL with an empty block means clicking the link does not navigate away from
            // the page.
            treeViewLink.NavigateUrl = "javascript:{}";
            // A non-breaking space gives the link some content, while the tooltip holds the
            // readable label.
            treeViewLink.Text = "&nbsp;";
            treeViewLink.ToolTip = global::Resources.Strings.TreeView;

            HyperLink listViewLink = new HyperLink();
            buttonsPanel.Controls.Add(listViewLink);
            listViewLink.CssClass =
                "button " +
                "inline-block " +
                listViewLinkCssClass;
            // Same no-op navigation as the tree-view link above.
            listViewLink.NavigateUrl = "javascript:{}";
            listViewLink.Text = "&nbsp;";
            listViewLink.ToolTip = global::Resources.Strings.ListView;
        }
    }
}
