/*
 * Describes a 64-bit enumeration syntax with the same shape as the int version, but each item's
 * value is wrapped in LargeIntegerDto.
 */
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes.Dto
{
	public class LargeIntEnumSyntaxDto: SyntaxDto
	{
		public const string TypeName = "LargeIntEnumSyntax";
		public override string Type { get { return TypeName; } }
		public bool FlagsEnum { get; set; }
		public EnumSyntaxItemDto<LargeIntegerDto>[] Items { get; set; }
	}
}
