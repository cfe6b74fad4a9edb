using System;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Configuration;
using System.Collections.Generic;
using System.Configuration;
using Daldalio.Adaxes.Utils;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Represents a column that displays values of a <see cref="DirectoryPropertyColumn"/>.
    /// The data in this column is displayed using object's property name (the name
    /// is extracted from the GridView data source). The filed also supports sorting
    /// if the GridView data source can display directory object properties.
    /// </summary>
    public class DirectoryPropertyColumn : GridViewColumn
    {
        private string propertyName;

        /// <summary>
        /// Occurs when the <see cref="PopulateCell"/> method is called.
        /// </summary>
        public event EventHandler<PopulatingDataCellEventArgs> PopulatingDataCell;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryPropertyColumn"/> class.
        /// </summary>
        /// <remarks>
        /// The column will not display any directory property until
        /// <see cref="GridViewColumn.Name"/> or <see cref="PropertyName"/> property
        /// are not initialized.
        /// </remarks>
        public DirectoryPropertyColumn()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryPropertyColumn"/> class.
        /// </summary>
        /// <param name="propertyName">Represents a directory property the column will display.
        /// </param>
        /// <remarks>
        /// This constructor also intitialize the unique name of the new column with
        /// the property name.
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="propertyName"/> is a null reference or empty string.
        /// </exception>
        public DirectoryPropertyColumn(string propertyName)
        {
            // Rejects null or empty so the column always has a property and a name.
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
            this.propertyName = propertyName;
            // The column name equals the property name, so two columns for one property cannot
            // share a collection.
            Name = propertyName;
        }

        /// <summary>
        /// Gets or sets the header text for the column. Setting to null or empty property value
        /// sets the title to default value.
        /// </summary>
        /// <value></value>
        /// <returns>Header text of the column. Property display name
        /// will be used by default.</returns>
        public override string Title
        {
            get
            {
                if (!String.IsNullOrEmpty(base.Title))
                {
                    return base.Title;
                }
                // Without an explicit title the schema display name of the property is used; with
                // no property the title is empty.
                if (!String.IsNullOrEmpty(PropertyName))
                {
                    return AdsiSchemaHelper.GetPropertyDisplayName(PropertyName, null);
                }
                return String.Empty;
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
            get { return null; }
        }

        /// <summary>
        /// Indicates whether this column can sort <see cref="GridView"/> contents 
        /// according to current coulumn property.
        /// </summary>
        protected override bool Sortable
        {
            get
            {
                ADSTYPEENUM propType = GetPropertyType();
                // Properties of DN string type are reported as not sortable; every other type,
                // including an unknown one, is sortable.
                if (propType == ADSTYPEENUM.ADSTYPE_DN_STRING)
                {
                    return false;
                }

                return true;
            }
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

            DirectoryGridViewRowDataItem dirDataItem = dataItem as DirectoryGridViewRowDataItem;
            if (dirDataItem == null)
            {
                return;
            }

            // Subscribers may render the cell themselves; setting IsCellPopulated skips the
            // default rendering below.
            PopulatingDataCellEventArgs args = new PopulatingDataCellEventArgs(cell, dirDataItem);
            OnPopulatingDataCell(args);
            if (args.IsCellPopulated)
            {
                return;
            }

            object value;
            // A row without a value for the property leaves the cell empty.
            if (!dirDataItem.Values.TryGetValue(PropertyName, out value))
            {
                return;
            }

            // The viewer gets the object's domain, type and the grid's link setting, so links
            // inside values follow DoNotDisplayLinks.
            ValueViewContext context = new ValueViewContext(
                AdsiHelper.GetObjectDomain(dirDataItem.Key), 
                dirDataItem.DirectoryObjectType, 
                ParentGridView.DoNotDisplayLinks);

            ValueProcessor valueProcessor =
                ValueProcessorFactory.GetCurrent(cell.Page, true).GetValueProcessor(PropertyName);
            WebControl propertyControl = valueProcessor.ViewerAdapter.CreateViewer(
                context, value);
            cell.Controls.Add(propertyControl);
        }

        /// <summary>
        /// Performs column configuration based on the given configuration element.
        /// </summary>
        /// <param name="configElement">Configuration element to use.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="configElement"/> is a null reference.
        /// </exception>
        /// <remarks>
        /// <para>
        /// Any derived class must call this base method override before its own configuration.
        /// </para>
        /// </remarks>
        protected override void Configure(GridViewColumnElement configElement)
        {
            if (configElement == null)
            {
                throw new ArgumentNullException("configElement");
            }

            // Base configuration runs first, so Name may already be set from configuration before
            // the fallback below.
            base.Configure(configElement);

            KeyValueConfigurationElement propEl = configElement.InitParameters["propertyName"];
            // A missing or empty propertyName init parameter is a configuration error rather than
            // an empty column.
            if (propEl == null || String.IsNullOrEmpty(propEl.Value))
            {
                string message = String.Format(
                    CultureInfo.CurrentCulture,
                    CommonStrings.ErrorConfElementNotContainInitParamTemplate,
                    "propertyName");
                throw new ConfigurationErrorsException(message);
            }

            this.propertyName = propEl.Value;

            // Name falls back to the property name only when configuration gave none.
            if (String.IsNullOrEmpty(Name))
            {
                Name = propertyName;
            }
        }

        /// <summary>
        /// Gets an array containing attributes that are necessary to populate
        /// data cells for current column.
        /// </summary>
        /// <returns></returns>
        protected override IList<string> GetRequiredFieldNames()
        {
            return new string[] { PropertyName };
        }

        /// <summary>
        /// Gets a name of the property whose values are displayed by the column.
        /// </summary>
        public string PropertyName
        {
            get { return propertyName; }
        }

        /// <summary>
        /// Raises the <see cref="PopulatingDataCell"/> event.
        /// </summary>
        /// <param name="args">An <see cref="PopulatingDataCellEventArgs"/> that contains
        /// the event data.</param>
        protected virtual void OnPopulatingDataCell(PopulatingDataCellEventArgs args)
        {
            if (PopulatingDataCell != null)
            {
                PopulatingDataCell(this, args);
            }
        }

        /// <summary>
        /// Looks the property up in the schema of the nearest service using the current user's
        /// credentials.
        /// </summary>
        private ADSTYPEENUM GetPropertyType()
        {
            try
            {
                IGridView parent = ParentGridView;
                IAdmService service = AdmObjectFactory.GetNearestService(parent.Context.CurrentUser.Credential);
                IADsProperty property = AdsiSchemaHelper.GetPropertyByName(service.Schema, PropertyName);
                return AdsiSchemaHelper.GetPropertyAdsType(property);
            }
            catch (COMException)
            {
                // Schema lookup failures through COM give UNKNOWN, which Sortable treats as
                // sortable.
                return ADSTYPEENUM.ADSTYPE_UNKNOWN;
            }
        }
    }
}
