/*
 * Renders the name cell of a directory grid. For each row it picks a controls creator by the row's
 * data-item type, and that creator builds the optional icon or user photo, the name as a link or a
 * plain label, and, for directory objects, a details popup. PopulateCell lays these parts into the
 * cell, putting icon and name side by side in a one-row table when an icon exists. The column is
 * sortable by the directory name properties and asks the grid to fetch the properties the creators
 * and the popup read, adding thumbnailPhoto when photos replace icons.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Web.Utils;

using Resources;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
  public class ObjectNameColumn : GridViewColumn
  {
    private const string objectNameIconCssClass = "grid-nameC-icon";
    private const string objectNameTextCssClass = "grid-nameC-text";

    private bool displayIcons = true;
    private bool displayPhotoInsteadIcon;
    private int photoWidth;
    private int photoHeight;

    public ObjectNameColumn()
    {
      IsSelective = false;
      Visible = true;
      Name = "name";
    }

    /// <summary>
    /// Falls back to the localized Name string when no title was set; an empty title set here also
    /// yields the fallback.
    /// </summary>
    public override string Title
    {
      get
      {
        string title = base.Title;
        if (String.IsNullOrEmpty(title))
          title = EmbeddedStrings.Name;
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

    protected override bool Sortable
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Builds a new list on each read: the directory name properties first, then "name" last. With
    /// two name properties the result has three entries, and the capacity Count + 1 fits exactly.
    /// </summary>
    protected override ReadOnlyCollection<string> SortFieldNames
    {
      get
      {
        List<string> sortFields = new List<string>(DirectoryObjectInfo.NameProperties.Count + 1);
        sortFields.AddRange(DirectoryObjectInfo.NameProperties);
        sortFields.Add("name");
        return sortFields.AsReadOnly();
      }
    }

    public override void PopulateCell(TableCell cell, GridViewRowDataItem dataItem)
    {
      if (cell == null)
        throw new ArgumentNullException("cell");
      if (dataItem == null)
        throw new ArgumentNullException("dataItem");
      // The fixed ID lets the details popup below name this cell as its trigger element, so it
      // must be set before TriggerElementID is copied from it.
      cell.ID = "NCell";

      DataCellControlsCreator controlsCreator = CreateDataCellControlsCreator(dataItem);
      // Rows that are neither directory items nor unavailable-object items get no creator, and the
      // cell stays empty apart from its ID.
      if (controlsCreator == null)
      {
        return;
      }

      Image iconImage = null;
      // iconImage stays null when icons are off, and CreateIconImage can also return null when the
      // item has no icon.
      if (DisplayIcons)
      {
        iconImage = controlsCreator.CreateIconImage(this);
      }

      WebControl nameControl;
      // When links are allowed, an item whose creator returns no link (unavailable objects) falls
      // back to a label, so nameControl is not null past this point.
      if (!ParentGridView.DoNotDisplayLinks)
      {
        nameControl = controlsCreator.CreateObjectNameLink();
        if (nameControl == null)
        {
          nameControl = controlsCreator.CreateObjectNameLabel();
        }
      }
      else
        nameControl = controlsCreator.CreateObjectNameLabel();

      HtmlUtils.AddCssClass(nameControl, "long-text-correct-wrap");

      // Without an icon the name goes straight into the cell. Otherwise a nested one-row table
      // puts icon and name in separate cells, styled by the two CSS class constants.
      if (iconImage == null)
      {
        cell.Controls.Add(nameControl);
      }
      else
      {
        Table tableControl = new Table();
        cell.Controls.Add(tableControl);
        TableRow tableRowControl = new TableRow();
        tableControl.Rows.Add(tableRowControl);
        TableCell iconTableCell = new TableCell();
        tableRowControl.Cells.Add(iconTableCell);
        iconTableCell.Controls.Add(iconImage);
        iconTableCell.CssClass = objectNameIconCssClass;
        TableCell nameTableCell = new TableCell();
        tableRowControl.Cells.Add(nameTableCell);
        nameTableCell.CssClass = objectNameTextCssClass;
        nameTableCell.Controls.Add(nameControl);
      }

      // Only the directory-object creator returns a panel; it is added to the cell and bound at
      // once, so its data source is read during population.
      ObjectDetailsPopupPanel objectDetailsPanel = controlsCreator.CreateObjectDetailsPanel();
      if (objectDetailsPanel != null)
      {
        objectDetailsPanel.TriggerElementID = cell.ID;
        cell.Controls.Add(objectDetailsPanel);
        objectDetailsPanel.DataBind();
      }
    }

    /// <summary>
    /// Combines the directory object's required properties with those the details popup reads,
    /// without removing duplicates between the two. thumbnailPhoto is requested only in photo mode,
    /// because CreatePhotoImage reads it from the object.
    /// </summary>
    protected override IList<string> GetRequiredFieldNames()
    {
      List<string> requiredFields = new List<string>(DirectoryObjectInfo.RequiredPropertyNames.Count + ObjectDetailsPopupPanel.RequiredProperties.Length + 1);
      requiredFields.AddRange(DirectoryObjectInfo.RequiredPropertyNames);
      requiredFields.AddRange(ObjectDetailsPopupPanel.RequiredProperties);

      if (DisplayPhotoInsteadIcon)
        requiredFields.Add("thumbnailPhoto");

      return requiredFields;
    }

    protected override string ExportFieldName
    {
      get
      {
        return "name";
      }
    }

    /// <summary>
    /// Indicates whether to display the icons for objects or not.
    /// </summary>
    public bool DisplayIcons
    {
      get
      {
        return displayIcons;
      }
      set
      {
        displayIcons = value;
      }
    }

    /// <summary>
    /// Indicates whether to display the photo instead of the icon. 
    /// The photo is displayed only for the user objects and only if the photo exists. 
    /// Otherwise, the icon is displayed.
    /// </summary>
    public bool DisplayPhotoInsteadIcon
    {
      get
      {
        return displayPhotoInsteadIcon;
      }
      set
      {
        displayPhotoInsteadIcon = value;
      }
    }

    /// <summary>
    /// Gets or sets the width (in pixels) of the photo. 
    /// </summary>
    public int PhotoWidth
    {
      get
      {
        return photoWidth;
      }
      set
      {
        photoWidth = value;
      }
    }

    /// <summary>
    /// Gets or sets the height (in pixels) of the photo.
    /// </summary>
    public int PhotoHeight
    {
      get
      {
        return photoHeight;
      }
      set
      {
        photoHeight = value;
      }
    }

    /// <summary>
    /// Chooses the creator by the runtime type of the row, checking the directory item type first,
    /// and returns null for any other type. Being internal virtual, it can be overridden to supply
    /// other creators.
    /// </summary>
    internal virtual DataCellControlsCreator CreateDataCellControlsCreator(GridViewRowDataItem dataItem)
    {
      DirectoryGridViewRowDataItem directoryDataItem = dataItem as DirectoryGridViewRowDataItem;
      if (directoryDataItem != null)
      {
        return new DirectoryObjectControlsCreator(directoryDataItem);
      }
      else
      {
        UnavailableObjectGridViewRowDataItem unavailableDataItem = dataItem as UnavailableObjectGridViewRowDataItem;
        if (unavailableDataItem != null)
        {
          return new UnavailableObjectControlsCreator(unavailableDataItem);
        }
      }

      return null;
    }

    /// <summary>
    /// Base for per-row builders of the cell's parts. It holds the row item and supplies the icon,
    /// the label and the default tooltip, while subclasses decide the link, the icon title and
    /// whether a details panel exists.
    /// </summary>
    internal abstract class DataCellControlsCreator
    {
      #region Read Only Fields

      private GridViewRowDataItem dataItem;
      #endregion

      public abstract System.Web.UI.WebControls.HyperLink CreateObjectNameLink();

      protected abstract string GetIconTitle();

      protected DataCellControlsCreator(GridViewRowDataItem dataItem)
      {
        this.dataItem = dataItem;
      }

      public GridViewRowDataItem DataItem
      {
        get
        {
          return this.dataItem;
        }
      }

      /// <summary>
      /// Defaults to the item's name; CreateObjectNameLabel skips the tooltip only when this
      /// returns null.
      /// </summary>
      protected virtual string ToolTip
      {
        get
        {
          return DataItem.Name;
        }
      }

      /// <summary>
      /// Returns null when the item carries no icon name, which makes PopulateCell drop the icon
      /// table. Otherwise it returns a fixed 16 by 16 pixel image whose alternate text comes from
      /// GetIconTitle.
      /// </summary>
      public virtual Image CreateIconImage(ObjectNameColumn column)
      {
        if (string.IsNullOrEmpty(DataItem.Icon))
        {
          return null;
        }

        return new Image
        {
          ImageUrl = CommonImages.BuildObjectTypeIconUrl(DataItem.Icon),
          AlternateText = GetIconTitle(),
          // Actually the main purpose of Width and Height attributes is to tell the browser to reserve required space before loading the actual image.
          // Now AlternateText is provided in case the images are not loaded.
          Width = new Unit(16, UnitType.Pixel),
          Height = new Unit(16, UnitType.Pixel)
        };
      }

      /// <summary>
      /// Text and tooltip are HTML-encoded because Label renders its Text without encoding.
      /// </summary>
      public Label CreateObjectNameLabel()
      {
        Label result = new Label();

        result.Text = HttpUtility.HtmlEncode(DataItem.Name);

        string tooltip = this.ToolTip;
        if (tooltip != null)
        {
          result.ToolTip = HttpUtility.HtmlEncode(tooltip);
        }

        return result;
      }

      public virtual ObjectDetailsPopupPanel CreateObjectDetailsPanel()
      {
        return null;
      }
    }

    private class DirectoryObjectControlsCreator : DataCellControlsCreator
    {
      public DirectoryObjectControlsCreator(DirectoryGridViewRowDataItem dataItem)
        : base(dataItem)
      {
      }

      /// <summary>
      /// Shows the photo only when the column is in photo mode and the object is a person; every
      /// other case uses the base type icon, which may be null.
      /// </summary>
      public override Image CreateIconImage(ObjectNameColumn column)
      {
        DirectoryGridViewRowDataItem directoryDataItem = (DirectoryGridViewRowDataItem)DataItem;
        if (column.DisplayPhotoInsteadIcon &&
            AdsiSchemaHelper.IsPerson(directoryDataItem.DirectoryObject))
        {
          return CreatePhotoImage(column, directoryDataItem);
        }
        else
        {
          return base.CreateIconImage(column);
        }
      }

      /// <summary>
      /// Links to the object's view page, passing the item key as the "path" query value.
      /// </summary>
      public override System.Web.UI.WebControls.HyperLink CreateObjectNameLink()
      {
        System.Web.UI.WebControls.HyperLink result = new System.Web.UI.WebControls.HyperLink();

        result.NavigateUrl = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", DataItem.Key);
        result.Text = HttpUtility.HtmlEncode(DataItem.Name);

        string tooltip = this.ToolTip;
        if (tooltip != null)
        {
          result.ToolTip = HttpUtility.HtmlEncode(tooltip);
        }

        return result;
      }

      public override ObjectDetailsPopupPanel CreateObjectDetailsPanel()
      {
        return new ObjectDetailsPopupPanel
          {
            DataSource = ((DirectoryGridViewRowDataItem)DataItem).DirectoryObject
          };
      }

      /// <summary>
      /// Returns an empty string rather than null, so the null checks pass and an empty tooltip is
      /// assigned to the links and labels of directory objects.
      /// </summary>
      protected override string ToolTip
      {
        get
        {
          return String.Empty;
        }
      }

      protected override string GetIconTitle()
      {
        return AdsiSchemaHelper.GetObjectClassDisplayName(DataItem.Type);
      }

      /// <summary>
      /// When the object holds thumbnailPhoto, its bytes go into the application cache under a
      /// fresh GUID in its default hyphenated form, with five minutes of absolute expiry, and that
      /// GUID goes into the image URL as "guid"; without a photo no guid is added. Width and height
      /// are set on the image and also passed in the query, and an overlay file name is added when
      /// GetOverlay returns one. For example, a 48 by 48 column showing a disabled user yields
      /// width=48, height=48, a guid and overlay=disabled.overlay.small.png.
      /// </summary>
      private static Image CreatePhotoImage(ObjectNameColumn column, DirectoryGridViewRowDataItem dataItem)
      {
        Guid? photoGuid = null;
        if (dataItem.DirectoryObject.Contains("thumbnailPhoto"))
        {
          byte[] photoData = dataItem.DirectoryObject.GetPropertyValue<byte[]>("thumbnailPhoto");
          photoGuid = Guid.NewGuid();
          HttpContext.Current.Cache.Add(
            photoGuid.Value.ToString(String.Empty, CultureInfo.InvariantCulture),
            photoData,
            null,
            DateTime.Now.AddMinutes(5),
            TimeSpan.Zero,
            System.Web.Caching.CacheItemPriority.Normal,
            null);
        }

        Image photoImage = new Image();

        photoImage.Width = column.PhotoWidth;
        photoImage.Height = column.PhotoHeight;
        NameValueCollection photoUrlQuery = new NameValueCollection();
        photoUrlQuery.Add("width", column.PhotoWidth.ToString(CultureInfo.InvariantCulture));
        photoUrlQuery.Add("height", column.PhotoHeight.ToString(CultureInfo.InvariantCulture));
        if (photoGuid.HasValue)
          photoUrlQuery.Add("guid", photoGuid.Value.ToString(String.Empty, CultureInfo.InvariantCulture));
        string overlay = GetOverlay(dataItem.DirectoryObject);
        if (overlay != null)
          photoUrlQuery.Add("overlay", overlay);
        photoImage.ImageUrl = UrlBuilder.BuildUrl("~/ObjectImage.ashx", photoUrlQuery);

        return photoImage;
      }

      /// <summary>
      /// A disabled account takes precedence over an expired one; an object that is neither gets no
      /// overlay.
      /// </summary>
      private static string GetOverlay(DirectoryObjectInfo objectInfo)
      {
        if (objectInfo.Disabled)
        {
          return "disabled.overlay.small.png";
        }
        else if (objectInfo.IsAccountExpired())
        {
          return "expired.overlay.small.png";
        }

        return null;
      }
    }

    /// <summary>
    /// Creator for rows whose object is unavailable. It offers no link, so the name is shown as a
    /// label, its icon title is the unavailable-object string, and it keeps the base class's null
    /// details panel.
    /// </summary>
    private class UnavailableObjectControlsCreator : DataCellControlsCreator
    {
      public UnavailableObjectControlsCreator(UnavailableObjectGridViewRowDataItem dataItem)
        : base(dataItem)
      {
      }

      public override System.Web.UI.WebControls.HyperLink CreateObjectNameLink()
      {
        return null;
      }

      protected override string GetIconTitle()
      {
        return Strings.UnavailableObject;
      }
    }
  }
}
