namespace Daldalio.Adaxes.Ldap
{
	using System;
	using System.Globalization;
	using Daldalio.Adaxes.Utils;
	using Rs = Daldalio.Adaxes.Adsi.Resources.Strings;

	/// <summary>
	/// Contains a DN and a binary object, represents DN in B:... format.
	/// </summary>
	[Serializable]
	public class DNWithBinary : IComparable<DNWithBinary>
	{
		private string dn;
		private byte[] bvalue;

		/// <summary>
		/// Initializes a new instance of the <see cref="DNWithBinary"/> class.
		/// </summary>
		/// <param name="dn">Distinguished name part.</param>
		/// <param name="data">Binary part.</param>
		public DNWithBinary(string dn, byte[] data)
		{
			if (dn == null)
				throw new ArgumentNullException("dn");
			if (data == null)
				throw new ArgumentNullException("data");
			
			this.dn = dn;
			// The array is kept by reference. The copy constructor and the Data getter hand out
			// copies.
			this.bvalue = data;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DNWithBinary"/> class.
		/// </summary>
		/// <param name="dn">Distinguished name part.</param>
		/// <param name="guid">GUID value to store as binary.</param>
		public DNWithBinary(string dn, Guid guid)
			: this(dn, Transform.FromHexString(guid.ToString("N")))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DNWithBinary"/> class.
		/// </summary>
		/// <param name="dnWithBinary">DN with binary string in the
		/// format B:&lt;char count&gt;:&lt;hex value&gt;:&lt;dn&gt;.</param>
		public DNWithBinary(string dnWithBinary)
		{
			if (dnWithBinary == null)
				throw new ArgumentNullException("dnWithBinary");

			if (!dnWithBinary.StartsWith("B:", StringComparison.Ordinal))
			{
				throw new FormatException(Rs.ErrorInvalidDNWithBinaryFormat);
			}

			// Searching from index 2 skips the colon of "B:".
			int firstColon = dnWithBinary.IndexOf(':', 2);

			if (firstColon == -1) // must be there 
			{
				throw new FormatException(Rs.ErrorInvalidDNWithBinaryFormat);
			}

			try
			{
				// NumberStyles.None allows digits only, so a sign, spaces or an empty count as in
				// "B::" fail.
				int nonBinaryCharCount = int.Parse(dnWithBinary.Substring(2, firstColon - 2), 
					NumberStyles.None, CultureInfo.InvariantCulture);

				int finalColon = dnWithBinary.IndexOf(':', firstColon + 1);
					// if dnWithBinary is like 'B:8:' we catch exception below

				string hexValue = dnWithBinary.Substring(firstColon + 1, finalColon - firstColon - 1);
				// The count is the number of hex characters, twice the byte count: "B:4:0A1B:cn=x"
				// gives 2 bytes and the DN "cn=x". If no final colon exists, Substring gets a
				// negative length and throws ArgumentOutOfRangeException.
				if (nonBinaryCharCount != hexValue.Length)
					throw new FormatException();

				bvalue = Transform.FromHexString(hexValue);

				// The hex part holds no colon, so the DN may contain colons.
				dn = dnWithBinary.Substring(finalColon + 1); 
					// because it's the last colon not counted in 'nonBinaryCharCount'
			}
			catch (ArgumentException ex)
			{
				// Every parse failure surfaces as FormatException carrying the original as its
				// inner exception.
				throw new FormatException(Rs.ErrorInvalidDNWithBinaryFormat, ex);
			}
			catch (FormatException ex)
			{
				throw new FormatException(Rs.ErrorInvalidDNWithBinaryFormat, ex);
			}
			catch (OverflowException ex)
			{
				throw new FormatException(Rs.ErrorInvalidDNWithBinaryFormat, ex);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DNWithBinary"/> class.
		/// </summary>
		/// <param name="other">Another object to clone from.</param>
		public DNWithBinary(DNWithBinary other)
		{
			if (other == null)
				throw new ArgumentNullException("other");
			
			dn = other.dn;
			byte[] otherBvalue = other.bvalue;
			// The bytes are copied so the two objects share no mutable state. The string is
			// immutable and can be shared.
			bvalue = (byte[])otherBvalue.Clone();
		}

		/// <summary>
		/// Gets or sets a distinguished name part of the DNWithBinary.
		/// </summary>
		public string DN
		{
			get 
			{
				return dn;
			}
			set
			{
				if (dn == null)
					throw new ArgumentNullException("value");
				dn = value;
			}
		}

		/// <summary>
		/// Gets or sets a binary part of the DNWithBinary.
		/// </summary>
		public byte[] Data
		{
			get
			{
				// Return a copy of Data value.
				byte[] result = new byte[bvalue.Length];
				bvalue.CopyTo(result, 0);
				return result;
			}
			internal set 
			{
				if (dn == null)
					throw new ArgumentNullException("value");
				bvalue = value;
			}
		}

		/// <summary>
		/// Returns the string representation of this DNWithBinary.
		/// </summary>
		/// <returns>String in B:... format.</returns>
		public override string ToString()
		{
			string hexValue = Transform.ToHexString(bvalue);
			// The count written is the hex text length, so two bytes give "B:4:".
			return "B:" + hexValue.Length.ToString(CultureInfo.InvariantCulture) + ":"
							+ hexValue + ":" + dn;
		}

		/// <summary>
		/// Gets object hash code.
		/// </summary>
		/// <returns>Object has code.</returns>
		public override int GetHashCode()
		{
			return unchecked((int)0xCFF82E9B) ^ 
				StringComparer.OrdinalIgnoreCase.GetHashCode(dn) ^ Fnv32.GetHash(bvalue); 
		}

		/// <summary>
		/// Checks if some object is equal to this DNWithBinary.
		/// </summary>
		/// <param name="obj">Any object.</param>
		/// <returns>True if objects are equal.</returns>
		public override bool Equals(object obj)
		{
			DNWithBinary other = obj as DNWithBinary;

			if (other == null)
				return false;
			if (other == this)
				return true;

			return CompareTo(other) == 0;
		}

		/// <summary>
		/// Compares this DN with another DN.
		/// </summary>
		/// <param name="other">The DN to compare with.</param>
		/// <returns>Comparison result.</returns>
		public int CompareTo(DNWithBinary other)
		{
			if (other == null)
				return 1;

			// The DN part is compared as a plain string without parsing, so the same name with
			// different spacing compares unequal.
			int result = StringComparer.OrdinalIgnoreCase.Compare(dn, other.dn);

			if (result == 0)
			{
				result = ByteArrayComparer.NullRejecting.Compare(bvalue, other.bvalue);
			}

			return result;
		}
	}
}
