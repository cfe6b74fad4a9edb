/*
 * Provides a COM-visible pipelined wrapper for an AdmProperty. Each IADsProperty, IAdmSchemaObject
 * and IAdmProperty member is forwarded to the wrapped object through an interface cast and does no
 * work of its own. Results and exceptions come from the wrapped object, including the setters and
 * methods it does not support.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi
{
	using IADsProperty = Interop.Adsi.Schema.IADsProperty;
	using IAdmProperty = Interop.Adsi.Schema.IAdmProperty;
	using IAdmSchemaObject = Interop.Adsi.Schema.IAdmSchemaObject;
	using Daldalio.Adaxes.Directory;

	[ComVisible( true )]
	public class AdmPropertyPipelined : AdmContainerPipelined, IAdmProperty
	{
		public AdmPropertyPipelined( AdmProperty nonPipelinedObject )
			: base( nonPipelinedObject )
		{
		}


		/// <summary>
		/// An as-cast, so the value is null if the wrapped object does not implement IAdmProperty.
		/// The constructor takes an AdmProperty, which does implement it.
		/// </summary>
		private IAdmProperty NonPipelinedAdmProperty
		{
			get
			{
				return NonPipelinedObject as IAdmProperty;
			}
		}


		#region IADsProperty Members

		public string OID
		{
			get
			{
				return ( ( IADsProperty )NonPipelinedAdmProperty ).OID;
			}

			set
			{
				( ( IADsProperty )NonPipelinedAdmProperty ).OID = value;
			}
		}


		public string Syntax
		{
			get
			{
				return ( ( IADsProperty )NonPipelinedAdmProperty ).Syntax;
			}

			// Forwarded unchanged. When the wrapped object is an AdmProperty, this throws
			// NotSupportedException.
			set
			{
				( ( IADsProperty )NonPipelinedAdmProperty ).Syntax = value;
			}
		}


		public int MaxRange
		{
			get
			{
				return ( ( IADsProperty )NonPipelinedAdmProperty ).MaxRange;
			}

			set
			{
				( ( IADsProperty )NonPipelinedAdmProperty ).MaxRange = value;
			}
		}


		public int MinRange
		{
			get
			{
				return ( ( IADsProperty )NonPipelinedAdmProperty ).MinRange;
			}

			set
			{
				( ( IADsProperty )NonPipelinedAdmProperty ).MinRange = value;
			}
		}


		public bool MultiValued
		{
			get
			{
				return ( ( IADsProperty )NonPipelinedAdmProperty ).MultiValued;
			}

			set
			{
				( ( IADsProperty )NonPipelinedAdmProperty ).MultiValued = value;
			}
		}


		public IADsCollection Qualifiers( )
		{
			// Forwarded unchanged. When the wrapped object is an AdmProperty, this throws
			// NotSupportedException.
			return ( ( IADsProperty )NonPipelinedAdmProperty ).Qualifiers( );
		}

		#endregion


		#region IAdmSchemaObject Members

		public string SchemaGuid
		{
			get
			{
				return ( ( IAdmSchemaObject )NonPipelinedAdmProperty ).SchemaGuid;
			}
		}


		public string LdapDisplayName
		{
			get
			{
				return ( ( IAdmSchemaObject )NonPipelinedAdmProperty ).LdapDisplayName;
			}
		}


		public string AdminDisplayName
		{
			get
			{
				return ( ( IAdmSchemaObject )NonPipelinedAdmProperty ).AdminDisplayName;
			}
		}


		public int SystemFlags
		{
			get
			{
				return ( ( IAdmSchemaObject )NonPipelinedAdmProperty ).SystemFlags;
			}
		}


		public bool SystemOnly
		{
			get
			{
				return ( ( IAdmSchemaObject )NonPipelinedAdmProperty ).SystemOnly;
			}
		}


		/// <summary>
		/// Implemented explicitly, so it can be reached only through an IAdmSchemaObject reference.
		/// </summary>
		DirectoryTypes IAdmSchemaObject.DirectoryType
		{
			get
			{
				return ( ( IAdmSchemaObject )NonPipelinedAdmProperty ).DirectoryType;
			}
		}

		#endregion

		public int SearchFlags
		{
			get
			{
				// Reads through the wrapped object. For an AdmProperty, that object reads
				// searchFlags.
				return NonPipelinedAdmProperty.SearchFlags;
			}
		}

		[Obsolete( "The property is not supported any more and always returns false." )]
		public bool InGlobalCatalog
		{
			get
			{
				return NonPipelinedAdmProperty.InGlobalCatalog;
			}
		}

		public bool IsHumanReadable
		{
			get
			{
				// For an AdmProperty, the answer comes from the server's schema lookup of this
				// attribute's OID.
				return NonPipelinedAdmProperty.IsHumanReadable;
			}
		}
	}
}
