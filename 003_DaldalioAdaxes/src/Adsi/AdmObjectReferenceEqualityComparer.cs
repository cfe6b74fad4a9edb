/*
 * Compares directory object references by a single identity key (DN, GUID or SID), chosen when one
 * of three shared instances is built. Equals asks the matching EqualsBy helper for a verdict. When
 * either side lacks that key, the helper returns null and Equals falls back to object.Equals on
 * the two references. GetHashCode extracts the same key so that equal keys hash alike. DN keys are
 * hashed case-insensitively, and a missing key falls back to the reference's own hash.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi
{
    public class AdmObjectReferenceEqualityComparer : EqualityComparer<AdmObjectReference>
    {
        public static AdmObjectReferenceEqualityComparer DNComparer => dnComparer;

        public static AdmObjectReferenceEqualityComparer GuidComparer =>
            guidComparer;

        public static AdmObjectReferenceEqualityComparer SidComparer => sidComparer;

        /// <summary>
        /// Two nulls are equal and a single null is unequal, so the helpers below only ever see
        /// non-null references.
        /// </summary>
        public override bool Equals(AdmObjectReference x, AdmObjectReference y)
        {
            if (x is null)
                return y is null;

            if (y is null)
                return false;

            bool? compareResult;
            // Each helper returns a nullable bool: true or false when both references carry the
            // key, and null when either lacks it.
            switch (referenceType)
            {
                case ReferenceType.DN:
                    compareResult = EqualsByDN(x, y);
                    break;

                case ReferenceType.Guid:
                    compareResult = EqualsByGuid(x, y);
                    break;

                case ReferenceType.Sid:
                    compareResult = EqualsBySid(x, y);
                    break;

                default:
                    compareResult = null;
                    break;
            }

            if (compareResult.HasValue)
                return compareResult.Value;

            // For example, with the GUID comparer and two references that have no GUID, the result
            // depends only on AdmObjectReference's own equality.
            return object.Equals(x, y);
        }

        /// <summary>
        /// Null throws rather than hashing to a constant. The key is extracted the same way as in
        /// Equals.
        /// </summary>
        public override int GetHashCode(AdmObjectReference obj)
        {
            if (obj is null)
                throw new ArgumentNullException(nameof(obj));

            object originalValue;
            switch (referenceType)
            {
                case ReferenceType.DN:
                    originalValue =
                        AdmObjectReference.ExtractObjectDN(obj);
                    break;

                case ReferenceType.Guid:
                    originalValue = AdmObjectReference.ExtractObjectGuid(obj);
                    break;

                case ReferenceType.Sid:
                    originalValue = AdmObjectReference.ExtractObjectSid(obj);
                    break;
                
                default:
                    originalValue = null;
                    break;
            }

            // A DN string is hashed with OrdinalIgnoreCase to match EqualsByDN. A Guid? with no
            // value boxes to null, so it falls through to obj.GetHashCode(). A Sid uses its own
            // GetHashCode.
            return originalValue is string dn
                ? StringComparer.OrdinalIgnoreCase.GetHashCode(dn)
                : originalValue != null
                    ? originalValue.GetHashCode()
                    : obj.GetHashCode();
        }
        
        private enum ReferenceType
        {
            DN,
            Guid,
            Sid
        }

        private AdmObjectReferenceEqualityComparer(ReferenceType referenceType)
        {
            this.referenceType = referenceType;
        }

        private static bool? EqualsByDN(
            AdmObjectReference x,
            AdmObjectReference y)
        {
            string originalValueX =
                AdmObjectReference.ExtractObjectDN(x);
            string originalValueY =
                AdmObjectReference.ExtractObjectDN(y);
            // DNs compare ordinal and case-insensitive, so "CN=A,DC=x" equals "cn=a,dc=x"; this
            // matches the case-insensitive string hash used in GetHashCode.
            return !(originalValueX is null || originalValueY is null)
                ? StringComparer.OrdinalIgnoreCase.Equals(
                    originalValueX,
                    originalValueY)
                : (bool?)null;
        }

        /// <summary>
        /// Compares GUIDs only when both references yield one; otherwise it returns null so Equals
        /// can fall back.
        /// </summary>
        private static bool? EqualsByGuid(AdmObjectReference x,
            AdmObjectReference y)
        {
            Guid? guidX = AdmObjectReference.ExtractObjectGuid(x);
            Guid? guidY = AdmObjectReference.ExtractObjectGuid(y);


            if (guidX is null || guidY is null)
            {
                return null;
            }

            return guidX.Value.Equals(guidY.Value);
        }

        /// <summary>
        /// Same pattern as EqualsByGuid, delegating the comparison to Sid.Equals.
        /// </summary>
        private static bool? EqualsBySid(AdmObjectReference x,
            AdmObjectReference y)
        {
            Sid sidX = AdmObjectReference.ExtractObjectSid(x);
            Sid sidY = AdmObjectReference.ExtractObjectSid(y);


            if (sidX == null || sidY == null)
            {
                return null;
            }

            return sidX.Equals(sidY);
        }

        /// <summary>
        /// Fixed per instance. The constructor is private, so only the three static comparers exist
        /// and each is bound to one key type.
        /// </summary>
        private readonly ReferenceType referenceType;

        private static readonly AdmObjectReferenceEqualityComparer dnComparer =
            new AdmObjectReferenceEqualityComparer(ReferenceType.DN);

        private static readonly
            AdmObjectReferenceEqualityComparer guidComparer =
                new AdmObjectReferenceEqualityComparer(ReferenceType.Guid);

        private static readonly
            AdmObjectReferenceEqualityComparer sidComparer =
                new AdmObjectReferenceEqualityComparer(ReferenceType.Sid);
    }
}
