using System;
using System.Collections;
using System.Collections.Generic;

using Resources;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Represents a collection of <see cref="GridViewColumn"/> objects.
    /// </summary>
    public class GridViewColumnCollection : CollectionBase, ICollection<IGridViewColumn>
    {
    /// <summary>
    /// Each added or inserted column is attached to this grid through OnColumnAddToGridView.
    /// </summary>
    private GridView parentGridView;

        /// <summary>
        /// Gets an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>The <see cref="IEnumerator&lt;T&gt;"/> for the collection.</returns>
        IEnumerator<IGridViewColumn> IEnumerable<IGridViewColumn>.GetEnumerator()
        {
            foreach (GridViewColumn item in this)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Adds an item to the <see cref="ICollection{IGridViewColumn}"/>.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="ICollection{IGridViewColumn}"/>.</param>
        void ICollection<IGridViewColumn>.Add(IGridViewColumn item)
        {
            // Throws InvalidCastException for IGridViewColumn implementations that are not
            // GridViewColumn.
            Add((GridViewColumn)item);
        }

        /// <summary>
        /// Determines whether the <see cref="ICollection{IGridViewColumn}"/> contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="ICollection{IGridViewColumn}"/>.</param>
        /// <returns>
        /// true if <paramref name="item"/> is found in the <see cref="ICollection{IGridViewColumn}"/>; otherwise, false.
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
            List.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes first occurrence of a specific object from the <see cref="ICollection&lt;T&gt;"/>.
        /// </summary>
        /// <param name="item">The object to remove from the <see cref="ICollection&lt;T&gt;"/>.</param>
        /// <returns>
        /// true if <paramref name="item"/> was successfully removed from the <see cref="ICollection&lt;T&gt;"/>; otherwise, false. 
        /// This method also returns false if <paramref name="item"/> is not found in the original <see cref="ICollection&lt;T&gt;"/>.
        /// </returns>
        bool ICollection<IGridViewColumn>.Remove(IGridViewColumn item)
        {
            // Goes through Remove(GridViewColumn), which also calls
            // OnColumnRemoveFromGridView.
            int index = IndexOf((GridViewColumn)item);
            if (index < 0)
                return false;

            Remove((GridViewColumn)item);
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="ICollection&lt;T&gt;"/> is read-only.
        /// </summary>
        /// <value></value>
        /// <returns>true if the <see cref="ICollection&lt;T&gt;"/> is read-only; otherwise, false.</returns>
        bool ICollection<IGridViewColumn>.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewColumnCollection"/> class.
        /// </summary>
        /// <param name="parentGridView">A parent <see cref="GridView"/>.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="parentGridView"/> is a null reference.
        /// </exception>
        public GridViewColumnCollection(GridView parentGridView)
        {
            if (parentGridView == null)
            {
                throw new ArgumentNullException("parentGridView");
            }
            this.parentGridView = parentGridView;
        }

        /// <summary>
        /// Makes additional validation after object was validated.
        /// </summary>
        /// <param name="value">Object to validate</param>
        protected override void OnValidate(object value)
        {
            // CollectionBase calls this before every insert and set, so Add and Insert both
            // enforce these rules.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            GridViewColumn column = (GridViewColumn)value;
            // Columns are looked up by name, so an empty name is rejected.
            if (String.IsNullOrEmpty(column.Name))
            {
                throw new ArgumentException(CommonStrings.ErrorColumnEmptyName );
            }

            // Names are unique under ordinal, case-sensitive comparison; a duplicate throws before
            // the column is stored.
            if (this[column.Name] != null)
            {
                throw new ArgumentException(CommonStrings.ErrorTheSameNameColumn);
            }
        }

        /// <summary>
        /// Gets the <see cref="GridViewColumn"/> at the specified index.
        /// </summary>
        /// <value></value>
        public GridViewColumn this[int index]
        {
            get { return (GridViewColumn)this.List[index]; }
        }

        /// <summary>
        /// Gets the column by its name.
        /// </summary>
        /// <value>The column whose name is specified or null reference if no column
        /// with such name exists.</value>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="columnName"/> is a null reference or empty string.
        /// </exception>
        public GridViewColumn this[string columnName]
        {
            get
            {
                // Null or empty names throw instead of returning null.
                ExceptionHelper.ThrowIfNullOrEmpty(columnName, "columnName");

                // Linear scan in column order; the first ordinal match wins.
                foreach (GridViewColumn col in this)
                {
                    if (String.Equals(col.Name, columnName, StringComparison.Ordinal))
                    {
                        return col;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Adds the specified column to the end of this collection.
        /// </summary>
        /// <param name="column">The column to add.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="column"/> is a null referenece.
        /// </exception>
        public int Add(GridViewColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            // The column is attached to the grid before validation, so a rejected duplicate has
            // already been attached.
            column.OnColumnAddToGridView(parentGridView);
            return this.List.Add(column);
        }

        /// <summary>
        /// Check if this collection has specified column.
        /// </summary>
        /// <param name="column">The column to add.</param>
        public bool Contains(GridViewColumn column)
        {
            return this.List.Contains(column);
        }

        /// <summary>
        /// Copies the elements of a collection to an array,
        /// starting at the specified index.
        /// </summary>
        /// <param name="array">The <see cref="Array"/> to copy to.</param>
        /// <param name="index">The zero-based index in <paramref name="array"/>
        /// at which copying begins.</param>
        public void CopyTo(GridViewColumn[] array, int index)
        {
            this.List.CopyTo(array, index);
        }

        public int IndexOf(GridViewColumn column)
        {
            return this.List.IndexOf(column);
        }

        /// <summary>
        /// Returns a list of visible columns.
        /// </summary>
        /// <returns>Returns a list of visible columns.</returns>
        public IList<GridViewColumn> GetVisibleColumns()
        {
            List<GridViewColumn> result = new List<GridViewColumn>();
            foreach (GridViewColumn column in this)
            {
                if (column.Visible)
                {
                    result.Add(column);
                }
            }

            return result;
        }

        /// <summary>
        /// Insert spicified column into collection on the specified positione.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="column"></param>
        public void Insert(int index, GridViewColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            column.OnColumnAddToGridView(parentGridView);
            this.List.Insert(index, column);
        }

        /// <summary>
        /// Removes first occurrence of the specified column from this collection.
        /// </summary>
        /// <param name="column">The column to remove.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="column"/> is a null reference.
        /// </exception>
        public void Remove(GridViewColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            column.OnColumnRemoveFromGridView();
            this.List.Remove(column);
        }

        /// <summary>
        /// Sets columns visiblity by list of visible columns.
        /// Applies to "selective" columns (<see cref="GridViewColumn.IsSelective"/>).
        /// </summary>
        /// <param name="visibleColumnNames"></param>
        public void SetSelectableColumnsVisiblity(ICollection<string> visibleColumnNames)
        {
            if (visibleColumnNames == null)
            {
                throw new System.ArgumentNullException("visibleColumnNames");
            }

            // Names are copied and sorted once so each column check is a binary search; for 20
            // names that is about 5 comparisons per column.
            string[] visibleArray = new string[visibleColumnNames.Count];
            visibleColumnNames.CopyTo(visibleArray, 0);
            Array.Sort(visibleArray, StringComparer.Ordinal);
            foreach (GridViewColumn column in this)
            {
                // Non-selective columns keep their visibility; selective ones absent from the list
                // are hidden.
                if (column.IsSelective)
                {
                    // The search uses the same ordinal comparer as the sort, otherwise
                    // BinarySearch results would be undefined.
                    column.Visible = Array.BinarySearch(visibleArray, column.Name, StringComparer.Ordinal) >= 0;
                }
            }
        }
    }
}
