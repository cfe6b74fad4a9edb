using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Represents a data row of the <see cref="GridView"/>.
    /// </summary>
    public class GridDataRow : TableRow, INamingContainer
    {
        /// <summary>
        /// Fixed at construction and never null, so column code can always read the row's data.
        /// </summary>
        private readonly GridViewRowDataItem dataItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridDataRow"/> class.
        /// </summary>
        /// <param name="dataItem">The data item used as a source for row.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="dataItem"/> is a null reference.
        /// </exception>
        public GridDataRow(GridViewRowDataItem dataItem)
        {
            // A row cannot exist without its data item.
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }
            
            this.dataItem= dataItem;
        }

        /// <summary>
        /// Gets the data item whose data are used to populate the row.
        /// </summary>
        public GridViewRowDataItem DataItem
        {
            get { return dataItem; }
        }
    }
}
