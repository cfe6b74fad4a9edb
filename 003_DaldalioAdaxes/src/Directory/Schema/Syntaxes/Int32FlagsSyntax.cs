/*
 * Renders a 32-bit flags value as a comma-separated list of flag names and exposes the same
 * descriptors through a flags DTO; the syntax type and the descriptor array are fixed at
 * construction.
 */
using Daldalio.Adaxes.Directory.Schema.Syntaxes.Dto;
using Daldalio.Adaxes.Utils;
using System.Text;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes;

internal class Int32FlagsSyntax : Int32Syntax
{
    private readonly SyntaxType type;
    private readonly FlagDescriptor<int>[] flagDescriptors;

    public Int32FlagsSyntax(SyntaxType type, params FlagDescriptor<int>[] flagDescriptors)
    {
        this.type = type;
        this.flagDescriptors = flagDescriptors;
    }

    public override SyntaxType Type => type;

    protected override string ToDisplayStringCore(object value, LocalizationContext context)
    {
        int flags = (int)value;
        var sb = new StringBuilder();

        // Descriptors are tested in array order and each match is subtracted: with 1 "A" and 2
        // "B", value 3 gives "A,B", while 5 leaves 4 unmatched and falls back to the base display
        // of the original value; 0 matches nothing and gives an empty string.
        foreach (var flagDescriptor in flagDescriptors)
        {
            if ((flags & flagDescriptor.Flag) == flagDescriptor.Flag)
            {
                flags -= flagDescriptor.Flag;

                if (sb.Length > 0)
                {
                    sb.Append(",");
                }

                // A set resource id takes precedence over the plain DisplayName.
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
        return new IntEnumSyntaxDto()
        {
            SyntaxType = Type,
            FlagsEnum = true,
            Items = EnumSyntaxItemDto<int>.CreateFrom(flagDescriptors)
        };
    }
}
