/*
 * Wraps a distinguished name paired with a byte array for the ADSI interface, passing reads and
 * writes through to an inner Ldap DNWithBinary object. Equality and hashing delegate to
 * AdsDNWithBinaryEqualityComparer, which matches the DN ignoring case and then the bytes. Its
 * Compare orders by DN first and then by bytes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Last = Daldalio.Adaxes.Ldap;
using Resources = Daldalio.Adaxes.Adsi.Resources;
using Resources2 = Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

using Daldalio.Remoting;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi
{
	[Serializable]
	[Guid("D1EE3313-6E46-4707-85DA-1A7645475618")]
	[ComVisible(true)]
	public class AdsDNWithBinary : IADsDNWithBinary
	{
		private Last.DNWithBinary inner;

		/// <summary>
		/// The default value is an empty DN with a zero-length byte array rather than null data.
		/// </summary>
		public AdsDNWithBinary()
			: this(String.Empty, new byte[0])
		{
		}

		public AdsDNWithBinary(IADsDNWithBinary dnWithBinary)
		{
			if (dnWithBinary == null)
				throw new ArgumentNullException("dnWithBinary");

			// Copies from any implementation; the explicit cast throws InvalidCastException when
			// BinaryValue is a non-null object that is not a byte array.
			this.inner = new Last.DNWithBinary(dnWithBinary.DNString, (byte[])dnWithBinary.BinaryValue);
		}

		internal AdsDNWithBinary(string dnWithBinary)
		{
			this.inner = new Last.DNWithBinary(dnWithBinary);
		}

		internal AdsDNWithBinary(string dnString, object binaryValue)
		{
			this.inner = new Last.DNWithBinary(dnString, (byte[])binaryValue);
		}

		internal AdsDNWithBinary(string dnString, Guid guid)
		{
			this.inner = new Last.DNWithBinary(dnString, guid);
		}

		/// <summary>
		/// Shares the given inner object rather than copying it, and Inner hands that same object
		/// back, so changes made through either side affect both.
		/// </summary>
		internal AdsDNWithBinary(Last.DNWithBinary inner)
		{
			if (inner == null)
				throw new ArgumentNullException("inner");

			this.inner = inner;
		}

		public object BinaryValue
		{
			get
			{
				return this.inner.Data;
			}
			set
			{
				// Null and any value that is not a byte[] are both rejected, so this setter never
				// sets Data to null.
				byte[] data = value as byte[];
				if (data == null)
					throw new ParameterTypeExceptionBuilder(typeof(byte[])).CreateException();

				this.inner.Data = data;
			}
		}

		public string DNString
		{
			get
			{
				return this.inner.DN;
			}
			set
			{
				this.inner.DN = value;
			}
		}

		internal DNWithBinary Inner
		{
			get { return this.inner; }
		}

		public override string ToString()
		{
			return this.inner.ToString();
		}

		public override bool Equals(object obj)
		{
			AdsDNWithBinary adsobj = obj as AdsDNWithBinary;
			if (adsobj == null)
			{
				return false;
			}

			// Only another AdsDNWithBinary can be equal here, although the comparer accepts any
			// IADsDNWithBinary.
			return AdsDNWithBinaryEqualityComparer.Instance.Equals(this, adsobj);
		}

		public override int GetHashCode()
		{
			return AdsDNWithBinaryEqualityComparer.Instance.GetHashCode(this);
		}
	}

	public class AdsDNWithBinaryEqualityComparer : EqualityComparer<IADsDNWithBinary>, IComparer
	{
		private static readonly AdsDNWithBinaryEqualityComparer instance = new AdsDNWithBinaryEqualityComparer();

		private AdsDNWithBinaryEqualityComparer()
		{
		}

		public static AdsDNWithBinaryEqualityComparer Instance
		{
			get { return instance; }
		}

		public override bool Equals(IADsDNWithBinary x, IADsDNWithBinary y)
		{
			if (x == null)
			{
				return y == null;
			}

			if (y == null)
			{
				return x == null;
			}

			bool isDNStringEqual;

			// A null DN equals only another null DN; non-null DNs compare ordinally ignoring case.
			if (x.DNString == null || y.DNString == null)
			{
				isDNStringEqual = x.DNString == null && y.DNString == null;
			}
			else
			{
				isDNStringEqual = String.Equals(x.DNString, y.DNString, StringComparison.OrdinalIgnoreCase);
			}

			if (!isDNStringEqual)
			{
				return false;
			}

			// A binary value that is not a byte[] reads as null, so two values that are both
			// missing or of another type count as equal.
			byte[] xData = x.BinaryValue as byte[];
			byte[] yData = y.BinaryValue as byte[];

			if (xData == null || yData == null)
			{
				return xData == null && yData == null;
			}

			return new CollectionEqualityComparer<byte>().Equals(xData, yData);
		}

		public override int GetHashCode(IADsDNWithBinary obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");

			byte[] data = obj.BinaryValue as byte[];

			CollectionEqualityComparer<byte> byteComparer = new CollectionEqualityComparer<byte>();

			// The DN and the bytes are hashed separately and combined with XOR; a null DN or
			// missing data contributes 0.
			return (obj.DNString == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.DNString)) ^
				(data == null ? 0 : byteComparer.GetHashCode(data));
		}

		public int Compare(object x, object y)
		{
			// Only when both sides implement IADsDNWithBinary is the order DN first and then
			// bytes. Any other pair, including one with a null, goes to Comparer<object>.Default.
			IADsDNWithBinary dnWithBinaryX = x as IADsDNWithBinary;
			if (dnWithBinaryX != null)
			{
				IADsDNWithBinary dnWithBinaryY = y as IADsDNWithBinary;
				if (dnWithBinaryY != null)
				{
					// DN contains case insensitive data
					int dnComparison = StringComparer.OrdinalIgnoreCase.Compare(dnWithBinaryX.DNString, dnWithBinaryY.DNString);

					if (dnComparison != 0)
					{
						return dnComparison;
					}

					byte[] dataX = dnWithBinaryX.BinaryValue as byte[];
					byte[] dataY = dnWithBinaryY.BinaryValue as byte[];
					return ByteArrayComparer.Default.Compare(dataX, dataY);
				}
			}

			return Comparer<object>.Default.Compare(x, y);
		}
	}
}
