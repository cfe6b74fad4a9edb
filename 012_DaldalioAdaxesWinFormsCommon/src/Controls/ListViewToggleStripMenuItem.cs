using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Resources;

namespace Daldalio.Adaxes.WinForms.Common.Controls
{
	/// <summary>
	/// Strip menu item that toggles the check state of the selected list view items.
	/// </summary>
	public class ListViewToggleStripMenuItem : ToolStripMenuItemEx
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewToggleStripMenuItem"/> class.
		/// </summary>
		public ListViewToggleStripMenuItem()
		{
			Text = Strings.ToggleCheckState;
			ShortcutKeys = Keys.Control | Keys.T;
			Click += listViewToggleStripMenuItem_Click;
			OwnerChanged += listViewToggleStripMenuItem_OwnerChanged;
		}

		/// <summary>
		/// Gets or sets the index of the list view column whose check state the item toggles;
		/// 0 is the item's own check box.
		/// </summary>
		[DefaultValue(0)]
		public int ColumnIndex { get; set; }

		private void listViewToggleStripMenuItem_OwnerChanged(object sender, EventArgs e)
		{
			var owner = Owner as ContextMenuStrip;
			if (owner != null)
			{
				owner.Opening += ownerStrip_Opening;
			}
		}

		private void ownerStrip_Opening(object sender, CancelEventArgs e)
		{
			var listView = SourceControl as ListView;
			if (listView == null)
			{
				return;
			}

			Enabled = (listView.SelectedItems.Count > 0);
		}

		private void listViewToggleStripMenuItem_Click(object sender, EventArgs e)
		{
			var listView = SourceControl as ListView;
			if (listView == null || ColumnIndex != 0)
			{
				return;
			}

			foreach (ListViewItem item in listView.SelectedItems)
			{
				item.Checked = !item.Checked;
			}
		}
	}
}
