/*
 * Edits a section of directory-object fields. SectionFields maps each field name to its parameter
 * dictionary, and both levels are keyed ignoring case. Load fills the map from the attached
 * element, and Save clears the element's field collection and rebuilds it from the map in
 * enumeration order. IsModified compares the two, including field order.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.Helpers;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	internal class WebInterfaceFieldSectionSettings : WebInterfaceSectionSettings
	{
		private static readonly System.StringComparer oic = System.StringComparer.OrdinalIgnoreCase;

		private DirectoryObjectFieldsSectionElement configurationElement;

		internal Dictionary<string, Dictionary<string, string>> SectionFields
		{
			get;
			private set;
		}

		public WebInterfaceFieldSectionSettings( string configurationType )
			: base( configurationType )
		{
			// Field names are matched ignoring case.
			SectionFields = new Dictionary<string, Dictionary<string, string>>( oic );
		}


		public override object ConfigurationObject
		{
			get
			{
				return configurationElement;
			}
			set
			{
				configurationElement = value as DirectoryObjectFieldsSectionElement;
				if( configurationElement == null )
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException( typeof( DirectoryObjectFieldsSectionElement ) );
					// This throw guarantees the setter stops here even if the helper call returns.
					throw new System.InvalidOperationException();
				}

				base.ConfigurationObject = value;
			}
		}

		public override bool IsModified()
		{
			if( configurationElement == null )
			{
				return true;
			}

			List<DirectoryObjectFieldElement> fields
				= configurationElement.SectionFields.Cast<DirectoryObjectFieldElement>().ToList();
			if( fields.Count != SectionFields.Count )
			{
				return true;
			}

			// Field order matters: names are matched by position against the map's key enumeration
			// order, using an exact, case-sensitive comparison. Element fields [cn, mail] against
			// keys [mail, cn], or "Mail" against "mail", both report a change.
			string[] keys = SectionFields.Keys.ToArray();
			for( int i = 0; i < fields.Count; i++ )
			{
				if( fields[i].Name != keys[i] )
				{
					return true;
				}
			}

			foreach( DirectoryObjectFieldElement secEl in fields )
			{
				Dictionary<string, string> fieldProperties;
				if( !SectionFields.TryGetValue( secEl.Name, out fieldProperties ) )
				{
					return true;
				}

				// Parameter names are looked up ignoring case and values are compared ignoring
				// case, so a difference only in letter case is not a change.
				if( secEl.Parameters.Count != fieldProperties.Count )
				{
					return true;
				}

				foreach( KeyValueConfigurationElement prop in secEl.Parameters )
				{
					string arg;
					if( !fieldProperties.TryGetValue( prop.Key, out arg ) )
					{
						return true;
					}

					if( !oic.Equals( arg, prop.Value ) )
					{
						return true;
					}
				}
			}

			return base.IsModified();
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull( configurationElement );

			SectionFields.Clear();

			List<DirectoryObjectFieldElement> fields
				= configurationElement.SectionFields.Cast<DirectoryObjectFieldElement>().ToList();
			foreach( DirectoryObjectFieldElement fieldSetup in fields )
			{
				// Both Add calls throw if the element holds two fields, or two parameters, whose
				// names differ only in case.
				Dictionary<string, string> properties = new Dictionary<string, string>( fieldSetup.Parameters.Count, oic );
				foreach( KeyValueConfigurationElement prop in fieldSetup.Parameters )
				{
					properties.Add( prop.Key, prop.Value );
				}
				SectionFields.Add( fieldSetup.Name, properties );
			}

			base.Load();
		}

		public override void Save()
		{
			if( configurationElement == null )
			{
				configurationElement = new DirectoryObjectFieldsSectionElement();
				base.ConfigurationObject = configurationElement;
			}

			DirectoryObjectFieldElementCollection fields = configurationElement.SectionFields;
			// Clearing first makes fields removed from SectionFields disappear from the element.
			fields.Clear();

			foreach( KeyValuePair<string, Dictionary<string, string>> sectionProperty in SectionFields )
			{
				DirectoryObjectFieldElement newProps = new DirectoryObjectFieldElement( sectionProperty.Key );
				foreach( KeyValuePair<string, string> properties in sectionProperty.Value )
				{
					newProps.Parameters.Add( properties.Key, properties.Value );
				}
				fields.Add( newProps );
			}

			base.Save();
		}

		public override void CopyTo( object copy )
		{
			WebInterfaceFieldSectionSettings copyTarget = copy as WebInterfaceFieldSectionSettings;
			if( copyTarget == null )
			{
				return;
			}

			// The field map is copied before the base copies its own state.
			SectionFields.CopyTo( copyTarget.SectionFields );

			base.CopyTo( copy );
		}
	}
}
