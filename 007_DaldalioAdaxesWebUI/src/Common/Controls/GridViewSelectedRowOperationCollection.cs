using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using Daldalio.Adaxes.Web.Common.Controls;
using IGridViewSelectedRowOperation = Daldalio.Adaxes.Web.Common.Controls.IGridViewSelectedRowOperation;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	// Represents a collection of GridViewSelectedRowOperation objects that are used 
	// to specify operations to perform on the selected rows of a GridView control.
	public class GridViewSelectedRowOperationCollection : CollectionBase, ICollection<IGridViewSelectedRowOperation>
	{
		/// <summary>
		/// The owning grid is handed to each operation as it is added or inserted, so every
		/// operation in this collection knows its grid.
		/// </summary>
		private GridView parentGridView;

		public GridViewSelectedRowOperationCollection( GridView parentGridView )
		{
			this.parentGridView = parentGridView;
		}

		/// <summary>
		/// Enumerates the non-generic list and yields each item as the interface type.
		/// </summary>
		IEnumerator<IGridViewSelectedRowOperation> IEnumerable<IGridViewSelectedRowOperation>.GetEnumerator()
		{
			foreach( IGridViewSelectedRowOperation operation in this )
				yield return operation;
		}

		/// <summary>
		/// Only GridViewSelectedRowOperation instances can be added through the interface; any
		/// other implementation fails the cast with InvalidCastException.
		/// </summary>
		void ICollection<IGridViewSelectedRowOperation>.Add( IGridViewSelectedRowOperation item )
		{
			Add( ( GridViewSelectedRowOperation )item );
		}

		/// <summary>
		/// The same cast applies here, so asking about a foreign implementation throws instead of
		/// returning false.
		/// </summary>
		bool ICollection<IGridViewSelectedRowOperation>.Contains( IGridViewSelectedRowOperation item )
		{
			return Contains( ( GridViewSelectedRowOperation )item );
		}

		void ICollection<IGridViewSelectedRowOperation>.CopyTo( IGridViewSelectedRowOperation[] array, int arrayIndex )
		{
			List.CopyTo( array, arrayIndex );
		}

		bool ICollection<IGridViewSelectedRowOperation>.Remove( IGridViewSelectedRowOperation item )
		{
			// Goes through IndexOf and RemoveAt rather than the typed Remove, and calls
			// OnOperationRemoveFromGridView only when the item is found.
			int index = IndexOf( ( GridViewSelectedRowOperation )item );
			// A missing item is reported as false instead of throwing.
			if( index < 0 )
				return false;

			this[ index ].OnOperationRemoveFromGridView();
			RemoveAt( index );
			return true;
		}

		bool ICollection<IGridViewSelectedRowOperation>.IsReadOnly
		{ get { return false; } }

		/// <summary>
		/// Gets the GridViewSelectedRowOperation object at the specified index within the collection.
		/// </summary>
		public GridViewSelectedRowOperation this[int index]
		{ get { return ( GridViewSelectedRowOperation )List[ index ]; } }

		/// <summary>
		/// Adds the specified GridViewSelectedRowOperation object to the end of the GridViewSelectedRowOperationCollection.
		/// </summary>
		/// <returns>The zero-based index of the GridViewSelectedRowOperation that is added toGridViewSelectedRowOperationCollection.</returns>
		public int Add( GridViewSelectedRowOperation operation )
		{
			if( operation == null )
				throw new ArgumentNullException( "operation" );

			// The operation is attached to the grid before it is stored; if the attach throws, the
			// list is left unchanged.
			operation.OnOperationAddToGridView( parentGridView );
			return List.Add( operation );
		}

		/// <summary>
		/// Determines whether the specified GridViewSelectedRowOperation object exists in this GridViewSelectedRowOperationCollection.
		/// </summary>
		public bool Contains( GridViewSelectedRowOperation operation )
		{
			return List.Contains( operation );
		}

		/// <summary>
		/// Copies the GridViewSelectedRowOperation objects in this GridViewSelectedRowOperationCollection
		/// to the specified array, beginning at the specified index in the array.
		/// </summary>
		public void CopyTo( GridViewSelectedRowOperation[] array, int index )
		{
			List.CopyTo( array, index );
		}

		/// <summary>
		/// Gets the index of the specified GridViewSelectedRowOperation object.
		/// </summary>
		/// <returns>The index of the specifiedGridViewSelectedRowOperation object, or -1 if the specified object does not exist in this GridViewSelectedRowOperationCollection.</returns>
		public int IndexOf( GridViewSelectedRowOperation operation )
		{
			return List.IndexOf( operation );
		}

		/// <summary>
		/// Inserts the specified GridViewSelectedRowOperation object into this GridViewSelectedRowOperationCollection at the specified index.
		/// </summary>
		public void Insert( int index, GridViewSelectedRowOperation operation )
		{
			if( operation == null )
				throw new ArgumentNullException( "operation" );

			// The attach step runs before the insert, the same as in Add.
			operation.OnOperationAddToGridView( parentGridView );
			List.Insert( index, operation );
		}

		/// <summary>
		/// Removes the specified GridViewSelectedRowOperation object from the GridViewSelectedRowOperationCollection.
		/// </summary>
		public void Remove( GridViewSelectedRowOperation operation )
		{
			if( operation == null )
				throw new ArgumentNullException( "operation" );

			// The detach notification runs even when the operation is not in the list, because
			// List.Remove silently ignores missing items.
			operation.OnOperationRemoveFromGridView();
			List.Remove( operation );
		}
	}
}
