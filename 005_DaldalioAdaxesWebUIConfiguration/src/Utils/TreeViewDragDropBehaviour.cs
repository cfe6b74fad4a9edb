/*
 * Adds node drag-and-drop to a WinForms TreeView. Dragging a tagged node packs it into a
 * DataObject. DragOver shows Copy when Ctrl is held and the copy rule passes, else Move when the
 * move rule passes, else None. DragDrop checks the rule again and calls the matching action
 * delegate. Rules and actions are replaceable delegate fields. Hit testing shares one static
 * last-hit node across all instances, and Dispose detaches the handlers and clears the delegates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
	internal class TreeViewDragDropBehaviour : IDisposable
	{
		internal delegate void NodesAction(TreeNode srcNode, TreeNode dstNode);
		internal delegate bool NodesFunc(TreeNode srcNode, TreeNode dstNode);
		internal delegate TreeNode NodeFunc(TreeNode node);

		public TreeViewDragDropBehaviour(TreeView treeView)
		{
			if (treeView == null) throw new ArgumentNullException("treeView");
			TargetTree = treeView;
			// Assigned here, not in field initializers, because DefaultMove and DefaultCopy are
			// instance methods.
			MoveAction = DefaultMove;
			CopyAction = DefaultCopy;
			Initialize();
		}

		protected TreeView TargetTree { get; set; }

		internal NodesAction MoveAction;
		internal NodesAction CopyAction;

		internal NodesFunc CanMoveAction = DefaultCanMove;
		internal NodesFunc CanCopyAction = DefaultCanCopy;

		internal NodeFunc CreateNodeCopyAction;

		private void DefaultMove(TreeNode srcNode, TreeNode dstNode)
		{
			// Checks the rule again, so a direct call still refuses moves onto the node itself,
			// into its own subtree or into another tree.
			if (!CanMoveAction(srcNode, dstNode)) return;
			var srcTree = srcNode.TreeView;
			// The node is removed from its current collection before Add; a root node has no
			// Parent, so it is removed from the tree's own Nodes instead.
			if (srcNode.Parent != null) srcNode.Parent.Nodes.Remove(srcNode);
			else if (srcTree.Nodes.Contains(srcNode)) srcTree.Nodes.Remove(srcNode);
			dstNode.Nodes.Add(srcNode);
		}

		public static bool DefaultCanMove(TreeNode srcNode, TreeNode dstNode)
		{
			if (srcNode == null || dstNode == null || ReferenceEquals(srcNode, dstNode)) return false;
			if (!ReferenceEquals(srcNode.TreeView, dstNode.TreeView)) return false;
			// Blocks dropping a node onto one of its own descendants, which would make it its own
			// ancestor.
			if (IsInParents(srcNode, dstNode)) return false;
			return true;
		}

		private void DefaultCopy(TreeNode srcNode, TreeNode dstNode)
		{
		}

		public static bool DefaultCanCopy(TreeNode srcNode, TreeNode dstNode)
		{
			if (srcNode == null || dstNode == null || ReferenceEquals(srcNode, dstNode)) return false;
			// Copies may cross trees; IsInParents is false for nodes in different trees, so the
			// ancestor rule applies only within one tree.
			if (IsInParents(srcNode, dstNode)) return false;
			return true;
		}

		private static IEnumerable<TreeNode> EnumerateParents(TreeNode node)
		{
			if (node == null) yield break;
			if (node.Parent != null) yield return node.Parent;
			foreach (var parent in EnumerateParents(node.Parent))
				yield return parent;
		}

		/// <summary>
		/// True when parent is a strict ancestor of child, found by walking child's Parent chain
		/// upward.
		/// </summary>
		private static bool IsInParents(TreeNode parent, TreeNode child)
		{
			if (parent == null || child == null) return false;
			if (!ReferenceEquals(parent.TreeView, child.TreeView)) return false;
			var result = EnumerateParents(child).Any(n => ReferenceEquals(n, parent));
			return result;
		}

		internal static readonly string Format = "Adx-Format-Node";

		public static DataObject CreateData(TreeNode node)
		{
			var data = new DataObject();
			data.SetData(DataFormats.UnicodeText, node.Text);
			// The node itself is stored under the custom format so GetNode can return it, and the
			// text copy serves targets that accept plain text.
			data.SetData(Format, node);
			return data;
		}

		private static TreeNode lastHitNode = null;

		private static TreeNode GetNodeAt(TreeView tv, int x, int y)
		{
			// Drag coordinates are screen-based, so they are converted to client coordinates
			// before hit testing.
			var p = tv.PointToClient(new Point(x, y));
			var node = tv.GetNodeAt(p);
			// Over empty space the last node hit is reused while it is still among this tree's
			// nodes; otherwise the remembered node is cleared.
			if (node != null)
			{
				lastHitNode = node;
			}
			else if (tv.EnumerateNodes().Contains(lastHitNode))
			{
				node = lastHitNode;
			}
			else
			{
				lastHitNode = null;
			}
			return node;
		}

		public static TreeNode GetNode(IDataObject data)
		{
			if (data == null) return null;
			if (!data.GetDataPresent(Format, false)) return null;
			var node = (TreeNode)data.GetData(Format, false);
			return node;
		}

		private static bool IsControlPressed()
		{
			return (Control.ModifierKeys & Keys.Control) == Keys.Control;
		}

		private void Initialize()
		{
			TargetTree.ItemDrag += TreeViewOnItemDrag;
			TargetTree.DragEnter += TreeViewOnDragEnter;
			TargetTree.DragOver += TreeViewOnDragOver;
			TargetTree.DragDrop += TreeViewOnDragDrop;
			TargetTree.AllowDrop = true;
		}

		public void Dispose()
		{
			if (TargetTree == null || TargetTree.IsDisposed) return;
			TargetTree.ItemDrag -= TreeViewOnItemDrag;
			TargetTree.DragEnter -= TreeViewOnDragEnter;
			TargetTree.DragOver -= TreeViewOnDragOver;
			TargetTree.DragDrop -= TreeViewOnDragDrop;
			CanCopyAction = null;
			CopyAction = null;
			CanMoveAction = null;
			MoveAction = null;
			TargetTree = null;
		}

		private void TreeViewOnItemDrag(object sender, ItemDragEventArgs e)
		{
			if (e.Item == null) return;
			var node = e.Item as TreeNode;
			if (node == null) return;
			if (node.Tag == null) return;
			var tv = node.TreeView;
			tv.SelectedNode = node;
			tv.DoDragDrop(CreateData(node), DragDropEffects.Copy | DragDropEffects.Move);
		}

		private void TreeViewOnDragEnter(object sender, DragEventArgs e)
		{
			// Over a node carrying our format the effect is left as it is, since DragOver sets the
			// real one.
			if (GetNodeAt(TargetTree, e.X, e.Y) != null && e.Data.GetDataPresent(Format, false)) return;
			e.Effect = DragDropEffects.None;
		}

		private void TreeViewOnDragOver(object sender, DragEventArgs e)
		{
			var node = GetNode(e.Data);
			var target = GetNodeAt(TargetTree, e.X, e.Y);
			if (target == null || node == null)
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			if (IsControlPressed()
				&& CanCopyAction(node, target))
			{
				e.Effect = DragDropEffects.Copy;
				return;
			}
			if (CanMoveAction(node, target))
			{
				e.Effect = DragDropEffects.Move;
				return;
			}
			e.Effect = DragDropEffects.None;
		}

		private void TreeViewOnDragDrop(object sender, DragEventArgs e)
		{
			var node = GetNode(e.Data);
			if (node == null) return;
			var target = GetNodeAt(TargetTree, e.X, e.Y);
			if (target == null) return;
			// e.Effect holds what DragOver last set, and anything but Copy is handled as a move.
			switch (e.Effect)
			{
				case DragDropEffects.Copy:
					if (!CanCopyAction(node, target)) return;
					CopyAction(node, target);
					break;
				case DragDropEffects.Move:
				default:
					if (!CanMoveAction(node, target)) return;
					MoveAction(node, target);
					node.TreeView.SelectedNode = node;
					break;
			}
		}
	}
}
