/*
 * Ctrl+T context-menu command that flips the check state of the node chosen by SourceNode, which
 * is the right-clicked node when shown from a context menu and the selected node otherwise. Its
 * text is reset to the default each time the owning context menu opens.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	using Daldalio.Adaxes.Web.UI.Configuration.Resources;

	/// <summary>
	/// Represents a command in the context menu command.
	/// </summary>
	internal class TreeViewToggleStripMenuItem : TreeViewStripMenuItem
	{
		public TreeViewToggleStripMenuItem()
		{
			this.ShortcutKeys = Keys.Control | Keys.T;
			this.Click += this.treeViewToggleStripMenuItem_Click;
			this.OwnerChanged += this.treeViewToggleStripMenuItem_OwnerChanged;
		}

		private void treeViewToggleStripMenuItem_OwnerChanged(object sender, System.EventArgs e)
		{
			var contextMenu = Owner as ContextMenuStrip;
			if (contextMenu != null) {
				contextMenu.Opening += this.ownerStrip_Opening;
			}
		}

		// return default text to the command on opening the context menu:
		private void ownerStrip_Opening(Object sender, CancelEventArgs e)
		{
			Text = Strings.ToggleCheckState; 
		}

		private void treeViewToggleStripMenuItem_Click(Object sender, System.EventArgs e)
		{
			var tree = SourceControl as TreeViewEx;
			if (tree == null) {
				return;
			}

			var node = SourceNode;
			if (node != null)
			{
				// Only state image index 1 counts as checked. Index 1 sets the node to false, and
				// any other index sets it to true.
				tree.SetNodeState(node, !(node.StateImageIndex == 1));
			}
		}
	}
}
