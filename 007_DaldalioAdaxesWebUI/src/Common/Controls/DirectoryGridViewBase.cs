using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Favorites.Controls;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Serves as a base class for all grid views that present the contents
    /// of the underlying Directory.
    /// </summary>
    public abstract class DirectoryGridViewBase : GridView
    {
        #region Nested Types
        /// <summary>
        /// Star toggle column. It has no client-side script type and needs only the objectGuid
        /// field to be loaded.
        /// </summary>
        private class FavoritesGridViewColumn : GridViewColumn
        {
            private string favoriteTriggerCallbackRequestHandlerKey;
            private static readonly string[] requiredFieldName = 
                new string[] { "objectGuid" };

            public FavoritesGridViewColumn()
            {
                IsSelective = false;
                Visible = true;
                Name = FavoritesColumnName;
                // A weight of 1 against the default of 15 keeps this narrow icon column small when
                // the widths are split.
                WidthWeight = 1;
            }
            
            protected override string ScriptTypeName
            {
                get 
                { 
                    return null;
                }
            }

            public override void PopulateCell(TableCell cell, GridViewRowDataItem dataItem)
            {
                // Two row kinds are supported. Directory rows carry the GUID among the loaded
                // values, and unavailable-object rows carry it as a Guid. Any other row leaves the
                // cell empty.
                DirectoryGridViewRowDataItem o = dataItem as DirectoryGridViewRowDataItem;
                UnavailableObjectGridViewRowDataItem uo = dataItem as UnavailableObjectGridViewRowDataItem;

                byte[] objGuid;
                string objName;
                if (o != null)
                {
                    // If objectGuid was not loaded the GUID is null, and the switch is still
                    // rendered with a null ObjectId.
                    objGuid = o.Values.ContainsKey(
                        "objectGuid") ?
                        (byte[])o.Values["objectGuid"] :
                        null;
                    objName = o.Name;
                }
                else if (uo != null)
                {
                    objGuid = uo.ObjectGuid.ToByteArray();
                    objName = uo.Name;
                }
                else
                {
                    return;
                }

                FavoriteSwitch fSwitch = new FavoriteSwitch();
                // The same fixed ID in every row does not collide, assuming each cell is its own
                // naming scope.
                fSwitch.ID = "FSwitch";

                fSwitch.CallbackRequestHandlerKey =
                    FavoriteTriggerCallbackRequestHandlerKey;

                fSwitch.OnIconUrl = "~/Images/" + "star.active.png";
                fSwitch.OffIconUrl = "~/Images/" + "star.png";

                fSwitch.ObjectId = objGuid;
                fSwitch.ObjectName = objName;

                cell.Controls.Add(fSwitch);
            }

            protected override IList<string> GetRequiredFieldNames()
            {
                return requiredFieldName;
            }

            public override void UpdateVisibility()
            {
                base.UpdateVisibility();

                if (Visible)
                {
                    IHttpContext httpContext = HttpContextImpl.GetCurrent(System.Web.HttpContext.Current);
                    AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(httpContext);
                    // Favourites belong to the signed-in user's own directory object, so the
                    // column is hidden when there is none. It only ever hides the column here and
                    // never shows it.
                    if (userInfo.AdmObject == null)
                    {
                        Visible = false;
                    }
                }
            }

            public string FavoriteTriggerCallbackRequestHandlerKey
            {
                get { return favoriteTriggerCallbackRequestHandlerKey; }
                set { favoriteTriggerCallbackRequestHandlerKey = value; }
            }

        }

        /// <summary>
        /// Shows the parent of each row's object. It is hidden by default and selective, so the
        /// user has to opt in.
        /// </summary>
        private class ParentObjectGridViewColumn : GridViewColumn
        {
            private readonly static string[] requiredFieldNames = new string[0];

            public ParentObjectGridViewColumn()
            {
                Name = ObjectParentColumnName;
                IsSelective = true;
                Visible = false;
            }

            public override string Title
            {
                get
                {
                    string title = base.Title;
                    // Falls back to the localized "Parent" text when no title was configured.
                    if (String.IsNullOrEmpty(title))
                    {
                        title = CommonStrings.Parent;
                    }
                    return title;
                }
                set
                {
                    base.Title = value;
                }
            }           

            protected override string ScriptTypeName
            {
                get { return null; }
            }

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

                // Rows that are not object rows get an empty cell.
                GridViewObjectRowDataItem objectDataItem = dataItem as GridViewObjectRowDataItem;
                if (objectDataItem == null)
                {
                    return;
                }

                string parentName = objectDataItem.ParentDisplayName;
                if (parentName == null)
                {
                    return;
                }
                
                DirectoryGridViewRowDataItem directoryItem =
                    objectDataItem as DirectoryGridViewRowDataItem;

                // A link or label with a short name and a full-name tooltip is rendered only when
                // a parent path is known. Otherwise the cell shows the plain display name.
                if (directoryItem != null)
                {
                    AdsPath parentPath = directoryItem.ParentObjectPath;
                    if (parentPath != null)
                    {
                        // DoNotDisplayLinks switches the same content to a non-clickable label,
                        // keeping the text and tooltip.
                        if (!ParentGridView.DoNotDisplayLinks)
                        {
                            HyperLink hyperLink = new HyperLink();

                            hyperLink.NavigateUrl =
                                UrlBuilder.BuildUrl("~/ViewObject.aspx",
                                "path", parentPath.ToString());
                            hyperLink.Text = AdsiHelper.ExtractObjectName(
                                parentPath);
                            hyperLink.ToolTip = parentName;

                            cell.Controls.Add(hyperLink);
                        }
                        else
                        {
                            Label label = new Label();
                            label.Text = AdsiHelper.ExtractObjectName(
                                parentPath);
                            label.ToolTip = parentName;
                            cell.Controls.Add(label);
                        }
                        // Stops here so the plain-text fallback below does not also set cell.Text.
                        return;
                    }
                }

                cell.Text = System.Web.HttpUtility.HtmlEncode(parentName);
            }

            protected override IList<string> GetRequiredFieldNames()
            {
                return requiredFieldNames;            
            }
        }
        #endregion


        #region Constants
        /// <summary>
        /// Name of the Favorites column.
        /// </summary>
        public const string FavoritesColumnName = "favorites";

        ///<summary>
        /// Name of the Common name column.
        /// </summary>
        public const string ObjectNameColumnName = "name";

        /// <summary>
        /// Name of the Parent column.
        /// </summary>
        public const string ObjectParentColumnName = "parent";
        #endregion


        #region Fields
        private FavoritesGridViewColumn favoritesColumn;
        private ObjectNameColumn objectNameColumn;
        #endregion


        #region Overridden Members to replace ObjName column

        /// <summary>
        /// Does specific view settings if this grid view is being displayed
        /// in print view.
        /// </summary>
        public override void MakeForPrintView()
        {
            base.MakeForPrintView();

            // Favourite toggles are interactive, so they are removed from the print layout.
            DisplayFavoritesColumn = false;
        }

        /// <summary>
        /// Initializes the custom collection of columns to which the
        /// custom columns will be added to, if needed.
        /// </summary>
        protected override GridViewColumnCollection CreateColumns()
        {
            GridViewColumnCollection columns = base.CreateColumns();

            // Column order here is the display order: favourites, then name, then parent.
            columns.Add(FavoritesColumn);
            columns.Add(ObjectNameColumn);
            columns.Add(new ParentObjectGridViewColumn());

            return columns;
        }
        #endregion


        #region Properties

        #region Favorites Column Properties
        /// <summary>
        /// Gets or sets a value indicating
        /// whether the Favorites column must be shown.
        /// </summary>
        /// <value>
        /// True if the Favorites column must be shown, false otherwise.
        /// </value>
        [DefaultValue(false)]
        public bool DisplayFavoritesColumn
        {
            get { return FavoritesColumn.Visible; }
            set { FavoritesColumn.Visible = value; }
        }

        /// <summary>
        /// Gets or sets the name of the callback handler 
        /// used to process toggling a "favorite" switch displayed 
        /// in the Favorites column.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> containig the name a callback handler.
        /// </value>
        public string FavoriteTriggerCallbackRequestHandlerKey
        {
            get { return FavoritesColumn.FavoriteTriggerCallbackRequestHandlerKey; }
            set { FavoritesColumn.FavoriteTriggerCallbackRequestHandlerKey = value; }
        }

        /// <summary>
        /// Gets or sets the name of the CSS class that determines whether
        /// the column header has to be rendered.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> containing the name of the CSS class.
        /// </value>
        [DefaultValue("")]
        public string FavoritesColumnHeaderCellCssClass
        {
            get { return FavoritesColumn.HeaderCellCssClass; }
            set { FavoritesColumn.HeaderCellCssClass = value; }
        }


        /// <summary>
        /// Gets or sets the name of the CSS class that determines whether
        /// the data cell has to be displayed.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> containing the name of the CSS class.
        /// </value>
        [DefaultValue("")]
        public string FavoritesColumnDataCellCssClass
        {
            get { return FavoritesColumn.DataCellCssClass; }
            set { FavoritesColumn.DataCellCssClass = value; }
        }
        #endregion


        #region Object Name Column-Related Properties
        /// <summary>
        /// Gets or sets a value indicating
        /// whether to display object type icons in the "Name" column.
        /// </summary>
        /// <value>
        /// True if object type icons must displayed in the "Name" column,
        /// false otherwise.
        /// </value>
        [DefaultValue(true)]
        public bool DisplayObjectTypeIcons
        {
            get { return ObjectNameColumn.DisplayIcons; }
            set { ObjectNameColumn.DisplayIcons = value; }
        }


        /// <summary>
        /// Gets or sets the name of the CSS class that determines whether
        /// the column header has to be rendered.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> containing the name of the CSS class.
        /// </value>
        [DefaultValue("")]
        public string ObjectNameColumnHeaderCellCssClass
        {
            get { return ObjectNameColumn.HeaderCellCssClass; }
            set { ObjectNameColumn.HeaderCellCssClass = value; }
        }


        /// <summary>
        /// Gets or sets the name of the CSS class that determines whether
        /// the data cell has to be displayed.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> containing the name of the CSS class.
        /// </value>
        [DefaultValue("")]
        public string ObjectNameColumnDataCellCssClass
        {
            get { return ObjectNameColumn.DataCellCssClass; }
            set { ObjectNameColumn.DataCellCssClass = value; }
        }


        /// <summary>
        /// Gets or sets the width weight of the "Name" column.
        /// </summary>
        /// <value>
        /// An integer that represents the width weight of the column.
        /// </value>
        [DefaultValue(0)]
        public int ObjectNameColumnWidthWeight
        {
            get { return ObjectNameColumn.WidthWeight; }
            set { ObjectNameColumn.WidthWeight = value; }
        }

        #endregion       

        #endregion

        #region Private Properties
        /// <summary>
        /// Created lazily so the column properties can be set before CreateColumns runs, and
        /// CreateColumns then adds this same instance.
        /// </summary>
        private FavoritesGridViewColumn FavoritesColumn
        {
            get
            {
                if (favoritesColumn == null)
                {
                    favoritesColumn = new FavoritesGridViewColumn();
                }

                return favoritesColumn;
            }
        }
        
        private ObjectNameColumn ObjectNameColumn
        {
            get
            {
                if (objectNameColumn == null)
                {
                    // Goes through the virtual factory so derived grids can substitute their own
                    // name column.
                    objectNameColumn = CreateObjectNameColumn();
                }

                return objectNameColumn;
            }
        }
        #endregion


        #region Protected Methods
        
        /// <summary>
        /// Creates an instance of the <see cref="ObjectNameColumn"/> class
        /// that represents the name column.
        /// </summary>
        /// <returns>
        /// A newly created <see cref="ObjectNameColumn"/> instance.
        /// </returns>
        protected virtual ObjectNameColumn CreateObjectNameColumn()
        {
            return new ObjectNameColumn();
        }
        #endregion
    }
}
