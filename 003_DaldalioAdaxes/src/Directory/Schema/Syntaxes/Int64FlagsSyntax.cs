/*
 * Renders a 64-bit large-integer flags value as a comma-separated list of flag names and exposes
 * the descriptors through a flags DTO; the type and the descriptors are fixed at construction.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Schema.Syntaxes.Dto;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using System.Text;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes;

internal class Int64FlagsSyntax : Int64Syntax
{
    private SyntaxType type;
    private readonly FlagDescriptor<long>[] flagDescriptors;

    public Int64FlagsSyntax(SyntaxType type, params FlagDescriptor<long>[] flagDescriptors)
    {
        this.type = type;
        this.flagDescriptors = flagDescriptors;
    }

    public override SyntaxType Type => type;

    protected override string ToDisplayStringCore(object value, LocalizationContext context)
    {
        // Expects an IADsLargeInteger, which is converted to a long before any bits are tested.
        long flags = AdsLargeInteger.ToInt64((IADsLargeInteger)value);
        var sb = new StringBuilder();
        // Each matched descriptor, in array order, is subtracted from the remaining bits: with 1
        // "A" and 4 "C", 5 gives "A,C", but 7 leaves 2 and falls back to the base display of the
        // whole value.
        foreach (var flagDescriptor in flagDescriptors)
        {
            if ((flags & flagDescriptor.Flag) == flagDescriptor.Flag)
            {
                flags -= flagDescriptor.Flag;

                if (sb.Length > 0)
                {
                    sb.Append(",");
                }

                // A set resource id takes precedence over DisplayName.
                string displayName = !flagDescriptor.ResourceId.HasValue
                    ? flagDescriptor.DisplayName
                    : context.GetString(flagDescriptor.ResourceId.Value);

                sb.Append(displayName);
            }
        }

        if (flags != 0)
        {
            return base.ToDisplayStringCore(value, context);
        }
        else
        {
            return sb.ToString();
        }
    }

    public override SyntaxDto ToDto()
    {
        return new LargeIntEnumSyntaxDto()
        {
            SyntaxType = Type,
            FlagsEnum = true,
            Items = EnumSyntaxItemDto<LargeIntegerDto>.CreateFrom(flagDescriptors)
        };
    }
}
