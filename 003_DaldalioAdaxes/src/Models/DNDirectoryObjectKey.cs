/*
 * Directory object key that identifies an object by its distinguished name, held as a parsed DN.
 * It supports ISerializable, storing the DN as a string under "dn", and JSON through the adapter
 * converter named in its attribute. It turns the DN into ADs paths, a distinguishedName criteria
 * or a plain criteria value, and equality and hashing defer to DN.
 */
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Models;

[Serializable]
[JsonConverter(typeof(TypeDescriptorAdapterJsonConverter<DNDirectoryObjectKey>))]
public class DNDirectoryObjectKey : DirectoryObjectKey, ISerializable
{
    const string fieldDN = "dn";

    readonly DN dn;

    public DNDirectoryObjectKey(DN dn)
    {
        this.dn = dn ?? throw new ArgumentNullException(fieldDN);
    }

    /// <summary>
    /// Null is rejected here, before the string ever reaches the DN parser.
    /// </summary>
    public DNDirectoryObjectKey(string dn)
    {
        if (dn == null)
        {
            throw new ArgumentNullException(fieldDN);
        }
        this.dn = new DN(dn);
    }

    /// <summary>
    /// Counterpart of GetObjectData: reads the string stored under the same "dn" name and parses it
    /// again.
    /// </summary>
    protected DNDirectoryObjectKey(SerializationInfo info, StreamingContext context)
    {
        dn = new DN(info.GetString(fieldDN));
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        ExceptionHelper.ThrowIfNull(info, nameof(info));

        info.AddValue(fieldDN, dn.ToString());
    }

    /// <summary>
    /// Only ToString escapes with AlwaysEscapeNumberSign; the ADs paths, criteria and GetObjectData
    /// all use the parameterless DN.ToString().
    /// </summary>
    public override string ToString()
    {
        return dn.ToString(EscapeAttributeValueOptions.AlwaysEscapeNumberSign);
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

        if (obj is not DNDirectoryObjectKey other)
        {
            return false;
        }

        return dn.Equals(other.dn);
    }

    public override int GetHashCode()
    {
        return dn.GetHashCode();
    }

    public override AdsPath ToAdsPath()
    {
        return new AdsPath(null, dn.ToString());
    }

    public override AdsPath ToAdsPath(string host)
    {
        return new AdsPath(host, dn.ToString());
    }

    public override Criteria ToCriteria()
    {
        // Matches distinguishedName against the single DN string; "*" is the third argument given
        // to Criteria.Create.
        return Criteria.Create("distinguishedName", new[] { dn.ToString() }, "*");
    }

    public override string ToCriteriaValue()
    {
        return dn.ToString();
    }

    public DN GetDN()
    {
        return dn;
    }
}
