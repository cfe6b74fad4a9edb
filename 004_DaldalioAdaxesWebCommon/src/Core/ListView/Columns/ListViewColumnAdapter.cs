using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{
	/// <summary>
	/// Helper base class for <see cref="IListViewColumnAdapter"/> implementations.
	/// </summary>
	public abstract class ListViewColumnAdapter : IListViewColumnAdapter
	{
		private string columnName;

		/// <see cref="IListViewColumnAdapter.ColumnName"/>
		public string ColumnName
		{
			get { return this.columnName; }
		}

		/// <see cref="IListViewColumnAdapter.ColumnType"/>
		public abstract ListViewColumnType ColumnType
		{
			get;
		}

		/// <summary>
		/// Determines what pieces of information that are required to run this column adapter need to be fetched
		/// for a <see cref="ListItem"/> object and adds items to the fetch info builder.
		/// </summary>
		/// <param name="fetchInfoBuilder">The data fetch info builder.</param>
		/// <see cref="IListViewColumnAdapter.AddRequiredFetchInfo"/>
		public abstract void AddRequiredFetchInfo(ListViewItemFetchInfoBuilder fetchInfoBuilder);

		/// <summary>
		/// Gets the value that must be sent to the client-side from an item's data field.
		/// </summary>
		/// <param name="item">The parent item.</param>
		/// <param name="itemValues">The item values.</param>
		/// <returns>The object that will be serialized into JSON and sent to the client-side.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="item"/> or <paramref name="itemValues"/> is <c>null</c>.
		/// </exception>
		public abstract object GetClientDataFieldValue(ListItem item, ListItemValues itemValues);

		/// <summary>
		/// Creates the group provider.
		/// </summary>
		/// <param name="mode">The grouping mode.</param>
		/// <returns>The new <see cref="IListViewColumnGroupProvider"/> instance.</returns>
		/// <see cref="IListViewColumnAdapter.CreateGroupProvider"/>
		public abstract IListViewColumnGroupProvider CreateGroupProvider(string mode);

		/// <summary>
		/// Checks whether a value of the column cell data field matches the filter.
		/// </summary>
		/// <param name="item">The parent item.</param>
		/// <param name="itemValues">The item values.</param>
		/// <param name="filterTerm">The filter term.</param>
		/// <returns><c>true</c> if the value matches, <c>false</c> otherwise.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="item"/> or <paramref name="itemValues"/> is <c>null</c>.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="filterTerm"/> is <c>null</c> or empty string.
		/// </exception>
		public abstract bool DoValuesMatchFilter(ListItem item, ListItemValues itemValues, string filterTerm);

		/// <summary>
		/// Gets the value that will be used for sorting.
		/// </summary>
		/// <param name="item">The parent item.</param>
		/// <param name="itemValues">The item values.</param>
		/// <returns>
		/// The value that will be used for sorting. It must be a value type that implements <see cref="IComparable"/>
		/// or a reference type that implements <see cref="ICloneable"/>.
		/// </returns>
		/// <see cref="IListViewColumnAdapter.GetValueForSort"/>
		public abstract object GetValueForSort(ListItem item, ListItemValues itemValues);

		/// <summary>
		/// Performs the comparison between two non-<c>null</c> values.
		/// </summary>
		/// <typeparam name="T">The type of values.</typeparam>
		/// <param name="x">The left side value.</param>
		/// <param name="y">The right side value.</param>
		/// <returns>An unsigned number that indicates comparison result.</returns>
		/// <see cref="IListViewColumnAdapter.CompareValues"/>
		public abstract int CompareValues<T>(T x, T y);

		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewColumnAdapter"/> class.
		/// </summary>
		/// <param name="columnName">Name of the column.</param>
		protected ListViewColumnAdapter(string columnName)
		{
			// Every adapter has a non-empty name because fetching, value lookup and caching are
			// all keyed on it.
			ExceptionHelper.ThrowIfNullOrEmpty(columnName, "columnName");

			this.columnName = columnName;
		}

		/// <summary>
		/// Checks whether a string value contains the filter term.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="filterTerm">The filter term.</param>
		/// <returns><c>true</c> if the value contains the term, <c>false</c> otherwise.</returns>
		/// <exception cref="ArgumentException"><paramref name="filterTerm"/> is <c>null</c> or empty string.</exception>
		protected static bool DoesValueMatchFilter(string value, string filterTerm)
		{
			// The term is checked before the value, so an empty term throws even for an empty
			// cell.
			ExceptionHelper.ThrowIfNullOrEmpty(filterTerm, "filterTerm");

			// An empty or null cell never matches any filter.
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}

			// This is a case-insensitive substring match in the current culture, so "ann" matches
			// "Joanne".
			return value.IndexOf(filterTerm, StringComparison.CurrentCultureIgnoreCase) >= 0;
		}
	}
}
