/*
 * Equality comparer for property values that treats null and an empty string as equal in either
 * order. For example, Equals(null, "") and Equals("", null) are true, while Equals(null, "a") is
 * false; all other values use their own Equals.
 */
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure;

internal class AzureADPropertyValueComparer<T> : IEqualityComparer<T>
{
    public static readonly AzureADPropertyValueComparer<T> Instance = new AzureADPropertyValueComparer<T>();

    private AzureADPropertyValueComparer()
    {
    }

    public bool Equals(T x, T y)
    {
        if (x == null && y is string yStr && string.IsNullOrEmpty(yStr))
        {
            return true;
        }
        if (y == null && x is string xStr && string.IsNullOrEmpty(xStr))
        {
            return true;
        }

        if (x == null)
        {
            return y == null;
        }

        return x.Equals(y);
    }

    public int GetHashCode(T obj)
    {
        if (obj == null)
        {
            throw new ArgumentNullException(nameof(obj));
        }
        return obj.GetHashCode();
    }
}
