using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	/// <summary>
	/// Represents row for the GridView control bind with the <see cref="GridViewRowDataItem"/>.
	/// </summary>
	public class GridViewDataRow : TableRow, INamingContainer
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GridViewDataRow"/> class.
		/// </summary>
		/// <param name="dataItem">Row data item.</param>
		/// <exception cref="ArgumentNullException">dataItem is null.</exception>
		public GridViewDataRow(GridViewRowDataItem dataItem)
		{
			// The row is bound to one data item for its whole life; the field is readonly and
			// never null.
			if (dataItem == null) throw new ArgumentNullException("dataItem");
			this.dataItem = dataItem;
		}

		/// <summary>
		/// Gets the data item that binds to this row.
		/// </summary>
		/// <value>The data item that binds to this row.</value>
		public GridViewRowDataItem DataItem
		{
			get
			{
				return dataItem;
			}
		}

		/// <summary>
		/// Dataitem which is bound with this row.
		/// </summary>
		private readonly GridViewRowDataItem dataItem;
	}
}
