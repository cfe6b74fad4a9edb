/*
 * Draws a sort arrow on one column header of a WinForms ListView and removes it from every other
 * column by sending Win32 messages to the native header control. The header handle is fetched
 * once. Then, for each column, the item's format flags are read, the sort-up and sort-down bits
 * are adjusted, and the flags are written back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal static class ListViewExtensions
	{
		const int LVM_FIRST = 0x1000;
		const int LVM_GETHEADER = (LVM_FIRST + 31);
		const int HDM_FIRST = 0x1200;
		const int HDM_GETITEM = (HDM_FIRST + 11);
		const int HDM_SETITEM = (HDM_FIRST + 12);

		/// <summary>
		/// SortOrder.None, or a columnIndex that matches no column, clears the arrows on every
		/// column. Example: with 4 columns, index 2 and Ascending, columns 0, 1 and 3 lose both
		/// bits and column 2 ends with SortUp only.
		/// </summary>
		internal static void SetSortIcon(this ListView listViewControl, int columnIndex, SortOrder order)
		{
			IntPtr columnHeader = UnsafeNativeMethods.SendMessage(listViewControl.Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);

			for (int columnNumber = 0; columnNumber <= listViewControl.Columns.Count - 1; columnNumber++)
			{
				IntPtr ptr = new IntPtr(columnNumber);

				// The mask limits both the get and the set to the format field, so text, width and
				// other header attributes are left alone.
				UnsafeNativeMethods.HDITEM item = new UnsafeNativeMethods.HDITEM
				{
					mask = UnsafeNativeMethods.HDITEM.Mask.Format
				};
				// A zero result is treated as failure and raised as Win32Exception; the same check
				// guards the write below.
				if (UnsafeNativeMethods.SendMessage(columnHeader, HDM_GETITEM, ptr, ref item) == IntPtr.Zero)
					throw new Win32Exception();

				if (order == SortOrder.None || columnNumber != columnIndex)
				{
					item.fmt &= ~(UnsafeNativeMethods.HDITEM.Format.SortDown | UnsafeNativeMethods.HDITEM.Format.SortUp);
				}
				else
				{
					switch (order)
					{
						case SortOrder.Ascending:
							// The opposite bit is cleared first so a header never carries both
							// arrows at once.
							item.fmt &= ~UnsafeNativeMethods.HDITEM.Format.SortDown;
							item.fmt |= UnsafeNativeMethods.HDITEM.Format.SortUp;
							break;
						case SortOrder.Descending:
							item.fmt &= ~UnsafeNativeMethods.HDITEM.Format.SortUp;
							item.fmt |= UnsafeNativeMethods.HDITEM.Format.SortDown;
							break;
					}
				}

				if (UnsafeNativeMethods.SendMessage(columnHeader, HDM_SETITEM, ptr, ref item) == IntPtr.Zero)
					throw new Win32Exception();
			}
		}
	}
}
