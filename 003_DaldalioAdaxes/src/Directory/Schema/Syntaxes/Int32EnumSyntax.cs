using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Schema.Syntaxes.Dto;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	/// <summary>
	/// Represents an Integer Enumeration syntax.
	/// </summary>
	internal class Int32EnumSyntax : Int32Syntax
	{
		private readonly SyntaxType type;
		private readonly Dictionary<int, InjectableResourceId> itemNames;

		public Int32EnumSyntax(SyntaxType type, Dictionary<int, InjectableResourceId> itemNames)
		{
			this.type = type;
			// The dictionary is kept by reference, so later changes to it affect display and DTO
			// output.
			this.itemNames = itemNames;
		}

		public override SyntaxType Type => type;

		/// <summary>
		/// Converts an adsi value to display string.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <param name="context">Localization context.</param>
		/// <returns>Result of the conversion</returns>
		protected override string ToDisplayStringCore(object value, LocalizationContext context)
		{
			// Unboxing requires a boxed int. Values with no mapped name fall back to the Int32
			// display.
			var v = (int)value;
			if (itemNames.TryGetValue(v, out var id))
			{
				return context.GetString(id);
			}

			return base.ToDisplayStringCore(value, context);
		}

		public override SyntaxDto ToDto()
		{
			// Each value maps to a single name, not a combination of bits, hence FlagsEnum is
			// false.
			return new IntEnumSyntaxDto
			{
				SyntaxType = Type,
				FlagsEnum = false,
				Items = EnumSyntaxItemDto<int>.CreateFrom(itemNames)
			};
		}
	}
}
