/*
 * Key for text that DirectoryObjectKey.Parse could not read as a GUID, SID or DN. It keeps the
 * original string so the key can still be compared, hashed and printed. Every conversion to an ADs
 * path, criteria or criteria value throws a FormatException that quotes that string.
 */
using System;
using System.Globalization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Models;

[Serializable]
[JsonConverter(typeof(TypeDescriptorAdapterJsonConverter<InvalidDirectoryObjectKey>))]
public class InvalidDirectoryObjectKey : DirectoryObjectKey
{
    readonly string value;

    public InvalidDirectoryObjectKey(string value)
    {
        // Empty strings pass this check, although Parse rejects them before creating a key.
        ExceptionHelper.ThrowIfNull(value, nameof(value));

        this.value = value;
    }

    public override string ToString()
    {
        return value;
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

        if (obj is not InvalidDirectoryObjectKey other)
        {
            return false;
        }

        // String == is ordinal and case-sensitive, so "abc" and "ABC" are different keys.
        return value == other.value;
    }

    public override int GetHashCode()
    {
        return value.GetHashCode();
    }

    public override AdsPath ToAdsPath()
    {
        throw CreateException();
    }

    public override AdsPath ToAdsPath(string host)
    {
        throw CreateException();
    }

    public override Criteria ToCriteria()
    {
        throw CreateException();
    }

    public override string ToCriteriaValue()
    {
        throw CreateException();
    }

    /// <summary>
    /// Returns the exception rather than throwing it, so each override writes its own throw; the
    /// message is ErrorInvalidIdTemplate formatted with the current culture.
    /// </summary>
    private Exception CreateException()
    {
        return new FormatException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorInvalidIdTemplate, value));
    }
}
