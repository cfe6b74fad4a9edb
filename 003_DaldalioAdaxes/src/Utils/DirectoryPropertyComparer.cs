/*
 * Sorts directory properties by weight from the adapter, and by display name within equal weights,
 * using the current culture. The constructor precomputes substitute sort names in a
 * case-insensitive map. managedBy and adm-ManagedByList get suffixed copies of one display name,
 * so the two stay apart. Display names ending in up to four digits are zero-padded so that numeric
 * suffixes compare by value. GetDisplayName uses a substitute when one exists and otherwise falls
 * back to the adapter.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Utils
{
    public class DirectoryPropertyComparer<T> : Comparer<T>
    {
        private readonly IDirectoryPropertyComparerAdapter<T> adapter;
        private readonly Dictionary<string, string> customDisplayNames;

        public DirectoryPropertyComparer(IDirectoryPropertyComparerAdapter<T> adapter, T[] allProperties)
        {
            this.adapter = adapter;
            // Keys are property names compared case-insensitively, so lookups in GetDisplayName
            // ignore the adapter's name casing.
            customDisplayNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (T property in allProperties)
            {
                // "managedBy" and "adm-ManagedByList" display names are equal for user and group
                // but they are an independent properties in schema
                string propName = this.adapter.GetName(property);
                string displayName = this.adapter.GetDisplayName(property);
                if (StringComparer.OrdinalIgnoreCase.Equals(propName, "adm-ManagedByList"))
                {
                    // Both entries use the adm-ManagedByList display name, with suffix 0 or 1, so
                    // managedBy sorts directly before it instead of tying.
                    customDisplayNames["managedBy"] = displayName + "0";
                    customDisplayNames["adm-ManagedByList"] = displayName + "1";
                }

                // Only names ending in a digit are normalized; others compare by their raw display
                // name.
                if (!String.IsNullOrEmpty(displayName) && Char.IsDigit(displayName[displayName.Length - 1]))
                {
                    string normalizedDisplayName = NormalizeDisplayNameWithDigitsEnd(displayName);
                    if (normalizedDisplayName != null)
                    {
                        // No entry is stored when normalization returns null, so names with five
                        // or more trailing digits sort as is.
                        customDisplayNames[propName] = normalizedDisplayName;
                    }
                }
            }
        }


        public override int Compare(T x, T y)
        {
            int xWeight = adapter.GetWeight(x);
            int yWeight = adapter.GetWeight(y);

            if (xWeight != yWeight)
            {
                // Weight takes priority: a lower weight sorts first whatever the names are.
                return xWeight.CompareTo(yWeight);
            }

            string displayNameX = GetDisplayName(x);
            string displayNameY = GetDisplayName(y);

            // The precomputed entries feed this string compare, so sort order follows the sort
            // names rather than the displayed text.
            return StringComparer.CurrentCulture.Compare(displayNameX, displayNameY);
        }

        private string GetDisplayName(T property)
        {
            string name = adapter.GetName(property);
            string displayName;

            // Substitute names are only for sorting and are never shown; they are used here only
            // inside Compare.
            if (customDisplayNames.TryGetValue(name, out displayName))
            {
                return displayName;
            }

            return adapter.GetDisplayName(property);
        }

        private static string NormalizeDisplayNameWithDigitsEnd(string displayName)
        {
            // Strings like "Test1-Test10-Test 2-Test 30" are sorted in the following order:
            // "Test1-Test10" "Test1-Test2" "Test1-Test30"
            // "Test10, Test2" "Test30"
            const int maxDigitsCount = 5;
            int digitsCount = 0;

            // Counts trailing digits from the end; the length bound stops the loop when the whole
            // name is digits, as in "42", which counts 2.
            for (; digitsCount < displayName.Length; digitsCount++)
            {
                if (!Char.IsDigit(displayName[displayName.Length - 1 - digitsCount]))
                    break;
            }

            // Five or more trailing digits cannot be padded to width 5, so null tells the caller
            // to keep the original name.
            if (digitsCount >= maxDigitsCount) return null;

            System.Text.StringBuilder sb = new System.Text.StringBuilder(displayName.Substring(0, displayName.Length - digitsCount));
            // Example: "Test 2" has 1 trailing digit and becomes "Test 00002", and "Test10"
            // becomes "Test00010", so 2 sorts before 10.
            sb.Append('0', maxDigitsCount - digitsCount);
            sb.Append(displayName.Substring(displayName.Length - digitsCount, digitsCount));

            return sb.ToString();
        }
    }
}
