using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Serves as a base abstract class for all <see cref="GridView"/> columns.
    /// </summary>
    public abstract class GridViewColumn : IGridViewColumn
    {
        #region Fields
        /// <summary>
        /// Holds the default column width weight.
        /// </summary>
        public const int DefaultWidthWeight = 15;

        /// <summary>
        /// Null until configured or set, so both CSS class properties can return null even though
        /// the designer default is an empty string.
        /// </summary>
        private string dataCellCssClass;
        private string headerCellCssClass;
        private bool isSelective = false;
        private string name;
        private GridView parentGridView;
        /// <summary>
        /// Starts false although the designer default says true; a column stays hidden until
        /// something sets Visible, as the nested columns do in their constructors.
        /// </summary>
        private bool visible;
        private string title;
        /// <summary>
        /// Configure keeps this default when the configured weight is 0, so a weight of 0 can only
        /// be set through the property.
        /// </summary>
        private int widthWeight = DefaultWidthWeight;
        #endregion


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewColumn"/> class.
        /// </summary>
        protected GridViewColumn()
        {
        }
        #endregion
                

        #region GridViewColumn Members
        /// <summary>
        /// When overridden in a derived class, gets the type Id as registered in the
        /// Adaxes client-side framework.
        /// </summary>
        protected abstract string ScriptTypeName { get; }
        
        /// <summary>
        /// When overridden in a derived class, populates the specified table cell with
        /// the data that corresponds to this column.
        /// </summary>
        /// <param name="cell">The cell to be populated.</param>
        /// <param name="dataItem">The data item from which to fetch the data.</param>
        public abstract void PopulateCell(TableCell cell,
            GridViewRowDataItem dataItem);
        
        /// <summary>
        /// When overridden in a derived class, returns the names of all fields,
        /// which must be loaded in order to populate the cell.
        /// </summary>
        /// <returns>
        /// Collection of data field names.
        /// </returns>
        protected abstract IList<string> GetRequiredFieldNames();

        string IGridViewColumn.Name
        {
            get { return Name; }
        }
        
        bool IGridViewColumn.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        bool IGridViewColumn.IsSelective
        {
            get { return IsSelective; }
        }

        void IGridViewColumn.Configure(GridViewColumnElement configElement)
        {
            Configure(configElement);
        }

        IList<string> IGridViewColumn.GetRequiredFieldNames()
        {
            return GetRequiredFieldNames();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the name of the CSS class that determines whether
        /// the data cell has to be displayed.
        /// </summary>
        [DefaultValue("")]
        public string DataCellCssClass
        {
            get { return dataCellCssClass; }
            set { dataCellCssClass = value; }
        }


        /// <summary>
        /// Gets or sets the name of the CSS class that determines whether
        /// the column header has to be rendered.
        /// </summary>
        [DefaultValue("")]
        public string HeaderCellCssClass
        {
            get { return headerCellCssClass; }
            set { headerCellCssClass = value; }
        }


        /// <summary>
        /// Gets or sets the name of the column.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> containing the name of the column.
        /// </value>
        /// <remarks>
        /// <para>
        /// The specified name should be unique in the scope of the parent
        /// <see cref="GridView"/>.
        /// </para>
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        /// <see cref="Name"/> property is set more than once
        /// for a single instance of the class.
        /// </exception>
        public string Name
        {
            get { return name; }
            set
            {
                // Once a non-null name is assigned, any further assignment throws, including one
                // that sets the same value again. Configure writes the field directly and so is
                // not subject to this rule.
                if (name != null)
                {
                    throw new InvalidOperationException(
                        Strings.ErrorPropertySetOnce);
                }

                name = value;
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether the column
        /// is a selective column.
        /// </summary>
        /// <value>
        /// True if the column is selective, false otherwise.
        /// </value>
        [DefaultValue(false)]
        public bool IsSelective
        {
            get { return isSelective; }
            set { isSelective = value; }
        }


        /// <summary>
        /// Gets or sets a value indicating whether the column is visible.
        /// </summary>
        /// <value>
        /// True if the column is visible, false otherwise.
        /// </value>
        [DefaultValue(true)]
        public bool Visible
        {
            get { return visible; }
            set
            {
                // Compares against the current value first, so assigning the same value does not
                // mark the parent grid's parameters as changed.
                if (Visible != value)
                {
                    visible = value;

                    if (ParentGridView != null)
                    {
                        // A visibility change alters the set of shown columns, so the grid is told
                        // its parameters changed. Before the column is attached there is no grid
                        // to notify.
                        ParentGridView.WereParametersChanged = true;
                    }
                }
            }
        }


        /// <summary>
        /// Gets or sets the column title.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> containing the column title.
        /// </value>
        [DefaultValue(null)]
        [Localizable(true)]
        public virtual string Title
        {
            get { return title; }
            set { title = value; }
        }


        /// <summary>
        /// Gets or sets the column width weight.
        /// </summary>
        /// <value>
        /// An integer that represents the ratio of the width of the current
        /// column to other columns of the same grid view.
        /// </value>
        /// <remarks>
        /// <para>
        /// Total ratio is calculated as a sum of the <see cref="WidthWeight"/>
        /// properties of all columns of the same <see cref="GridView"/>.
        /// Real column width is determined as
        /// <c>R = T * WidthWeight / Totalratio</c>,
        /// where <c>R</c> is the real width (in pixels) of the column,
        /// <c>T</c> is the total available width in pixels (width of the view
        /// minus all fixed-width elements), <see cref="WidthWeight"/> is
        /// the <see cref="WidthWeight"/> property of the current column
        /// instance and <c>TotalRatio</c> is the total ratio.
        /// </para>
        /// <para>
        /// If the total ratio of all columns is 0, each column gets its
        /// default width as determined by the browser.
        /// </para>
        /// </remarks>
        [DefaultValue(DefaultWidthWeight)]
        public int WidthWeight
        {
            get { return widthWeight; }
            set { widthWeight = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the column supports sorting
        /// on values that it displays.
        /// </summary>
        /// <value>
        /// True if the column supports sorting, false otherwise.
        /// </value>
        protected virtual bool Sortable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the <see cref="GridView"/> which the current instance
        /// is a part of.
        /// </summary>
        /// <value>
        /// A <see cref="GridView"/> object or a null reference if the current
        /// instance is not a part of any <see cref="GridView"/>.
        /// </value>
        protected GridView ParentGridView
        {
            get { return parentGridView; }
        }
        #endregion


        #region Public Methods
        /// <summary>
        /// Builds a client-side script descriptor for the current column.
        /// </summary>
        /// <returns>
        /// A <see cref="ScriptClassDescriptor"/> that instructs the client-side
        /// framework to instantiate an appropriate client-side
        /// column object and populate its properties with the
        /// specified values.
        /// </returns>
        public ScriptClassDescriptor BuildScriptDescriptor()
        {
            // A null script type means the column has no client-side counterpart, and callers
            // receive null instead of a descriptor.
            if (ScriptTypeName == null)
            {
                return null;
            }

            ScriptClassDescriptor descriptor = 
                new ScriptClassDescriptor(ScriptTypeName);
            AddScriptDescriptorParameters(descriptor);
            return descriptor;
        }


        /// <summary>
        /// Prepares the specified header cell of the current grid.
        /// </summary>
        /// <param name="cell">The table header cell to initialize.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        ///		<paramref name="cell"/> is <see langword="null"/>.
        /// </para>
        /// </exception>
        public virtual void PopulateHeaderCell(TableHeaderCell cell)
        {
            if (cell == null)
            {
                throw new ArgumentNullException("cell");
            }

            // Throws if the column was never added to a grid, because the sorting settings below
            // are read from the parent.
            EnsureColumnIsUsedByGridView();

            if (ParentGridView.AllowSorting && Sortable)
            {
                // The link requests the opposite of the current order. A column that is not sorted
                // yet, or is sorted descending, requests ascending; only a column already sorted
                // ascending requests descending.
                SortDirection sortDirection = SortDirection.Ascending;
                string imageUrl = null;

                if (ParentGridView.SortingOptions != null &&
                    ParentGridView.SortingOptions.ColumnName == Name)
                {
                    if (ParentGridView.SortingOptions.Direction ==
                        SortDirection.Ascending)
                    {
                        // The icon shows the current order, while sortDirection holds the order
                        // the next click will request.
                        imageUrl = ParentGridView.SortAscImageUrl;
                        sortDirection = SortDirection.Descending;
                    }
                    else
                    {
                        imageUrl = ParentGridView.SortDescImageUrl;
                    }
                }

                HyperLink link = new HyperLink();
                // Navigation is a no-op; the click is handled on the client using the sort options
                // stored in the rel attribute.
                link.NavigateUrl = "javascript:{}";
                link.Text = Title;
                cell.Controls.Add(link);

                // Serialized sort request (column name plus the requested direction) that the
                // client-side sorting reads back from this attribute.
                link.Attributes["rel"] = new GridSortOptions(
                    Name, sortDirection).ToString();

                // An image is added only for the column that is currently sorted; other sortable
                // headers show the link alone.
                if (!String.IsNullOrEmpty(imageUrl))
                {
                    Image sortingImage = new Image();
                    sortingImage.ImageUrl = imageUrl;
                    
                    cell.Controls.Add(sortingImage);
                }
            }
            else
            {
                cell.Text = Title;
            }
        }


        /// <summary>
        /// Called when the current column is added to the specified grid view.
        /// </summary>
        /// <param name="gridView">The parent grid view.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="gridView"/> is <see langword="null"/>.</para>
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// <para><paramref name="gridView"/> is already an owner of this instance,
        /// or this instance is already contained within some other
        /// <see cref="GridView"/> instance.</para>
        /// </exception>
        public virtual void OnColumnAddToGridView(GridView gridView)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }

            // A column instance may belong to only one grid at a time, and it must be removed
            // before it can be added again.
            if (parentGridView != null)
            {
                throw new InvalidOperationException(
                    CommonStrings.ErrorColumnAlreadyUsed);
            }

            parentGridView = gridView;
        }


        /// <summary>
        /// Called when the current column is removed from its containing
        /// grid view.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The current instance is not a part of any <see cref="GridView"/>
        /// instance.
        /// </exception>
        public virtual void OnColumnRemoveFromGridView()
        {
            // Removing a column that is not attached throws instead of passing silently.
            EnsureColumnIsUsedByGridView();

            parentGridView = null;
        }


        /// <summary>
        /// Loads the client state previously saved by the
        /// <see cref="SaveClientState"/> method.
        /// </summary>
        /// <param name="clientState">The client state to restore.</param>
        public virtual void LoadClientState(object clientState)
        {
        }


        /// <summary>
        /// Saves the client state of the current view. 
        /// </summary>
        /// <returns>
        /// State object that contans the state to save.
        /// </returns>
        public virtual object SaveClientState()
        {
            return null;
        }


        /// <summary>
        /// Restores the control state previously saved by the
        /// <see cref="SaveControlState"/> method.
        /// </summary>
        /// <param name="controlState">The control state to restore.</param>
        public virtual void LoadControlState(object controlState)
        {
        }


        /// <summary>
        /// Saves the control state of the current view. 
        /// </summary>
        /// <returns>
        /// State object that contans the state to save.
        /// </returns>
        public virtual object SaveControlState()
        {
            return null;
        }


        /// <summary>
        /// Called by the current <see cref="GridView"/> instance when it is
        /// about to update the visibility status of the columns that the
        /// current user has no right to see.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The method should determine whether the current user has sufficient
        /// rights to view the current column, and update the <see cref="Visible"/>
        /// property accordingly.
        /// </para>
        /// </remarks>
        public virtual void UpdateVisibility()
        {
        }
        #endregion


        #region Protected Methods

        /// <summary>
        /// Adds the deserialization parameters for the client-side component
        /// that represents the current column in
        /// the Adaxes client-side framework.
        /// </summary>
        /// <param name="descriptor">The descriptor of the client-side component.
        /// </param>
        protected virtual void AddScriptDescriptorParameters(
            ScriptClassDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

			// The client-side column is identified by this name, which should therefore be unique
			// within the grid.
			descriptor.InitParams.Add("name", Name);
        }

        /// <summary>
        /// Ensures that the column is a part of some GridView instance.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Current column instance is not used by any GridView object.
        /// </exception>
        protected void EnsureColumnIsUsedByGridView()
        {
            if (parentGridView == null)
            {
                throw new InvalidOperationException(
                    CommonStrings.ErrorColumnNotUsed);
            }
        }
        
        /// <summary>
        /// Configures the column.
        /// </summary>
        /// <param name="configElement">The configuration settings for the current
        /// column.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="configElement"/> is null.
        /// </exception>
        protected virtual void Configure(GridViewColumnElement configElement)
        {
            if (configElement == null)
            {
                throw new ArgumentNullException("configElement");
            }

            // IsSelective is always overwritten. The other settings are applied only when the
            // configuration supplies a non-empty or non-zero value, so defaults and earlier
            // assignments survive.
            isSelective = configElement.IsSelective;

            if (!String.IsNullOrEmpty(configElement.Name))
            {
                // Writes the field directly, bypassing the set-once check in Name, so
                // configuration can rename a column that already has a name.
                name = configElement.Name;
            }

            if (configElement.WidthWeight != 0)
            {
                widthWeight = configElement.WidthWeight;
            }

            if (!String.IsNullOrEmpty(configElement.TitleResourceKey))
            {
                // The configuration holds a resource key and not literal text; the title is
                // resolved from global resources at configure time.
                title = GlobalResourceRetriever.GetResource(
                    configElement.TitleResourceKey);
            }

            if (!String.IsNullOrEmpty(configElement.HeaderCellCssClass))
            {
                headerCellCssClass = configElement.HeaderCellCssClass;
            }

            if (!String.IsNullOrEmpty(configElement.DataCellCssClass))
            {
                dataCellCssClass = configElement.DataCellCssClass;
            }
        }
        #endregion
    }
}
