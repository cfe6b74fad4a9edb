using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Represents a class that is able to exclude bits from the specified numbers.
	/// </summary>
	internal static class BitsExtractor
	{
		/// <overloads>
		/// Moves through all bits of primitive unsigned integer
		/// and returns numbers that represent the positions of non-zero bits.
		/// </overloads>
		#region Moving

		/// <summary>
		/// Moves through the all bits of the specified <see cref="System.Int32"/> value
		/// and returns numbers that represent the positions of non-zero bits.
		/// </summary>
		public static List<UInt32> ExtractBits(Int32 value)
		{
			// The cast keeps the bit pattern, so a negative value yields its sign bit as
			// 0x80000000 among the results.
			return ExtractBits((UInt32)value);
		}

		/// <summary>
		/// Moves through the all bits of the specified <see cref="System.UInt32"/> value
		/// and returns numbers that represent the positions of non-zero bits.
		/// </summary>
		public static List<UInt32> ExtractBits(UInt32 value)
		{
			const UInt32 InitialExp = 1;

			const int MaxCount = 32;

			var bits = new List<UInt32>(MaxCount);

			var exp = InitialExp;

			var baseOfExp = value;

			// The loop stops once no set bits remain, so zero yields an empty list and high zero
			// bits cost nothing.
			while (baseOfExp != 0)
			{
				var isEven = ((baseOfExp & 1) == 0);
				if (!isEven)
				{
					// Values are bit weights, not indexes: 10 (binary 1010) yields 2 and 8.
					bits.Add(exp);
				}

				baseOfExp >>= 1;
				// Shifting the weight left in step with the value right keeps it equal to the bit
				// being tested; it never overflows because the value empties first.
				exp <<= 1;
			}

			return bits;
		}

		/// <summary>
		/// Moves through the all bits of the specified <see cref="System.Int64"/> value
		/// and returns numbers that represent the positions of non-zero bits.
		/// </summary>
		public static List<UInt64> ExtractBits(Int64 value)
		{
			// As with the 32-bit overload, the cast keeps the bit pattern, so a negative value
			// reports 0x8000000000000000.
			return ExtractBits((UInt64)value);
		}

		/// <summary>
		/// Moves through the all bits of the specified <see cref="System.UInt64"/> value
		/// and returns numbers that represent the positions of non-zero bits.
		/// </summary>
		public static List<UInt64> ExtractBits(UInt64 value)
		{
			const UInt32 InitialExp = 1;

			const int MaxCount = 64;

			var bits = new List<UInt64>(MaxCount);

			// The weight must be 64-bit before shifting, or bits above 31 would be lost.
			var exp = (UInt64)InitialExp;

			var baseOfExp = value;

			while (baseOfExp != 0)
			{
				var isEven = ((baseOfExp & 1) == 0);
				if (!isEven)
				{
					bits.Add(exp);
				}

				baseOfExp >>= 1;
				exp <<= 1;
			}

			return bits;
		}
		#endregion Moving
	}
}
