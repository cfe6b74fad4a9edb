using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	/// <summary>
	/// Represents the method that handles the <see cref="ListViewEx.SubItemChecked"/> event.
	/// </summary>
	internal delegate void SubItemCheckedEventHandler(object sender, ListViewEx.SubItemCheckedEventArgs e);

	/// <summary>
	/// A list view whose columns added by <see cref="AddColumn"/> with a check box show a check box in
	/// each sub-item: the sub-item's Tag holds its bool state, a click toggles it and raises
	/// <see cref="SubItemChecked"/>. Sorts its items by the clicked column when <see cref="SortItems"/> is set.
	/// </summary>
	internal class ListViewEx : ListView
	{
		/// <summary>
		/// A column header whose sub-items show check boxes.
		/// </summary>
		public class ColumnHeaderEx : ColumnHeader
		{
			/// <summary>
			/// Gets or sets a value indicating whether the sub-items of the column show a check box.
			/// </summary>
			public bool CheckBox { get; set; }
		}

		/// <summary>
		/// Provides data for the <see cref="SubItemChecked"/> event.
		/// </summary>
		public class SubItemCheckedEventArgs : EventArgs
		{
			public SubItemCheckedEventArgs(ListViewItem item, ListViewItem.ListViewSubItem subItem)
			{
				Item = item;
				SubItem = subItem;
			}

			/// <summary>The item whose sub-item changed.</summary>
			public ListViewItem Item { get; private set; }

			/// <summary>The sub-item whose check state (its Tag) changed.</summary>
			public ListViewItem.ListViewSubItem SubItem { get; private set; }
		}

		/// <summary>
		/// Compares two list view items by the text of one column.
		/// </summary>
		public class ListViewItemComparer : IComparer
		{
			/// <summary>Gets or sets the index of the column to compare.</summary>
			public int Column { get; set; }

			/// <summary>Gets or sets the sort order.</summary>
			public SortOrder SortOrder { get; set; } = SortOrder.Ascending;

			public virtual int Compare(object x, object y)
			{
				var left = (ListViewItem)x;
				var right = (ListViewItem)y;
				string leftText = Column < left.SubItems.Count ? left.SubItems[Column].Text : string.Empty;
				string rightText = Column < right.SubItems.Count ? right.SubItems[Column].Text : string.Empty;
				int result = string.Compare(leftText, rightText, true, CultureInfo.CurrentCulture);
				return SortOrder == SortOrder.Descending ? -result : result;
			}
		}

		/// <summary>
		/// Occurs when the check state of a sub-item changes.
		/// </summary>
		public event SubItemCheckedEventHandler SubItemChecked;

		/// <summary>
		/// Gets or sets a value indicating whether a click on a column header sorts the items.
		/// </summary>
		public bool SortItems { get; set; }

		/// <summary>
		/// Gets or sets the comparer used to sort the items.
		/// </summary>
		public ListViewItemComparer ItemComparer { get; set; } = new ListViewItemComparer();

		public ListViewEx()
		{
			OwnerDraw = true;
		}

		/// <summary>
		/// Adds a column.
		/// </summary>
		/// <param name="text">The column header text.</param>
		/// <param name="width">The column width.</param>
		/// <param name="textAlign">The alignment.</param>
		/// <param name="checkBox">true if the column's sub-items show a check box.</param>
		public ColumnHeaderEx AddColumn(string text, int width, HorizontalAlignment textAlign, bool checkBox)
		{
			var column = new ColumnHeaderEx { Text = text, Width = width, TextAlign = textAlign, CheckBox = checkBox };
			Columns.Add(column);
			return column;
		}

		/// <summary>
		/// Gets the check state of a sub-item.
		/// </summary>
		public static bool GetSubItemChecked(ListViewItem.ListViewSubItem subItem)
		{
			return subItem.Tag is bool && (bool)subItem.Tag;
		}

		private bool IsCheckColumn(int index)
		{
			var column = index >= 0 && index < Columns.Count ? Columns[index] as ColumnHeaderEx : null;
			return column != null && column.CheckBox;
		}

		protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
		{
			e.DrawDefault = true;
			base.OnDrawColumnHeader(e);
		}

		protected override void OnDrawItem(DrawListViewItemEventArgs e)
		{
			if (View != View.Details)
				e.DrawDefault = true;
			base.OnDrawItem(e);
		}

		protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
		{
			if (e.ColumnIndex == 0 || !IsCheckColumn(e.ColumnIndex))
			{
				e.DrawDefault = true;
				base.OnDrawSubItem(e);
				return;
			}

			e.DrawBackground();
			var glyph = CheckBoxRenderer.GetGlyphSize(e.Graphics, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
			var location = new Point(
				e.Bounds.Left + (e.Bounds.Width - glyph.Width) / 2,
				e.Bounds.Top + (e.Bounds.Height - glyph.Height) / 2);
			CheckBoxRenderer.DrawCheckBox(e.Graphics, location, GetSubItemChecked(e.SubItem)
				? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal
				: System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
			base.OnDrawSubItem(e);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			ListViewHitTestInfo hit = HitTest(e.Location);
			if (hit.Item == null || hit.SubItem == null)
				return;
			int index = hit.Item.SubItems.IndexOf(hit.SubItem);
			if (index > 0 && IsCheckColumn(index))
				ToggleSubItem(hit.Item, hit.SubItem);
		}

		/// <summary>
		/// Toggles the check state of a sub-item and raises <see cref="SubItemChecked"/>.
		/// </summary>
		public void ToggleSubItem(ListViewItem item, ListViewItem.ListViewSubItem subItem)
		{
			subItem.Tag = !GetSubItemChecked(subItem);
			OnSubItemChecked(new SubItemCheckedEventArgs(item, subItem));
			Invalidate(subItem.Bounds);
		}

		protected virtual void OnSubItemChecked(SubItemCheckedEventArgs e)
		{
			SubItemChecked?.Invoke(this, e);
		}

		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			base.OnColumnClick(e);
			if (!SortItems || ItemComparer == null)
				return;

			if (ItemComparer.Column == e.Column)
			{
				ItemComparer.SortOrder = ItemComparer.SortOrder == SortOrder.Ascending
					? SortOrder.Descending : SortOrder.Ascending;
			}
			else
			{
				ItemComparer.Column = e.Column;
				ItemComparer.SortOrder = SortOrder.Ascending;
			}
			ListViewItemSorter = ItemComparer;
			Sort();
		}
	}
}
