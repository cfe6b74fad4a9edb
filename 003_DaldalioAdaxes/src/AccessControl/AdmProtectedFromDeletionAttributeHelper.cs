/*
 * Reads and writes a yes/no delete-protection flag that is not stored as a value of its own.
 * Instead it is expressed as two deny entries for Everyone: one in the object's DACL covering the
 * DeleteRights bits, and one in the parent's DACL covering DeleteChildRight. Reading returns true
 * only when both entries are found. Writing true inserts whichever entry is missing at the front
 * of its list, while writing false strips only the object's entry. The descriptors are edited in
 * place, and the returned flags say which of the two changed.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Helper class for getting and setting the pseudo-attribute admProtectedFromDeletion.
    /// </summary>
    /// <remarks>
    /// This pseudo-attribute is redirected by the ADSI provider to the value of the DACL's ACEs
    /// so that object cannot be deleted unless admProtectedFromDeletion is set to False.
    /// </remarks>
    public static class AdmProtectedFromDeletionAttributeHelper
    {
        /// <summary>
        /// Mask with Delete and DeleteTree flags set.
        /// </summary>
        private const int DeleteRights = 0x10040;

        /// <summary>
        /// Mask with the DeleteChild flag set.
        /// </summary>
        private const int DeleteChildRight = 0x2;

        /// <summary>
        /// Returns the pseudo-attribute's value based on the given Security Descriptors.
        /// </summary>
        /// <returns>
        /// <b>true</b>, if the pseudo-attribute's value is set.
        /// </returns>
        public static bool GetAttributeValue(
            RawSecurityDescriptor securityDescriptor,
            RawSecurityDescriptor parentSecurityDescriptor)
        {
            if (securityDescriptor == null)
            {
                throw new ArgumentNullException("securityDescriptor");
            }
            if (parentSecurityDescriptor == null)
            {
                throw new ArgumentNullException("parentSecurityDescriptor");
            }

            // Both entries must exist. An object whose own DACL denies deletion still reads as
            // false when the parent lacks the deny-delete-child entry.
            if (-1 == FindDenyDeleteChildrenAceIndex(parentSecurityDescriptor.DiscretionaryAcl))
            {
                return false;
            }

            if (-1 == FindDenyDeleteAceIndex(securityDescriptor.DiscretionaryAcl))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces value of the pseudo-attribute by the given Security Descriptors.
        /// </summary>
        public static SetProtectedFromDeletionChanges SetAttributeValue(
            bool value,
            RawSecurityDescriptor securityDescriptor,
            RawSecurityDescriptor parentSecurityDescriptor)
        {
            if (securityDescriptor == null)
            {
                throw new ArgumentNullException("securityDescriptor");
            }
            if (parentSecurityDescriptor == null)
            {
                throw new ArgumentNullException("parentSecurityDescriptor");
            }

            SetProtectedFromDeletionChanges changes = SetProtectedFromDeletionChanges.None;

            // Only setting true touches the parent; setting false leaves any parent entry as it
            // is.
            if (value)
            {
                RawAcl parentDacl = parentSecurityDescriptor.DiscretionaryAcl;
                if (-1 == FindDenyDeleteChildrenAceIndex(parentDacl))
                {
                    // No ACE flags means the entry is neither inherited nor propagated to
                    // children, which is also what FindDenyDeleteChildrenAceIndex demands for a
                    // match.
                    CommonAce newParentAce = new CommonAce(
                        AceFlags.None,
                        AceQualifier.AccessDenied,
                        DeleteChildRight,
                        new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                        false,
                        null);

                    // Index 0 places the entry ahead of any allow entry. An entry appended after
                    // an allow entry would never be reached by the finder, so a later read would
                    // return false.
                    parentDacl.InsertAce(0, newParentAce);

                    changes |= SetProtectedFromDeletionChanges.ParentModified;
                }
            }

            RawAcl dacl = securityDescriptor.DiscretionaryAcl;

            int denyDeleteAceIndex = FindDenyDeleteAceIndex(dacl);

            // The object is already in the requested state, so only a parent change can be
            // reported. For example, setting true where the object has the entry but the parent
            // lacked one returns ParentModified alone.
            if (value && denyDeleteAceIndex >= 0)
                return changes;

            if (!value && denyDeleteAceIndex < 0)
                return changes;

            if (value)
            {
                CommonAce newAce = new CommonAce(
                        AceFlags.None,
                        AceQualifier.AccessDenied,
                        DeleteRights,
                        new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                        false,
                        null);
                dacl.InsertAce(0, newAce);
                changes |= SetProtectedFromDeletionChanges.ObjectModified;
            }
            else
            {
                CommonAce existingAce = dacl[denyDeleteAceIndex] as CommonAce;
                if (existingAce == null)
                {
                    return changes;
                }

                // Only the DeleteRights bits are cleared, so other denied rights on the same entry
                // survive. A mask of 0x10042 becomes 0x2 and the entry is kept, while a mask of
                // exactly 0x10040 becomes 0 and the entry is removed.
                int newMask = existingAce.AccessMask & ~DeleteRights;

                if (0 == newMask)
                {
                    dacl.RemoveAce(denyDeleteAceIndex);
                }
                else
                {
                    existingAce.AccessMask = newMask;
                    dacl[denyDeleteAceIndex] = existingAce;
                }

                changes |= SetProtectedFromDeletionChanges.ObjectModified;
            }

            return changes;
        }

        /// <summary>
        /// Returns the index of the first CommonAce that denies Everyone all DeleteRights bits with
        /// no ACE flags, or -1 if there is none. The scan ends at the first CommonAce that is not a
        /// deny entry, so only the leading run of deny entries counts. Extra rights in a matching
        /// mask do not prevent a match.
        /// </summary>
        private static int FindDenyDeleteAceIndex(RawAcl dacl)
        {
            SecurityIdentifier world = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

            for (int i = 0; i < dacl.Count; i++)
            {
                CommonAce ace = dacl[i] as CommonAce;

                if (ace == null)
                {
                    continue;
                }

                if (ace.AceQualifier != AceQualifier.AccessDenied)
                {
                    return -1;
                }

                if (ace.AceFlags == AceFlags.None &&
                    (ace.AccessMask & DeleteRights) == DeleteRights &&
                    ace.SecurityIdentifier.Equals(world))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same scan as FindDenyDeleteAceIndex, but it tests for the DeleteChildRight bit and is
        /// run on the parent's DACL.
        /// </summary>
        private static int FindDenyDeleteChildrenAceIndex(RawAcl dacl)
        {
            SecurityIdentifier world = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            for (int i = 0; i < dacl.Count; i++)
            {
                CommonAce ace = dacl[i] as CommonAce;

                if (ace == null)
                {
                    continue;
                }

                if (ace.AceQualifier != AceQualifier.AccessDenied)
                {
                    return -1;
                }

                if (ace.AceFlags == AceFlags.None &&
                    (ace.AccessMask & DeleteChildRight) ==
                    DeleteChildRight &&
                    ace.SecurityIdentifier.Equals(world))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
