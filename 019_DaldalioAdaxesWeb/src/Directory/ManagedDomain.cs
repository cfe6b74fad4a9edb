/*
 * Immutable value that describes one managed domain: its name, status, default naming context and
 * functional level. Equality and hashing follow CompareTo, which orders by name, then by naming
 * context (both ignoring case), then by mode, then by status. Two instances with the same four
 * values therefore count as equal and hash alike.
 */
using System;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using ServerInfo = Daldalio.Adaxes.Directory.ServerInfo;

namespace Daldalio.Adaxes.Web.Directory
{
	public class ManagedDomain : IComparable<ManagedDomain>
	{
		string name;
		ADM_MANAGEDDOMAINSTATUS_ENUM status;
		string defaultNamingContext;
		ServerInfo.DomainFunctionality mode;

		public ManagedDomain( string name, ADM_MANAGEDDOMAINSTATUS_ENUM status, string defaultNamingContext, ServerInfo.DomainFunctionality mode )
		{
			ExceptionHelper.ThrowIfNullOrEmpty( name, "name" );
			// Only an operating domain must have a naming context; for other statuses it may be
			// null or empty.
			if( status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING )
			{
				ExceptionHelper.ThrowIfNullOrEmpty( defaultNamingContext, "defaultNamingContext" );
			}

			this.name = name;
			this.status = status;
			this.defaultNamingContext = defaultNamingContext;
			this.mode = mode;
		}

		public int CompareTo( ManagedDomain other )
		{
			if( other == null )
			{
				// Any instance sorts after null.
				return 1;
			}

			int result;
			result = StringComparer.OrdinalIgnoreCase.Compare( this.Name, other.Name );
			if( result != 0 )
			{
				return result;
			}
			// DefaultNamingContext may be null for non-operating domains; StringComparer.Compare
			// orders null before any string.
			result = StringComparer.OrdinalIgnoreCase.Compare( this.DefaultNamingContext, other.DefaultNamingContext );
			if( result != 0 )
			{
				return result;
			}
			result = this.Mode.CompareTo( other.Mode );
			if( result != 0 )
			{
				return result;
			}
			return this.Status.CompareTo( other.Status );
		}

		public string Name
		{
			get { return name; }
		}

		public ADM_MANAGEDDOMAINSTATUS_ENUM Status
		{
			get { return status; }
		}

		public string DefaultNamingContext
		{
			get { return defaultNamingContext; }
		}

		public ServerInfo.DomainFunctionality Mode
		{
			get { return mode; }
		}

		public override bool Equals( object obj )
		{
			if( Object.ReferenceEquals( this, obj ) )
			{
				return true;
			}

			ManagedDomain other = obj as ManagedDomain;
			if( other == null )
			{
				return false;
			}

			return this.CompareTo( other ) == 0;

		}

		public override int GetHashCode()
		{
			// Fixed seed; each field is then XORed in, with the strings hashed by the same
			// case-insensitive comparer CompareTo uses, so objects that compare equal get equal
			// hashes.
			int result = unchecked((int)0x50045C85);

			if( this.Name != null )
			{
				result = result ^ StringComparer.OrdinalIgnoreCase.GetHashCode( this.Name );
			}

			if( this.DefaultNamingContext != null )
			{
				result = result ^ StringComparer.OrdinalIgnoreCase.GetHashCode( this.DefaultNamingContext );
			}

			result = result ^ this.Mode.GetHashCode();
			result = result ^ this.Status.GetHashCode();

			return result;
		}
	}
}
