using System;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Transform = Daldalio.Adaxes.Utils.Transform;
using Newtonsoft.Json;
using DirectoryPropertyCollection = Daldalio.Adaxes.Models.Directory.DirectoryPropertyCollection;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// DirectoryObject contains information about a directory object.
	/// </summary>
	public class DirectoryObject
	{
		private Guid guid;
		private string dn;
		private string displayName;
		private string objectType;
		private DirectoryObjectTypeCode objectTypeCode;
		private string domainName;
		private DeletedObjectInfo deletedObjectInfo;
		/// <summary>
		/// Property names are matched without regard to case, because the collection uses an
		/// OrdinalIgnoreCase comparer.
		/// </summary>
		private DirectoryPropertyCollection properties = new DirectoryPropertyCollection();

		/// <summary>
		/// Constructs new DirectoryObject with explicit values of object's properties.
		/// </summary>
		/// <param name="guid">Object GUID.</param>
		/// <param name="dn">Object Dictinguished Name.</param>
		/// <param name="objectType">Object class name.</param>
		/// <param name="displayName">Object display name.</param>
		/// <param name="objectTypeCode">Object class code.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="dn"/> is null.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <paramref name="objectType"/> is null, empty or whitespace.
		/// </exception>
		/// <exception cref="Ldap.InvalidDNException">
		/// <paramref name="dn"/> does not represent valid object Dictinguished Name.
		/// </exception>
		public DirectoryObject(Guid guid, string dn, string objectType, DirectoryObjectTypeCode objectTypeCode, string displayName)
		{
			if (dn == null)
				throw new ArgumentNullException("dn");
			ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");
			this.guid = guid;
			this.dn = dn;
			this.objectType = objectType;
			this.objectTypeCode = objectTypeCode;
			// Parsing the DN rejects invalid input before displayName and domainName are derived
			// from it.
			Ldap.DN dnObj = new Ldap.DN(dn);
			if (string.IsNullOrEmpty(displayName))
			{
				Rdn leaf = dnObj.Leaf;
				// A leaf such as "DC=example" shows the domain name, for example "example.com" for
				// "DC=example,DC=com", rather than just the leaf value.
				if (StringComparer.OrdinalIgnoreCase.Equals(leaf.Type, "dc"))
				{
					// This is a domain.
					this.displayName = Transform.ExtractDomainNameFromDN(dnObj);
				}
				else
				{
					this.displayName = dnObj.Leaf.Value;
				}
			}
			else
			{
				this.displayName = displayName;
			}
			// The domain name is always taken from the DN, even when a display name was given.
			domainName = Transform.ExtractDomainNameFromDN(dnObj);
		}

		/// <summary>
		/// Object GUID.
		/// </summary>
		public Guid Guid
		{
			get
			{
				return guid;
			}
		}
		/// <summary>
		/// Object Distinguished Name.
		/// </summary>
		public string DN
		{
			get
			{
				return dn;
			}
		}
		/// <summary>
		/// Object display name.
		/// </summary>
		public string DisplayName
		{
			get
			{
				return displayName;
			}
		}
		/// <summary>
		/// Object class name.
		/// </summary>
		public string ObjectType
		{
			get
			{
				return objectType;
			}
		}
		/// <summary>
		/// Object class code.
		/// </summary>
		public DirectoryObjectTypeCode ObjectTypeCode
		{
			get
			{
				return objectTypeCode;
			}
		}

		/// <summary>
		/// Gets the name of the domain containing this object.
		/// </summary>
		public string DomainName
		{
			get { return domainName; }
		}

		/// <summary>
		/// Gets extension information of the deleted object, if this object is deleted. Value will be null if this object is not deleted.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		public DeletedObjectInfo DeletedObjectInfo
		{
			get
			{
				return deletedObjectInfo;
			}
			set
			{
				deletedObjectInfo = value;
			}
		}

		/// <summary>
		/// Collection of the object properties.
		/// </summary>
		public DirectoryPropertyCollection Properties
		{
			get
			{
				return properties;
			}
		}
	}
}
