/*
 * A grid column that shows one directory property, requests it as a required field, and uses it
 * for sorting and export. The title falls back to the schema display name, and sorting is off for
 * DN-string properties and for the custom attribute set. Each cell first raises PopulatingDataCell
 * so handlers can fill it; otherwise the row's value is rendered by a viewer from the property's
 * value processor, using parameters from the object type configuration, which is cached per object
 * type.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Utils;
using Control = System.Web.UI.Control;
using Daldalio.Adaxes.Ldap;


namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	public class DirectoryPropertyColumn : GridViewColumn
	{
		private readonly string propertyName;
		/// <summary>
		/// Per-column cache of configuration facades keyed by object type, case-insensitive, filled
		/// on first use in GetConfigParameters.
		/// </summary>
		private Dictionary<string, DirectoryObjectTypeElementFacade> objectTypeConfigElement = new Dictionary<string, DirectoryObjectTypeElementFacade>(StringComparer.OrdinalIgnoreCase);

		public DirectoryPropertyColumn(string propertyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			this.propertyName = propertyName;
			this.Name = propertyName;
		}

		/// <summary>
		/// Built once from AttributeNames.AdaxesCustomAttributes; none of these columns can be
		/// sorted.
		/// </summary>
		private static readonly HashSet<string> AdaxesCustomAttributes = new HashSet<string>(AttributeNames.AdaxesCustomAttributes, StringComparer.OrdinalIgnoreCase);

		public override string Title
		{
			get 
			{ 
				// An explicit title wins; otherwise the display name comes from the schema nearest
				// the parent grid.
				if (!String.IsNullOrEmpty(base.Title))
					return base.Title;
				if (!String.IsNullOrEmpty(PropertyName)) 
				{
					var schema = AdsiSchemaHelper.GetNearestServiceSchema(ParentGridView);
					return AdsiSchemaHelper.GetPropertyDisplayName(PropertyName, null, schema);
				}

				return String.Empty;
			}
			set { base.Title = value; }
		}

		protected override string ScriptTypeName
		{
			get { return null; }
		}

		protected override bool Sortable
		{
			get 
			{
				var propertyType = GetPropertyType();
				// When the schema lookup fails, GetPropertyType returns ADSTYPE_UNKNOWN, which
				// leaves the column sortable unless it is a custom attribute.
				if (propertyType == Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_DN_STRING)
					return false;

				if (AdaxesCustomAttributes.Contains(this.propertyName))
					return false;   
			
				return true; 
			}
		}

		protected override ReadOnlyCollection<string> SortFieldNames
		{
			get { return new ReadOnlyCollection<string>(new string[] { propertyName }); }
		}

		public event EventHandler<PopulatingDataCellEventArgs> PopulatingDataCell;

		public override void PopulateCell(TableCell cell, GridViewRowDataItem dataItem)
		{
			if (cell == null)
				throw new ArgumentNullException("cell");
			if (dataItem == null)
				throw new ArgumentNullException("dataItem");

			var directoryDataItem = dataItem as DirectoryGridViewRowDataItem;
			// Rows that are not directory rows are left with an empty cell.
			if (directoryDataItem == null)
				return;
			
			var labelArgs = new PopulatingDataCellEventArgs(cell, directoryDataItem);
			OnPopulatingDataCell(labelArgs);
			// A handler that sets IsCellPopulated replaces the default viewer entirely.
			if (labelArgs.IsCellPopulated)
				return;

			object propertyValue;
			// A row without this property gets an empty cell rather than an error.
			if (!directoryDataItem.Values.TryGetValue(PropertyName, out propertyValue))
				return;

			// The viewer context carries the object's domain from its key, its type and the grid's
			// DoNotDisplayLinks setting.
			var context =new ValueViewContext(AdsiHelper.GetObjectDomain(directoryDataItem.Key), 
                directoryDataItem.Type, this.ParentGridView.DoNotDisplayLinks);
			var valueProcessor = ValueProcessorFactory.GetCurrent(cell.Page, true).GetValueProcessor(PropertyName);
			var viewer = valueProcessor.ViewerAdapter.CreateViewer(context, propertyValue, GetConfigParameters(dataItem.Type) );
			cell.Controls.Add(viewer);
		}

		protected override IList<String> GetRequiredFieldNames()
		{
			return new string[] { PropertyName };
		}

		protected override string ExportFieldName
		{
			get 
			{ 
				return PropertyName;
			}
		}

		public string PropertyName
		{
			get { return propertyName; }
		}

		protected virtual void OnPopulatingDataCell(PopulatingDataCellEventArgs args)
		{
			if (PopulatingDataCell != null)
				PopulatingDataCell(this, args);
		}

		private Interop.Adsi.Cache.ADSTYPEENUM GetPropertyType()
		{
			try
			{
				var schema = AdsiSchemaHelper.GetNearestServiceSchema(ParentGridView);	
				var property = AdsiSchemaHelper.GetPropertyByName(schema, PropertyName);
				return AdsiSchemaHelper.GetPropertyAdsType(property);
			}
			catch (COMException)
			{
				return Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_UNKNOWN;
			}
		}

		private KeyValueConfigurationCollection GetConfigParameters(string objectType)
		{
            DirectoryObjectTypeElementFacade value;
			
			// The first row of a type builds the facade and stores it; later rows of that type
			// reuse it.
			if (!objectTypeConfigElement.TryGetValue(objectType, out value))
			{
                value = new DirectoryObjectTypeElementFacade(GetObjectTypeElement(objectType));
				
                objectTypeConfigElement.Add(objectType, value);
			}

            // View and Edit settings are both passed in the lookup for this property.
            var propertyConfig = value.GetPropertyConfigElement( new [] { DirectoryObjectOperationType.View, DirectoryObjectOperationType.Edit }, PropertyName);
        	KeyValueConfigurationCollection coll = null;
			// Null when no property settings exist for View or Edit; the viewer is then created
			// with no parameters.
			if (propertyConfig != null)
                coll = propertyConfig.Parameters;
			return coll;
		}

		private DirectoryObjectTypeElement GetObjectTypeElement(string objectType)
		{
			var typesConfig = WebInterfaceSection.ReadOnlyInstance.ManageActiveDirectorySettings.ObjectTypes;
			var typeConfig = typesConfig.GetObjectTypeElement(objectType, true);
			return typeConfig;
		}
	}
}
