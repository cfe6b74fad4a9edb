/*
 * Identifies a directory object by its SID. Equality and the hash code come from the SID alone,
 * and JSON carries the key as a string through the TypeDescriptorAdapterJsonConverter. The key can
 * also be turned into an ADS path, with or without a host, and into search criteria.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Models;

/// <summary>
/// Provides information about directory objects by objectSid.
/// </summary>
[Serializable]
[JsonConverter(typeof(TypeDescriptorAdapterJsonConverter<SidDirectoryObjectKey>))]
public class SidDirectoryObjectKey : DirectoryObjectKey
{
	/// <summary>
	/// Creates a new instance of the <b>SidDirectoryObjectKey</b> class.
	/// </summary>
	public SidDirectoryObjectKey(Sid objectSid)
	{
		// Every other member dereferences objectSid, so it is required here.
		if (objectSid is null)
		{
			throw new ArgumentNullException(nameof(objectSid));
		}

		this.objectSid = objectSid;
	}

	public override string ToString()
	{
		return this.objectSid.ToString();
	}

	public override bool Equals(object? obj)
	{
		if (obj is null)
		{
			return false;
		}
		if (ReferenceEquals(this, obj))
		{
			return true;
		}
		if (obj is not SidDirectoryObjectKey sidKey)
		{
			return false;
		}

		// Only another SID key can be equal, even if a key of a different kind refers to the same
		// object.
		return this.objectSid.Equals(sidKey.objectSid);
	}

	public override int GetHashCode()
	{
		return this.objectSid.GetHashCode();
	}

	public override AdsPath ToAdsPath()
	{
		// Builds an "Adaxes" path that names the object by SID only; the overload below adds a
		// host.
		return new AdsPath("Adaxes", objectSid: this.objectSid);
	}
	public override AdsPath ToAdsPath(string host)
	{
		return new AdsPath("Adaxes", host, objectSid: this.objectSid);
	}

	public override Criteria ToCriteria()
	{
		return Criteria.Create(this.objectSid, "*");
	}
	public override string ToCriteriaValue()
	{
		// The criteria value is the SID in the textual form that AdsPath.FormatSid produces.
		return AdsPath.FormatSid(this.objectSid);
	}

	public Sid ObjectSid => this.objectSid;

	private readonly Sid objectSid;
}
