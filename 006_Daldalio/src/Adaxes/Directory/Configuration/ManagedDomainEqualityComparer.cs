/*
 * Supplies a comparer that treats managed domains as equal when their names match, ignoring case.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Configuration
{
    internal abstract class ManagedDomainEqualityComparer : EqualityComparer<ManagedDomain>
    {
        public static readonly ManagedDomainEqualityComparer ByName = new NameEqualityComparer();

        private class NameEqualityComparer : ManagedDomainEqualityComparer
        {
            public override bool Equals(ManagedDomain x, ManagedDomain y)
            {
                // Two nulls are equal; a single null is not.
                if (ReferenceEquals(x, y))
                {
                    return true;
                }
                if (x == null || y == null)
                {
                    return false;
                }
                return StringComparer.OrdinalIgnoreCase.Equals(x.Name, y.Name);
            }

            public override int GetHashCode(ManagedDomain obj)
            {
                // Null is rejected. The hash uses the same case-insensitive comparer as Equals, so
                // equal names give equal hashes.
                ExceptionHelper.ThrowIfNull(obj, "obj");
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name);
            }
        }
    }
}
