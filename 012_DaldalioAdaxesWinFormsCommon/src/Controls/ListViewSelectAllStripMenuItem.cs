using System;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Resources;

namespace Daldalio.Adaxes.WinForms.Common.Controls
{
	/// <summary>
	/// Strip menu item that allows select all list items.
	/// </summary>
	public class ListViewSelectAllStripMenuItem : ToolStripMenuItemEx
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewSelectAllStripMenuItem"/> class.
		/// </summary>
		public ListViewSelectAllStripMenuItem()
		{
			Text = Strings.SelectAll;
			// Ctrl+A runs the same Click handler as the menu item.
			ShortcutKeys = Keys.A | Keys.Control;
			Click += listViewSelectAllStripMenuItem_Click;
		}

		/// <summary>
		/// Handles the Click event of the ListViewSelectAllStripMenuItem control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void listViewSelectAllStripMenuItem_Click(object sender, EventArgs e)
		{
			var listView = SourceControl as ListView;
			if (listView == null)
			{
				return;
			}

			// The item stays enabled even for an empty list, where this loop does nothing.
			foreach (ListViewItem item in listView.Items)
			{
				item.Selected = true;
			}
		}
	}
}
