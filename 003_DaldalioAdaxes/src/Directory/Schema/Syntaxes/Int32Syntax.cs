using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;
using System;
using System.Globalization;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes;

/// <summary>
/// An implementation of 32-bit signed integer (ADsTypeInteger) intended to represent any integer values.
/// </summary>
internal class Int32Syntax : Syntax
{
    /// <summary>
    /// Gets the syntax type.
    /// </summary>
    public override SyntaxType Type => SyntaxType.Int32;

    /// <summary>
    /// Returns a reference to ADS entry that corresponds to the syntax handled by the current syntax handler.
    /// </summary>
    /// <returns>A reference to ADS entry.</returns>
    protected override ADSTYPEENUM GetAdsTypeEnum()
    {
        return ADSTYPEENUM.ADSTYPE_INTEGER;
    }

    /// <summary>
    /// Accepts any value that Convert.ToInt32 can handle, parsing strings with the user's culture.
    /// </summary>
    public override object FromAny(object value, LocalizationContext context)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        try
        {
            return Convert.ToInt32(value, context.CultureInfo);
        }
        catch (FormatException exception)
        {
            // Re-thrown with a localized message that includes the bad input, keeping the original
            // as the inner exception.
            throw new FormatException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorConvertStrIntegerTemplate,
                    value),
                exception);
        }
    }

    /// <summary>
    /// LDAP values always use the invariant culture so they do not change with the user's locale.
    /// </summary>
    public override object ToLdap(object value)
    {
        return ((int)value).ToString(CultureInfo.InvariantCulture);
    }

    public override object FromLdap(object value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        // The value is parsed with the invariant culture, matching the format ToLdap writes.
        return int.Parse(LdapValueToString(value), CultureInfo.InvariantCulture);
    }

    protected override string ToStringCore(object value, LocalizationContext context)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        return ((int)value).ToString(context.CultureInfo);
    }
}
