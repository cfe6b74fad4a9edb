using System;
using System.Web;
using System.Web.UI.WebControls;
using Resources;    
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// A column that displays the name of an object with its icon.
    /// </summary>
    public class ObjectNameColumn : GridViewColumn
    {
        /// <summary>
        /// CSS class applied to the icon cell of the inner table built when an icon is shown.
        /// </summary>
        private const string iconCellObjectClass = "icon";
        private const string objectNameCellCssClass = "oname";

        /// <summary>
        /// Fields the data source must load for every row; the name column needs them regardless of
        /// which property columns are visible.
        /// </summary>
        private static readonly string[] requiredFieldNames = new string[] {
            "name",
            "objectClass",
            "userAccountControl",
            "adm-Enabled"
        };

        private bool displayIcons = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectNameColumn"/> class.
        /// </summary>
        public ObjectNameColumn()
        {
            // Not selective, so SetSelectableColumnsVisiblity never hides this column.
            IsSelective = false;
            Visible = true;
            // The column name is fixed as "name"; a collection rejects a second column with the
            // same name.
            Name = "name";
        }

        /// <summary>
        /// Gets or sets the header text for the column. Setting to null or empty property value
        /// sets the title to default value.
        /// </summary>
        /// <value></value>
        /// <returns>Header text of the column. <see cref="Strings.Name"/> value is a default value.</returns>
        public override string Title
        {
            get
            {
                string title = base.Title;
                // An empty title falls back to the localized default, so clearing the title
                // restores "Name".
                if (String.IsNullOrEmpty(title))
                {
                    title = Strings.Name;
                }
                return title;
            }
            set
            {
                base.Title = value;
            }
        }

        /// <summary>
        /// Gets a full name of the type that is responsible for column processing on client side.
        /// </summary>
        protected override string ScriptTypeName
        {
            // No client-side script type is attached to this column.
            get { return null; }
        }

        /// <summary>
        /// Indicates that this column can sort <see cref="GridView"/> contents 
        /// and is valid for all property types.
        /// </summary>
        protected override bool Sortable
        {
            get { return true; }
        }

        /// <summary>
        /// Populates the data cell by controls that correctly represent
        /// current column data.
        /// </summary>
        /// <param name="cell">The cell to populate.</param>
        /// <param name="dataItem">The data item is used as a data source.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="cell"/> is a null reference or
        /// <paramref name="dataItem"/> is a null reference.
        /// </exception>
        public override void PopulateCell(TableCell cell, GridViewRowDataItem dataItem)
        {
            if (cell == null)
            {
                throw new ArgumentNullException("cell");
            }
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            // Rows that are not object rows leave the cell empty instead of failing.
            GridViewObjectRowDataItem objDataItem = dataItem as GridViewObjectRowDataItem;
            if (objDataItem == null)
            {
                return;
            }

            DataCellControlsCreator creator = CreateDataCellControlsCreator(objDataItem);
            // Data items that are neither directory nor unavailable objects produce no creator, so
            // the cell stays empty.
            if (creator == null)
            {
                return;
            }

            Image iconImage = null;
            // The icon is created only when icons are enabled and the row has an icon name;
            // otherwise only the name is rendered.
            if (DisplayIcons && !String.IsNullOrEmpty(objDataItem.Icon))
            {
                iconImage = creator.CreateIconImage();
            }

            WebControl nameCntrl;
            if (!ParentGridView.DoNotDisplayLinks)
            {
                // Unavailable objects return no link, so the label fallback below is what they
                // always get.
                nameCntrl = creator.CreateObjectNameLink();
                if (nameCntrl == null)
                {
                    nameCntrl = creator.CreateObjectNameLabel();
                }
            }
            else
            {
                nameCntrl = creator.CreateObjectNameLabel();
            }

            if (iconImage == null)
            {
                // Display name only.
                cell.Controls.Add(nameCntrl);
                return;
            }

            // Display icon and name.
            Table table = new Table();
            cell.Controls.Add(table);
            TableRow row = new TableRow();
            table.Rows.Add(row);

            TableCell iconCell = new TableCell();
            row.Cells.Add(iconCell);
            iconCell.Controls.Add(iconImage);
            iconCell.CssClass = iconCellObjectClass;

            TableCell nameCell = new TableCell();
            row.Cells.Add(nameCell);
            nameCell.Controls.Add(nameCntrl);
            nameCell.CssClass = objectNameCellCssClass;
        }

        /// <summary>
        /// Gets an array containing attributes that are necessary to populate
        /// data cells for current column.
        /// </summary>
        /// <returns></returns>
        protected override IList<string> GetRequiredFieldNames()
        {
            return requiredFieldNames;
        }

        /// <summary>
        /// Gets or sets a value indicating whether object icons should be displayed.
        /// </summary>
        /// <value>Use <c>true</c> to display object icons in addition to object name,
        /// otherwise, <c>false</c>.</value>
        public bool DisplayIcons
        {
            get { return displayIcons; }
            set { displayIcons = value; }
        }

        /// <summary>
        /// Chooses the creator by the runtime type of the data item; returns null for any other
        /// type.
        /// </summary>
        internal virtual DataCellControlsCreator CreateDataCellControlsCreator(
            GridViewObjectRowDataItem dataItem)
        {
            DirectoryGridViewRowDataItem dirObjItem = dataItem as DirectoryGridViewRowDataItem;
            if (dirObjItem != null)
            {
                return new DirectoryObjectControlsCreator(dirObjItem);
            }
            UnavailableObjectGridViewRowDataItem unavailableObjItem =
                dataItem as UnavailableObjectGridViewRowDataItem;
            if (unavailableObjItem != null)
            {
                return new UnavailableObjectControlsCreator(unavailableObjItem);
            }

            return null;
        }

        /// <summary>
        /// Builds the icon, link and label controls for one row; subclasses decide the link and the
        /// icon alternate text.
        /// </summary>
        internal abstract class DataCellControlsCreator
        {
            private GridViewObjectRowDataItem dataItem;

            protected DataCellControlsCreator(GridViewObjectRowDataItem dataItem)
            {
                this.dataItem = dataItem;
            }

            public GridViewObjectRowDataItem DataItem
            {
                get { return dataItem; }
            }

            public Image CreateIconImage()
            {
                Image image = new Image();
                image.ImageUrl = GlobalConstants.BuildObjectTypeIconUrl(DataItem.Icon);
                image.AlternateText = GetIconTitle();
                // Icons are always rendered at 16x16 pixels whatever the source image size.
                image.Width = Unit.Pixel(16);
                image.Height = Unit.Pixel(16);
                return image;
            }

            public abstract HyperLink CreateObjectNameLink();

            public Label CreateObjectNameLabel()
            {
                Label label = new Label();
                // The name is HTML-encoded before it is placed in the label text.
                label.Text = HttpUtility.HtmlEncode(DataItem.Name);
                string toolTip = ToolTip;
                // A null tooltip leaves the ToolTip property unset.
                if (toolTip != null)
                {
                    label.ToolTip = HttpUtility.HtmlEncode(toolTip);
                }
                return label;
            }

            protected abstract string GetIconTitle();

            protected virtual string ToolTip
            {
                get
                {
                    return DataItem.Name;
                }
            }
        }

        class DirectoryObjectControlsCreator : DataCellControlsCreator
        {
            public DirectoryObjectControlsCreator(DirectoryGridViewRowDataItem dataItem)
                : base(dataItem)
            {
            }

            protected override string ToolTip
            {
                get
                {
                    DirectoryGridViewRowDataItem dirDataItem = (DirectoryGridViewRowDataItem)DataItem;
                    // For flat paths the tooltip shows the full object name taken from the path
                    // instead of the plain name.
                    if (dirDataItem.DirectoryObject.Path.PathType == Daldalio.Adaxes.Adsi.AdsPathType.Flat)
                    {
                        return AdsiHelper.GetObjectFullName(dirDataItem.DirectoryObject.Path);
                    }
                    return base.ToolTip;
                }
            }

            public override HyperLink CreateObjectNameLink()
            {
                HyperLink link = new HyperLink();
                // The row key is passed as the "path" query parameter of the detail page.
                link.NavigateUrl = UrlBuilder.BuildUrl(
                    "~/ViewObject.aspx", "path", DataItem.Key);
                link.Text = HttpUtility.HtmlEncode(DataItem.Name);
                string toolTip = ToolTip;
                if (toolTip != null)
                {
                    link.ToolTip = HttpUtility.HtmlEncode(toolTip);
                }
                return link;
            }

            protected override string GetIconTitle()
            {
                return AdsiSchemaHelper.GetObjectClassDisplayName(
                    ((DirectoryGridViewRowDataItem)DataItem).DirectoryObjectType);
            }
        }

        class UnavailableObjectControlsCreator : DataCellControlsCreator
        {
            public UnavailableObjectControlsCreator(UnavailableObjectGridViewRowDataItem dataItem)
                : base(dataItem)
            {
            }

            /// <summary>
            /// Unavailable objects have no detail page, so no link is produced and the caller falls
            /// back to a label.
            /// </summary>
            public override HyperLink CreateObjectNameLink()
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
