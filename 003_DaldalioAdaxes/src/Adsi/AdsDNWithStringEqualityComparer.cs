/*
 * Provides one shared comparer for IADsDNWithString values. Equals matches the DN ignoring case
 * and the string value exactly, and GetHashCode hashes the two parts the same way, so values that
 * are equal get equal hash codes. The non-generic Compare orders by DN first and then by string
 * value, and hands any pair that is not two IADsDNWithString values to the default object
 * comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.DataTypes;


namespace Daldalio.Adaxes.Adsi
{
	public class AdsDNWithStringEqualityComparer : EqualityComparer<IADsDNWithString>, IComparer
	{
		private static readonly AdsDNWithStringEqualityComparer instance = new AdsDNWithStringEqualityComparer();



		private AdsDNWithStringEqualityComparer()
		{
		}



		#region Properties

		public static AdsDNWithStringEqualityComparer Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion Properties



		#region Methods

		#region Overridden methods

		public override bool Equals(IADsDNWithString x, IADsDNWithString y)
		{
			if (x == null)
			{
				return y == null;
			}
			if (y == null)
			{
				// Reached only when x is not null, so this returns false.
				return x == null;
			}

			// Note: 'DN' part is case-insensitive, the other part is case-sensitive
			return (string.Equals(x.DNString, y.DNString, StringComparison.OrdinalIgnoreCase) &&
					string.Equals(x.StringValue, y.StringValue, StringComparison.Ordinal));
		}



		public override int GetHashCode(IADsDNWithString obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// The DN hash ignores case, so "CN=A" and "cn=a" with the same string value hash
			// alike; a null part adds 0 to the XOR.
			return
				(obj.DNString == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.DNString)) ^
				(obj.StringValue == null ? 0 : obj.StringValue.GetHashCode());
		}

		#endregion Overridden methods



		#region IComparer Members

		public int Compare(object x, object y)
		{
			IADsDNWithString adsDNWithStringX = x as IADsDNWithString;
			if (adsDNWithStringX != null)
			{
				IADsDNWithString adsDNWithStringY = y as IADsDNWithString;
				if (adsDNWithStringY != null)
				{
					int result = StringComparer.OrdinalIgnoreCase.Compare(adsDNWithStringX.DNString, adsDNWithStringY.DNString);
					if (result != 0)
					{
						return result;
					}
					// Here the string value is ordered ignoring case, so values that differ only
					// in its case compare as 0 even though Equals reports them as different.
					return StringComparer.OrdinalIgnoreCase.Compare(adsDNWithStringX.StringValue, adsDNWithStringY.StringValue);
				}
			}
			// The default object comparer treats null as smallest and otherwise uses x's
			// IComparable implementation.
			return Comparer<object>.Default.Compare(x, y);
		}



		#endregion IComparer Members

		#endregion Methods
	}
}
