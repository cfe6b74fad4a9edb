using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// DirectoryObjectKey that uses object's Guid for identification.
	/// </summary>
	public class GuidDirectoryObjectKey : DirectoryObjectKey
	{
		private Guid objectGuid;

		/// <summary>
		/// GuidDirectoryObjectKey constructor.
		/// </summary>
		/// <param name="objectGuid">Object GUID to use.</param>
		public GuidDirectoryObjectKey(Guid objectGuid)
		{
			// Any GUID is accepted, including Guid.Empty.
			this.objectGuid = objectGuid;
		}

		/// <summary>
		/// <see cref="System.Object.ToString"/>
		/// </summary>
		public override string ToString()
		{
			// The "D" format gives hyphenated text, which Parse reads back as a GUID key.
			return objectGuid.ToString("D", CultureInfo.InvariantCulture);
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
			GuidDirectoryObjectKey otherObj = obj as GuidDirectoryObjectKey;
			if (otherObj == null)
				return false;
			// Keys are equal only when the GUIDs match and the other object is also a GUID key. A
			// DN key for the same object is never equal.
			return this.objectGuid.Equals(otherObj.objectGuid);
		}
		/// <summary>
		/// <see cref="Object.GetHashCode"/>
		/// </summary>
		public override int GetHashCode()
		{
			return objectGuid.GetHashCode();
		}
		/// <summary>
		/// <see cref="DirectoryObjectKey.ToAdsPath()"/>
		/// </summary>
		public override AdsPath ToAdsPath()
		{
			return new AdsPath(objectGuid);
		}
		/// <summary>
		/// <see cref="DirectoryObjectKey.ToAdsPath(string)"/>
		/// </summary>
		public override AdsPath ToAdsPath(string host)
		{
			return new AdsPath("Adaxes", host, objectGuid);
		}

		/// <summary>
		/// <see cref="DirectoryObjectKey.ToSearchFilter()"/>
		/// </summary>
		public override string ToSearchFilter()
		{
			return FilterBuilder.Create(this.objectGuid);
		}
		/// <summary>
		/// Gets the object GUID.
		/// </summary>
		internal Guid ObjectGuid
		{
			get { return objectGuid; }
		}
	}
}
