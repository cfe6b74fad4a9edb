/*
 * Maps a 64-bit large-integer value to a localized item name through a value-to-resource
 * dictionary, and describes the same items in a non-flags DTO.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Schema.Syntaxes.Dto;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes;

internal class Int64EnumSyntax : Int64Syntax
{
    private readonly SyntaxType type;
    private readonly Dictionary<long, InjectableResourceId> itemNames;

    public Int64EnumSyntax(SyntaxType type, Dictionary<long, InjectableResourceId> itemNames)
    {
        this.type = type;
        this.itemNames = itemNames;
    }

    public override SyntaxType Type => type;

    protected override string ToDisplayStringCore(object value, LocalizationContext context)
    {
        // The value must be an IADsLargeInteger; a boxed long or any other type fails this cast.
        long int64Value = AdsLargeInteger.ToInt64((IADsLargeInteger)value);

        if (itemNames.TryGetValue(int64Value, out InjectableResourceId resourceId))
        {
            return context.GetString(resourceId);
        }

        // Values without a dictionary entry fall back to the base display.
        return base.ToDisplayStringCore(value, context);
    }

    public override SyntaxDto ToDto()
    {
        return new LargeIntEnumSyntaxDto()
        {
            SyntaxType = Type,
            FlagsEnum = false,
            Items = EnumSyntaxItemDto<LargeIntegerDto>.CreateFrom(itemNames)
        };
    }
}
