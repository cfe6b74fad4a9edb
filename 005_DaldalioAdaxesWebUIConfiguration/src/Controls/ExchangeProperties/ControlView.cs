/*
 * Shows Exchange properties as a tree in a user control and moves values between that tree and a
 * ControlData bag. SetData discards the designer's nodes, rebuilds the tree from the data's subset
 * and sets each mapped node's state from the bag. GetData runs BNode.Set over All on the bag, then
 * writes each tagged leaf's state back. ExpandAll expands or collapses the tree after
 * construction, after each change and after each rebuild.
 */
using Daldalio.Adaxes.Web.Configuration.Exchange;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties
{
    internal partial class ControlView: UserControl
    {
        private bool expandAll = false;

        public ControlView()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because treeView and its designer nodes
            // only exist from then on. With ExpandAll false, those nodes start collapsed.
            this.HandleExpandCollapse();
        }

        [Browsable(true),
        Localizable(true)]
        public bool ExpandAll
        {
            get { return this.expandAll; }
            set { this.expandAll = value; this.HandleExpandCollapse(); }
        }

        #region Public Methods

        public void GetData(ControlData data)
        {
            var bag = data.Bag;

            BNode.Set(WinPropTree.All, bag, true);

            // Only leaves can carry a Tag, because nodes with a property never get children.
            // Untagged designer nodes and section nodes are skipped.
            foreach (TreeNode node in this.treeView.Nodes.Cast<TreeNode>().SelectMany(EnumerateNodes).Where(node => node.Tag != null))
            {
                var tag = (ExchangePropertiesMapping)node.Tag;
                tag.Set(bag, TreeViewEx.GetNodeState(node));
            }
        }

        /// <summary>
        /// Yields only leaf nodes, depth first. For General with two children it returns General
        /// Properties, then Custom Attributes, and never General itself.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<TreeNode> EnumerateNodes(TreeNode node)
        {
            if (node.Nodes.Count<1)
            {
                yield return node;
            }

            foreach (TreeNode child in node.Nodes.Cast<TreeNode>().SelectMany(EnumerateNodes))
            {
                yield return child;
            }
        }

        public void SetData(ControlData data)
        {
            this.treeView.BeginUpdate();
            this.treeView.SuspendLayout();

            this.treeView.Visible = false;
            this.treeView.Nodes.Clear();

            var subset = data.Subset;

            foreach (var node in subset.Nodes)
                InsertParents(this.treeView, node, data.Bag);

            this.HandleExpandCollapse();

            // This is guarded because an empty subset leaves no root node to select.
            if (this.treeView.Nodes.Count > 0)
            {
                this.treeView.SelectedNode = this.treeView.Nodes[0];
                this.treeView.SelectedNode.EnsureVisible();
            }

            this.treeView.Visible = true;

            this.treeView.ResumeLayout(false);
            this.treeView.EndUpdate();
        }

        #endregion

        #region Private Methods

        private static void InsertParents(TreeViewEx tree, BNode bNode, ExchangePropertiesElement bag)
        {
            var node = tree.Nodes.Add(bNode.Text);

            var prop = bNode.Prop;

            if (prop != null)
            {
                node.Tag = prop;
                // A root node with a property keeps the tree's bold font. Only child property
                // nodes are switched to a regular style.
                tree.SetNodeStateSilent(node, prop.Get(bag));
            }
            else
            {
                InsertChildren(tree, node, bNode.Nodes, bag);
            }
        }

        private static void InsertChildren(TreeViewEx tree, TreeNode parent, BNode[] bNodes, ExchangePropertiesElement bag)
        {
            foreach (var bNode in bNodes)
            {
                var node = parent.Nodes.Add(bNode.Text);

                var prop = bNode.Prop;

                if (prop != null)
                {
                    node.Tag = prop;
                    // A property leaf takes the regular style of its parent's font. When the
                    // parent sets no NodeFont, as section nodes built here never do, it falls back
                    // to the tree font.
                    node.NodeFont = new Font(FindFont(tree, parent), FontStyle.Regular);
                    tree.SetNodeStateSilent(node, prop.Get(bag));
                }
                else
                {
                    InsertChildren(tree, node, bNode.Nodes, bag);
                }
            }
        }

        private void HandleExpandCollapse()
        {
            if (treeView == null || treeView.Nodes.Count < 1) return;

            if (this.ExpandAll)
            {
                treeView.ExpandAll();
            }
            else
            {
                treeView.CollapseAll();
            }
        }

        private static Font FindFont(TreeViewEx tree, TreeNode parent)
        {
            return parent.NodeFont ?? tree.Font;
        }

        #endregion
    }

}
