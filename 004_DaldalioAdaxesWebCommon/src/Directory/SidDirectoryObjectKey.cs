using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// Implementation of directory object key holding a Sid.
	/// </summary>
	public class SidDirectoryObjectKey : DirectoryObjectKey
	{
		///<summary>Constructs a key for an object with only the Sid.</summary>
		///<param name="objectSid">The object SID.</param>
		///<exception cref="System.ArgumentNullException">The <paramref name="objectSid" /> is null.</exception>
		public SidDirectoryObjectKey(Sid objectSid)
		{
			// The SID is the only identity this key holds; ToString, Equals, GetHashCode and paths
			// all read it without a null check.
			if (objectSid == null)
			{
				throw new System.ArgumentNullException("objectSid");
			}
			this.objectSid = objectSid;
		}

		///<summary>
		///Returns a <see cref="System.String"/> that represents this instance.
		///</summary>
		///<returns>
		///A <see cref="System.String"/> that represents this instance.
		///</returns>
		public override string ToString()
		{
			return objectSid.ToString();
		}

		///<summary>
		///Indicates whether the current object is equal to another object of the same type.
		///</summary>
		///<param name="obj">An object to compare with this object.</param>
		///<returns>
		///true if the current object is equal to the obj parameter; otherwise, false.
		///</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			// A quick path for the same instance; the result matches the SID comparison below.
			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// Only keys of this exact type or a subtype compare equal; keys of other kinds never
			// equal a SID key, even when they point to the same object.
			SidDirectoryObjectKey the_other = obj as SidDirectoryObjectKey;
			if (the_other == null)
			{
				return false;
			}
			return objectSid.Equals(the_other.objectSid);
		}

		///<summary>
		///Serves as a hash function for a particular type. 
		///</summary>
		///<returns>
		///A hash code for the current <see cref="T:System.Object"/>.
		///</returns>
		public override int GetHashCode()
		{
			// Uses the SID hash so it stays consistent with Equals when keys are used in
			// dictionaries.
			return objectSid.GetHashCode();
		}

		///<summary>Gets the full object path.</summary>
		///<returns>An <see cref="AdsPath" /> object that represents the full object path.</returns>
		public override AdsPath ToAdsPath()
		{
			// A null host leaves the server out of the path, so the service chooses one.
			return new AdsPath("Adaxes", null, objectSid);
		}

		///<summary>
		///Gets the full object path for the specified host.
		///</summary>
		///<param name="host">The host.</param>
		///<returns>An <see cref="AdsPath"/> object that represents the full object path.</returns>
		public override AdsPath ToAdsPath(string host)
		{
			return new AdsPath("Adaxes", host, objectSid);
		}

		///<summary>Returns the LDAP search filter to locate the object.</summary>
		///<returns>A <see cref="string" /> object that represents the LDAP search filter.</returns>
		public override string ToSearchFilter()
		{
			return FilterBuilder.Create(objectSid);
		}

		internal Sid ObjectSid { get { return objectSid; } }
		private Sid objectSid;
	}
}
