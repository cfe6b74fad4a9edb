/*
 * Compares large integers by their joined 64-bit value, in two shared modes. Instance compares the
 * plain values, and InstanceTimestamp treats 0 as later than every other value when ordering. The
 * non-generic members accept an IADsLargeInteger or a boxed long, wrap the long in an
 * AdsLargeInteger, and throw ArgumentException for any other non-null type before forwarding to
 * the typed overloads. In the typed members two nulls are equal, and a null orders before any
 * value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Adsi
{
	public class AdsLargeIntegerComparer : IEqualityComparer<IADsLargeInteger>, IEqualityComparer, IComparer, IComparer<IADsLargeInteger>
	{
		private static readonly AdsLargeIntegerComparer instance = new AdsLargeIntegerComparer(false);
		private static readonly AdsLargeIntegerComparer instanceTimestamp = new AdsLargeIntegerComparer(true);

		private const int xLessY = -1;
		private const int xEqualY = 0;
		private const int xGreaterY = 1;
		/// <summary>
		/// Set only by the two singletons; it changes Compare and nothing else, so Equals and
		/// GetHashCode behave alike in both modes.
		/// </summary>
		private readonly bool timestamp;



		private AdsLargeIntegerComparer(bool timestamp)
		{
			this.timestamp = timestamp;
		}



		#region Properties

		public static AdsLargeIntegerComparer Instance
		{
			get
			{
				return instance;
			}
		}



		public static AdsLargeIntegerComparer InstanceTimestamp
		{
			get
			{
				return instanceTimestamp;
			}
		}

		#endregion Properties



		#region Methods

		#region IEqualityComparer Members

		bool IEqualityComparer.Equals(object x, object y)
		{
			IADsLargeInteger liX = x as IADsLargeInteger;
			IADsLargeInteger liY = y as IADsLargeInteger;

			// Wrapping a boxed long lets it match an IADsLargeInteger: 5L and new
			// AdsLargeInteger(0, 5) are equal.
			if (liX == null && x is long)
			{
				long li = (long)x;
				liX = new AdsLargeInteger(li);
			}

			if (liY == null && y is long)
			{
				long li = (long)y;
				liY = new AdsLargeInteger(li);
			}

			// These checks run after the long wrapping, so a long does not throw, and a null goes
			// on to the typed Equals.
			if (liX == null && x != null)
			{
				throw new ArgumentException(
					ExceptionHelper.FormatMessage(Strings.ErrorObjectNotImplementInterfaceTemplate, typeof(IADsLargeInteger).FullName),
					"x");
			}

			if (liY == null && y != null)
			{
				throw new ArgumentException(
					ExceptionHelper.FormatMessage(Strings.ErrorObjectNotImplementInterfaceTemplate, typeof(IADsLargeInteger).FullName),
					"y");
			}

			return this.Equals(liX, liY);
		}



		/// <summary>
		/// Unlike the non-generic Equals, this does not throw for other types and returns that
		/// object's own hash instead.
		/// </summary>
		int IEqualityComparer.GetHashCode(object obj)
		{
			if (obj == null)
			{
				return 0;
			}

			IADsLargeInteger adsLargeInteger = obj as IADsLargeInteger;

			if (adsLargeInteger == null && obj is long)
			{
				long li = (long)obj;
				adsLargeInteger = new AdsLargeInteger(li);
			}

			if (adsLargeInteger != null)
			{
				return this.GetHashCode(adsLargeInteger);
			}

			return obj.GetHashCode();
		}

		#endregion IEqualityComparer Members



		#region IEqualityComparer<IADsLargeInteger> Members

		public bool Equals(IADsLargeInteger x, IADsLargeInteger y)
		{
			if (x == null)
			{
				return (y == null);
			}
			if (y == null)
			{
				return false;
			}

			return AdsLargeInteger.ToInt64(x) == AdsLargeInteger.ToInt64(y);
		}



		/// <summary>
		/// A null throws here, while the non-generic overload returns 0 for it.
		/// </summary>
		public int GetHashCode(IADsLargeInteger obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// Hashing the joined long gives a boxed long and an equal large integer the same hash.
			return AdsLargeInteger.ToInt64(obj).GetHashCode();
		}

		#endregion IEqualityComparer<IADsLargeInteger> Members



		#region IComparer Members

		public int Compare(object x, object y)
		{
			IADsLargeInteger liX = x as IADsLargeInteger;
			IADsLargeInteger liY = y as IADsLargeInteger;

			if (liX == null && x is long)
			{
				long li = (long)x;
				liX = new AdsLargeInteger(li);
			}

			if (liY == null && y is long)
			{
				long li = (long)y;
				liY = new AdsLargeInteger(li);
			}

			if (liX == null && x != null)
			{
				throw new ArgumentException(
					ExceptionHelper.FormatMessage(Strings.ErrorObjectNotImplementInterfaceTemplate, typeof(IADsLargeInteger).FullName),
					"x");
			}

			if (liY == null && y != null)
			{
				throw new ArgumentException(
					ExceptionHelper.FormatMessage(Strings.ErrorObjectNotImplementInterfaceTemplate, typeof(IADsLargeInteger).FullName),
					"y");
			}

			return this.Compare(liX, liY);
		}



		#endregion IComparer Members



		#region IComparer<IADsLargeInteger> Members

		public int Compare(IADsLargeInteger x, IADsLargeInteger y)
		{
			if (x == null)
			{
				if (y == null)
				{
					return xEqualY;
				}
				else
				{
					return xLessY;
				}
			}
			if (y == null)
			{
				return xGreaterY;
			}

			long l1 = AdsLargeInteger.ToInt64(x);
			long l2 = AdsLargeInteger.ToInt64(y);

			// In timestamp mode 0 becomes Int64.MaxValue, so it sorts after every other value and
			// ties with NeverValue. For example, 0 against 100 gives a positive result.
			if (this.timestamp)
			{
				if (l1 == 0)
				{
					l1 = Int64.MaxValue;
				}
				if (l2 == 0)
				{
					l2 = Int64.MaxValue;
				}
			}

			return l1.CompareTo(l2);
		}

		#endregion IComparer<IADsLargeInteger> Members

		#endregion Methods
	}
}
