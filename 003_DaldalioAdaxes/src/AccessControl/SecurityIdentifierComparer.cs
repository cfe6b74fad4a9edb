/*
 * Orders SecurityIdentifier values with null handling: the same reference, including two nulls,
 * compares equal, a null sorts before any SID, and otherwise SecurityIdentifier.CompareTo decides.
 */
#region

using System.Collections.Generic;
using System.Security.Principal;

#endregion

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// A comparer for the <see cref="SecurityIdentifier"/> objects.
    /// Returns value indicating of which comes first in sorted order.
    /// </summary>
    public class SecurityIdentifierComparer : IComparer<SecurityIdentifier>
    {
        #region Static members

        public static SecurityIdentifierComparer Instance { get { return instance; } }

        private static readonly SecurityIdentifierComparer instance =
            new SecurityIdentifierComparer();

        #endregion

        #region Constructors

        /// <summary>
        /// The private constructor leaves Instance as the only way to obtain the comparer, which
        /// holds no state and can therefore be shared.
        /// </summary>
        private SecurityIdentifierComparer()
        {
        }

        #endregion

        #region IComparer members

        public int Compare( 
            SecurityIdentifier x, 
            SecurityIdentifier y)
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

            return x.CompareTo(y);
        }

        #endregion
    }
}
