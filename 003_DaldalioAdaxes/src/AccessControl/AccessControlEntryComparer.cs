/*
 * Gives access control entries and whole ACLs a fixed sort order, each through one shared comparer
 * instance behind an abstract base. Entries sort with null first, then explicit entries before
 * inherited ones. Next comes a coarse type rank: denied, denied-object, allowed, allowed-object,
 * then every other type. Ties are settled by comparing the entries' serialized bytes. The list
 * comparer walks two ACLs position by position with the entry comparer and returns the first
 * nonzero result, and when one list is a prefix of the other the shorter list sorts first.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl
{
    public abstract class AccessControlEntryComparer : IComparer<GenericAce>
    {
        /// <summary>
        /// The only concrete implementation is created once during type initialization and then
        /// reused; it declares no fields, so one instance serves every caller.
        /// </summary>
        private static readonly AccessControlEntryComparer instance = new GenericAceComparer();

        public abstract int Compare(GenericAce x, GenericAce y);

        public static AccessControlEntryComparer Instance
        {
            get
            {
                return instance;
            }
        }

        private class GenericAceComparer : AccessControlEntryComparer
        {
            #region IComparer<GenericAce> Members

            public override int Compare(GenericAce x, GenericAce y)
            {
                // The same reference, including two nulls, counts as equal before any null check
                // runs.
                if (ReferenceEquals(x, y))
                {
                    return 0;
                }

                if (x == null)
                {
                    return -1;
                }

                if (y == null)
                {
                    return 1;
                }

                // Explicit entries sort ahead of inherited ones whatever their type, so an
                // inherited deny compares greater than an explicit allow.
                if (x.IsInherited != y.IsInherited)
                {
                    return x.IsInherited ? 1 : -1;
                }

                // Callback and compound variants share a rank with their plain counterpart; for
                // example AccessDeniedCallback and AccessDenied both rank as DeniedAce and fall
                // through to the byte comparison.
                var xType = GetAceType(x);
                var yType = GetAceType(y);

                if (xType != yType)
                {
                    return xType.CompareTo(yType);
                }

                // Entries of equal rank are ordered by their full binary form (flags, mask, SID
                // and any object GUIDs), so entries that differ only in those details still get a
                // repeatable order.
                var xBuffer = new byte[x.BinaryLength];
                var yBuffer = new byte[y.BinaryLength];

                x.GetBinaryForm(xBuffer, 0);
                y.GetBinaryForm(yBuffer, 0);

                return ByteArrayComparer.NullRejecting.Compare(xBuffer, yBuffer);
            }

            #endregion

            private static SimplifiedAceType GetAceType(GenericAce ace)
            {
                switch (ace.AceType)
                {
                    case AceType.AccessDenied:
                    case AceType.AccessDeniedCallback:
                        return SimplifiedAceType.DeniedAce;
                    case AceType.AccessDeniedObject:
                    case AceType.AccessDeniedCallbackObject:
                        return SimplifiedAceType.DeniedObjectAce;
                    case AceType.AccessAllowed:
                    case AceType.AccessAllowedCompound:
                    case AceType.AccessAllowedCallback:
                        return SimplifiedAceType.AllowedAce;
                    case AceType.AccessAllowedObject:
                    case AceType.AccessAllowedCallbackObject:
                        return SimplifiedAceType.AllowedObjectAce;
                    // Every remaining type, including system audit and alarm entries, shares the
                    // last rank.
                    default:
                        return SimplifiedAceType.AuditAce;
                }
            }

            /// <summary>
            /// Declaration order is the sort order, because Compare uses CompareTo on these values.
            /// </summary>
            private enum SimplifiedAceType
            {
                DeniedAce,
                DeniedObjectAce,
                AllowedAce,
                AllowedObjectAce,
                AuditAce
            }
        }
    }

    /// <summary>
    /// Shares the single-instance pattern of the entry comparer above.
    /// </summary>
    public abstract class AccessControlListComparer : IComparer<CommonAcl>
    {
        private static readonly AccessControlListComparer instance = new CommonAclComparer();

        public abstract int Compare(CommonAcl x, CommonAcl y);

        public static AccessControlListComparer Instance
        {
            get
            {
                return instance;
            }
        }

        private class CommonAclComparer : AccessControlListComparer
        {
            #region IComparer<CommonAcl> Members

            public override int Compare(CommonAcl x, CommonAcl y)
            {
                if (ReferenceEquals(x, y))
                {
                    return 0;
                }

                if (x == null)
                {
                    return -1;
                }

                if (y == null)
                {
                    return 1;
                }

                int x_index = 0;
                int y_index = 0;

                // Both indexes advance together, so each step compares entries at the same
                // position, and the loop stops at the end of the shorter list.
                while (x_index < x.Count && y_index < y.Count)
                {
                    var result = AccessControlEntryComparer.Instance.Compare(x[x_index], y[y_index]);
                    if (result != 0)
                    {
                        return result;
                    }

                    x_index++;
                    y_index++;
                }

                // Entries left over in x mean y is a prefix of x, so x sorts after it; for
                // example, lists of 3 and 2 entries whose first two match give 1.
                if (x_index != x.Count)
                {
                    return 1;
                }

                if (y_index != y.Count)
                {
                    return -1;
                }

                return 0;
            }

            #endregion
        }
    }
}
