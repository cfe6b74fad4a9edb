/*
 * Holds a directory object's path, type, display name, parent container name and a
 * case-insensitive set of multi-valued properties for the web UI. CreateFromSearchResult fills one
 * from a search hit: it takes the type from objectClass, copies every property, and sets Disabled
 * from adm-Enabled or userAccountControl. CreateErrorInfo builds an entry that carries an error
 * message instead of an object, typed adm-error. Name and Parent are either passed in or derived
 * from a DN path by the two-argument constructor. Callers read properties through the indexer or
 * GetSingleValueProperty, both of which give null for a property that is not stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Directory
{
	public class DirectoryObjectInfo
	{
		/// <summary>
		/// Type value that marks an entry made by CreateErrorInfo; IsError tests for it ignoring
		/// case.
		/// </summary>
		internal const string ErrorObjectType = "adm-error";

		AdsPath path;
		string type;
		string name;
		string parent;

		/// <summary>
		/// Keys compare case-insensitively, so "Description" and "description" reach the same
		/// entry.
		/// </summary>
		Dictionary<string, IList> properties = new Dictionary<string, IList>( StringComparer.OrdinalIgnoreCase );
		bool disabled;

		public DirectoryObjectInfo( string path, string type, string name, string parent ) :
			this( path == null ? null : new AdsPath( path ), type, name, parent )
		{
		}

		public DirectoryObjectInfo( AdsPath path, string type, string name, string parent )
		{
			this.path = path;
			this.type = type;
			this.name = name;
			this.parent = parent;
		}

		public DirectoryObjectInfo( string path, string type ) : this( new AdsPath( path ), type )
		{
		}

		public DirectoryObjectInfo( AdsPath path, string type )
		{
			if( path == null )
			{
				throw new ArgumentNullException( "path" );
			}

			this.path = path;

			this.type = type;

			// calculate object name and container
			// for convenience
			if( path.PathType == AdsPathType.DN )
			{
				DN dn = new DN( path.DN );
				this.name = AdsiHelper.ExtractObjectName( dn );
				// The parent's canonical name is built only when the leaf RDN is not a dc=
				// component, so a path like DC=example,DC=com gets a Name but no Parent.
				if( !StringComparer.OrdinalIgnoreCase.Equals( dn.Leaf.Type, "dc" ) )
				{
					// don't allow domain root objects to have a parent
					this.parent = CanonicalNameBuilder.BuildObjectName( dn.Parent, false );
				}
			}
			else
			{
				// A non-DN path is not parsed, so the whole path string becomes Name and Parent
				// stays null.
				this.name = path.ToString();
			}
		}

		public IList this[string propertyName]
		{
			get
			{
				IList result;
				// A property that was never stored gives null rather than an empty list, so
				// callers can tell an absent property from an empty one.
				if( !properties.TryGetValue( propertyName, out result ) )
				{
					return null;
				}
				return result;
			}
			set
			{
				properties[propertyName] = value;
			}
		}

		public bool Disabled
		{
			get { return disabled; }
			set { disabled = value; }
		}

		public bool IsError
		{
			get
			{
				return StringComparer.OrdinalIgnoreCase.Equals( ErrorObjectType, Type );
			}
		}

		public string Name
		{
			get { return name; }
		}

		public string Parent
		{
			get { return parent; }
		}

		public AdsPath Path
		{
			get { return path; }
		}

		public ICollection<string> PropertyNames
		{
			get { return properties.Keys; }
		}

		public string Type
		{
			get { return type; }
		}

		public bool Contains( string propertyName )
		{
			ExceptionHelper.ThrowIfNullOrEmpty( propertyName, "propertyName" );

			return properties.ContainsKey( propertyName );
		}

		public static DirectoryObjectInfo CreateErrorInfo( string errorMessage, string errorDescription )
		{
			ExceptionHelper.FormatMessage( errorMessage, "errorMessage" );

			// The error message doubles as Name, and Path and Parent are null, so code handling
			// this entry must not rely on Path.
			DirectoryObjectInfo errorInfo = new DirectoryObjectInfo( (AdsPath)null, DirectoryObjectInfo.ErrorObjectType, errorMessage, null );
			if( !string.IsNullOrEmpty( errorDescription ) )
			{
				errorInfo["description"] = new ArrayList();
				errorInfo["description"].Add( errorDescription );
			}

			return errorInfo;
		}

		public static DirectoryObjectInfo CreateFromSearchResult( AdmSearchResult result )
		{
			if( result == null )
			{
				throw new ArgumentNullException( "result" );
			}

			string type;

			if( result.Properties.Contains( "objectClass" ) )
			{
				AdmSearchResultProperty objectClass = result.Properties["objectClass"];

				// The last objectClass value is taken as the most specific class; for example,
				// top, person, organizationalPerson, user gives user.
				type = (string)objectClass.Values[objectClass.Values.Count - 1];
			}
			else
			{
				type = "top";
			}

			DirectoryObjectInfo info = new DirectoryObjectInfo( result.AdsPath, type );

			foreach( AdmSearchResultProperty rp in result.Properties )
			{
				info[rp.Name] = rp.Values;
				if( rp.Values != null )
				{
					// Disabled is only ever set to true here, and either a false adm-Enabled or
					// the ACCOUNTDISABLE bit in userAccountControl is enough; a later property
					// never clears it.
					if( StringComparer.OrdinalIgnoreCase.Equals( "adm-Enabled", rp.Name ) &&
						rp.Values.Count > 0 &&
						!(bool)rp.Values[0] )
					{
						info.Disabled = true;
					}
					else if( StringComparer.OrdinalIgnoreCase.Equals( "userAccountControl", rp.Name ) &&
						rp.Values.Count > 0 )
					{
						Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM userFlags = (Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM)rp.Values[0];
						if( (userFlags & Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0 )
						{
							info.Disabled = true;
						}
					}
				}
			}

			return info;
		}

		public object GetSingleValueProperty( string propertyName )
		{
			IList list = this[propertyName];

			if( list == null )
			{
				return null;
			}

			if( list.Count == 0 )
			{
				return null;
			}

			return list[0];
		}
	}
}
