/*
 * Base syntax payload. The JsonDerivedType attributes let System.Text.Json serialize the two
 * enumeration subclasses polymorphically, using each class's TypeName as the discriminator.
 */
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes.Dto
{
	[JsonDerivedType(typeof(SyntaxDto), SyntaxDto.TypeName)]
	[JsonDerivedType(typeof(IntEnumSyntaxDto), IntEnumSyntaxDto.TypeName)]
	[JsonDerivedType(typeof(LargeIntEnumSyntaxDto), LargeIntEnumSyntaxDto.TypeName)]
	public class SyntaxDto
	{
		public const string TypeName = "Syntax";
		public virtual string Type { get { return TypeName; } }
		public SyntaxType SyntaxType { get; set; }
	}
}
