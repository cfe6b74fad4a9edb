using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// This class represents well-known objects used in the ADSI Web UI, for example, the Business Units container. 
	/// This class can be reused to declare other well-known objects.
	/// 
	/// To do this, WellKnownDirectoryObject enumeration should be extended, as well as this class, with proper prefix.
	/// Note that in this case you should also add a special handling for this case to the ADSI Web remote requests handler.
	/// </summary>
	public class WellKnownDirectoryObjectKey : DirectoryObjectKey
	{
		/// <summary>
		/// ToString returns this prefix followed by the enum name, for example
		/// "wkobj:BusinessUnitsContainer".
		/// </summary>
		public const string WellKnownObjectPrefix = "wkobj:";
		private readonly WellKnownDirectoryObject wellKnownDirectoryObject;		

		public WellKnownDirectoryObjectKey(WellKnownDirectoryObject wellKnownDirectoryObject)
		{
			// BusinessUnitsContainer is the only accepted value. Any other value throws.
			if (wellKnownDirectoryObject != WellKnownDirectoryObject.BusinessUnitsContainer)
			{
				throw new ArgumentOutOfRangeException("wellKnownDirectoryObject");
			}

			this.wellKnownDirectoryObject = wellKnownDirectoryObject;
		}

		public override string ToString()
		{
			return WellKnownObjectPrefix + this.wellKnownDirectoryObject;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			var other = obj as WellKnownDirectoryObjectKey;
			if (other == null)
			{
				return false;
			}

			return this.wellKnownDirectoryObject == other.wellKnownDirectoryObject;
		}

		public override int GetHashCode()
		{
			return this.wellKnownDirectoryObject.GetHashCode();
		}

		/// <summary>
		/// A well-known key has no ADS path or search filter of its own, so these members always
		/// throw.
		/// </summary>
		public override AdsPath ToAdsPath()
		{
			throw new NotSupportedException();
		}

		public override AdsPath ToAdsPath(string host)
		{
			throw new NotSupportedException();
		}

		public override string ToSearchFilter()
		{
			throw new NotSupportedException();
		}

		public WellKnownDirectoryObject WellKnownDirectoryObject
		{
			get { return this.wellKnownDirectoryObject; }
		}
	}
}
