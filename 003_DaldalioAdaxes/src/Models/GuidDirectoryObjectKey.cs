/*
 * Directory object key that identifies an object by its GUID, with equality and hashing on the
 * GUID value. ToString gives the hyphenated "D" form, which Guid.TryParse in
 * DirectoryObjectKey.Parse accepts, so it parses back to a GuidDirectoryObjectKey. ToCriteriaValue
 * uses AdsPath.FormatGuid, so the two texts need not match.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Models;

[Serializable]
[JsonConverter(typeof(TypeDescriptorAdapterJsonConverter<GuidDirectoryObjectKey>))]
public class GuidDirectoryObjectKey : DirectoryObjectKey
{
    readonly Guid objectGuid;

    public GuidDirectoryObjectKey(Guid objectGuid)
    {
        this.objectGuid = objectGuid;
    }

    public Guid ObjectGuid
    {
        get { return objectGuid; }
    }

    public override string ToString()
    {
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

        if (obj is not GuidDirectoryObjectKey other)
        {
            return false;
        }

        return objectGuid.Equals(other.objectGuid);
    }

    public override int GetHashCode()
    {
        return objectGuid.GetHashCode();
    }

    public override AdsPath ToAdsPath()
    {
        return new AdsPath(objectGuid);
    }

    public override AdsPath ToAdsPath(string host)
    {
        // Unlike the parameterless overload, this builds the path from the literal "Adaxes", the
        // host and the GUID.
        return new AdsPath("Adaxes", host, objectGuid);
    }

    public override Criteria ToCriteria()
    {
        return Criteria.Create(objectGuid);
    }

    public override string ToCriteriaValue()
    {
        return AdsPath.FormatGuid(objectGuid);
    }
}
