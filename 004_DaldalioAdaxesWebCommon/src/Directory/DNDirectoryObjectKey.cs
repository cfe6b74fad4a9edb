using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// DirectoryObjectKey that uses Distinguished Name of the object for identification.
	/// </summary>
	public class DNDirectoryObjectKey : DirectoryObjectKey
	{
		private DN dn;

		/// <summary>
		/// DNDirectoryObjectKey constructor.
		/// </summary>
		/// <param name="dn">DN to use.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="dn"/> is null.
		/// </exception>
		public DNDirectoryObjectKey(DN dn)
		{
			if (dn == null)
				throw new ArgumentNullException("dn");
			this.dn = dn;
		}

		/// <summary>
		/// DNDirectoryObjectKey constructor.
		/// </summary>
		/// <param name="dn">DN to use.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="dn"/> is null.
		/// </exception>
		/// <exception cref="Ldap.InvalidDNException">
		/// <paramref name="dn"/> is not a valid DN.
		/// </exception>
		public DNDirectoryObjectKey(string dn)
		{
			if (dn == null)
				throw new ArgumentNullException("dn");
			// Parsing here makes an invalid DN throw in the constructor, not when the key is first
			// used.
			this.dn = new DN(dn);
		}

		/// <summary>
		/// <see cref="System.Object.ToString"/>
		/// </summary>
		public override string ToString()
		{
			return dn.ToString();
		}
		/// <summary>
		/// <see cref="Object.Equals(object)"/>
		/// </summary>
		public override bool Equals(Object obj)
		{
			if (obj == null)
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			DNDirectoryObjectKey otherObj = obj as DNDirectoryObjectKey;
			if (otherObj == null)
				return false;
			// Equality and hashing come from the DN type, so dictionary lookups in the resolver
			// match whatever that type treats as equal.
			return this.dn.Equals(otherObj.dn);
		}
		/// <summary>
		/// <see cref="Object.GetHashCode"/>
		/// </summary>
		public override int GetHashCode()
		{
			return dn.GetHashCode();
		}
		/// <summary>
		/// <see cref="DirectoryObjectKey.ToAdsPath()"/>
		/// </summary>
		public override AdsPath ToAdsPath()
		{
			return new AdsPath(null, dn.ToString());
		}
		/// <summary>
		/// <see cref="DirectoryObjectKey.ToAdsPath(string)"/>
		/// </summary>
		public override AdsPath ToAdsPath(string host)
		{
			return new AdsPath(host, dn.ToString());
		}

		/// <summary>
		/// <see cref="DirectoryObjectKey.ToSearchFilter()"/>
		/// </summary>
		public override string ToSearchFilter()
		{
			return FilterBuilder.Create("distinguishedName", this.dn.ToString());
		}
		/// <summary>
		/// Gets the object DN.
		/// </summary>
		internal DN DN
		{
			get { return dn; }
		}
	}
}
