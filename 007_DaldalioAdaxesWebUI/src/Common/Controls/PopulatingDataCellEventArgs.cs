using System;

using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Provides data for <see cref="T:Daldalio.Adaxes.Web.UI.Common.Controls.DirectoryGridView">DirectoryGridView's</see>
	/// events related to populating data cells.
	/// </summary>
	public class PopulatingDataCellEventArgs : EventArgs
	{
		/// <summary>
		/// The constructor rejects null for both the cell and the data item, so handlers can use
		/// them without checking.
		/// </summary>
		private System.Web.UI.WebControls.TableCell cell;
		private DirectoryGridViewRowDataItem dataItem;
		/// <summary>
		/// Starts false, so the cell is filled the standard way unless a handler sets this to true
		/// after filling it itself.
		/// </summary>
		private bool isCellPopulated;

		/// <summary>
		/// Initializes a new instance of the <see cref="PopulatingDataCellEventArgs"/> class.
		/// </summary>
		/// <param name="cell">The cell that is about to be populated with data.</param>
		/// <param name="dataItem">The data item to be bound to the specified cell.</param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="cell"/> or <paramref name="dataItem"/> is null.
		/// </exception>
		public PopulatingDataCellEventArgs( System.Web.UI.WebControls.TableCell cell, DirectoryGridViewRowDataItem dataItem )
		{
			if( cell == null ) throw new ArgumentNullException( "cell" );
			if( dataItem == null ) throw new ArgumentNullException( "dataItem" );
			this.dataItem = dataItem;
			this.cell = cell;
		}

		/// <summary>
		/// Gets the reference to the cell that is about to be populated with data.
		/// </summary>
		public System.Web.UI.WebControls.TableCell Cell
		{
			get { return cell; }
		}

		/// <summary>
		/// Gets the data item to be bound to the <see cref="Cell"/>.
		/// </summary>
		public DirectoryGridViewRowDataItem DataItem
		{
			get { return dataItem; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the required for
		/// <see cref="PopulatingDataCell">PopulatingDataCell</see>
		/// event cell population action was performed or the cell is populated by standard way.
		/// </summary>
		public bool IsCellPopulated
		{
			get { return isCellPopulated; }
			set { isCellPopulated = value; }
		}
	}
}
