/*
 * Grid column that shows the parent container of each row's object. For a directory item with a
 * parent path it shows the name extracted from that path, with the parent display name as tooltip.
 * That name is a link to the parent's view page, or a label when the grid disables links. Any
 * other row gets the encoded display name as plain text. The column is hidden by default, has no
 * sort fields and needs no extra fetched properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
  public class ParentObjectGridViewColumn : GridViewColumn
  {
    /// <summary>
    /// Shared empty array, so GetRequiredFieldNames asks the grid for no properties.
    /// </summary>
    private static readonly string[] requiredFieldNames = new string[] { };

    public ParentObjectGridViewColumn()
    {
      Name = "parent";
      IsSelective = true;
      Visible = false;
    }

    public override string Title
    {
      get
      {
        string title = base.Title;
        if (String.IsNullOrEmpty(title))
          title = EmbeddedStrings.Parent;
        return title;
      }
      set
      {
        base.Title = value;
      }
    }

    protected override string ScriptTypeName
    {
      get
      {
        return null;
      }
    }

    protected override string ExportFieldName
    {
      get
      {
        return "parent";
      }
    }

    protected override ReadOnlyCollection<string> SortFieldNames
    {
      get
      {
        return EmptySortFieldNames;
      }
    }

    public override void PopulateCell(TableCell cell, GridViewRowDataItem dataItem)
    {
      if (cell == null)
        throw new ArgumentNullException("cell");
      if (dataItem == null)
        throw new ArgumentNullException("dataItem");

      // A row without a parent display name leaves the cell empty, even when a parent path exists.
      string parentDisplayName = dataItem.ParentDisplayName;
      if (parentDisplayName == null)
        return;
      DirectoryGridViewRowDataItem directoryDataItem = dataItem as DirectoryGridViewRowDataItem;
      if (directoryDataItem != null)
      {
        AdsPath objectParentPath = directoryDataItem.ParentObjectPath;
        if (objectParentPath != null)
        {
          // The shown text comes from the path, not from the display name, which is used only as
          // the tooltip.
          string objectName = HttpUtility.HtmlEncode(AdsiHelper.ExtractObjectName(objectParentPath));
          string tooltipText = parentDisplayName;
          if (!ParentGridView.DoNotDisplayLinks)
          {
            System.Web.UI.WebControls.HyperLink parentobjectLink = new System.Web.UI.WebControls.HyperLink();
            parentobjectLink.NavigateUrl = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", objectParentPath.ToString());
            parentobjectLink.Text = objectName;
            parentobjectLink.ToolTip = tooltipText;
            cell.Controls.Add(parentobjectLink);
          }
          else
          {
            Label parentObjectLabel = new Label();
            parentObjectLabel.Text = objectName;
            parentObjectLabel.ToolTip = tooltipText;
            cell.Controls.Add(parentObjectLabel);
          }
          // Returning here keeps the fallback below from also setting the cell's Text.
          return;
        }
      }

      // Falls back to the plain display name when the row is not a directory item or has no parent
      // path. It is HTML-encoded before going into Cell.Text.
      cell.Text = HttpUtility.HtmlEncode(parentDisplayName);
    }

    protected override IList<string> GetRequiredFieldNames()
    {
      return requiredFieldNames;
    }
  }
}
