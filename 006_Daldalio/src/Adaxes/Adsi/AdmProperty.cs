/*
 * Represents an attributeSchema directory object and maps the IADsProperty members onto its
 * attributes. OID maps to attributeID, MaxRange and MinRange map to rangeUpper and rangeLower, and
 * MultiValued is the inverse of isSingleValued. Syntax and IsHumanReadable look the attribute up
 * by OID in the schema of the object's server. CreatePipelinedObject supplies the matching
 * AdmPropertyPipelined wrapper.
 */
using System;
using System.IO;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.GlobalSchema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;

using IADsProperty = Daldalio.Adaxes.Interop.Adsi.Schema.IADsProperty;
using IAdmProperty = Daldalio.Adaxes.Interop.Adsi.Schema.IAdmProperty;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi
{
	[DirectoryObjectType( "attributeSchema" )]
	public class AdmProperty : AdmSchemaObject, IAdmProperty
	{
		/// <summary>
		/// Shared by all instances. It pairs the pipelined wrapper type with the IADsProperty
		/// interface.
		/// </summary>
		private static readonly AdmObjectTypeInfo objectTypeInfo = new( typeof( AdmPropertyPipelined ), typeof( IADsProperty ) );


		public AdmProperty( ) : base( )
		{
		}

		public AdmProperty( AdmObjectInfo objectInfo, AdmSearchResult entry )
			: base( objectInfo, entry )
		{
		}


		protected override AdmObjectPipelined CreatePipelinedObject( )
		{
			return new AdmPropertyPipelined( this );
		}


		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get
			{
				return AdmProperty.objectTypeInfo;
			}
		}


		#region IADsProperty Members

		public string OID
		{
			get
			{
				return ( string )Get( "attributeID" );
			}

			set
			{
				Put( "attributeID", value );
			}
		}


		public string Syntax
		{
			get
			{
				// Reads OID first, so it depends on attributeID. It then looks that OID up in the
				// directory schema of the server in this object's path and turns the syntax type
				// into a display name.
				return AdmSchemaSyntaxDisplayName.ToString( ServerInfoFactory.GetServerInfo( ObjectInfo.Path.Server ).DirectorySchema.GetAttributeType( OID ).Syntax.Type );
			}
			set
			{
				// Syntax can only be read; any write throws.
				throw new NotSupportedException( );
			}
		}


		public int MaxRange
		{
			get
			{
				return ( int )Get( "rangeUpper" );
			}
			set
			{
				Put( "rangeUpper", value );
			}
		}


		public int MinRange
		{
			get
			{
				return ( int )Get( "rangeLower" );
			}
			set
			{
				Put( "rangeLower", value );
			}
		}


		public bool MultiValued
		{
			get
			{
				// Inverted: isSingleValued true gives MultiValued false, and the setter stores the
				// negation the same way.
				return !( bool )Get( "isSingleValued" );
			}
			set
			{
				Put( "isSingleValued", !value );
			}
		}


		public IADsCollection Qualifiers( )
		{
			throw new NotSupportedException( );
		}

		#endregion

		public int SearchFlags
		{
			get
			{
				return ( int )Get( "searchFlags" );
			}
		}


		public bool InGlobalCatalog
		{
			get
			{
				try
				{
					// The value is read as a boolean.
					return ( bool )Get( "isMemberOfPartialAttributeSet" );
				}
				catch ( System.Runtime.InteropServices.COMException e )
				{
					// Only this one error code is turned into false. Every other COMException is
					// rethrown.
					if ( e.ErrorCode == unchecked( ( int )0x8000500D ) )
					{
						return false;
					}
					throw;
				}
			}
		}


		public bool IsHumanReadable
		{
			get
			{
				return ServerInfoFactory.GetServerInfo( ObjectInfo.Path.Server ).DirectorySchema.GetAttributeType( OID ).Syntax.IsHumanReadable;
			}
		}


		/// <summary>
		/// Writes a one-value boolean entry straight into the property cache without cloning it,
		/// using the default operation value.
		/// </summary>
		protected void InsertPropertyEntry( string name, bool value )
		{
			AdsPropertyEntry propEntry =
				new AdsPropertyEntry( name, ADSTYPEENUM.ADSTYPE_BOOLEAN, default( ADS_PROPERTY_OPERATION_ENUM ),
					new object[ ] { value } );
			PropertyList.SetEntryWithoutCloning( propEntry );
		}
	}
}
