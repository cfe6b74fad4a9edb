/*
 * Edits one directory grid-view column: its property name, a display name, a read-only flag and
 * optional visibility overrides keyed by grid-view usage. Load reads the column element and builds
 * one override settings object per override element. LoadDataFromService can later replace the
 * display name with the one from the schema. Save creates the element if needed and rebuilds its
 * override collection, writing overrides only while OverrideDefaultSettings is true. CopyTo makes
 * an independent copy that includes fresh override settings objects.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	internal class WebInterfaceGridViewColumnSettings : WebInterfaceGridViewBaseColumnSettings
	{
		private const string parentColumnName = "parent";
		private const string domainColumnName = "domain";
		private const string descriptionProperty = "description";
		/// <summary>
		/// Applied only when Save creates a new element for the description property.
		/// </summary>
		private const int descriptionWidthWeight = 25;
		private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;

		private string name;
		private string displayName;
		private bool readOnly;
		private bool overrideDefaultSettings;
		private Dictionary<DirectoryGridViewUsage, WebInterfaceGridViewColumnOverrideSettings> overrides;

		private DirectoryGridViewColumnElement gridViewColumnElement;

		public WebInterfaceGridViewColumnSettings( string configurationType )
			: base( configurationType )
		{
			readOnly = false;
			overrideDefaultSettings = false;
			overrides = new Dictionary<DirectoryGridViewUsage, WebInterfaceGridViewColumnOverrideSettings>();
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public string DisplayName
		{
			get
			{
				return displayName;
			}
			set
			{
				displayName = value;
			}
		}

		public IDictionary<DirectoryGridViewUsage, WebInterfaceGridViewColumnOverrideSettings> Overrides
		{
			get
			{
				return overrides;
			}
		}

		public bool OverrideDefaultSettings
		{
			get
			{
				return overrideDefaultSettings;
			}
			set
			{
				overrideDefaultSettings = value;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return readOnly;
			}
			set
			{
				readOnly = value;
			}
		}

		public override object ConfigurationObject
		{
			get
			{
				return gridViewColumnElement;
			}
			set
			{
				gridViewColumnElement = value as DirectoryGridViewColumnElement;
				if( gridViewColumnElement == null )
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException( typeof( DirectoryGridViewColumnElement ) );
				}

				base.ConfigurationObject = value;
			}
		}

		public override bool IsModified()
		{
			if( gridViewColumnElement == null )
			{
				return true;
			}

			// While overriding is off, any override still stored in the element counts as a
			// change, because Save would remove it. While it is on, the counts must match and each
			// stored override must have a settings entry with the same visibility.
			if( !overrideDefaultSettings )
			{
				if( gridViewColumnElement.Overrides.Count > 0 )
				{
					return true;
				}
			}
			else
			{
				if( gridViewColumnElement.Overrides.Count != overrides.Values.Count )
				{
					return true;
				}
			}
			foreach( DirectoryGridViewColumnOverrideElement ovrd in gridViewColumnElement.Overrides )
			{
				WebInterfaceGridViewColumnOverrideSettings colInfo;
				if( !overrides.TryGetValue( ovrd.GridViewUsage, out colInfo ) )
				{
					return true;
				}

				if( colInfo.DisplayByDefault != ovrd.VisibleByDefault )
				{
					return true;
				}
			}

			return base.IsModified();
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull( gridViewColumnElement );

			name = gridViewColumnElement.PropertyName;
			// The parent and domain columns take their title from their column classes and are
			// read-only. For other names ReadOnly is left as it was, and the display name starts
			// as the property name.
			if( cmp.Equals( name, parentColumnName ) )
			{
				ParentObjectGridViewColumn parentObjectColumn = new ParentObjectGridViewColumn();
				displayName = parentObjectColumn.Title;
				ReadOnly = true;
			}
			else if( cmp.Equals( name, domainColumnName ) )
			{
				DomainGridViewColumn domainColumn = new DomainGridViewColumn();
				displayName = domainColumn.Title;
				ReadOnly = true;
			}
			else
			{
				displayName = name;
			}

			overrides.Clear();
			foreach( DirectoryGridViewColumnOverrideElement ovrd in gridViewColumnElement.Overrides )
			{
				WebInterfaceGridViewColumnOverrideSettings colInfo
					= new WebInterfaceGridViewColumnOverrideSettings(ConfigurationType);
				colInfo.ConfigurationObject = ovrd;
				colInfo.Load();
				// Overrides are keyed by usage, so a later element with the same usage replaces an
				// earlier one.
				overrides[colInfo.Usage] = colInfo;
			}
			// Overriding counts as on exactly when the element had at least one override.
			overrideDefaultSettings = overrides.Count > 0;

			base.Load();
		}

		internal void LoadDataFromService( IAdmServiceSchema schema )
		{
			// A display name that differs from the name came from a column title or was already
			// resolved, so it is kept. Only names still equal to the property name are looked up
			// in the schema.
			if( name != displayName )
			{
				return;
			}
			displayName = WebInterfaceSchemaHelper.GetPropertyDisplayName( name, schema );
		}

		public override void Save()
		{
			if( gridViewColumnElement == null )
			{
				gridViewColumnElement = new DirectoryGridViewColumnElement();
				gridViewColumnElement.PropertyName = name;
				if( cmp.Equals( name, descriptionProperty) )
				{
					gridViewColumnElement.WidthWeight = descriptionWidthWeight;
				}
				base.ConfigurationObject = gridViewColumnElement;
			}

			// Overrides are always cleared, so switching OverrideDefaultSettings off removes them
			// from the element while the in-memory dictionary keeps them.
			gridViewColumnElement.Overrides.Clear();
			if( overrideDefaultSettings )
			{
				foreach( WebInterfaceGridViewColumnOverrideSettings ovrdInfo in overrides.Values )
				{
					// Each override's Save creates its element on first use, so its
					// ConfigurationObject is set by the time it is added.
					ovrdInfo.Save();
					gridViewColumnElement.Overrides.Add(
						ovrdInfo.ConfigurationObject as DirectoryGridViewColumnOverrideElement );
				}
			}

			base.Save();
		}

		public override void CopyTo( object copy )
		{
			WebInterfaceGridViewColumnSettings copyTarget = copy as WebInterfaceGridViewColumnSettings;
			if( copyTarget == null )
			{
				return;
			}

			copyTarget.name = name;
			copyTarget.displayName = displayName;
			copyTarget.readOnly = readOnly;
			copyTarget.overrideDefaultSettings = overrideDefaultSettings;

			copyTarget.overrides.Clear();
			foreach( WebInterfaceGridViewColumnOverrideSettings ovrdInfo in overrides.Values )
			{
				// Creating an instance of the runtime type with ConfigurationType keeps subclasses
				// intact. The copy has no element, so its own Save later creates one.
				WebInterfaceGridViewColumnOverrideSettings copiedInfo
					= (WebInterfaceGridViewColumnOverrideSettings)Activator.CreateInstance(
					ovrdInfo.GetType(),new object[] { ConfigurationType});
				ovrdInfo.CopyTo( copiedInfo );
				copyTarget.overrides[ovrdInfo.Usage] = copiedInfo;
			}

			base.CopyTo( copy );
		}
	}
}
