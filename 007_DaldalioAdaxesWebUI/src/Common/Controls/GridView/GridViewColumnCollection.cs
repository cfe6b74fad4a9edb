using System;
using System.Collections.Generic;
using System.Collections;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

using CmnStr = Resources.CommonStrings;
namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	/// <summary>
	/// Represents column collection for view.
	/// </summary>
	public class GridViewColumnCollection :
		CollectionBase,
		ICollection<IGridViewColumn>
	{
		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="GridViewColumnCollection"/> class.
		/// </summary>
		/// <param name="parentGridView">The parent grid view.</param>
		public GridViewColumnCollection(GridView parentGridView)
		{
			if (parentGridView == null) throw new ArgumentNullException("parentGridView");

			this.parentGridView = parentGridView;
		}

		#endregion

		#region ICollection members

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.
		/// </returns>
		IEnumerator<IGridViewColumn> IEnumerable<IGridViewColumn>.GetEnumerator()
		{
			// CollectionBase enumerates untyped items; this loop casts each one to satisfy the
			// generic interface.
			foreach (IGridViewColumn column in this)
			{
				yield return column;
			}
		}

		/// <summary>
		/// Adds the specified column.
		/// </summary>
		/// <param name="item">The column.</param>
		void ICollection<IGridViewColumn>.Add(IGridViewColumn item)
		{
			// The cast makes the generic Add accept only GridViewColumn, so any other
			// IGridViewColumn throws InvalidCastException.
			Add((GridViewColumn)item);
		}

		/// <summary>
		/// Determines whether [contains] [the specified column].
		/// </summary>
		/// <param name="column">The column.</param>
		/// <returns>
		/// 	<c>true</c> if [contains] [the specified column]; otherwise, <c>false</c>.
		/// </returns>
		bool ICollection<IGridViewColumn>.Contains(IGridViewColumn item)
		{
			return Contains((GridViewColumn)item);
		}

		/// <summary>
		/// Copies to.
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="arrayIndex">Index of the array.</param>
		void ICollection<IGridViewColumn>.CopyTo(IGridViewColumn[] array, int arrayIndex)
		{
			// Copying goes through the untyped list; an array of the wrong type or one too short
			// throws from the underlying list.
			List.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Removes the specified column.
		/// </summary>
		/// <param name="column">The column.</param>
		bool ICollection<IGridViewColumn>.Remove(IGridViewColumn item)
		{
			int index = IndexOf((GridViewColumn)item);
			if (index < 0) return false;

			Remove((GridViewColumn)item);
			return true;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is read-only.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is read-only; otherwise, <c>false</c>.
		/// </value>
		bool ICollection<IGridViewColumn>.IsReadOnly
		{
			get { return false; }
		}

		#endregion

		#region CollectionBase members

		/// <summary>
		/// Invoked before the value is set into collection.
		/// </summary>
		/// <param name="value">Vlaue to chack.</param>
		protected override void OnValidate(Object value)
		{
			if (value == null) throw new ArgumentNullException("value");

			// OnValidate runs on insert and on set, so the name rules apply to every way of adding
			// a column.
			GridViewColumn column = (GridViewColumn)value;
			// Must have unique name.
			if (String.IsNullOrEmpty(column.Name)) throw new ArgumentException(CmnStr.ErrorColumnEmptyName);

			// A column may hold the same name only when it is the same instance, which lets a
			// column be set back into its own slot.
			if (this[column.Name] != null && !Object.ReferenceEquals(this[column.Name], value))
			{
				throw new ArgumentException(CmnStr.ErrorTheSameNameColumn);
			}
		}
		#endregion

		#region Props

		/// <summary>
		/// Gets the column under the specified index.
		/// </summary>
		/// <value></value>
		public GridViewColumn this[int index]
		{
			get
			{
				return (GridViewColumn)List[index];
			}
		}

		/// <summary>
		/// Gets the column by its name.
		/// </summary>
		/// <value></value>
		public GridViewColumn this[string columnName]
		{
			get
			{
				// A null or empty name throws instead of returning null, so this indexer never
				// matches a nameless column.
				ExceptionHelper.ThrowIfNullOrEmpty(columnName, "columnName");

				foreach (GridViewColumn column in this)
				{
					// Names are compared case-sensitively, so "Name" and "name" are different
					// columns.
					if (column.Name.Equals(columnName, StringComparison.Ordinal)) return column;
				}

				return null;
			}
		}

		#endregion

		#region Services

		/// <summary>
		/// Adds the specified column in the end of columns.
		/// </summary>
		/// <param name="column">Column.</param>
		/// <returns></returns>
		public int Add(GridViewColumn column)
		{
			if (column == null) throw new ArgumentNullException("column");

			// The column is bound to the grid before it is stored; if validation then rejects it,
			// the column stays bound even though the add failed.
			column.OnColumnAddToGridView(parentGridView);

			return List.Add(column);
		}


		/// <summary>
		/// Determines whether the specified with specified name exists in collection.
		/// </summary>
		/// <param name="column">The column name.</param>
		/// <returns></returns>
		public bool Contains(GridViewColumn column)
		{
			return List.Contains(column);
		}


		/// <summary>
		/// Copies column to the specified <paramref name="array"/>, 
		/// starting at the specified index within the <paramref name="array"/> .
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="index">Index.</param>
		public void CopyTo(GridViewColumn[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Gets the index of the specified column in collection.
		/// </summary>
		/// <param name="column">The column name.</param>
		/// <returns></returns>
		public int IndexOf(GridViewColumn column)
		{
			return List.IndexOf(column);
		}

		/// <summary>
		/// Gets the <see cref="System.Collections.Generic.IList&lt;GridViewColumn&gt;"/> that represents
		/// collection of columns with value of <see cref="GridViewColumn.Visible"/> is true.
		/// </summary>
		/// <returns>Filtered collection.</returns>
		public IList<GridViewColumn> GetVisibleColumns()
		{
			List<GridViewColumn> result = new List<GridViewColumn>();
			foreach (GridViewColumn column in this)
			{
				if (column.Visible) result.Add(column);
			}
			return result;
		}

		/// <summary>
		/// Inserts the column in collection on the specified position.
		/// </summary>
		/// <param name="index">Position.</param>
		/// <param name="column">Column.</param>
		public void Insert(int index, GridViewColumn column)
		{
			if (column == null) throw new ArgumentNullException("column");

			column.OnColumnAddToGridView(parentGridView);

			List.Insert(index, column);
		}

		/// <summary>
		/// Removes the specified in parameter column in collection.
		/// </summary>
		/// <param name="column">Column.</param>
		public void Remove(GridViewColumn column)
		{
			if (column == null) throw new ArgumentNullException("column");

			// The column is unbound even when it isn't in the collection, because List.Remove
			// ignores missing items.
			column.OnColumnRemoveFromGridView();

			List.Remove(column);
		}

		/// <summary>
		/// Sets the <see cref="GridViewColumn.Visible"/> of <see cref="GridViewColumn.IsSelective"/> columns.
		/// If column with name which is in collection is selective and
		/// suitable for visibility it sets its visibility to <c>true</c>
		/// otherwise <c>false</c>.
		/// </summary>
		/// <param name="visibleColumnNames">Collection with columns names to be visible.</param>
		/// <exception cref="T:ArgumentNullException"/>
		/// <exception cref="T:ArgumentException"/>
		public void SetSelectableColumnsVisiblity(ICollection<string> visibleColumnNames)
		{
			if (visibleColumnNames == null) throw new ArgumentNullException("visibleColumnNames");

			// Sorting the names once lets each column be looked up by binary search, so n columns
			// against m names costs O((n + m) log m).
			string[] sortedNames = new string[visibleColumnNames.Count];
			visibleColumnNames.CopyTo(sortedNames, 0);
			Array.Sort(sortedNames, StringComparer.Ordinal);
			foreach (GridViewColumn column in this)
			{
				// Only selective columns are changed; other columns keep their visibility. An
				// empty set of names hides every selective column.
				if (column.IsSelective)
				{
					column.Visible = Array.BinarySearch(sortedNames, column.Name, StringComparer.Ordinal) >= 0;
				}
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Grid view that owns the collection.
		/// </summary>
		private GridView parentGridView;

		#endregion
	}
}
