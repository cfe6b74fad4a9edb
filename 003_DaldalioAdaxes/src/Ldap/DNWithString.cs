namespace Daldalio.Adaxes.Ldap
{
	using System;
	using System.Globalization;
	using Rs = Daldalio.Adaxes.Adsi.Resources.Strings;

	/// <summary>
	/// Contains a DN and a string value, represents DN in S:... format.
	/// </summary>
	[Serializable]
	public class DNWithString : IComparable<DNWithString>
	{
		private string dn;
		private string svalue;

		/// <summary>
		/// Initializes a new instance of the <see cref="DNWithString"/> class.
		/// </summary>
		/// <param name="dn">Distinguished name part.</param>
		/// <param name="value">String value part.</param>
		public DNWithString(string dn, string value)
		{
			if (dn == null)
				throw new ArgumentNullException("dn");
			if (value == null)
				throw new ArgumentNullException("value");
			
			this.dn = dn;
			this.svalue = value;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DNWithString"/> class.
		/// </summary>
		/// <param name="prototype">DN with string.</param>
		public DNWithString(string prototype)
		{
			if (prototype == null)
				throw new ArgumentNullException("prototype");

			if (!prototype.StartsWith("S:", StringComparison.Ordinal))
			{
				throw new FormatException(Rs.ErrorInvalidDNWithStringFormat);
			}

			// Searching from index 2 skips the colon of "S:".
			int firstColon = prototype.IndexOf(':', 2);

			if (firstColon == -1) // must be there
			{
				throw new FormatException(Rs.ErrorInvalidDNWithStringFormat);
			}

			try
			{
				// The count is in UTF-16 chars, so the value may itself contain ':':
				// "S:3:a:b:cn=x" gives the value "a:b" and the DN "cn=x".
				int valueLength = int.Parse(prototype.Substring(2, firstColon - 2),
					NumberStyles.None, CultureInfo.InvariantCulture);

				int valueBeg = firstColon + 1;
				// The input must reach at least one char past the value, which is the ':' checked
				// below. Otherwise Substring would fail.
				if (valueBeg + valueLength >= prototype.Length)
					throw new FormatException();

				string s = prototype.Substring(valueBeg, valueLength);

				this.svalue = s;

				if (prototype[valueBeg + valueLength] != ':')
					throw new FormatException();
				
				int dnBeg = valueBeg + valueLength + 1;

				// Everything after that colon is the DN, including further colons. "S:0::" gives
				// an empty value and an empty DN.
				this.dn = prototype.Substring(dnBeg);
			}
			catch (ArgumentException ex)
			{
				throw new FormatException(Rs.ErrorInvalidDNWithStringFormat, ex);
			}
			catch (FormatException ex)
			{
				throw new FormatException(Rs.ErrorInvalidDNWithStringFormat, ex);
			}
			catch (OverflowException ex)
			{
				throw new FormatException(Rs.ErrorInvalidDNWithStringFormat, ex);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DNWithString"/> class.
		/// </summary>
		/// <param name="other">Another object to clone from.</param>
		public DNWithString(DNWithString other)
		{
			if (other == null)
				throw new ArgumentNullException("other");

			dn = other.dn;
			svalue = other.svalue;
		}

		/// <summary>
		/// Gets or sets a distinguished name part of the DNWithString.
		/// </summary>
		public string DN
		{
			get { return dn; }
			set
			{
				if (dn == null) throw new ArgumentNullException("value");
				dn = value;
			}
		}

		/// <summary>
		/// Gets or sets a string part of the DNWithString.
		/// </summary>
		public string Data
		{
			get { return svalue; }
			internal set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				svalue = value;
			}
		}

		/// <summary>
		/// Returns the string representation of this DNWithString.
		/// </summary>
		/// <returns>String in S:... format.</returns>
		public override string ToString()
		{
			// String.Length counts UTF-16 chars, the same unit the parser uses, so the output
			// parses back to the same value and DN.
			return "S:" + svalue.Length.ToString(CultureInfo.InvariantCulture) + ":" + svalue + ":" + dn;
		}

		/// <summary>
		/// Gets object hash code.
		/// </summary>
		/// <returns>Object has code.</returns>
		public override int GetHashCode()
		{
			// Both parts are upper-cased so values that differ only in case hash alike, since
			// CompareTo ignores case.
			return unchecked((int)0xB21E2577) ^
				dn.ToUpperInvariant().GetHashCode() ^ svalue.ToUpperInvariant().GetHashCode();
		}

		/// <summary>
		/// Checks if some object is equal to this DNWithString.
		/// </summary>
		/// <param name="obj">Any object.</param>
		/// <returns>True if objects are equal.</returns>
		public override bool Equals(object obj)
		{
			DNWithString other = obj as DNWithString;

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
		public int CompareTo(DNWithString other)
		{
			if (other == null)
				return 1;

			// DN and value are compared as plain strings ignoring case. The DN is not parsed, so
			// spacing differences matter.
			int result = StringComparer.OrdinalIgnoreCase.Compare(dn, other.dn);

			if (result == 0)
			{
				result = StringComparer.OrdinalIgnoreCase.Compare(svalue, other.svalue);
			}

			return result;
		}
	}
}
