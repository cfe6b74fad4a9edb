using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	using Daldalio.Adaxes.Web.UI.Configuration.Resources;

	/// <summary>
	/// Represents a command in the context menu command.
	/// </summary>
	internal class TreeViewCopyStripMenuItem : TreeViewStripMenuItem
	{
		public TreeViewCopyStripMenuItem()
		{
			this.ShortcutKeys = Keys.Control | Keys.C;
			this.Click += this.treeViewCopyStripMenuItem_Click;
			this.OwnerChanged += this.treeViewCopyStripMenuItem_OwnerChanged;
		}

		private void treeViewCopyStripMenuItem_OwnerChanged(object sender, System.EventArgs e)
		{
			var contextMenu = Owner as ContextMenuStrip;
			if (contextMenu != null)
			{
				// The Opening handler resets the caption every time the menu opens.
				contextMenu.Opening += this.ownerStrip_Opening;
			}
		}

		// return default text to the command on opening the context menu:
		private void ownerStrip_Opening(Object sender, CancelEventArgs e)
		{
			Text = Strings.Copy;
		}

		private void treeViewCopyStripMenuItem_Click(Object sender, System.EventArgs e)
		{
			// Copies only the node's text. When no node resolves, the click does nothing.
			var node = SourceNode;
			if (node != null)
			{
				Clipboard.SetText(node.Text);
			}
		}
	}
}
