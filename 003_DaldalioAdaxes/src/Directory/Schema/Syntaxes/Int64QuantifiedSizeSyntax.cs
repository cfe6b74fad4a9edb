/*
 * Displays a 64-bit large-integer kilobyte count as a culture-formatted quantified size, leaving
 * negative values as plain numbers.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Utils;
using System;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes;

internal class Int64QuantifiedSizeSyntax : Int64Syntax
{
    public override SyntaxType Type => SyntaxType.Int64QuantifiedSize;

    protected override string ToDisplayStringCore(object value, LocalizationContext context)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        long intValue = AdsLargeInteger.ToInt64((IADsLargeInteger)value);
        if (intValue < 0)
        {
            return intValue.ToString(context.CultureInfo);
        }

        // Shifting left by 10 multiplies by 1024, turning kilobytes into bytes: 5 becomes 5120.
        var size = new AdmByteQuantifiedSize(intValue << 10);
        return size.ToString(context.CultureInfo);
    }
}
