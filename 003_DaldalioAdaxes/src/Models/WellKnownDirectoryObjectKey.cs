/*
 * Identifies a directory object by its well-known role instead of by a path or SID. The
 * constructor accepts only BusinessUnitsContainer. The text form is the prefix followed by the
 * enum name, for example "wkobj:BusinessUnitsContainer", and JSON carries it as that string
 * through the type-converter adapter. Equality and hashing use the enum value. Every ADS path and
 * criteria conversion throws NotSupportedException.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Models;

/// <summary>
/// Provides information about directory objects by well-known type.
/// </summary>
[Serializable]
[JsonConverter(typeof(TypeDescriptorAdapterJsonConverter<WellKnownDirectoryObjectKey>))]
public class WellKnownDirectoryObjectKey : DirectoryObjectKey
{
	/// <summary>
	/// This prefix marks the string form of a well-known key that ToString produces.
	/// </summary>
	public const string WellKnownObjectPrefix = "wkobj:";

	/// <summary>
	/// Creates a new instance of the <b>WellKnownDirectoryObjectKey</b> class.
	/// </summary>
	public WellKnownDirectoryObjectKey(WellKnownDirectoryObject wellKnownDirectoryObject)
	{
		// Any other value throws ArgumentOutOfRangeException.
		if (wellKnownDirectoryObject!= WellKnownDirectoryObject.BusinessUnitsContainer)
		{
			throw new ArgumentOutOfRangeException(nameof(wellKnownDirectoryObject));
		}

		this.wellKnownDirectoryObject = wellKnownDirectoryObject;
	}

	public WellKnownDirectoryObject WellKnownDirectoryObject => this.wellKnownDirectoryObject;

	public override string ToString()
	{
		return WellKnownObjectPrefix + this.wellKnownDirectoryObject;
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
		if (obj is not WellKnownDirectoryObjectKey wellKnownKey)
		{
			return false;
		}

		// Keys are equal when they name the same well-known object, regardless of instance.
		return this.wellKnownDirectoryObject == wellKnownKey.wellKnownDirectoryObject;
	}

	public override int GetHashCode()
	{
		return this.wellKnownDirectoryObject.GetHashCode();
	}

	/// <summary>
	/// A well-known key has no ADS path, so both overloads throw.
	/// </summary>
	public override AdsPath ToAdsPath()
	{
		throw new NotSupportedException();
	}
	public override AdsPath ToAdsPath(string host)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// Nor can it be turned into criteria or a criteria value.
	/// </summary>
	public override Criteria ToCriteria()
	{
		throw new NotSupportedException();
	}
	public override string ToCriteriaValue()
	{
		throw new NotSupportedException();
	}

	private readonly WellKnownDirectoryObject wellKnownDirectoryObject;
}
