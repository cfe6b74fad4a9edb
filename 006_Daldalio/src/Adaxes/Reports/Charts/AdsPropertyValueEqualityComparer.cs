using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Reports.Charts
{
	/// <summary>
	/// Compares ADSI property values by type and value: two values are equal when they are of the
	/// same ADSI type and that type's own comparer finds their values equal (so case-ignoring
	/// strings compare without regard to case).
	/// </summary>
	internal sealed class AdsPropertyValueEqualityComparer : IEqualityComparer<IADsPropertyValue>
	{
		public static readonly AdsPropertyValueEqualityComparer Instance = new AdsPropertyValueEqualityComparer();

		private AdsPropertyValueEqualityComparer()
		{
		}

		public bool Equals(IADsPropertyValue x, IADsPropertyValue y)
		{
			if (ReferenceEquals(x, y))
			{
				return true;
			}
			if (x == null || y == null || x.ADsType != y.ADsType)
			{
				return false;
			}

			object xValue = GetValue(x);
			object yValue = GetValue(y);
			if (xValue == null || yValue == null)
			{
				return xValue == null && yValue == null;
			}
			return AdsType.GetAdsType(x.ADsType).EqualityComparer.Equals(xValue, yValue);
		}

		public int GetHashCode(IADsPropertyValue obj)
		{
			if (obj == null)
			{
				return 0;
			}

			object value = GetValue(obj);
			return value == null
				? (int)obj.ADsType
				: AdsType.GetAdsType(obj.ADsType).EqualityComparer.GetHashCode(value);
		}

		/// <summary>The value as its own type gives it.</summary>
		private static object GetValue(IADsPropertyValue propertyValue)
		{
			ADSTYPEENUM type = propertyValue.ADsType;
			return ((IADsPropertyValue2)propertyValue).GetObjectProperty(ref type);
		}
	}
}
