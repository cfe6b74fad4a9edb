/*
 * Decides equality of two Criteria by first matching their object type names ignoring case, then
 * comparing each type's compound item through CriteriaItemEqualityComparer; the hash mixes the
 * same per-type values so equal criteria hash alike.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria
{
	public class CriteriaEqualityComparer : EqualityComparer<Criteria>
	{
		public static readonly CriteriaEqualityComparer Instance = new CriteriaEqualityComparer();
		
		public override bool Equals(Criteria x, Criteria y)
		{
			if (x == null || y == null)
			{
				// Two nulls are equal; exactly one null is not.
				return x == null && y == null;
			}

			string[] types1 = x.ObjectTypes;
			string[] types2 = y.ObjectTypes;
			if (!new CollectionEqualityComparer<string>(StringComparer.OrdinalIgnoreCase).Equals(types1, types2))
			{
				return false;
			}
			
			// Types already match, so y[type] resolves through y's case-insensitive dictionary.
			foreach (string type in x.ObjectTypes)
			{
				if (!CriteriaItemEqualityComparer.Instance.Equals(x[type], y[type]))
				{
					return false;
				}
			}

			return true;
		}

		public override int GetHashCode(Criteria obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			
			string[] types = obj.ObjectTypes;
			if (types.Length == 0)
			{
				return 0;
			}

			// XOR keeps the result independent of dictionary enumeration order.
			Int32 hashCode = 0;
			foreach (string type in types)
			{
				// The type name is hashed ignoring case, matching the case-insensitive type
				// comparison in Equals.
				hashCode ^= StringComparer.OrdinalIgnoreCase.GetHashCode(type);
				hashCode ^= CriteriaItemEqualityComparer.Instance.GetHashCode(obj[type]);
			}

			return hashCode;
		}
	}
}
