namespace Daldalio.Adaxes.Web.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Web;
    using System.Web.Script.Serialization;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using global::Resources;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Directory;
    using Daldalio.Adaxes.Web.UI.Core;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// Column used to display information about an entry specified by Object GUID.
    /// </summary>
    public class GridObjectGuidColumn : DataControlField, IGridColumn
    {
        /// <summary>
        /// View state accessor instance for convenient work with view state.
        /// </summary>
        private ViewStateAccessor viewStateAccessor;

        /// <summary>
        /// List of object types.
        /// <para>
        /// Initial value: empty <see cref="List{T}"/>.
        /// </para>
        /// </summary>
        private List<DirectoryObjectType> objectTypes;

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public IDictionary<string, object> ClientParameters
        {
            // Throws InvalidOperationException when LinkUrlFormat, ServicePath or
            // ServiceMethodName is empty, so these three must be set before the grid asks for
            // client parameters.
            get
            {
                EnsurePropertyIsNotEmpty(LinkUrlFormat, "LinkUrlFormat");
                EnsurePropertyIsNotEmpty(ServicePath, "ServicePath");
                EnsurePropertyIsNotEmpty(ServiceMethodName, "ServiceMethodName");

                // Optional settings are added only when they are not empty, so the client sees a
                // key as missing rather than as an empty string.
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("name", Name);

                if (!String.IsNullOrEmpty(DescriptionLabelCssClass))
                {
                    parameters.Add("descriptionLabelCssClass", DescriptionLabelCssClass);
                }

                if (!String.IsNullOrEmpty(DescriptionProperty))
                {
                    parameters.Add("descriptionProperty", DescriptionProperty);
                }

                if (!String.IsNullOrEmpty(IconCssClass))
                {
                    parameters.Add("iconCssClass", IconCssClass);
                }

                if (!String.IsNullOrEmpty(NameProperty))
                {
                    parameters.Add("nameProperty", NameProperty);
                }

                // Control.ResolveUrl turns app-relative paths such as "~/x.aspx" into client URLs;
                // this needs the column to be attached to a control already.
                parameters.Add("linkUrlFormat", Control.ResolveUrl(LinkUrlFormat));

                if (!String.IsNullOrEmpty(ObjectTypeIconsDir))
                {
                    parameters.Add("objectTypeIconsDir", Control.ResolveUrl(ObjectTypeIconsDir));
                }

                // Object types are passed as a JSON string produced with the custom converter, and
                // are left out entirely when the list is empty.
                if (ObjectTypes.Count > 0)
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    serializer.RegisterConverters(new JavaScriptConverter[] { new DirectoryObjectTypeConverter() });
                    parameters.Add("objectTypes", serializer.Serialize(ObjectTypes));
                }

                parameters.Add("servicePath", Control.ResolveUrl(ServicePath));
                parameters.Add("serviceMethodName", ServiceMethodName);

                // This type name picks the client-side column implementation.
                parameters.Add("type", "Daldalio.Adaxes.ObjectGuidColumn");
                if (!String.IsNullOrEmpty(UnknownObjectIcon))
                {
                    parameters.Add("unknownObjectIcon", UnknownObjectIcon);
                }

                return parameters;
            }
        }

        /// <summary>
        /// Gets or sets whether the column is optional and may be dynamically chosen to be visible or not.
        /// <para>
        /// Initial value: false.
        /// </para>
        /// </summary>
        /// <value><see langword="true" /> if this column is optional;
        /// otherwise, <see langword="false" />.</value>
        public bool IsSelective
        {
            // All values live in this field's view state, so they survive postbacks; each setter
            // calls OnFieldChanged only when the value really changes.
            get { return this.ViewStateAccessor.GetValue<bool>("IsSelective", false); }
            set
            {
                if (this.IsSelective != value)
                {
                    this.ViewStateAccessor.SetValue<bool>("IsSelective", value);
                    this.OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the column.
        /// </summary>
        /// <value>The name of the column.</value>
        public string Name
        {
            get { return this.ViewStateAccessor.GetValue<string>("Name", String.Empty); }
            set
            {
                if (Name != value)
                {
                    this.ViewStateAccessor.SetValue<string>("Name", value);
                    this.OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Gets the required properties.
        /// </summary>
        /// <returns>The array of required properties.</returns>
        public string[] GetRequiredProperties()
        {
            // The value returned is the property the grid must load for each row; an empty name
            // throws.
            EnsurePropertyIsNotEmpty(ObjectGuidPropertyName, "ObjectGuidPropertyName");

            return new[] { this.ObjectGuidPropertyName };
        }

        /// <summary>
        /// Gets or sets the title of the column.
        /// </summary>
        /// <value>The title of the column.</value>
        public string Title
        {
            get
            {
                // If no title is stored, the display name of the GUID property is looked up
                // instead, so the title follows ObjectGuidPropertyName unless one is set
                // explicitly.
                string result = ViewStateAccessor.GetValue<string>("Title", String.Empty);

                if (String.IsNullOrEmpty(result))
                {
                    result = AdsiSchemaHelper.GetPropertyDisplayName(ObjectGuidPropertyName, null);
                }

                return result;
            }
            set
            {
                if (Title != value)
                {
                    this.ViewStateAccessor.SetValue<string>("Title", value);
                    this.OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets how wide (relative to other columns) this column should be.
        /// <para>
        /// Initial value: 10.
        /// </para>
        /// </summary>
        /// <value>How wide this column should be.</value>
        public int WidthWeight
        {
            get { return this.ViewStateAccessor.GetValue<int>("WidthWeight", 10); }
            set
            {
                if (this.WidthWeight != value)
                {
                    this.ViewStateAccessor.SetValue<int>("WidthWeight", value);
                    this.OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the CSS class for description labels.
        /// </summary>
        /// <value>The CSS class for description labels.</value>
        [DefaultValue("")]
        public string DescriptionLabelCssClass
        {
            get { return this.ViewStateAccessor.GetValue<string>("DescriptionLabelCssClass", String.Empty); }
            set
            {
                if (this.DescriptionLabelCssClass != value)
                {
                    this.ViewStateAccessor.SetValue<string>("DescriptionLabelCssClass", value);
                    this.OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the directory entry description property.
        /// <para>
        /// Initial value: empty string.
        /// </para>
        /// </summary>
        /// <value>The name of the directory entry description property.</value>
        [DefaultValue("")]
        public string DescriptionProperty
        {
            get { return this.ViewStateAccessor.GetValue<string>("DescriptionProperty", string.Empty); }
            set
            {
                if (this.DescriptionProperty != value)
                {
                    this.ViewStateAccessor.SetValue<string>("DescriptionProperty", value);
                    this.OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the CSS class for type icons.
        /// <para>
        /// Initial value: empty string.
        /// </para>
        /// </summary>
        /// <value>The CSS class for type icons.</value>
        [DefaultValue("")]
        public string IconCssClass
        {
            get { return this.ViewStateAccessor.GetValue<string>("IconCssClass", string.Empty); }
            set
            {
                if (this.IconCssClass != value)
                {
                    this.ViewStateAccessor.SetValue<string>("IconCssClass", value);
                    this.OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the text that is displayed in the header of the column.
        /// </summary>
        /// <value>The header text of the column.</value>
        public override string HeaderText
        {
            get
            {
                string result = base.HeaderText;

                // Header fallback order: explicit HeaderText, then Title, then the schema display
                // name.
                if (string.IsNullOrEmpty(result))
                {
                    result = Title;
                }

                return result;
            }
            set
            {
                base.HeaderText = value;
            }
        }

        /// <summary>
        /// Gets or sets the URL for directory entry links.
        /// <para>
        /// Initial value: empty string.
        /// </para>
        /// </summary>
        /// <value>The URL for directory entry links.</value>
        [DefaultValue("")]
        [UrlProperty]
        public string LinkUrlFormat
        {
            get { return this.ViewStateAccessor.GetValue<string>("LinkUrlFormat", string.Empty); }
            set
            {
                if (this.LinkUrlFormat != value)
                {
                    this.ViewStateAccessor.SetValue<string>("LinkUrlFormat", value);
                    this.OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the directory entry name property.
        /// <para>
        /// Initial value: empty string.
        /// </para>
        /// </summary>
        /// <value>The name of the directory entry name property.</value>
        [DefaultValue("")]
        public string NameProperty
        {
            get { return this.ViewStateAccessor.GetValue<string>("NameProperty", string.Empty); }
            set
            {
                if (this.NameProperty != value)
                {
                    this.ViewStateAccessor.SetValue<string>("NameProperty", value);
                    this.OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the multi-valued directory entry's
        /// property with list of Object GUID to be shown.
        /// <para>
        /// Initial value: empty string.
        /// </para>
        /// </summary>
        /// <value>The name of the object GUID property.</value>
        [DefaultValue("")]
        public string ObjectGuidPropertyName
        {
            get { return this.ViewStateAccessor.GetValue<string>("ObjectGuidPropertyName", string.Empty); }
            set
            {
                if (this.ObjectGuidPropertyName != value)
                {
                    this.ViewStateAccessor.SetValue<string>("ObjectGuidPropertyName", value);
                    this.OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Gets the directory types of entries that are allowed to be shown.
        /// <para>
        /// Initial value: empty collection.
        /// </para>
        /// </summary>
        /// <value>The directory types allowed.</value>
        public ICollection<DirectoryObjectType> ObjectTypes
        {
            // Created lazily and not stored in view state, so entries added in code have to be
            // added again on every request.
            get
            {
                if (objectTypes == null)
                {
                    objectTypes = new List<DirectoryObjectType>();
                }

                return objectTypes;
            }
        }

        /// <summary>
        /// Gets or sets the path to dir of icons for directory entry types.
        /// <para>
        /// Initial value: empty string.
        /// </para>
        /// </summary>
        /// <value>The path to dir of icons for directory entry types.</value>
        [DefaultValue("")]
        public string ObjectTypeIconsDir
        {
            get { return this.ViewStateAccessor.GetValue<string>("ObjectTypeIconsDir", string.Empty); }
            set
            {
                if (this.ObjectTypeIconsDir != value)
                {
                    this.ViewStateAccessor.SetValue<string>("ObjectTypeIconsDir", value);
                    this.OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the service's method that gets information
        /// about directory entries specified by Object GUIDs.
        /// <para>
        /// Initial value: empty string.
        /// </para>
        /// </summary>
        /// <value>The name of the service's method.</value>
        [DefaultValue("")]
        public string ServiceMethodName
        {
            get { return this.ViewStateAccessor.GetValue<string>("ServiceMethodName", string.Empty); }
            set
            {
                if (this.ServiceMethodName != value)
                {
                    this.ViewStateAccessor.SetValue<string>("ServiceMethodName", value);
                    this.OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the path to the web service being used.
        /// <para>
        /// Initial value: empty string.
        /// </para>
        /// </summary>
        /// <value>The path to the web service.</value>
        [DefaultValue("")]
        [UrlProperty]
        public string ServicePath
        {
            get { return this.ViewStateAccessor.GetValue<string>("ServicePath", string.Empty); }
            set
            {
                if (this.ServicePath != value)
                {
                    this.ViewStateAccessor.SetValue<string>("ServicePath", value);
                    this.OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the icon file name for directory entry types that did not match any of specified object types.
        /// <para>
        /// Initial value: empty string.
        /// </para>
        /// </summary>
        /// <value>The icon file name for directory entry types that did not match any of specified object types.</value>
        [DefaultValue("")]
        public string UnknownObjectIcon
        {
            get { return this.ViewStateAccessor.GetValue<string>("UnknownObjectIcon", string.Empty); }
            set
            {
                if (this.UnknownObjectIcon != value)
                {
                    this.ViewStateAccessor.SetValue<string>("UnknownObjectIcon", value);
                    this.OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Created on first use over this field's ViewState.
        /// </summary>
        private ViewStateAccessor ViewStateAccessor
        {
            get
            {
                if (viewStateAccessor == null)
                {
                    viewStateAccessor = new ViewStateAccessor(this.ViewState);
                }
                return viewStateAccessor;
            }
        }

        /// <summary>
        /// Initializes the cell for job.
        /// </summary>
        /// <param name="cell">The <see cref="DataControlFieldCell"/> instance to be initialized.</param>
        /// <param name="cellType">The <see cref="DataControlCellType"/> of the specified cell.</param>
        /// <param name="rowState">The <see cref="DataControlRowState"/> of the specified cell.</param>
        /// <param name="rowIndex">The index of the grid row being initialized.</param>
        public override void InitializeCell(DataControlFieldCell cell, DataControlCellType cellType,
            DataControlRowState rowState, int rowIndex)
        {
            if (cell == null)
            {
                throw new ArgumentNullException("cell");
            }

            // Only data cells defer their content to data binding, while header and footer cells
            // keep the base behaviour.
            base.InitializeCell(cell, cellType, rowState, rowIndex);

            if (cellType == DataControlCellType.DataCell)
            {
                cell.DataBinding += this.Cell_DataBinding;
            }
        }

        /// <summary>
        /// Creates a new instance of the type.
        /// </summary>
        /// <returns>A new <see cref="GridObjectGuidColumn"/> instance.</returns>
        protected override DataControlField CreateField()
        {
            return new GridObjectGuidColumn();
        }

        private static void EnsurePropertyIsNotEmpty(string propertyValue, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyValue))
            {
                string message = global::Resources.Strings.ErrorRequiredPropertyEmptyTemplate;

                message = ExceptionHelper.FormatMessage(message, propertyName, typeof(GridObjectGuidColumn).FullName);

                throw new InvalidOperationException(message);
            }
        }

        private void InsertControlsForUnavailableObjectCell(TableCell cell)
        {
            // The icon is shown only when a file name is given; it is combined with
            // ObjectTypeIconsDir without resolving "~", whereas the client parameters resolve that
            // path.
            if (!string.IsNullOrEmpty(UnknownObjectIcon))
            {
                Image unknownObjectIcon = new Image();
                unknownObjectIcon.AlternateText = Strings.NA;
                unknownObjectIcon.ImageUrl = VirtualPathUtility.Combine(ObjectTypeIconsDir, UnknownObjectIcon);
                unknownObjectIcon.CssClass = IconCssClass;
                cell.Controls.Add(unknownObjectIcon);
            }

            Label unknownObjectLabel = new Label();
            unknownObjectLabel.Text = global::Resources.Strings.NA;
            cell.Controls.Add(unknownObjectLabel);
        }

        private void Cell_DataBinding(object sender, EventArgs e)
        {
            TableCell cell = (TableCell)sender;

            // A cell with no naming container or no DirectoryObjectInfo item shows the "not
            // available" placeholder.
            Control container = cell.NamingContainer;
            if (container == null)
            {
                InsertControlsForUnavailableObjectCell(cell);
                return;
            }

            DirectoryObjectInfo griddedObjectInfo = DataBinder.GetDataItem(container) as DirectoryObjectInfo;
            if (griddedObjectInfo == null)
            {
                InsertControlsForUnavailableObjectCell(cell);
                return;
            }

            // If the property is missing or not a byte array the cell stays empty, which is
            // different from the placeholder used when there is no item.
            byte[] objectGuids = griddedObjectInfo.GetSingleValueProperty(ObjectGuidPropertyName) as byte[];

            if (objectGuids == null)
            {
                return;
            }

            // The server writes only a loading text and the raw GUID bytes as Base64 in a hidden
            // field; the client script then asks the service to fill in the real content.
            Label loadingLabel = new Label();
            loadingLabel.Text = global::Resources.Strings.Loading;
            cell.Controls.Add(loadingLabel);

            HiddenField objectGuidContainer = new HiddenField();
            objectGuidContainer.Value = Convert.ToBase64String(objectGuids);
            cell.Controls.Add(objectGuidContainer);
        }
    }
}
