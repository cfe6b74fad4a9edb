/*
 * Orders CommonSecurityDescriptor objects by comparing, in turn, the owner SID, the group SID, the
 * discretionary ACL and the system ACL, and returns the first nonzero result. A null descriptor
 * sorts before any non-null one, and identical references compare equal. One stateless comparer is
 * shared through Instance.
 */
using System.Collections.Generic;
using System.Security.AccessControl;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Compares two security descriptors.
    /// Returns value indicating of which comes first in sorted order.
    /// </summary>
    public static class SecurityDescriptorComparer
    {
        /// <summary>Gets the comparer instance.</summary>
        public static IComparer<CommonSecurityDescriptor> Instance
        {
            get { return instance; }
        }

        private class CommonSecurityDescriptorComparer : IComparer<CommonSecurityDescriptor>
        {
            #region IComparer<CommonSecurityDescriptor> members

            public int Compare(
                CommonSecurityDescriptor x,
                CommonSecurityDescriptor y)
            {
                // Checking references first also makes two nulls equal before the null tests below
                // are reached.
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

                int result;

                SecurityIdentifierComparer sidComparer = SecurityIdentifierComparer.Instance;

                // SID comparisons go through SecurityIdentifierComparer, so a missing owner or
                // group sorts first rather than throwing.
                result = sidComparer.Compare(x.Owner, y.Owner);
                if (result != 0)
                {
                    return result;
                }

                result = sidComparer.Compare(x.Group, y.Group);
                if (result != 0)
                {
                    return result;
                }

                AccessControlListComparer aclComparer = AccessControlListComparer.Instance;

                // ACL ordering is delegated to AccessControlListComparer. A difference in the DACL
                // decides the result before the SACL is examined.
                result = aclComparer.Compare(x.DiscretionaryAcl, y.DiscretionaryAcl);
                if (result != 0)
                {
                    return result;
                }

                result = aclComparer.Compare(x.SystemAcl, y.SystemAcl);
                if (result != 0)
                {
                    return result;
                }

                return 0;
            }

            #endregion
        }

        private static readonly IComparer<CommonSecurityDescriptor>
            instance = new CommonSecurityDescriptorComparer();
    }
}
