using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	/// <summary>
	/// A tree view whose nodes carry a check state in their state image: index 0 unchecked,
	/// index 1 checked. A click on the state image or the space key toggles the selected node's state
	/// and raises <see cref="NodeStateChanged"/>.
	/// </summary>
	internal class TreeViewEx : TreeView
	{
		private const int UncheckedIndex = 0;
		private const int CheckedIndex = 1;

		/// <summary>
		/// Occurs when the state of a node changes.
		/// </summary>
		public event TreeViewEventHandler NodeStateChanged;

		/// <summary>
		/// The node over which the context menu was last opened: the node right-clicked, or the
		/// selected node when the menu key or Shift+F10 opened it.
		/// </summary>
		public TreeNode ContextMenuNode { get; private set; }

		public TreeViewEx()
		{
			StateImageList = CreateStateImageList();
		}

		/// <summary>
		/// Gets the check state of a node.
		/// </summary>
		public static bool GetNodeState(TreeNode node)
		{
			return node.StateImageIndex == CheckedIndex;
		}

		/// <summary>
		/// Sets the check state of a node and raises <see cref="NodeStateChanged"/>.
		/// </summary>
		public void SetNodeState(TreeNode node, bool state)
		{
			SetNodeStateSilent(node, state);
			OnNodeStateChanged(new TreeViewEventArgs(node));
		}

		/// <summary>
		/// Sets the check state of a node without raising <see cref="NodeStateChanged"/>.
		/// </summary>
		public void SetNodeStateSilent(TreeNode node, bool state)
		{
			node.StateImageIndex = state ? CheckedIndex : UncheckedIndex;
		}

		protected virtual void OnNodeStateChanged(TreeViewEventArgs e)
		{
			NodeStateChanged?.Invoke(this, e);
		}

		protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
				ContextMenuNode = e.Node;
			base.OnNodeMouseClick(e);
			TreeViewHitTestInfo hit = HitTest(e.Location);
			if (hit.Node != null && hit.Location == TreeViewHitTestLocations.StateImage)
				SetNodeState(hit.Node, !GetNodeState(hit.Node));
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Apps || (e.KeyCode == Keys.F10 && e.Shift))
				ContextMenuNode = SelectedNode;
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Space && SelectedNode != null)
			{
				SetNodeState(SelectedNode, !GetNodeState(SelectedNode));
				e.Handled = true;
			}
		}

		private static ImageList CreateStateImageList()
		{
			var list = new ImageList { ImageSize = new Size(16, 16) };
			list.Images.Add(DrawCheckBox(CheckBoxState.UncheckedNormal));
			list.Images.Add(DrawCheckBox(CheckBoxState.CheckedNormal));
			return list;
		}

		private static Bitmap DrawCheckBox(CheckBoxState state)
		{
			var bitmap = new Bitmap(16, 16);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				CheckBoxRenderer.DrawCheckBox(g, new Point(2, 2), state);
			}
			return bitmap;
		}
	}
}
