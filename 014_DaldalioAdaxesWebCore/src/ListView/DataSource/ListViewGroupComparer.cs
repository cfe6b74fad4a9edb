/*
 * Orders list view groups by Weight, then by display name using the current culture and ignoring
 * case; groups whose display name is null or empty always go after named groups.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.ListView;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	internal class ListViewGroupComparer : Comparer<ListViewGroup>
	{
		private bool isReverse;
		public ListViewGroupComparer(bool isReverse)
		{
			this.isReverse = isReverse;
		}
		public override int Compare(ListViewGroup x, ListViewGroup y)
		{
			if (x == null)
			{
				throw new ArgumentNullException("x");
			}
			if (y == null)
			{
				throw new ArgumentNullException("y");
			}

			bool xIsEmpty = string.IsNullOrEmpty(x.DisplayName);
			bool yIsEmpty = string.IsNullOrEmpty(y.DisplayName);
			if (xIsEmpty || yIsEmpty)
			{
				if (xIsEmpty && yIsEmpty)
				{
					return 0;
				}
				if (xIsEmpty)
				{
					return 1;
				}
				return -1;
			}

			int retVal = x.Weight.CompareTo(y.Weight);
			if (retVal == 0)
			{
				retVal = StringComparer.CurrentCultureIgnoreCase.Compare(x.DisplayName, y.DisplayName);
			}
			// Reversal comes after the unnamed-group branch has returned, so unnamed groups stay
			// last in both directions.
			if (isReverse)
			{
				retVal = -retVal;
			}
			return retVal;
		}
	}
}
