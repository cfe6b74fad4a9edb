using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.ListView
{
	/// <summary>
	/// Defines the list view column settings to display.
	/// </summary>
	public class ListViewColumns
	{
		private ReadOnlyCollection<string> visibleColumns;
		private ListViewSortParams sortBy;
		private ListViewGroupParams groupBy;

		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewColumns"/> class.
		/// </summary>
		/// <param name="visibleColumns">A collection of visible columns.</param>
		/// <param name="sortBy">Parameters of column sorting. <see langword="null"/> for no sorting.</param>
		/// <param name="groupBy">Grouping parameters. <see langword="null"/> for default grouping.</param>
		[JsonConstructor]
		public ListViewColumns(string[] visibleColumns, ListViewSortParams sortBy, ListViewGroupParams groupBy)
		{
			// A null array becomes an empty collection, so VisibleColumns is never null.
			this.visibleColumns = new ReadOnlyCollection<string>(visibleColumns ?? Array.Empty<string>());
			this.sortBy = sortBy;
			this.groupBy = groupBy;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewColumns"/> class based on another instance.
		/// </summary>
		public ListViewColumns(ListViewColumns prototype)
		{
			if (prototype == null)
			{
				throw new ArgumentNullException(nameof(prototype));
			}

			// The read-only collection and parameter objects are shared with the prototype, not
			// copied.
			this.visibleColumns = prototype.VisibleColumns;
			this.sortBy = prototype.SortBy;
			this.groupBy = prototype.GroupBy;
		}

		/// <summary>
		/// Gets a collection of column names to display in the order they should appear. 
		/// Determines which columns to display. 
		/// </summary>
		public ReadOnlyCollection<string> VisibleColumns
		{
			get { return this.visibleColumns; }
		}

		/// <summary>
		/// Gets parameters of column sorting. <see langword="null"/> for no sorting.
		/// </summary>
		public ListViewSortParams SortBy
		{
			get { return this.sortBy; }
		}

		/// <summary>
		/// Gets grouping parameters. <see langword="null"/> for default grouping.
		/// </summary>
		public ListViewGroupParams GroupBy
		{
			get { return this.groupBy; }
		}
	}
}
