using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Utils;
using System;
using System.Globalization;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes;

/// <summary>
/// An implementation of 64-bit signed integer (ADsTypeLargeInteger) intended to represent any integer values.
/// To interact with that data type the ADs interface <see cref="IADsLargeInteger"/> is used.
/// </summary>
internal class Int64Syntax : Syntax
{
    /// <summary>
    /// Gets the syntax type.
    /// </summary>
    public override SyntaxType Type => SyntaxType.Int64;

    /// <summary>
    /// Returns a reference to ADS entry that corresponds to the syntax handled by the current syntax handler.
    /// </summary>
    /// <returns>A reference to ADS entry.</returns>
    protected override ADSTYPEENUM GetAdsTypeEnum()
    {
        return ADSTYPEENUM.ADSTYPE_LARGE_INTEGER;
    }

    /// <inheritdoc/>
    public override object FromAny(object value, LocalizationContext context)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        // An IADsLargeInteger is returned unchanged. Any other type must be parsed.
        if (value is IADsLargeInteger largeInteger)
        {
            return largeInteger;
        }

        return FromOtherNonInt64Type(value, context);
    }

    /// <inheritdoc/>
    public override object ToLdap(object value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        long longValue;
        if (value is IADsLargeInteger largeInt)
        {
            longValue = AdsLargeInteger.ToInt64(largeInt);
        }
        else
        {
            // A non-IADsLargeInteger value must be a boxed long, or this cast throws.
            longValue = (long)value;
        }

        return longValue.ToString(CultureInfo.InvariantCulture);
    }

    /// <inheritdoc/>
    public override object FromLdap(object value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        return long.Parse(LdapValueToString(value), CultureInfo.InvariantCulture);
    }

    protected override string ToStringCore(object value, LocalizationContext context)
    {
        // FromAny lets strings and dates be shown here as well as IADsLargeInteger values.
        var adsLargeInteger = (IADsLargeInteger)FromAny(value, context);
        return ToString(adsLargeInteger, context);
    }

    protected virtual string ToString(IADsLargeInteger value, LocalizationContext context)
    {
        return AdsLargeInteger.ToInt64(value).ToString(context.CultureInfo);
    }

    /// <summary>
    /// Converts the given value that is not instance of <see cref="IADsLargeInteger"/> to <see cref="IADsLargeInteger"/> value.
    /// </summary>
    protected virtual IADsLargeInteger FromOtherNonInt64Type(object value, LocalizationContext context)
    {
        // A date is tried before an integer, so a string that parses as both is stored as a UTC
        // file time, not as a number. The date is treated as being in the user's time zone.
        if (TryParseDateTime(value, context.CultureInfo, out DateTime dateTimeValue))
        {
            return new AdsLargeInteger(context.ConverToUtcDateTime(dateTimeValue).ToFileTimeUtc());
        }

        if (TryParseInt64(value, context.CultureInfo, out long intValue))
        {
            return new AdsLargeInteger(intValue);
        }

        // Only reached when the value is neither a date nor a 64-bit integer.
        throw CreateCanNotConvertException(value.GetType(), typeof(IADsLargeInteger));
    }
}
