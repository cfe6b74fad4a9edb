/*
 * Decides structural equality of criteria item trees and gives matching hash codes, so items can
 * be compared or used as dictionary and set keys. Both entry points dispatch on the runtime type
 * of the first item to a private overload for each concrete kind, and compound items recurse back
 * through the shared Instance for each child. Items of different kinds are never equal, because
 * the second item is cast with as and becomes null. Text is compared with the ordinal
 * case-insensitive comparer, and the hashes use the same comparer so they stay consistent with
 * Equals.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Directory.Criteria
{
    /// <summary>
    /// <see langword="IEqualityComparer&lt;T&gt;" /> implementation for <see cref="CriteriaItem"/> objects.
    /// </summary>
    public class CriteriaItemEqualityComparer : EqualityComparer<CriteriaItem>
    {
        /// <summary>
        /// Comparer instance for <see cref="CriteriaItem"/>.
        /// </summary>
        public static readonly CriteriaItemEqualityComparer Instance = new CriteriaItemEqualityComparer();

        /// <summary>
        /// Compares two <see cref="CriteriaItem"/> objects.
        /// </summary>
        /// <param name="x">The first <see cref="CriteriaItem"/> to compare with the <paramref name="y"/>.</param>
        /// <param name="y">The second <see cref="CriteriaItem"/> to compare with the <paramref name="x"/>.</param>
        public override bool Equals(CriteriaItem x, CriteriaItem y)
        {
            // Two nulls are equal; exactly one null is not.
            if (x == null || y == null) 
                return x == null && y == null;

            switch (x)
            {
                case SimpleCriteriaItem a:
                    return Equals(a, y as SimpleCriteriaItem);

                case AdvancedCriteriaItem b:
                    return Equals(b, y as AdvancedCriteriaItem);

                case CompoundCriteriaItem c:
                    return Equals(c, y as CompoundCriteriaItem);

                default:
                    // Any other item kind falls back to the item's own Equals.
                    return x.Equals(y);
            }
        }

        private static bool Equals(SimpleCriteriaItem x, SimpleCriteriaItem y)
        {
            if (x == null || y == null)
                return x == null && y == null;

            if (
                !StringComparer.OrdinalIgnoreCase.Equals(x.Property, y.Property)
                || !CriteriaOperators.Comparer.Equals(x.Operator, y.Operator)
                || x.ValueLogicalOperator != y.ValueLogicalOperator
                || x.Values.Count != y.Values.Count
            )
                return false;

            if (x.Values.Count > 0)
            {
                for (int i = 0; i < x.Values.Count; i++)
                {
                    // Values are compared pairwise by position, so [a, b] and [b, a] differ; each
                    // pair must first resolve to the same ADS type and then match under that
                    // type's own comparer.
                    var xVal = AdsType.GetAdsType(x.Values[i]);

                    if (xVal.Type != AdsType.GetAdsType(y.Values[i]).Type)
                        return false;

                    if (!xVal.EqualityComparer.Equals(x.Values[i], y.Values[i]))
                        return false;
                }
            }

            return true;
        }

        private static bool Equals(AdvancedCriteriaItem x, AdvancedCriteriaItem y)
        {
            if (x == null || y == null)
                return x == null && y == null;

            // Filters are compared as whole strings, ignoring case only, so differently spaced but
            // equivalent filters count as unequal.
            return StringComparer.OrdinalIgnoreCase.Equals(x.LdapFilter, y.LdapFilter);
        }

        private static bool Equals(CompoundCriteriaItem x, CompoundCriteriaItem y)
        {
            if (x == null || y == null)
                return x == null && y == null;

            if (
                x.LogicalOperator != y.LogicalOperator
                || x.Items.Count != y.Items.Count
            )
                return false;

            // Children are compared in order through Instance, so nesting of any depth recurses
            // through the same dispatch.
            for (int i = 0; i < x.Items.Count; i++)
            {
                if (!Instance.Equals(x.Items[i], y.Items[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Serves as a hash function for the object.
        /// </summary>
        /// <param name="obj">Object, for which a hash code is to be returned.</param>
        public override int GetHashCode(CriteriaItem obj)
        {
            // Null is rejected rather than hashed, unlike Equals, which accepts it.
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            switch (obj)
            {
                case SimpleCriteriaItem a:
                    return GetHashCode(a);

                case AdvancedCriteriaItem b:
                    return GetHashCode(b);

                case CompoundCriteriaItem c:
                    return GetHashCode(c);

                default:
                    return obj.GetHashCode();
            }
        }

        private static int GetHashCode(SimpleCriteriaItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            // Parts are combined with XOR, which ignores order; this stays consistent with Equals,
            // because items that are equal in order also produce the same set of hashes. Values
            // are hashed through their ADS type comparer, matching how Equals compares them.
            int hash = StringComparer.OrdinalIgnoreCase.GetHashCode(item.Property) ^ CriteriaOperators.Comparer.GetHashCode(item.Operator) ^ item.ValueLogicalOperator.GetHashCode();

            if (item.Values is { } val && val.Count > 0)
            {
                foreach (var s in item.Values)
                {
                    hash ^= AdsType.GetAdsType(s).EqualityComparer.GetHashCode(s);
                }
            }

            return hash;
        }

        private static int GetHashCode(AdvancedCriteriaItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            return StringComparer.OrdinalIgnoreCase.GetHashCode(item.LdapFilter);
        }

        private static int GetHashCode(CompoundCriteriaItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            // Child hashes are XOR-ed onto the operator hash, so two compounds with the same
            // children in a different order get the same hash but are still unequal by Equals.
            int hash = item.LogicalOperator.GetHashCode();

            foreach (var it in item.Items)
            {
                hash ^= Instance.GetHashCode(it);
            }

            return hash;
        }
    }
}
