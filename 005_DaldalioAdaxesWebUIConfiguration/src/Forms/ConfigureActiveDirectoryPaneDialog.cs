/*
 * Edits what the web interface's Active Directory pane shows: either the domains or a custom list
 * of directory objects, some of them placed in named groups. The custom list is mirrored in a tree
 * under one root node that cannot be edited, removed or collapsed, where root-level object nodes
 * sit ahead of group nodes and each node's Tag holds its settings object. A node counts as a group
 * only when its Tag is group settings. UpdateData(false) rebuilds the tree from panelSettings and
 * UpdateData(true) writes the tree's order and contents back, so the tree is the working copy
 * while the dialog is open. Buttons, context menu items, drag-and-drop and the clipboard all pass
 * through the same CanX checks before the matching move, copy, edit or remove method changes the
 * tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Strings = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage;
using Daldalio.Adaxes.WinForms.Common.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using StringComparer = System.StringComparer;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
    /// <summary>
    /// WIA Active Directory Pane configuration dialog class.
    /// </summary>
    internal partial class ConfigureActiveDirectoryPaneDialog : ConfigurationSettingsBaseForm
    {
        /// <summary>
        /// Settings edited by this dialog; tree nodes loaded from it hold its own object instances
        /// as Tags, so edits to nodes change these settings directly.
        /// </summary>
        private WebInterfaceActiveDirectoryPanelSettings panelSettings;
        /// <summary>
        /// Created in InitializeComponent; later used for the root caption and the removal
        /// confirmation texts.
        /// </summary>
        private System.ComponentModel.ComponentResourceManager resources;

        // fake root node
        private TreeNode rootNode;

        /// <summary>
        /// Drag-and-drop helper bound in InitializeControls to this dialog's move and copy rules;
        /// disposed in Dispose.
        /// </summary>
        private TreeViewDragDropBehaviour dragDropBhv;

        /// <summary>
        /// Detached deep copy of the last node copied here; paste falls back to it when the
        /// clipboard data no longer resolves to a node with a Tag.
        /// </summary>
        private TreeNode fakeClipCopy;

        private string configurationType;

        /// <summary>
        /// Case-insensitive ordinal comparison for the DN clash checks in the nearest-parent
        /// searches, so "CN=Users" and "cn=users" count as the same object.
        /// </summary>
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;

        public ConfigureActiveDirectoryPaneDialog(
            string configurationTypeArg,
            WebInterfaceActiveDirectoryPanelSettings panelSettings)
        {
            // Both fields are set before InitializeComponent because InitializeControls calls
            // UpdateData(false), which reads panelSettings.
            configurationType = configurationTypeArg;
            this.panelSettings = panelSettings;
            InitializeComponent();
            InitializeControls();
        }

        /// <summary>
        /// Shared by both radio buttons: switching between domain and custom mode enables or
        /// disables the tree and all its buttons.
        /// </summary>
        private void updateControlsEvent(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void addGroupButton_Click(object sender, EventArgs e)
        {
            AddGroup();
        }

        private void objectsTreeAddGroupStripMenuItem_Click(object sender, EventArgs e)
        {
            AddGroup();
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            EditNode(objectsTreeView.SelectedNode);
        }

        private void objectsTreeEditStripMenuItem_Click(object sender, EventArgs e)
        {
            // Context menu items act on SourceNode, the node the menu was opened for, while the
            // matching buttons act on the selected node.
            EditNode(objectsTreeEditStripMenuItem.SourceNode);
        }

        private void upButton_Click(object sender, EventArgs e)
        {
            MoveUpNode(objectsTreeView.SelectedNode);
        }

        private void objectsTreeMoveUpStripMenuItem_Click(object sender, EventArgs e)
        {
            MoveUpNode(objectsTreeMoveUpStripMenuItem.SourceNode);
        }

        private void downButton_Click(object sender, EventArgs e)
        {
            MoveDownNode(objectsTreeView.SelectedNode);
        }

        private void objectsTreeMoveDownStripMenuItem_Click(object sender, EventArgs e)
        {
            MoveDownNode(objectsTreeMoveDownStripMenuItem.SourceNode);
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            RemoveNode(objectsTreeView.SelectedNode);
        }

        private void objectsTreeRemoveStripMenuItem_Click(object sender, EventArgs e)
        {
            RemoveNode(objectsTreeRemoveStripMenuItem.SourceNode);
        }

        private void objectsTreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Searches only root-level group nodes, so a group title must differ
            // case-insensitively from every other group title; renaming a group to its own current
            // title matches itself and simply cancels the edit.
            TreeNode tn = GetNodeByText(rootNode.Nodes, e.Label, true);
            if (tn != null || string.IsNullOrEmpty(e.Label))
            {
                // e.Label is null when the user cancels editing, so pressing Escape on a new group
                // also lands here.
                e.CancelEdit = true;

                // Fix bug where node beginedit and then removed by cancel button
                if (string.IsNullOrEmpty(e.Node.Text))
                {
                    // Empty text means the node was just created by AddGroup and never got a
                    // title, so it is dropped; selection moves to the clashing group, or to
                    // nothing when the label was empty.
                    e.Node.Remove();
                    objectsTreeView.SelectedNode = tn;
                }
            }
            else
            {
                // Fix bug where node beginedit with dbl click
                objectsTreeView.SelectedNode = e.Node;

                // Keeps the group's saved title in step with the node text; object nodes never
                // reach here because BeforeLabelEdit cancels their edits.
                WebInterfaceCustomDirectoryObjectGroupSettings sets = e.Node.Tag as WebInterfaceCustomDirectoryObjectGroupSettings;
                if (sets != null)
                {
                    sets.Title = e.Label;
                }
            }
            UpdateControls();
        }

        private void objectsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            UpdateControls();
        }

        private void objectsTreeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node == rootNode)
            {
                // The root is kept expanded so the whole custom list stays visible.
                e.Cancel = true;
            }
        }

        private void objectsTreeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            //BeginEdit button pressed
            if (!IsGroupNode(e.Node))
            {
                // Only groups are renamed in place; object DNs are changed through the dialog
                // opened by EditNode.
                e.CancelEdit = true;
            }
        }

        private void objectsTreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            EditNode(e.Node);
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            AddActiveDirectoryObject(objectsTreeView.SelectedNode);
        }

        private void objectsTreeAddStripMenuItem_Click(object sender, EventArgs e)
        {
            AddActiveDirectoryObject(objectsTreeAddStripMenuItem.SourceNode);
        }

        private void actionsTreeCopyStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode nd = actionsTreeCopyStripMenuItem.SourceNode;

            if (!IsCopyEnabled(nd))
            {
                return;
            }

            // A deep copy is kept in case the clipboard entry later cannot be turned back into a
            // node.
            fakeClipCopy = CreateNodeCopy(nd);

            DataObject data = TreeViewDragDropBehaviour.CreateData(nd);
            // copy=false keeps the data on the clipboard only while this process runs; the call
            // retries 10 times, 100 ms apart, if the clipboard is busy.
            Clipboard.SetDataObject(data, false, 10, 100);
        }

        private void actionsTreePasteStripMenuItem_Click(object sender, EventArgs e)
        {
            // Pastes relative to the node the menu opened on, whereas Opening enabled this item
            // from the selected node.
            TreeNode dstNode = actionsTreePasteStripMenuItem.SourceNode;

            if (!IsPasteEnabled(actionsTreePasteStripMenuItem.SourceNode))
            {
                return;
            }

            string format = TreeViewDragDropBehaviour.Format;
            if (!Clipboard.ContainsData(format))
            {
                return;
            }

            IDataObject o = Clipboard.GetDataObject();
            TreeNode srcNode = TreeViewDragDropBehaviour.GetNode(o);

            // Check if another program or other instance of current program
            // replace clipboard on our copy
            if (srcNode == null || srcNode.Tag == null)
            {
                // Just skip this case
                if (fakeClipCopy == null)
                {
                    return;
                }

                // use fake value
                srcNode = fakeClipCopy;
            }

            // Checked again here because the tree or the clipboard may have changed since the menu
            // opened.
            if (!CanCopyNode(srcNode, dstNode))
            {
                return;
            }

            CopyNode(srcNode, dstNode);
        }

        private void objectsTreeViewContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Recomputed each time the menu opens, since both the tree and the clipboard can
            // change between openings.
            objectsTreeEditStripMenuItem.Enabled = CanEdit(objectsTreeEditStripMenuItem.SourceNode);
            objectsTreeRemoveStripMenuItem.Enabled = CanDelete(objectsTreeRemoveStripMenuItem.SourceNode);
            objectsTreeMoveUpStripMenuItem.Enabled = CanMoveUp(objectsTreeMoveUpStripMenuItem.SourceNode);
            objectsTreeMoveDownStripMenuItem.Enabled = CanMoveDown(objectsTreeMoveDownStripMenuItem.SourceNode);

            actionsTreeCopyStripMenuItem.Enabled = IsCopyEnabled(objectsTreeView.SelectedNode);
            actionsTreePasteStripMenuItem.Enabled = IsPasteEnabled(objectsTreeView.SelectedNode);
        }

        /// <summary>
        /// Runs the paste handler's checks without changing the tree: it needs this dialog's
        /// clipboard format, resolves the source node or falls back to fakeClipCopy, then asks
        /// CanCopyNode; a null target gives false.
        /// </summary>
        private bool IsPasteEnabled(TreeNode node)
        {
            if (node == null)
            {
                return false;
            }

            string format = TreeViewDragDropBehaviour.Format;
            if (!Clipboard.ContainsData(format))
            {
                return false;
            }

            IDataObject o = Clipboard.GetDataObject();
            TreeNode srcNode = TreeViewDragDropBehaviour.GetNode(o);

            // Check if another program or other instance of current program
            // replace clipboard on our copy
            if (srcNode == null || srcNode.Tag == null)
            {
                // Just skip this case
                if (fakeClipCopy == null)
                {
                    return false;
                }

                // use fake value
                srcNode = fakeClipCopy;
            }

            if (CanCopyNode(srcNode, node))
            {
                return true;
            }

            return false;
        }

        private bool IsCopyEnabled(TreeNode node)
        {
            // Any node except the root may be copied, groups together with their children.
            bool res = node != null && node != rootNode;
            return res;
        }

        protected override bool SaveSettings()
        {
            // Persists through the shared configuration manager and always reports success.
            WebInterfaceConfigurationManager.Instance.SaveConfigurationSettings(panelSettings, null);
            return true;
        }

        protected override void LoadSettings()
        {
            panelSettings.Load();
        }

        protected override void UpdateData(bool save)
        {
            if (save)
            {
                // Anything other than the domain option checked is saved as custom objects.
                panelSettings.ContentType = showDomainRadioButton.Checked
                    ? Web.Configuration.Home.ActiveDirectoryPanelContentType.ActiveDirectoryDomains
                    : Web.Configuration.Home.ActiveDirectoryPanelContentType.CustomDirectoryObjects;

                // Each settings list is cleared and refilled from the tree, so the tree's order
                // becomes the saved order and removed nodes drop out.
                SaveObjects(rootNode, panelSettings.CustomObjectContent.Objects.Items);
                SaveGroups(rootNode, panelSettings.CustomObjectContent.Groups);
            }
            else
            {
                if (panelSettings.ContentType == Web.Configuration.Home.ActiveDirectoryPanelContentType.ActiveDirectoryDomains)
                {
                    showDomainRadioButton.Checked = true;
                }
                else
                {
                    showObjectsRadioButton.Checked = true;
                }

                // clear objects tree
                rootNode.Nodes.Clear();

                // Load objects
                LoadObjects(panelSettings.CustomObjectContent.Objects.Items, rootNode);
                // Objects are added before groups so root-level objects precede every group, which
                // GetFirstGroupIndex and all move logic rely on.
                LoadGroups(panelSettings.CustomObjectContent.Groups, rootNode);

                objectsTreeView.ExpandAll();
            }
        }

        protected override bool IsModified()
        {
            return panelSettings.IsModified();
        }

        /// <summary>
        /// Initializes controls of the dialog.
        /// </summary>
        private void InitializeControls()
        {
            // The root must exist before UpdateData(false), which clears and refills its Nodes.
            rootNode = new TreeNode(resources.GetString("activeDirectoryPaneNode"));
            objectsTreeView.Nodes.Add(rootNode);
            UpdateData(false);

            // Drag-and-drop is wired after loading and reuses the same rules as buttons and the
            // clipboard.
            dragDropBhv = new TreeViewDragDropBehaviour(objectsTreeView);
            dragDropBhv.CanMoveAction = CanMoveNode;
            dragDropBhv.MoveAction = MoveNode;
            dragDropBhv.CanCopyAction = CanCopyNode;
            dragDropBhv.CopyAction = CopyNode;
            dragDropBhv.CreateNodeCopyAction = CreateNodeCopy;
        }

        /// <summary>
        /// After the default rules, a group may not land inside a group, and an object may not join
        /// a collection that already holds a same-named object unless it is reordered within its
        /// own parent.
        /// </summary>
        private bool CanMoveNode(TreeNode srcNode, TreeNode dstNode)
        {
            // Apply default logic
            if (!TreeViewDragDropBehaviour.DefaultCanMove(srcNode, dstNode))
            {
                return false;
            }

            // A destination whose parent is a group is an object inside a group; a group dropped
            // there would become nested.
            if (IsGroupNode(srcNode) && IsGroupNode(dstNode.Parent))
            {
                return false;
            }

            // For not group nodes
            if (!IsGroupNode(srcNode))
            {
                // Find destination set of nodes
                TreeNode dstParent = null;

                // The destination collection is resolved the same way MoveNode inserts: into a
                // group, beside a sibling object, or into the root.
                if (IsGroupNode(dstNode))
                {
                    dstParent = dstNode;
                }
                else if (dstNode.Parent != null)
                {
                    dstParent = dstNode.Parent;
                }
                else if (rootNode == dstNode)
                {
                    dstParent = rootNode;
                }

                if (dstParent == null)
                {
                    return false;
                }

                // Check name duplication
                if (GetNodeByText(dstParent.Nodes, srcNode.Text, false) != null
                    && !object.ReferenceEquals(srcNode.Parent, dstParent))
                {
                    return false;
                }
            }

            return true;
        }

        private void MoveNode(TreeNode srcNode, TreeNode dstNode)
        {
            // Goes through the delegate again so a direct call cannot skip the move rules.
            if (!dragDropBhv.CanMoveAction(srcNode, dstNode))
            {
                return;
            }

            TreeView view = srcNode.TreeView;
            // The node is detached first; a null Parent means it sits at the view's top level.
            if (srcNode.Parent != null)
            {
                srcNode.Parent.Nodes.Remove(srcNode);
            }
            else if (view.Nodes.Contains(srcNode))
            {
                view.Nodes.Remove(srcNode);
            }

            // Groups are always reinserted at root level, never inside another node.
            if (IsGroupNode(srcNode))
            {
                // Group handling
                if (IsGroupNode(dstNode))
                {
                    // Dropped on a group, the moved group is placed right after it.
                    rootNode.Nodes.Insert(dstNode.Index + 1, srcNode);
                    // Revert node font
                    srcNode.Text = srcNode.Text;
                    UpdateApplyButtonState();
                    return;
                }
                else if (dstNode.Parent == rootNode || dstNode == rootNode)
                {
                    // Dropped on the root or a root-level object, the group becomes the first
                    // group, keeping groups after objects.
                    rootNode.Nodes.Insert(GetFirstGroupIndex(), srcNode);
                    // Revert node font
                    srcNode.Text = srcNode.Text;
                    UpdateApplyButtonState();
                    return;
                }
            }

            // Move node to the new place
            if (IsGroupNode(dstNode) || rootNode == dstNode)
            {
                dstNode.Nodes.Insert(0, srcNode);
            }
            else
            {
                dstNode.Parent.Nodes.Insert(dstNode.Index + 1, srcNode);
            }

            // Revert node font
            srcNode.Text = srcNode.Text;

            UpdateApplyButtonState();
        }

        /// <summary>
        /// Unlike CanMoveNode, a name clash is refused even within the source's own collection, so
        /// copying an object onto its sibling fails because the copy keeps the same DN; group
        /// copies pass because CopyNode renames them.
        /// </summary>
        private bool CanCopyNode(TreeNode srcNode, TreeNode dstNode)
        {
            // Apply default logic
            if (!TreeViewDragDropBehaviour.DefaultCanCopy(srcNode, dstNode))
            {
                return false;
            }

            // Root node can not be copied
            if (rootNode == srcNode)
            {
                return false;
            }

            // For not group nodes
            if (!IsGroupNode(srcNode))
            {
                // Find destination set of nodes
                TreeNodeCollection dstSet = null;

                if (IsGroupNode(dstNode))
                {
                    dstSet = dstNode.Nodes;
                }
                else if (dstNode.Parent != null)
                {
                    dstSet = dstNode.Parent.Nodes;
                }
                else if (rootNode == dstNode)
                {
                    dstSet = rootNode.Nodes;
                }

                // Check name duplication
                if (GetNodeByText(dstSet, srcNode.Text, false) != null)
                {
                    return false;
                }
            }

            return true;
        }

        private void CopyNode(TreeNode srcNode, TreeNode dstNode)
        {
            if (!CanCopyNode(srcNode, dstNode))
            {
                return;
            }

            TreeNode dstParent;
            int index;
            // The copy is built before placement; for groups it includes copies of all children.
            TreeNode newNode = CreateNodeCopy(srcNode);

            if (IsGroupNode(srcNode))
            {
                // Group copies always go at root level.
                dstParent = rootNode;

                if (IsGroupNode(dstNode))
                {
                    index = dstNode.Index + 1;
                }
                else if (rootNode == dstNode.Parent || rootNode == dstNode)
                {
                    index = GetFirstGroupIndex();
                }
                else
                {
                    // When the target is an object inside a group, the copy goes right after that
                    // group.
                    if (IsGroupNode(dstNode.Parent))
                    {
                        index = dstNode.Parent.Index + 1;
                    }
                    else
                    {
                        index = GetFirstGroupIndex();
                    }
                }

                // Group name should be uniq
                string[] groupNames = rootNode.Nodes.Cast<TreeNode>().Where(IsGroupNode).Select(n => n.Text).ToArray();
                // Copying a group whose title already exists yields a title not in groupNames; it
                // is written to both the node and the settings Title so the saved title matches
                // what is shown.
                string newName = UniqIdBuilder.Build(newNode.Text, groupNames);
                newNode.Text = newName;
                ((WebInterfaceCustomDirectoryObjectGroupSettings)newNode.Tag).Title = newName;
            }
            else
            {
                // Node not group
                if (rootNode == dstNode)
                {
                    dstParent = rootNode;
                    index = 0;
                }
                else if (IsGroupNode(dstNode))
                {
                    dstParent = dstNode;
                    index = 0;
                }
                else
                {
                    dstParent = dstNode.Parent;
                    index = dstNode.Index + 1;
                }
            }

            if (newNode.Parent != null)
            {
                newNode.Parent.Nodes.Remove(newNode);
            }
            // Insert, reveal and select the copy; group copies are then expanded so their objects
            // show.
            dstParent.Nodes.Insert(index, newNode);
            newNode.EnsureVisible();
            newNode.TreeView.SelectedNode = newNode;
            // Revert node font
            newNode.Text = newNode.Text;
            if (IsGroupNode(newNode))
            {
                newNode.Expand();
            }
            UpdateApplyButtonState();
        }

        /// <summary>
        /// Builds a detached node with the same text, font and state image, and a fresh settings
        /// instance of the same runtime type as the source Tag; group nodes are copied recursively
        /// with their child objects.
        /// </summary>
        private TreeNode CreateNodeCopy(TreeNode node)
        {
            TreeNode newNode = new TreeNode(node.Text);
            newNode.NodeFont = node.NodeFont;
            newNode.Text = node.Text;
            newNode.StateImageIndex = node.StateImageIndex;

            if (IsGroupNode(node))
            {
                WebInterfaceCustomDirectoryObjectGroupSettings srcGroup = (WebInterfaceCustomDirectoryObjectGroupSettings)node.Tag;
                WebInterfaceCustomDirectoryObjectGroupSettings dstGroup
                    = (WebInterfaceCustomDirectoryObjectGroupSettings)Activator.CreateInstance(
                        srcGroup.GetType(), panelSettings.ConfigurationType);

                srcGroup.CopyTo(dstGroup);

                newNode.Tag = dstGroup;

                foreach (TreeNode childSrcNode in node.Nodes)
                {
                    newNode.Nodes.Add(CreateNodeCopy(childSrcNode));
                }
            }
            else
            {
                WebInterfaceCustomDirectoryObjectSettings srcObj = (WebInterfaceCustomDirectoryObjectSettings)node.Tag;
                WebInterfaceCustomDirectoryObjectSettings dstObj = CreateCustomDirObj(srcObj);

                newNode.Tag = dstObj;
            }

            return newNode;
        }

        /// <summary>
        /// Creates an object of the source's runtime type, copies the source into it, and calls
        /// Save on the new object before returning it.
        /// </summary>
        private static WebInterfaceCustomDirectoryObjectSettings CreateCustomDirObj(WebInterfaceCustomDirectoryObjectSettings source)
        {
            WebInterfaceCustomDirectoryObjectSettings newObj
                = (WebInterfaceCustomDirectoryObjectSettings)Activator.CreateInstance(source.GetType(), source.ConfigurationType);

            source.CopyTo(newObj);
            newObj.Save();

            return newObj;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The drag helper is disposed together with the designer components.
                dragDropBhv.Dispose();
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Node text is the object's DN and the Tag is the settings instance itself.
        /// </summary>
        private static void LoadObjects(IList<WebInterfaceCustomDirectoryObjectSettings> objects, TreeNode parentNode)
        {
            foreach (WebInterfaceCustomDirectoryObjectSettings obj in objects)
            {
                TreeNode objNode = parentNode.Nodes.Add(obj.ObjectDN);
                objNode.Tag = obj;
            }
        }

        private void LoadGroups(IList<WebInterfaceCustomDirectoryObjectGroupSettings> groups, TreeNode parentNode)
        {
            foreach (WebInterfaceCustomDirectoryObjectGroupSettings group in groups)
            {
                TreeNode groupNode = parentNode.Nodes.Add(group.Title);
                groupNode.Tag = group;
                // Bold font marks group nodes; AddGroup applies the same font.
                groupNode.NodeFont = new System.Drawing.Font(objectsTreeView.Font, System.Drawing.FontStyle.Bold);
                LoadObjects(group.Objects.Items, groupNode);
            }
        }

        /// <summary>
        /// Clears the target list, then appends, in tree order, every child of parentNode whose Tag
        /// is object settings.
        /// </summary>
        private static void SaveObjects(TreeNode parentNode, IList<WebInterfaceCustomDirectoryObjectSettings> objects)
        {
            objects.Clear();

            foreach (TreeNode objNode in parentNode.Nodes)
            {
                WebInterfaceCustomDirectoryObjectSettings obj = objNode.Tag as WebInterfaceCustomDirectoryObjectSettings;
                if (obj != null)
                {
                    objects.Add(obj);
                }
            }
        }

        /// <summary>
        /// Clears the group list, then appends each child group in tree order and refills that
        /// group's object list from its child nodes.
        /// </summary>
        private static void SaveGroups(TreeNode parentNode, IList<WebInterfaceCustomDirectoryObjectGroupSettings> groups)
        {
            groups.Clear();

            foreach (TreeNode groupNode in parentNode.Nodes)
            {
                WebInterfaceCustomDirectoryObjectGroupSettings group = groupNode.Tag as WebInterfaceCustomDirectoryObjectGroupSettings;
                if (group != null)
                {
                    groups.Add(group);
                    SaveObjects(groupNode, group.Objects.Items);
                }
            }
        }

        /// <summary>
        /// Update dialog controls according to the current selection.
        /// </summary>
        private void UpdateControls()
        {
            // In domain mode everything custom is disabled; the add buttons need no selection
            // because AddGroup ignores it and AddActiveDirectoryObject falls back to the root.
            TreeNode node = objectsTreeView.SelectedNode;
            bool showCustom = showObjectsRadioButton.Checked;

            objectsTreeView.Enabled = showCustom;
            addGroupButton.Enabled = showCustom;
            addButton.Enabled = showCustom;
            editButton.Enabled = showCustom && CanEdit(node);
            removeButton.Enabled = showCustom && CanDelete(node);
            upButton.Enabled = showCustom && CanMoveUp(node);
            downButton.Enabled = showCustom && CanMoveDown(node);
        }

        /// <summary>
        /// The root, a null node and a detached node cannot move; otherwise the result depends on
        /// whether the node is a group, a root-level object or an object inside a group.
        /// </summary>
        private bool CanMoveUp(TreeNode node)
        {
            // For node not in tree
            if (node == rootNode || node == null || node.Parent == null)
            {
                return false;  // can't perform operation with null objects
            }

            if (IsGroupNode(node))
            {
                // first group can't be moved up
                return node.Index > 0 && node.Index > GetFirstGroupIndex();
            }

            // first node in the list
            if (rootNode == node.Parent && node.PrevNode == null)
            {
                return false;
            }

            // normal : not first
            if (node.Index > 0)
            {
                return true;
            }

            // node is first in the group or first not group element
            TreeNode upper = GetNearestUpperParent(node);
            return upper != null;
        }

        /// <summary>
        /// Searches upward from the node's group for a new parent. Example: groups G1 at 2 and G2
        /// at 3, node "CN=X" first in G2: G1 is returned unless it holds "cn=x"; then the root is
        /// returned unless a root-level object is named "cn=x", in which case the result is null.
        /// </summary>
        private TreeNode GetNearestUpperParent(TreeNode node)
        {
            TreeNode parent = node.Parent;
            List<TreeNode> groups = rootNode.Nodes.Cast<TreeNode>().ToList();
            List<TreeNode> upGroups
                = groups.Where(IsGroupNode).Where(n => n.Index < parent.Index).OrderByDescending(n => n.Index).ToList();

            foreach (TreeNode n in upGroups)
            {
                if (n.Nodes.Count < 1)
                {
                    return n;
                }

                if (!n.Nodes.Cast<TreeNode>().Any(n1 => cmp.Equals(n1.Text, node.Text)))
                {
                    return n;
                }
            }

            bool existRootChild = groups.Where(n => !IsGroupNode(n)).Any(n => cmp.Equals(node.Text, n.Text));
            return existRootChild ? null : rootNode;
        }

        /// <summary>
        /// For a root-level object every group is considered, from the first; for an object in a
        /// group only later groups count. The first group without a same-named object wins,
        /// otherwise null, since the root lies above every group.
        /// </summary>
        private TreeNode GetNearestBottomParent(TreeNode node)
        {
            TreeNode parent = node.Parent;
            List<TreeNode> groups = rootNode.Nodes.Cast<TreeNode>().Where(IsGroupNode).ToList();
            if (parent != rootNode)
            {
                groups = groups.Where(n => n.Index > parent.Index).ToList();
            }

            groups = groups.OrderBy(n => n.Index).ToList();

            foreach (TreeNode n in groups)
            {
                if (!n.Nodes.Cast<TreeNode>().Any(n1 => cmp.Equals(n1.Text, node.Text)))
                {
                    return n;
                }
            }

            return null;
        }

        /// <summary>
        /// Mirrors CanMoveUp: a group needs a later group, and an object needs a later sibling in
        /// its run or a later group that can take it.
        /// </summary>
        private bool CanMoveDown(TreeNode node)
        {
            // Node not in tree
            if (node == rootNode || node == null || node.Parent == null)
            {
                return false;  // can't perform operation with null objects
            }

            // Last group
            if (IsGroupNode(node))
            {
                // Groups follow all objects, so the root's last child is the bottom group.
                return node.Index < rootNode.LastNode.Index;
            }

            // Node in group
            int last = node.Parent.LastNode.Index;

            if (rootNode == node.Parent)
            {
                // Root-level objects end just before the first group. Example: objects at 0 to 2
                // and groups at 3 and 4 give last = 2.
                last = GetFirstGroupIndex() - 1;
            }

            // not last element
            if (node.Index < last)
            {
                return true;
            }

            // last element
            TreeNode nextGroup = GetNearestBottomParent(node);

            // curr node will be first in new group
            if (nextGroup == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Edit and delete share one rule: any node but the root.
        /// </summary>
        private bool CanEdit(TreeNode node)
        {
            return node != null && node != rootNode;
        }

        private bool CanDelete(TreeNode node)
        {
            return node != null && node != rootNode;
        }

        /// <summary>
        /// The new group is appended after all other groups with empty text and put straight into
        /// label edit; if no valid title is entered, AfterLabelEdit removes it because its text is
        /// still empty.
        /// </summary>
        private void AddGroup()
        {
            TreeNode newGroup = rootNode.Nodes.Add("");
            WebInterfaceCustomDirectoryObjectGroupSettings groupSettings =
                new WebInterfaceCustomDirectoryObjectGroupSettings(panelSettings.ConfigurationType);
            newGroup.Tag = groupSettings;
            newGroup.NodeFont = new System.Drawing.Font(objectsTreeView.Font, System.Drawing.FontStyle.Bold);
            objectsTreeView.SelectedNode = newGroup;
            newGroup.BeginEdit();
        }

        /// <summary>
        /// Asks for a DN and adds it beside the given node: into the root when nothing is selected,
        /// into the selected group or root, or into the collection of the selected object.
        /// </summary>
        private void AddActiveDirectoryObject(TreeNode node)
        {
            using (AddActiveDirectoryObjectDialog dlg =
                new AddActiveDirectoryObjectDialog(configurationType, false))
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    TreeNodeCollection dstNodes;
                    if (node == null)
                    {
                        dstNodes = rootNode.Nodes;
                    }
                    else if (IsGroupNode(node) || node == rootNode)
                    {
                        dstNodes = node.Nodes;
                    }
                    else
                    {
                        dstNodes = node.Parent.Nodes;
                    }

                    TreeNode objTreeNode = GetNodeByText(dstNodes, dlg.ObjectDistinguishedName, false);
                    // If the collection already holds this DN (case-insensitive), that node is
                    // selected instead of adding a duplicate.
                    if (objTreeNode == null)
                    {
                        // NOTE: new item index must be at least first group index
                        int newItemIndex = dstNodes.Count;
                        // Example: root objects at 0 and 1 and groups at 2 and 3 give index 2, so
                        // the new object ends the object run ahead of the groups; inside a group
                        // it is appended at the end.
                        if (node == null || node == rootNode || (!IsGroupNode(node) && node.Parent == rootNode))
                        {
                            newItemIndex = GetFirstGroupIndex();
                        }
                        WebInterfaceCustomDirectoryObjectSettings dirObj =
                            new WebInterfaceCustomDirectoryObjectSettings(panelSettings.ConfigurationType);
                        dirObj.ObjectDN = dlg.ObjectDistinguishedName;

                        objTreeNode = dstNodes.Insert(newItemIndex, dirObj.ObjectDN);
                        objTreeNode.Tag = dirObj;
                    }
                    objectsTreeView.SelectedNode = objTreeNode;
                    objTreeNode.EnsureVisible();
                    objectsTreeView.Focus();
                }
            }
        }

        /// <summary>
        /// Groups are renamed in place; objects get the DN dialog prefilled with the current text.
        /// </summary>
        private void EditNode(TreeNode node)
        {
            // Root node can't be edited
            if (node == null || node == rootNode)
            {
                return;
            }

            if (IsGroupNode(node))
            {
                objectsTreeView.SelectedNode = node;
                node.BeginEdit();
            }
            else
            {
                using (AddActiveDirectoryObjectDialog dlg =
                    new AddActiveDirectoryObjectDialog(configurationType, true))
                {
                    dlg.ObjectDistinguishedName = node.Text;
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        // If the new DN matches another object in the same collection, that object
                        // is removed so the edited node replaces it rather than leaving two nodes
                        // with one DN.
                        TreeNode objTreeNode = GetNodeByText(node.Parent.Nodes, dlg.ObjectDistinguishedName, false);
                        if (objTreeNode != null && objTreeNode != node)
                        {
                            objTreeNode.Remove();
                        }

                        node.Text = dlg.ObjectDistinguishedName;

                        WebInterfaceCustomDirectoryObjectSettings dirObj = node.Tag as WebInterfaceCustomDirectoryObjectSettings;
                        if (dirObj != null)
                        {
                            dirObj.ObjectDN = node.Text;
                        }
                        objectsTreeView.SelectedNode = node;
                        objectsTreeView.Focus();
                    }
                }
            }
        }

        private void RemoveNode(TreeNode node)
        {
            // Root node can't be removed
            if (node == null || node == rootNode)
            {
                return;
            }

            // The message differs for groups and objects; removing a group also removes its
            // objects, since Remove detaches the whole subtree.
            string confirmMsg = resources.GetString(IsGroupNode(node) ? "confirmGroupRemoval" : "confirmObjectRemoval");
            // Suppress non-yes result
            if (DialogResult.Yes != MessageBox.Show(
                confirmMsg,
                Strings.ConfirmRemoval,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1,
                MainForm.CurrentCultureMessageBoxOptions))
            {
                return;
            }

            node.Remove();
        }

        private void MoveUpNode(TreeNode node)
        {
            if (!CanMoveUp(node))
            {
                return;
            }

            if (IsGroupNode(node))
            {
                // Groups just swap places with the neighbouring group.
                ShiftGroupNode(node, -1);
                return;
            }

            TreeNode dstParent;
            int index;

            // move to previous node
            if (node.Index > 0)
            {
                // Index is read after removal, so Index - 1 puts the node before its former
                // predecessor; a node at 3 goes to 2.
                dstParent = node.Parent;
                index = node.Index - 1;
            }
            else
            {
                dstParent = GetNearestUpperParent(node);

                if (dstParent == null)
                {
                    return;
                }

                // The node becomes the last object of the upper group, or, when joining the root,
                // the last root-level object at the first group index.
                index = dstParent.Nodes.Count;
                if (rootNode == dstParent)
                {
                    index = GetFirstGroupIndex();
                }
            }

            MoveNodeToParentIndex(node, dstParent, index);
        }

        private void MoveDownNode(TreeNode node)
        {
            if (!CanMoveDown(node))
            {
                return;
            }

            if (IsGroupNode(node))
            {
                ShiftGroupNode(node, 1);
                return;
            }

            TreeNode dstParent;
            int index;

            if (rootNode == node.Parent)
            {
                if (node.Index < GetFirstGroupIndex() - 1)
                {
                    dstParent = rootNode;
                    // Example: root object at 1 with the first group at 3 is removed and
                    // reinserted at 2, after its former successor.
                    index = node.Index + 1;
                }
                else
                {
                    // The last root-level object becomes the first object of the nearest group
                    // that can take it.
                    dstParent = GetNearestBottomParent(node);
                    index = 0;
                }
            }
            else if (node.Index < node.Parent.LastNode.Index)
            {
                dstParent = node.Parent;
                index = node.Index + 1;
            }
            else
            {
                // The last object in a group becomes the first object of a later group;
                // CanMoveDown has already made sure one exists.
                dstParent = GetNearestBottomParent(node);
                index = 0;
            }

            MoveNodeToParentIndex(node, dstParent, index);
        }

        /// <summary>
        /// Moves a group one place by shift (-1 or +1) and refuses any index that would put it
        /// before the first group or past the root's end.
        /// </summary>
        private void ShiftGroupNode(TreeNode node, int shift)
        {
            if (!IsGroupNode(node))
            {
                return;
            }

            int newIndex = node.Index + shift;
            if (newIndex < GetFirstGroupIndex())
            {
                return;
            }
            if (newIndex > rootNode.Nodes.Count)
            {
                return;
            }

            MoveNodeToParentIndex(node, rootNode, newIndex);
        }

        /// <summary>
        /// The index is applied after the node is removed; BeginUpdate and EndUpdate keep the tree
        /// from redrawing between removal and insertion.
        /// </summary>
        private void MoveNodeToParentIndex(TreeNode node, TreeNode parent, int index)
        {
            objectsTreeView.BeginUpdate();
            node.Remove();
            parent.Nodes.Insert(index, node);
            objectsTreeView.EndUpdate();

            objectsTreeView.SelectedNode = node;
            // Node font revert hack
            node.Text = node.Text;
        }

        /// <summary>
        /// Returns the first node whose text matches case-insensitively and whose group-ness equals
        /// the flag, so a group and an object may share text; null or empty collections give null.
        /// </summary>
        private static TreeNode GetNodeByText(TreeNodeCollection nodes, string text, bool group)
        {
            if (nodes == null || nodes.Count < 1)
            {
                return null;
            }

            foreach (TreeNode n in nodes)
            {
                bool grp = IsGroupNode(n);
                bool dup = StringComparer.OrdinalIgnoreCase.Equals(n.Text, text);

                if (grp == group && dup)
                {
                    return n;
                }
            }

            return null;
        }

        /// <summary>
        /// A null node is not a group, so callers may pass the root's null Parent.
        /// </summary>
        private static bool IsGroupNode(TreeNode node)
        {
            if (node == null)
            {
                return false;
            }
            return node.Tag is WebInterfaceCustomDirectoryObjectGroupSettings;
        }

        /// <summary>
        /// Scans the root's children in order; with no groups it returns the count, e.g. 3 objects
        /// and no groups gives 3, which is where new root objects and copied groups go.
        /// </summary>
        private int GetFirstGroupIndex()
        {
            foreach (TreeNode node in rootNode.Nodes)
            {
                if (IsGroupNode(node))
                {
                    return node.Index;
                }
            }

            return rootNode.Nodes.Count;
        }
    }
}
