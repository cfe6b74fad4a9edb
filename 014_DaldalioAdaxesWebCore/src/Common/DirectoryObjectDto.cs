/*
 * Holds a directory object's identity, distinguished name, type, display name and domain, plus a
 * collection of fetched properties. The constructor parses the DN once and derives the domain name
 * from it. When no display name is given, it uses the leaf RDN instead. The copy constructor
 * duplicates the fields and re-adds every property pair into a new collection.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Newtonsoft.Json;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.Common
{
	public class DirectoryObjectDto
	{
		private Guid guid;
		private string dn;
		private string displayName;
		private string objectType;
		private DirectoryObjectTypeCode objectTypeCode;
		private string domainName;
		private DeletedObjectInfo deletedObjectInfo;

		private DirectoryPropertyCollection properties = new DirectoryPropertyCollection();

		public DirectoryObjectDto(Guid guid, string dn, string objectType, DirectoryObjectTypeCode objectTypeCode,
			string displayName)
		{
			if (dn == null)
			{
				throw new ArgumentNullException(nameof(dn));
			}

			// The DN must be non-null and the object type non-empty; the display name may be null
			// or empty and is then derived below.
			ExceptionHelper.ThrowIfNullOrEmpty(objectType, nameof(objectType));

			this.guid = guid;
			this.dn = dn;
			this.objectType = objectType;
			this.objectTypeCode = objectTypeCode;

			var adsiDn = new DN(dn);
			if (string.IsNullOrEmpty(displayName))
			{
				// When the leaf RDN is of type dc (the DN names a domain), the display name is the
				// domain name taken from the DN; otherwise it is the RDN value, e.g.
				// "CN=Ann,OU=Sales,DC=x,DC=y" gives "Ann".
				var rdn = adsiDn.Leaf;
				if (StringComparer.OrdinalIgnoreCase.Equals(rdn.Type, "dc"))
				{
					this.displayName = Transform.ExtractDomainNameFromDN(adsiDn);
				}
				else
				{
					this.displayName = adsiDn.Leaf.Value;
				}
			}
			else
			{
				this.displayName = displayName;
			}

			this.domainName = Transform.ExtractDomainNameFromDN(adsiDn);
		}

		internal DirectoryObjectDto(DirectoryObjectDto prototype)
		{
			if (prototype == null)
			{
				throw new ArgumentNullException(nameof(prototype));
			}

			guid = prototype.guid;
			dn = prototype.dn;
			displayName = prototype.displayName;
			objectType = prototype.objectType;
			objectTypeCode = prototype.objectTypeCode;
			domainName = prototype.domainName;
			deletedObjectInfo = prototype.deletedObjectInfo;
			// Pairs go into this instance's own collection, so adding properties to the copy does
			// not change the prototype's collection.
			foreach (var pair in prototype.properties)
			{
				properties.Add(pair.Key, pair.Value);
			}
		}

		public Guid Guid => this.guid;

		public string DN => this.dn;

		public string DisplayName => this.displayName;

		public string ObjectType => this.objectType;

		public DirectoryObjectTypeCode ObjectTypeCode => this.objectTypeCode;

		public string DomainName => this.domainName;

		/// <summary>
		/// When null, DeletedObjectInfo is left out of the JSON output.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		public DeletedObjectInfo DeletedObjectInfo
		{
			get => this.deletedObjectInfo;
			set => this.deletedObjectInfo = value;
		}

		public DirectoryPropertyCollection Properties => this.properties;
	}
}
