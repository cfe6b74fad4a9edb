/*
 * Describes an int enumeration syntax: a type tag, a flags indicator and the allowed value and
 * display-name items.
 */
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes.Dto
{
	public class IntEnumSyntaxDto: SyntaxDto
	{
		public const string TypeName = "IntEnumSyntax";
		public override string Type { get { return TypeName; } }
		public bool FlagsEnum { get; set; }
		public EnumSyntaxItemDto<int>[] Items { get; set; }
	}
}
