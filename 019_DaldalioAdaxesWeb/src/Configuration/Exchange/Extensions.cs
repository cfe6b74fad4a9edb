using System;
using System.ComponentModel;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
	/// <summary>
	/// Flag tests for enums. Both methods accept only enum types marked [Flags].
	/// </summary>
	internal static class Extensions
	{
		#region public methods

		/// <summary>
		/// Determines if specified enum value exists in <paramref name="this"/> value.
		/// </summary>
		/// <typeparam name="TEnum">Type of enumeration.</typeparam>
		/// <param name="this">Enum value.</param>
		/// <param name="value">Enum value.</param>
		/// <returns><c>true</c> in case of success; otherwise, <c>false</c>.</returns>
		/// <exception cref="InvalidEnumArgumentException">TEnum is not enum or not marked as Flags.</exception>
		public static bool Has<TEnum>(this TEnum @this, TEnum value)
			where TEnum : struct, IComparable, IFormattable, IConvertible
		{
			var enumType = typeof(TEnum);
			if (!enumType.IsEnum)
			{
				throw new InvalidEnumArgumentException(enumType.FullName);
			}

			var attributeType = typeof(FlagsAttribute);
			// The Flags attribute is looked up through reflection on every call. Inherited
			// attributes are not considered.
			if (enumType.GetCustomAttributes(attributeType, false).Length == 0)
			{
				throw new InvalidEnumArgumentException(enumType.FullName);
			}

			// Widening both values to UInt64 lets one mask test serve every underlying type. Has
			// is true only when every bit of value is set. For example, 0b110 has 0b100, but 0b100
			// does not have 0b110. A zero value always yields true.
			var x = @this.ToUInt64(CultureInfo.InvariantCulture);
			var y = value.ToUInt64(CultureInfo.InvariantCulture);
			return (x & y) == y;
		}

		/// <summary>
		/// Determines if specified enum value not exists in <paramref name="this"/> value.
		/// </summary>
		/// <typeparam name="TEnum">Type of enumeration.</typeparam>
		/// <param name="this">Enum value.</param>
		/// <param name="value">Enum value.</param>
		/// <returns><c>true</c> in case of success; otherwise, <c>false</c>.</returns>
		/// <exception cref="InvalidEnumArgumentException">TEnum is not enum or not marked as Flags.</exception>
		public static bool Not<TEnum>(this TEnum @this, TEnum value)
			where TEnum : struct, IComparable, IFormattable, IConvertible
		{
			// This is the plain negation of Has, so a value with only some of its bits set counts
			// as "not". It throws the same exceptions as Has.
			return !@this.Has(value);
		}
		#endregion
	}
}
