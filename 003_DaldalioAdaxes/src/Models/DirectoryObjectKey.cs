/*
 * Abstract identity of a directory object, with concrete keys for a GUID, SID, DN, well-known
 * object or unreadable text. Parse picks the key type from a string and Create picks it from an
 * AdsPath. The TypeConverter sends string conversion through Parse. Each key can turn itself into
 * an ADs path, a search criteria or a criteria value.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.Json.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models;

[Serializable]
[JsonConverter(typeof(TypeDescriptorAdapterJsonConverter<DirectoryObjectKey>))]
[TypeConverter(typeof(DirectoryObjectKeyTypeConverter))]
public abstract class DirectoryObjectKey
{
    /// <summary>
    /// Converts object ID to ADsPath.
    /// </summary>
    /// <returns></returns>
    public abstract AdsPath ToAdsPath();

    /// <summary>
    /// Converts object ID to ADsPath for the specified host.
    /// </summary>
    /// <param name="host">Host.</param>
    /// <returns></returns>
    public abstract AdsPath ToAdsPath(string host);

    /// <summary>
    /// Creates a Criteria expression from the object ID.
    /// </summary>
    /// <returns></returns>
    public abstract Criteria ToCriteria();

    /// <summary>
    /// Value-only counterpart of ToCriteria: returns the text used as the criteria value.
    /// </summary>
    public abstract string ToCriteriaValue();

    /// <summary>
    /// Tries the forms in a fixed order (wkobj: prefix, GUID, SID, DN) and the first match wins;
    /// for example 3f2504e0-4f89-11d3-9a0c-0305e82c3301 becomes a GuidDirectoryObjectKey before the
    /// DN attempt. Text that no form accepts becomes an InvalidDirectoryObjectKey instead of
    /// throwing; null or empty input throws.
    /// </summary>
    public static DirectoryObjectKey Parse(string str)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(str, nameof(str));

        const string wellKnownDirectoryObjectPrefix = "wkobj:";
        if (str.StartsWith(wellKnownDirectoryObjectPrefix, StringComparison.OrdinalIgnoreCase))
        {
            var value = str.Substring(wellKnownDirectoryObjectPrefix.Length);
            // The name after the prefix is matched case-insensitively; an unknown name throws from
            // Enum.Parse and does not fall back to InvalidDirectoryObjectKey.
            return new WellKnownDirectoryObjectKey((WellKnownDirectoryObject)Enum.Parse(typeof(WellKnownDirectoryObject), value, true));
        }
        if (Guid.TryParse(str, out var guid))
        {
            return new GuidDirectoryObjectKey(guid);
        }
        if (Sid.TryParse(str, out var sid))
        {
            return new SidDirectoryObjectKey(sid);
        }

        // Only InvalidDNException is swallowed; any other exception from the DN constructor
        // propagates.
        try
        {
            return new DNDirectoryObjectKey(new DN(str));
        }
        catch (InvalidDNException)
        {
        }

        return new InvalidDirectoryObjectKey(str);
    }

    public static DirectoryObjectKey Create(AdsPath adsPath)
    {
        if (adsPath == null)
        {
            throw new ArgumentNullException(nameof(adsPath));
        }
        // Only GUID, SID and DN path types map to keys; any other PathType throws
        // NotSupportedException.
        switch (adsPath.PathType)
        {
            case AdsPathType.Guid:
                return new GuidDirectoryObjectKey(adsPath.Guid);
            case AdsPathType.Sid:
                return new SidDirectoryObjectKey(adsPath.Sid);
            case AdsPathType.DN:
                return new DNDirectoryObjectKey(adsPath.DN);
            default:
                throw new NotSupportedException();
        }
    }
}

/// <summary>
/// Lets TypeDescriptor-based code turn strings into keys through Parse; other source types go to
/// the base TypeConverter.
/// </summary>
public class DirectoryObjectKeyTypeConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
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
