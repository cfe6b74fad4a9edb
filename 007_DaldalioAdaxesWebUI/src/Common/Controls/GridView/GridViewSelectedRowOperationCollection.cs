using System;
using System.Collections.Generic;
using System.Collections;

using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	/// <summary>
	/// Represents collection of <see cref="GridViewSelectedRowOperation"/>.
	/// </summary>
	public class GridViewSelectedRowOperationCollection :
		CollectionBase,
		ICollection<IGridViewSelectedRowOperation>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GridViewSelectedRowOperationCollection"/> class.
		/// </summary>
		/// <param name="parentGridView">The parent grid view.</param>
		public GridViewSelectedRowOperationCollection(GridView parentGridView)
		{
			// A null grid is accepted here and is passed to each operation as it is added.
			this.parentGridView = parentGridView;
		}

		#region ICollection members

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.
		/// </returns>
		IEnumerator<IGridViewSelectedRowOperation> IEnumerable<IGridViewSelectedRowOperation>.GetEnumerator()
		{
			foreach (IGridViewSelectedRowOperation operation in this)
			{
				yield return operation;
			}
		}

		/// <summary>
		/// Adds the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		void ICollection<IGridViewSelectedRowOperation>.Add(IGridViewSelectedRowOperation item)
		{
			// A non-GridViewSelectedRowOperation throws InvalidCastException, since the typed Add
			// does the work.
			Add((GridViewSelectedRowOperation)item);
		}

		/// <summary>
		/// Determines whether [contains] [the specified item].
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>
		/// 	<c>true</c> if [contains] [the specified item]; otherwise, <c>false</c>.
		/// </returns>
		bool ICollection<IGridViewSelectedRowOperation>.Contains(IGridViewSelectedRowOperation item)
		{
			return Contains((GridViewSelectedRowOperation)item);
		}

		/// <summary>
		/// Copies to.
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="arrayIndex">Index of the array.</param>
		void ICollection<IGridViewSelectedRowOperation>.CopyTo(IGridViewSelectedRowOperation[] array, int arrayIndex)
		{
			List.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Removes the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns></returns>
		bool ICollection<IGridViewSelectedRowOperation>.Remove(IGridViewSelectedRowOperation item)
		{
			// Removal through the interface goes through the typed Remove, which calls
			// OnOperationRemoveFromGridView.
			int index = IndexOf((GridViewSelectedRowOperation)item);
			if (index < 0) return false;

			Remove((GridViewSelectedRowOperation)item);
			return true;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is read-only.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is read-only; otherwise, <c>false</c>.
		/// </value>
		bool ICollection<IGridViewSelectedRowOperation>.IsReadOnly
		{
			get { return false; }
		}
		#endregion

		#region Props

		/// <summary>
		/// Gets the <see cref="Daldalio.Adaxes.Web.UI.Common.Controls.GridView.GridViewSelectedRowOperation"/> with the specified index.
		/// </summary>
		public GridViewSelectedRowOperation this[int index]
		{
			get
			{
				return (GridViewSelectedRowOperation)List[index];
			}
		}
		#endregion

		#region Services

		/// <summary>
		/// Adds the specified operation in the end of operation collection.
		/// </summary>
		/// <param name="operation">Operation.</param>
		/// <returns></returns>
		public int Add(GridViewSelectedRowOperation operation)
		{
			if (operation == null) throw new ArgumentNullException("operation");

			// The operation is bound to the grid before it enters the list, so it knows its parent
			// grid from the moment it is stored.
			operation.OnOperationAddToGridView(this.parentGridView);

			return List.Add(operation);
		}


		/// <summary>
		/// Determines whether the specified with specified name exists in operation.
		/// </summary>
		/// <param name="operation">The operation name.</param>
		/// <returns></returns>
		public bool Contains(GridViewSelectedRowOperation operation)
		{
			return List.Contains(operation);
		}


		/// <summary>
		/// Copies opration to the specified <paramref name="array"/>, 
		/// starting at the specified index within the <paramref name="array"/> .
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="index">Index.</param>
		public void CopyTo(GridViewSelectedRowOperation[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Gets the index of the specified operation in operation collection.
		/// </summary>
		/// <param name="operation">The operation name.</param>
		/// <returns></returns>
		public int IndexOf(GridViewSelectedRowOperation operation)
		{
			return List.IndexOf(operation);
		}

		/// <summary>
		/// Inserts the operation in operation collection on the specified position.
		/// </summary>
		/// <param name="index">Position.</param>
		/// <param name="operation">Operation.</param>
		public void Insert(int index, GridViewSelectedRowOperation operation)
		{
			if (operation == null) throw new ArgumentNullException("operation");

			operation.OnOperationAddToGridView(this.parentGridView);

			List.Insert(index, operation);
		}

		/// <summary>
		/// Removes the specified in parameter operation in operation collection.
		/// </summary>
		/// <param name="operation">Operation.</param>
		public void Remove(GridViewSelectedRowOperation operation)
		{
			if (operation == null) throw new ArgumentNullException("operation");

			// The operation is unbound even when it isn't in the collection, because List.Remove
			// ignores missing items.
			operation.OnOperationRemoveFromGridView();

			List.Remove(operation);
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
