/*
 * Displays a 32-bit kilobyte count as a culture-formatted quantified size.
 */
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;
using System;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes;

internal class Int32QuantifiedSizeSyntax : Int32Syntax
{
    public override SyntaxType Type => SyntaxType.Int32QuantifiedSize;

    protected override string ToDisplayStringCore(object value, LocalizationContext context)
    {
        // Null is rejected up front, since unboxing null to int below would throw
        // NullReferenceException instead.
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        int intValue = (int)value;
        // Negative values skip the size conversion and are shown as plain numbers.
        if (intValue < 0)
        {
            return intValue.ToString(context.CultureInfo);
        }

        var size = new AdmByteQuantifiedSize();
        size.SetKBytes(intValue);
        return size.ToString(context.CultureInfo);
    }
}
