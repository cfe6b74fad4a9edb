/*
 * Reads and writes a boolean setting stored in a DACL as two explicit object entries for the
 * Change Password extended right, one for the Self SID and one for the World SID. Reading reports
 * true only when both entries exist and neither one is of the AccessAllowedObject type. Writing
 * replaces any existing matching entry for each SID with a new one, a deny for true and an allow
 * for false, and inserts it through RawAclExtender.InsertAce. Both directions find entries with
 * the same matcher, which checks inheritance, mask, object flags, right GUID and SID.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.AccessControl
{
    public static class AdmCanNotChangePasswordAttributeHelper
    {
        #region Static methods

        public static bool GetAttributeValue(RawSecurityDescriptor securityDescriptor)
        {
            if (securityDescriptor == null)
            {
                throw new ArgumentNullException("securityDescriptor");
            }

            var dacl = securityDescriptor.DiscretionaryAcl;

            var selfAce = FindChangePasswordAce(dacl, WellKnownSidType.SelfSid);
            // A missing Self entry means false, and so does an allow; any other object entry type,
            // such as a deny, goes on to the World check.
            if ((selfAce == null) || (selfAce.AceType == AceType.AccessAllowedObject))
            {
                return false;
            }

            var worldAce = FindChangePasswordAce(dacl, WellKnownSidType.WorldSid);
            if ((worldAce == null) || (worldAce.AceType == AceType.AccessAllowedObject))
            {
                return false;
            }

            return true;
        }

        public static void SetAttributeValue(bool value, RawSecurityDescriptor securityDescriptor)
        {
            if (securityDescriptor == null)
            {
                throw new ArgumentNullException("securityDescriptor");
            }

            var dacl = securityDescriptor.DiscretionaryAcl;

            var selfAce = FindChangePasswordAce(dacl, WellKnownSidType.SelfSid);
            var worldAce = FindChangePasswordAce(dacl, WellKnownSidType.WorldSid);

            // True maps to deny and false to allow; either way both SIDs end up with an explicit
            // entry, so writing false also adds entries.
            var type = value ? AceQualifier.AccessDenied : AceQualifier.AccessAllowed;

            if (selfAce != null)
            {
                // The index is looked up just before removal, because positions shift once entries
                // are removed or inserted.
                int index = FindIndexOfAce(dacl, selfAce);
                dacl.RemoveAce(index);
            }

            selfAce = new ObjectAce(
                AceFlags.None,
                type,
                (int)AccessRight.ControlAccess,
                new SecurityIdentifier(WellKnownSidType.SelfSid, null),
                ObjectAceFlags.ObjectAceTypePresent,
                ExtendedRights.UserChangePassword,
                Guid.Empty,
                false,
                null);

            // No index is passed here, so the new entry's position is chosen inside
            // RawAclExtender.InsertAce.
            RawAclExtender.InsertAce(dacl, selfAce);

            if (worldAce != null)
            {
                // worldAce was found before the Self entry was replaced, so its index is looked up
                // again in the changed list.
                int index = FindIndexOfAce(dacl, worldAce);
                dacl.RemoveAce(index);
            }

            worldAce = new ObjectAce(
                AceFlags.None,
                type,
                (int)AccessRight.ControlAccess,
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                ObjectAceFlags.ObjectAceTypePresent,
                ExtendedRights.UserChangePassword,
                Guid.Empty,
                false,
                null);

            RawAclExtender.InsertAce(dacl, worldAce);
        }

        /// <summary>
        /// Returns the first match, or null. Inherited entries are skipped so only explicit
        /// settings count. The mask must be exactly ControlAccess, and the flags must name only an
        /// object type, with no inherited object type.
        /// </summary>
        private static ObjectAce FindChangePasswordAce(RawAcl dacl, WellKnownSidType sidType)
        {
            var sid = new SecurityIdentifier(sidType, null);

            var aceEnumerator = dacl.GetEnumerator();
            while (aceEnumerator.MoveNext())
            {
                var ace = aceEnumerator.Current as ObjectAce;
                if (ace == null)
                {
                    continue;
                }

                if ((ace.AceFlags & AceFlags.Inherited) != 0)
                {
                    continue;
                }

                if (ace.AccessMask != (int)AccessRight.ControlAccess)
                {
                    continue;
                }

                if (ace.ObjectAceFlags != ObjectAceFlags.ObjectAceTypePresent)
                {
                    continue;
                }

                if (ace.ObjectAceType != ExtendedRights.UserChangePassword)
                {
                    continue;
                }

                if (!ace.SecurityIdentifier.Equals(sid))
                {
                    continue;
                }

                return ace;
            }

            return null;
        }

        /// <summary>
        /// Counts every entry, not only object entries, so the result indexes the whole list; it
        /// returns -1 when no entry equals the one given.
        /// </summary>
        private static int FindIndexOfAce(RawAcl dacl, ObjectAce ace)
        {
            int index = 0;

            var aceEnumerator = dacl.GetEnumerator();
            while (aceEnumerator.MoveNext())
            {
                var current = aceEnumerator.Current as ObjectAce;
                if ((current != null) && current.Equals(ace))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        #endregion
    }
}
