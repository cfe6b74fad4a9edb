/*
 * Converts DSML values whose XSD type is long between their string form and ADSI large integers.
 * ConvertToString first tries an exact unboxing to long, then any IConvertible value, then an
 * IADsLargeInteger wrapper, and throws NotSupportedException for anything else. ConvertToObject
 * parses the text back into an AdsLargeInteger, and CanConvert restricts both to the long type.
 */
using System.Globalization;
using System.Xml;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.SpmlWebService.Resources;
using Daldalio.Spml2Library.Profiles.Dsml;

namespace Daldalio.Adaxes.SpmlWebService.Common;

public class AdsiTypesValueConverter : DsmlValueConverter
{
    protected override string? ConvertToString(object? value, string type)
    {
        if (value == null)
        {
            return null;
        }

        try
        {
            // Unboxing succeeds only when the boxed value is exactly a long; a boxed int 5 throws
            // InvalidCastException here, then goes through ToInt64 and yields "5".
            long longValue = (long)value;
            return XmlConvert.ToString(longValue);
        }
        catch (InvalidCastException)
        {
            if (value is IConvertible convertibleValue)
            {
                long longValue = convertibleValue.ToInt64(CultureInfo.InvariantCulture);
                return XmlConvert.ToString(longValue);
            }
        }

        // Just in case if ADSI implementation won't perform required conversion.
        if (value is IADsLargeInteger lint)
        {
            var lintValue = new AdsLargeInteger(lint);
            return lintValue.ToString();
        }

        string? msg = string.Format(
            CultureInfo.CurrentCulture,
            Strings.ErrorCanNotConvertTypeTemplate,
            value.GetType(),
            "long"
        );

        throw new NotSupportedException(msg);
    }

    protected override object? ConvertToObject(string? value, string type)
    {
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }

        // Non-numeric text or a value outside the Int64 range makes Parse throw instead of
        // returning null.
        var longValue = long.Parse(value, CultureInfo.InvariantCulture);
        var lintValue = new AdsLargeInteger(longValue);
        return lintValue;
    }

    protected override bool CanConvert(string? type)
    {
        if (string.IsNullOrEmpty(type))
        {
            return false;
        }

        string xsdType = GetXsdType(type);
        // The comparison ignores case, so "LONG" and "long" are both accepted.
        return StringComparer.OrdinalIgnoreCase.Equals("long", xsdType);
    }
}
