using System;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	using Daldalio.Adaxes.WinForms.Common.Controls;

	/// <summary>
	/// Represents a command in the context menu command.
	/// </summary>
	internal class TreeViewStripMenuItem : ToolStripMenuItemEx
	{
		/// <summary>
		/// Gets whether the context menu has been opened from a context menu strip.
		/// </summary>
		/// <value>
		/// Whether the context menu has been opened from a context menu strip.
		/// </value>
		public Boolean ShownFromContextMenu
		{
			get
			{
				// Returns true only when the owner is a context menu that was opened over a
				// control. Plain menu strips, and context menus without a source control, return
				// false.
				var contextMenu = Owner as ContextMenuStrip;
				if (contextMenu == null) {
					return false;
				}

				return contextMenu.SourceControl != null;
			}
		}
		/// <summary>
		/// Gets the node the action will be performed on.
		/// </summary>
		/// <value>
		/// A <see cref="TreeNode"/> that is the node the action will be performed on,
		/// or <see langword="null" /> if <see cref="SourceControl"/> is not valid.
		/// </value>
		public TreeNode SourceNode
		{
			get
			{
				// Returns null unless the source control is a TreeViewEx, so handlers must allow
				// for a null node.
				var tree = SourceControl as TreeViewEx;
				if (tree == null) {
					return null;
				}

				if (!this.ShownFromContextMenu)
				{
					// not opened from a context menu:
					// action will be performed on the tree selected node
					return tree.SelectedNode;
				}

				// opened from a context menu:
				// action will be performed on the tree node
				// for which the context menu has been opened
				return tree.ContextMenuNode;
			}
		}

		public TreeViewStripMenuItem()
		{
		}
	}
}
