using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Resources;

namespace Daldalio.Adaxes.WinForms.Common.Controls
{
	/// <summary>
	/// Stip menu item that allows copy selected items in list view to clipboard.
	/// </summary>
	public class ListViewCopyStripMenuItem : ToolStripMenuItemEx
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewCopyStripMenuItem"/> class.
		/// </summary>
		public ListViewCopyStripMenuItem()
		{
			Text = Strings.Copy;
			// Ctrl+C runs the same Click handler as the menu item.
			ShortcutKeys = Keys.C | Keys.Control;
			Click += listViewCopyStripMenuItem_Click;
			// The Opening handler can be attached only once the item sits in a ContextMenuStrip,
			// so it is hooked when the owner changes.
			OwnerChanged += listViewToggleStripMenuItem_OwnerChanged;
		}

		/// <summary>
		/// Handles the OwnerChanged event of the listViewToggleStripMenuItem control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void listViewToggleStripMenuItem_OwnerChanged(object sender, EventArgs e)
		{
			var owner = Owner as ContextMenuStrip;
			if (owner != null)
			{
				owner.Opening += ownerStrip_Opening;
			}
		}

		/// <summary>
		/// Handles the Opening event of the ownerStrip control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
		private void ownerStrip_Opening(object sender, CancelEventArgs e)
		{
			var listView = SourceControl as ListView;
			if (listView == null)
			{
				// If the source is not a ListView, the Enabled state is left as it was.
				return;
			}

			// Copy is disabled when nothing is selected.
			Enabled = (listView.SelectedItems.Count > 0);
		}

		/// <summary>
		/// Handles the Click event of the listViewSelectAllStripMenuItem control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void listViewCopyStripMenuItem_Click(object sender, EventArgs e)
		{
			var listView = SourceControl as ListView;
			if (listView == null)
			{
				return;
			}

			var builder = new StringBuilder();

			foreach (ListViewItem item in listView.SelectedItems)
			{
				// Items are joined by newlines with no trailing one, e.g. three items A, B, C give
				// "A\r\nB\r\nC".
				if (builder.Length > 0)
				{
					builder.Append(Environment.NewLine);
				}
				// Only the item text is copied, not the subitems.
				builder.Append(item.Text);
			}

			if (builder.Length == 0)
			{
				return;
			}

			Clipboard.SetText(builder.ToString());
		}
	}
}
