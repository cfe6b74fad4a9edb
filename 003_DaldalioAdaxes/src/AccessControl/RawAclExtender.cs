using System;
using System.Security.AccessControl;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Provides extension methods for the <see cref="RawAcl" /> class.
    /// </summary>
    public static class RawAclExtender
    {
        /// <summary>
        /// Inserts an ACE into the current ACL based on the <see cref="AccessControlEntryComparer"/>.
        /// </summary>
        public static void InsertAce(this RawAcl dacl, QualifiedAce ace)
        {
            if (dacl == null)
            {
                throw new ArgumentNullException("dacl");
            }
            if (ace == null)
            {
                throw new ArgumentNullException("ace");
            }

            // If no existing entry sorts at or after the new one, it is appended at the end.
            int index = dacl.Count;
            for (int i = 0; i < dacl.Count; i++)
            {
                // The new entry goes before the first entry it is less than or equal to, so it
                // lands ahead of any equal entries.
                if (AccessControlEntryComparer.Instance.Compare(ace, dacl[i]) <= 0)
                {
                    index = i;
                    break;
                }
            }

            dacl.InsertAce(index, ace);
        }
    }
}
