/*
 * Event data carrying the cell being populated and its directory row item, both of which must be
 * non-null. It also holds a flag, false at first, that a handler can set to report that it filled
 * the cell itself.
 */
using System;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
  public class PopulatingDataCellEventArgs : EventArgs
  {
    private DirectoryGridViewRowDataItem dataItem;
    private TableCell cell;
    private bool isCellPopulated;

    public PopulatingDataCellEventArgs(TableCell cell, DirectoryGridViewRowDataItem dataItem)
    {
      if (cell == null)
        throw new ArgumentNullException("cell");
      if (dataItem == null)
        throw new ArgumentNullException("dataItem");

      this.dataItem = dataItem;
      this.cell = cell;
    }

    public TableCell Cell
    {
      get
      {
        return cell;
      }
    }

    public DirectoryGridViewRowDataItem DataItem
    {
      get
      {
        return dataItem;
      }
    }

    public bool IsCellPopulated
    {
      get
      {
        return isCellPopulated;
      }
      set
      {
        isCellPopulated = value;
      }
    }
  }
}
