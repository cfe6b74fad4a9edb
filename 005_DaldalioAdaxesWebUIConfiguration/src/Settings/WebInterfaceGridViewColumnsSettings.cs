/*
 * Edits the ordered list of grid-view columns backed by a column collection element. Load creates
 * one column settings object per element, and Save clears the collection and refills it from the
 * list in its current order. IsModified reports a change when the counts differ, when any column's
 * own state differs, or when the order of property names differs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	internal class WebInterfaceGridViewColumnsSettings : WebInterfaceSettingsImpl
	{
		private List<WebInterfaceGridViewColumnSettings> columns;

		private DirectoryGridViewColumnElementCollection columnCollectionElement;

		public WebInterfaceGridViewColumnsSettings( string configurationType )
			: base( configurationType )
		{
			columns = new List<WebInterfaceGridViewColumnSettings>();
		}

		public IList<WebInterfaceGridViewColumnSettings> Items
		{
			get
			{
				return columns;
			}
		}

		public override object ConfigurationObject
		{
			get
			{
				return columnCollectionElement;
			}
			set
			{
				columnCollectionElement = value as DirectoryGridViewColumnElementCollection;
				if( columnCollectionElement == null )
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
						typeof( DirectoryGridViewColumnElementCollection ) );
				}
			}
		}

		public override bool IsModified()
		{
			// Unlike the single-column settings, a missing collection throws here instead of
			// reporting a change.
			ExceptionThrowHelper.ThrowIfConfigElementIsNull( columnCollectionElement );

			if( columns.Count != columnCollectionElement.Count )
			{
				return true;
			}

			List<string> inCollection = new List<string>();
			foreach( WebInterfaceGridViewColumnSettings col in columns )
			{
				if( col.IsModified() )
				{
					return true;
				}

				inCollection.Add( col.Name );
			}

			List<string> defaultColumns = new List<string>();
			foreach( DirectoryGridViewColumnElement colElement in columnCollectionElement )
			{
				defaultColumns.Add( colElement.PropertyName );
			}

			// Order counts: columns [name, mail] against elements [mail, name] give a change even
			// if each column is unchanged.
			if( !defaultColumns.SequenceEqual( inCollection ) )
			{
				return true;
			}

			return false;
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull( columnCollectionElement );

			columns.Clear();
			foreach( DirectoryGridViewColumnElement col in columnCollectionElement )
			{
				WebInterfaceGridViewColumnSettings dgvcs = new WebInterfaceGridViewColumnSettings(ConfigurationType);
				dgvcs.ConfigurationObject = col;
				dgvcs.Load();
				columns.Add( dgvcs );
			}
		}

		internal void LoadDataFromService()
		{
			WebInterfaceConfigurationManager cf = WebInterfaceConfigurationManager.Instance;
			// Errors raised while getting the schema are passed to an empty handler, so they don't
			// stop display names from being resolved with whatever schema is returned.
			IAdmServiceSchema wiSchema = cf.GetServiceSchema( ConfigurationType, delegate( Exception e ) { } );
			foreach( WebInterfaceGridViewColumnSettings col in columns )
			{
				col.LoadDataFromService( wiSchema );
			}
		}

		public override void Save()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull( columnCollectionElement );

			columnCollectionElement.Clear();
			foreach( WebInterfaceGridViewColumnSettings col in columns )
			{
				// Saving the column first lets a new column create its element, which is then
				// added in list order.
				col.Save();
				DirectoryGridViewColumnElement colElement = col.ConfigurationObject as DirectoryGridViewColumnElement;
				if( colElement != null )
				{
					columnCollectionElement.Add( colElement );
				}
			}
		}

		public override void CopyTo( object copy )
		{
			WebInterfaceGridViewColumnsSettings copyTarget = copy as WebInterfaceGridViewColumnsSettings;
			if( copyTarget == null )
			{
				return;
			}
			copyTarget.columns.Clear();
			foreach( WebInterfaceGridViewColumnSettings col in columns )
			{
				// Each column is recreated as its runtime type with ConfigurationType and then
				// copied into, so the target holds independent column objects without
				// configuration elements.
				WebInterfaceGridViewColumnSettings copiedColum = (WebInterfaceGridViewColumnSettings)Activator.CreateInstance(col.GetType(), new object[] { ConfigurationType });
				col.CopyTo( copiedColum );
				copyTarget.columns.Add( copiedColum );
			}
		}
	}
}
