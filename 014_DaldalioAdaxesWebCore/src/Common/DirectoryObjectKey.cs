/*
 * Identifies a directory object by one of four kinds of key: distinguished name, object GUID, SID
 * or a named well-known object. Parse and the type converter turn a string into the matching key
 * type. ToString on each key type produces a form Parse reads back as the same kind of key. Each
 * key type can produce an ADSI path, with or without a host, and an LDAP search filter, except
 * well-known keys, which throw NotSupportedException for all three. Equality holds only between
 * keys of the same type, so a GUID key and a DN key for one object are not equal.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.Common
{
	[TypeConverter(typeof(DirectoryObjectKeyTypeConverter))]
	[Serializable]
	public abstract class DirectoryObjectKey
	{
		public static DirectoryObjectKey Parse(string str)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(str, nameof(str));

			// Checks run in a fixed order: the prefix, then GUID, then SID, then DN. A string that
			// parses as a GUID never becomes a SID or DN key.
			if (str.StartsWith("wkobj:", StringComparison.OrdinalIgnoreCase))
			{
				var value = str.Substring("wkobj:".Length);
				// Enum.Parse matches names case-insensitively and throws ArgumentException for an
				// unknown name; the key constructor then accepts only BusinessUnitsContainer.
				return new WellKnownDirectoryObjectKey(
					(WellKnownDirectoryObject)Enum.Parse(
						typeof(WellKnownDirectoryObject),
						value,
						ignoreCase: true));
			}
			else if (Guid.TryParse(str, out Guid guid))
			{
				return new GuidDirectoryObjectKey(guid);
			}
			else if (Sid.TryParse(str, out var sid))
			{
				return new SidDirectoryObjectKey(sid);
			}
			else
			{
				try
				{
					var dn = new DN(str);
					return new DNDirectoryObjectKey(dn);
				}
				catch (InvalidDNException)
				{
				}
			}

			// Reached only when the DN constructor threw InvalidDNException, so any string
			// matching none of the four forms ends in FormatException.
			throw new FormatException();
		}

		public abstract AdsPath ToAdsPath();

		public abstract AdsPath ToAdsPath(string host);

		public abstract string ToSearchFilter();
	}

	/// <summary>
	/// Lets a string become a DirectoryObjectKey wherever TypeConverter is used, for example in
	/// binding; any non-string source falls back to the base converter.
	/// </summary>
	public class DirectoryObjectKeyTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}

			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string str)
			{
				return DirectoryObjectKey.Parse(str);
			}

			return base.ConvertFrom(context, culture, value);
		}
	}

	public class DNDirectoryObjectKey : DirectoryObjectKey
	{
		private DN dn;

		public DNDirectoryObjectKey(DN dn)
		{
			if (dn == null)
			{
				throw new ArgumentNullException(nameof(dn));
			}

			this.dn = dn;
		}

		public DNDirectoryObjectKey(string dn)
		{
			if (dn == null)
			{
				throw new ArgumentNullException(nameof(dn));
			}

			this.dn = new DN(dn);
		}

		public override string ToString() => dn.ToString();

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

			var other = obj as DNDirectoryObjectKey;
			if (other == null)
			{
				return false;
			}

			return dn.Equals(other.dn);
		}

		public override int GetHashCode()
		{
			return dn.GetHashCode();
		}

		/// <summary>
		/// A null host is passed on, unlike the overload below, which places the key on the given
		/// server.
		/// </summary>
		public override AdsPath ToAdsPath() => new AdsPath(null, dn.ToString());

		public override AdsPath ToAdsPath(string host) => new AdsPath(host, dn.ToString());

		public override string ToSearchFilter() => FilterBuilder.Create("distinguishedName", dn.ToString());

		internal DN DN => dn;
	}

	public class GuidDirectoryObjectKey : DirectoryObjectKey
	{
		private Guid objectGuid;

		public GuidDirectoryObjectKey(Guid objectGuid)
		{
			this.objectGuid = objectGuid;
		}

		public override string ToString()
		{
			// The "D" format is hyphenated without braces, which Guid.TryParse in Parse reads
			// back.
			return objectGuid.ToString("D", CultureInfo.InvariantCulture);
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

			var other = obj as GuidDirectoryObjectKey;
			if (other == null)
			{
				return false;
			}

			return this.objectGuid.Equals(other.objectGuid);
		}

		public override int GetHashCode()
		{
			return objectGuid.GetHashCode();
		}

		public override AdsPath ToAdsPath() => new AdsPath(objectGuid);

		public override AdsPath ToAdsPath(string host) => new AdsPath("Adaxes", host, objectGuid);

		public override string ToSearchFilter() => FilterBuilder.Create(objectGuid);

		internal Guid ObjectGuid => objectGuid;
	}

	public class SidDirectoryObjectKey : DirectoryObjectKey
	{
		private Sid objectSid;

		public SidDirectoryObjectKey(Sid objectSid)
		{
			if (objectSid == null)
			{
				throw new ArgumentNullException(nameof(objectSid));
			}

			this.objectSid = objectSid;
		}

		public override string ToString() => objectSid.ToString();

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

			var other = obj as SidDirectoryObjectKey;
			if (other == null)
			{
				return false;
			}

			return objectSid.Equals(other.objectSid);
		}

		public override int GetHashCode()
		{
			return objectSid.GetHashCode();
		}

		public override AdsPath ToAdsPath() => new AdsPath("Adaxes", null, objectSid);

		public override AdsPath ToAdsPath(string host) => new AdsPath("Adaxes", host, objectSid);

		public override string ToSearchFilter() => FilterBuilder.Create(objectSid);


		internal Sid ObjectSid => objectSid;
	}

	public class WellKnownDirectoryObjectKey : DirectoryObjectKey
	{
		public const string WellKnownObjectPrefix = "wkobj:";
		private WellKnownDirectoryObject wellKnownDirectoryObject;

		public WellKnownDirectoryObjectKey(WellKnownDirectoryObject wellKnownDirectoryObject)
		{
			// Only BusinessUnitsContainer is accepted; any other value, including one parsed from
			// a numeric string, throws ArgumentOutOfRangeException.
			switch (wellKnownDirectoryObject)
			{
				case WellKnownDirectoryObject.BusinessUnitsContainer:
					break;

				default:
					throw new ArgumentOutOfRangeException(nameof(wellKnownDirectoryObject));
			}

			this.wellKnownDirectoryObject = wellKnownDirectoryObject;
		}

		public override string ToString()
		{
			// Produces "wkobj:BusinessUnitsContainer", which Parse maps back to an equal key.
			return WellKnownObjectPrefix + wellKnownDirectoryObject.ToString();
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

			return wellKnownDirectoryObject == other.wellKnownDirectoryObject;
		}

		public override int GetHashCode() => wellKnownDirectoryObject.GetHashCode();

		public override AdsPath ToAdsPath() => throw new NotSupportedException();

		public override AdsPath ToAdsPath(string host) => throw new NotSupportedException();

		public override string ToSearchFilter() => throw new NotSupportedException();

		public WellKnownDirectoryObject WellKnownDirectoryObject => wellKnownDirectoryObject;
	}
}
