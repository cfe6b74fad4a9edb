/*
 * Wraps an AdmSerializablePropertyList as a marshal-by-reference property list and forwards each
 * IADsPropertyList, mask and XML serialization call to it. Static helpers answer whether a
 * property is cached or empty for any IADsPropertyList. They read the caches of AdmPropertyList,
 * AdmObject and AdmObjectPipelined directly, and otherwise probe with Item and interpret one COM
 * error code. The internal members give other Adsi types uncloned access to cached entries.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.Adsi
{
	[XmlSchemaProvider( "GetSchema" )]
	public partial class AdmPropertyList : AdmMarshalByRefObject, IAdmPropertyList, IXmlSerializable
	{
		public AdmPropertyList( )
			: this( new AdmSerializablePropertyList( ) )
		{
		}


		/// <summary>
		/// The inner list is required; null throws here. It is the only store, and the readonly
		/// field keeps it for the object's lifetime.
		/// </summary>
		protected AdmPropertyList( AdmSerializablePropertyList innerList )
		{
			if ( innerList == null )
			{
				throw new ArgumentNullException( "innerList" );
			}

			this.innerList = innerList;
		}


		#region IADsPropertyList members

		public int PropertyCount
		{
			get
			{
				return innerList.PropertyCount;
			}
		}


		public object Next( )
		{
			return innerList.Next( );
		}


		public void Skip( int count )
		{
			innerList.Skip( count );
		}


		public void Reset( )
		{
			innerList.Reset( );
		}


		public object Item( object indx )
		{
			return innerList.Item( indx );
		}


		public object GetPropertyItem( string propItemName, ADSTYPEENUM typeArg )
		{
			return innerList.GetPropertyItem( propItemName, typeArg );
		}


		public void PutPropertyItem( object varItem )
		{
			innerList.PutPropertyItem( varItem );
		}


		public void ResetPropertyItem( object varData )
		{
			innerList.ResetPropertyItem( varData );
		}


		public void PurgePropertyList( )
		{
			innerList.PurgePropertyList( );
		}


		public void CopyTo( IAdmPropertyList targetArg )
		{
			innerList.CopyTo( targetArg );
		}


		public int GetPropertyItemMask( string propName )
		{
			return innerList.GetPropertyItemMask( propName );
		}


		public void PutPropertyItemMask( string propName, int propMask )
		{
			innerList.PutPropertyItemMask( propName, propMask );
		}

		#endregion


		#region IXmlSerializable Members

		public XmlSchema GetSchema( )
		{
			return innerList.GetSchema( );
		}


		public void ReadXml( XmlReader reader )
		{
			innerList.ReadXml( reader );
		}


		public void WriteXml( XmlWriter writer )
		{
			innerList.WriteXml( writer );
		}

		#endregion


		/// <summary>
		/// The XmlSchemaProvider attribute on the class names this static method, so XML
		/// serialization asks it for the schema type. It defers to the inner list type.
		/// </summary>
		public static XmlQualifiedName GetSchema( XmlSchemaSet schemas )
		{
			return AdmSerializablePropertyList.GetSchema( schemas );
		}


		protected AdmSerializablePropertyList InnerList
		{
			get
			{
				return innerList;
			}
		}


		/// <summary>
		/// Order matters. The first check is an exact type match, so a subclass of AdmPropertyList
		/// does not take it. IsSubclassOf is false for the type itself, so the AdmObject and
		/// AdmObjectPipelined branches only take derived types. Anything else is probed through
		/// Item.
		/// </summary>
		internal static bool IsEntryInCache( IADsPropertyList list, string propertyName )
		{
			Type listType;

			listType = list.GetType( );
			if ( listType == typeof( AdmPropertyList ) )
			{
				return
					( ( AdmPropertyList )list ).ContainsEntry( propertyName );
			}
			else if ( listType.IsSubclassOf( typeof( AdmObject ) ) )
			{
				return
					( ( AdmObject )list ).PropertyList.ContainsEntry( propertyName );
			}
			else if ( listType.IsSubclassOf( typeof( AdmObjectPipelined ) ) )
			{
				return
					( ( AdmObjectPipelined )list ).PropertyList.ContainsEntry( propertyName );
			}
			else
			{
				try
				{
					// Item is used only as a probe; its value is discarded. Success means the
					// entry exists.
					_ = list.Item( propertyName );
					return true;
				}
				catch ( System.Runtime.InteropServices.COMException e )
				{
					// This error code is read as "not cached"; any other COM error is rethrown.
					if ( e.ErrorCode == unchecked( ( int )0x8000500D ) )
					{
						return false;
					}
					throw;
				}
			}
		}


		/// <summary>
		/// Unlike IsEntryInCache, this uses as-casts, so subclasses of AdmPropertyList also match.
		/// A typed list that lacks the entry falls through to the next check and, last, to Item.
		/// </summary>
		internal static bool IsPropertyEmpty( IADsPropertyList list, string propertyName )
		{
			IADsPropertyEntry propEntry;
			AdmPropertyList admList;
			AdmObject admObject;
			AdmObjectPipelined pipelinedObject;

			admList = list as AdmPropertyList;
			if ( admList != null && admList.ContainsEntry( propertyName ) )
			{
				propEntry = admList.GetEntryWithoutCloning( propertyName );
			}
			else
			{
				admObject = list as AdmObject;
				if ( admObject != null && admObject.PropertyList.ContainsEntry( propertyName ) )
				{
					propEntry = admObject.PropertyList.GetEntryWithoutCloning( propertyName );
				}
				else
				{
					pipelinedObject = list as AdmObjectPipelined;
					if ( pipelinedObject != null && pipelinedObject.PropertyList.ContainsEntry( propertyName ) )
					{
						propEntry = pipelinedObject.PropertyList.GetEntryWithoutCloning( propertyName );
					}
					else
					{
						try
						{
							propEntry = ( IADsPropertyEntry )list.Item( propertyName );

						}
						catch ( System.Runtime.InteropServices.COMException e )
						{
							if ( e.ErrorCode == unchecked( ( int )0x8000500D ) )
							{
								// An entry that Item cannot find counts as empty rather than as an
								// error.
								return true;
							}
							throw;
						}
					}
				}
			}

			// Null Values or a zero-length array both count as empty. For example, Values {"x"}
			// gives false.
			if ( propEntry.Values != null )
			{
				return ( ( object[] )propEntry.Values ).Length == 0;
			}

			return true;
		}


		internal static void CopyPropertyList( IADsPropertyList source, IADsPropertyList target )
		{
			AdmSerializablePropertyList.CopyPropertyList( source, target );
		}


		#region Internal methods

		internal AdsPropertyEntry GetEntryWithoutCloning( string propertyName )
		{
			return innerList.GetEntryWithoutCloning( propertyName );
		}


		internal AdsPropertyEntry GetEntryWithoutCloning( int propertyIndex )
		{
			return innerList.GetEntryWithoutCloning( propertyIndex );
		}


		internal bool ContainsEntry( string propertyName )
		{
			return innerList.ContainsEntry( propertyName );
		}


		internal void SetEntryWithoutCloning( IADsPropertyEntry entry )
		{
			innerList.SetEntryWithoutCloning( entry );
		}


		internal bool ContainsMask( string propertyName )
		{
			return innerList.ContainsMask( propertyName );
		}


		internal void RemoveNotModifiedEntries( )
		{
			innerList.RemoveNotModifiedEntries( );
		}


		/// <summary>
		/// Returns false when there is no entry. Otherwise it extracts the raw values as strings
		/// and returns true only if there is at least one, so an entry with no values gives false.
		/// </summary>
		internal bool HasValueInCache( string propertyName )
		{
			if ( !ContainsEntry( propertyName ) )
			{
				return false;
			}

			string[] values =
				AdsPropertyEntry.ExtractRawValues<string>( GetEntryWithoutCloning( propertyName ) );

			return values.Length != 0;
		}


		/// <summary>
		/// Resets only a cached entry, so a missing property is skipped instead of reaching
		/// ResetPropertyItem.
		/// </summary>
		internal void ResetPropertyItemSafe( string propertyName )
		{
			if ( ContainsEntry( propertyName ) )
			{
				ResetPropertyItem( propertyName );
			}
		}

		#endregion


		/// <summary>
		/// The sole backing store; every public and internal member reads or writes through it.
		/// </summary>
		private readonly AdmSerializablePropertyList innerList;
	}
}
