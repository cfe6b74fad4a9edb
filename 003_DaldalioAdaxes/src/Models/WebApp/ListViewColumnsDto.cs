/*
 * Immutable list-view layout: visible column names in order, optional sort and optional grouping.
 * CalculateTagHash folds all three into one int that changes with column order, grouping column,
 * sort column and sort direction.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.WebApp
{
	public class ListViewColumnsDto
	{
		private readonly ListViewGroupParamsDto groupBy;
		private readonly ListViewSortParamsDto sortBy;
		private readonly ReadOnlyCollection<string> visibleColumns;

		[JsonConstructor]
		public ListViewColumnsDto(string[] visibleColumns, ListViewSortParamsDto sortBy,
			ListViewGroupParamsDto groupBy)
		{
			// A null column list becomes an empty collection, so VisibleColumns is never null and
			// CalculateTagHash can loop over it safely.
			this.visibleColumns = new ReadOnlyCollection<string>(visibleColumns ?? Array.Empty<string>());
			this.sortBy = sortBy;
			this.groupBy = groupBy;
		}

		public ListViewColumnsDto(ListViewColumnsDto prototype)
		{
			if(prototype == null)
			{
				throw new ArgumentNullException(nameof(prototype));
			}

			// Copies references, so the copy shares the prototype's read-only column collection
			// and its sort and group objects.
			this.visibleColumns = prototype.VisibleColumns;
			this.sortBy = prototype.SortBy;
			this.groupBy = prototype.GroupBy;
		}

		public ReadOnlyCollection<string> VisibleColumns
		{
			get { return this.visibleColumns; }
		}

		public ListViewSortParamsDto SortBy
		{
			get { return this.sortBy; }
		}

		public ListViewGroupParamsDto GroupBy
		{
			get { return this.groupBy; }
		}

		/// <summary>
		/// Grouping mode plays no part in this hash, only the grouping column.
		/// </summary>
		public int CalculateTagHash()
		{
			var visibleColumnsHash = 0;
			for(int i = 0; i < VisibleColumns.Count; i++)
			{
				// Each hash is multiplied by its 1-based position, so ["a","b"] gives h(a)*1 ^
				// h(b)*2, and swapping the two columns usually changes the result.
				visibleColumnsHash = visibleColumnsHash ^ (Fnv32.GetHash(VisibleColumns[i]) * (i + 1));
			}

			if(GroupBy != null)
			{
				// The factors 397, 297 and 197 keep the group, direction and sort-column terms
				// from cancelling one another out.
				visibleColumnsHash = visibleColumnsHash ^ (Fnv32.GetHash(GroupBy.Column) * 397);
			}

			if(SortBy != null)
			{
				visibleColumnsHash = visibleColumnsHash ^ (SortBy.Direction.GetHashCode() * 297);
				visibleColumnsHash = visibleColumnsHash ^ (Fnv32.GetHash(SortBy.Column) * 197);
			}

			return visibleColumnsHash;
		}
	}
}
