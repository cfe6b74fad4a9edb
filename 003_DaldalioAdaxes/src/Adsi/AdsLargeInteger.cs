/*
 * Holds a signed 64-bit value as two 32-bit halves behind the COM-visible IADsLargeInteger
 * interface. Constructors split a long, or a decimal string parsed with the invariant culture,
 * through InitFromInt64, and the static ToInt64 joins the halves of any IADsLargeInteger back into
 * one long. ToString, IsNever and IsUnspecified all work on that joined value. Equality and
 * hashing go through AdsLargeIntegerComparer.Instance, so two objects with the same joined value
 * are equal.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.DataTypes;


namespace Daldalio.Adaxes.Adsi
{
	[Guid("27851184-0E7C-406c-91BD-8ACDC43B17FC")]
	[ComVisible(true)]
	[Serializable]
	public class AdsLargeInteger : IADsLargeInteger
	{
		#region Constants

		/// <summary>
		/// IsNever tests the joined value against this, and IsUnspecified tests it against
		/// UnspecifiedValue.
		/// </summary>
		public const long NeverValue = Int64.MaxValue;
		public const long UnspecifiedValue = 0;

		#endregion Constants



		#region Private fields

		/// <summary>
		/// Bits 63 to 32 of the value; it carries the sign.
		/// </summary>
		private int highPart;
		private int lowPart;

		#endregion Private fields



		#region Constructors

		public AdsLargeInteger() : this(0, 0)
		{
		}



		public AdsLargeInteger(long prototype)
		{
			this.InitFromInt64(prototype);
		}



		public AdsLargeInteger(IADsLargeInteger largeInteger)
		{
			if (largeInteger == null)
			{
				throw new ArgumentNullException("largeInteger");
			}

			this.highPart = largeInteger.HighPart;
			this.lowPart = largeInteger.LowPart;
		}



		internal AdsLargeInteger(int highPart, int lowPart)
		{
			this.highPart = highPart;
			this.lowPart = lowPart;
		}



		internal AdsLargeInteger(string largeInteger)
		{
			if (largeInteger == null)
			{
				throw new ArgumentNullException("largeInteger");
			}

			// long.Parse throws for text that is not an integer or does not fit in 64 bits.
			long longValue = long.Parse(largeInteger, CultureInfo.InvariantCulture);
			this.InitFromInt64(longValue);
		}

		#endregion Constructors



		#region IADsLargeInteger Members

		public int HighPart
		{
			get
			{
				return this.highPart;
			}
			set
			{
				this.highPart = value;
			}
		}



		public int LowPart
		{
			get
			{
				return this.lowPart;
			}
			set
			{
				this.lowPart = value;
			}
		}

		#endregion IADsLargeInteger Members



		#region Methods

		public override string ToString()
		{
			return ToInt64(this).ToString(CultureInfo.InvariantCulture);
		}



		#region Overridden methods

		public override bool Equals(object obj)
		{
			// Only another AdsLargeInteger can be equal here, even when another IADsLargeInteger
			// holds the same value.
			AdsLargeInteger liInt64 = obj as AdsLargeInteger;
			if (liInt64 == null)
			{
				return false;
			}

			return AdsLargeIntegerComparer.Instance.Equals(this, liInt64);
		}



		public override int GetHashCode()
		{
			return AdsLargeIntegerComparer.Instance.GetHashCode(this);
		}

		#endregion Overridden methods



		public static Int64 ToInt64(IADsLargeInteger obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// Casting LowPart to uint stops sign extension. Example: for -1 both halves are -1;
			// the high half gives 0xFFFFFFFF00000000 (-4294967296), and adding 4294967295 returns
			// -1.
			return (((Int64)(uint)obj.HighPart) << 32) + (uint)obj.LowPart;
		}



		public static bool IsNever(IADsLargeInteger value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			return IsNever(ToInt64(value));
		}



		public static bool IsNever(long value)
		{
			return value == NeverValue;
		}



		public static bool IsUnspecified(IADsLargeInteger value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			return IsUnspecified(ToInt64(value));
		}



		public static bool IsUnspecified(long value)
		{
			return value == UnspecifiedValue;
		}



		private void InitFromInt64(long largeInteger)
		{
			// The cast keeps only the low 32 bits. Example: 0x100000005 gives lowPart 5 and, after
			// the shift, highPart 1.
			this.lowPart = (int)(largeInteger);
			largeInteger >>= 32; // arithmetic shift keeps the sign for the high part
			this.highPart = (int)(largeInteger);
		}

		#endregion Methods
	}
}
