/*
 * Pairs a trustee object reference with an Exchange calendar access right. Equality and hashing
 * use both the trustee and the right. The class has two text forms joined by '|': ToString gives a
 * readable form that uses the enum name, and the internal Serialize/Deserialize pair stores the
 * numeric right in invariant culture followed by the trustee's own serialized form. Clone and the
 * prototype constructor build a new instance and turn the prototype's trustee into an
 * AdmObjectReference.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [Guid("4A9283D9-795D-421C-A20A-26FA232400F1"), ComVisible(true), ProgId("Adaxes.AdmExchangeCalendarPermission")]
    [Serializable]
    public sealed class AdmExchangeCalendarPermission : IAdmExchangeCalendarPermission, ICloneable
    {
        /// <summary>
        /// Deserialize splits only at the first occurrence of this character, so the trustee text
        /// after it may itself contain '|'.
        /// </summary>
        const char separator = '|';

        public AdmExchangeCalendarPermission()
        {
        }

        public AdmExchangeCalendarPermission(AdmObjectReference trustee, ADM_EXCHANGE_CALENDAR_RIGHT_ENUM accessRight)
        {
            this.trustee = trustee;
            this.accessRight = accessRight;
        }

        public AdmExchangeCalendarPermission(IAdmExchangeCalendarPermission prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            if (prototype.Trustee != null)
            {
                // A null trustee on the prototype leaves this trustee null instead of being passed
                // to ToAdmObjectReference.
                this.trustee = AdmObjectReference.ToAdmObjectReference(prototype.Trustee);
            }

            this.accessRight = prototype.AccessRight;
        }

        public IAdmObjectReference Trustee
        {
            get
            {
                return TrusteeInternal;
            }

            set
            {
                if (value == null)
                {
                    this.TrusteeInternal = null;
                }
                else
                {
                    this.TrusteeInternal = AdmObjectReference.ToAdmObjectReference(value);
                }
            }
        }

        public ADM_EXCHANGE_CALENDAR_RIGHT_ENUM AccessRight
        {
            get
            {
                return accessRight;
            }

            set
            {
                accessRight = value;
            }
        }

        /// <summary>
        /// Clone goes through the prototype constructor, so the clone gets its own access right
        /// value and a trustee produced by ToAdmObjectReference.
        /// </summary>
        public object Clone()
        {
            return new AdmExchangeCalendarPermission(this);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            AdmExchangeCalendarPermission other = obj as AdmExchangeCalendarPermission;
            if (other == null)
            {
                return false;
            }

            // object.Equals treats two null trustees as equal, so trustee-less permissions with
            // the same right compare equal.
            return object.Equals(this.trustee, other.trustee) && this.accessRight == other.accessRight;
        }

        public override int GetHashCode()
        {
            int hash = this.TrusteeInternal != null ? this.TrusteeInternal.GetHashCode() : 0;
            // Multiplication binds tighter than XOR, so this computes (397 * trusteeHash) ^ right.
            // A null trustee contributes 0.
            hash = 397 * hash ^ (int)this.AccessRight;
            return hash;
        }

        public override string ToString()
        {
            string strTrustee = string.Empty;

            if (trustee != null)
            {
                strTrustee = trustee.ToString();
            }

            // The access right appears by enum name, which Deserialize cannot parse; persisted
            // text must use Serialize instead.
            return accessRight.ToString() + separator + strTrustee;
        }

        internal AdmObjectReference TrusteeInternal
        {
            get
            {
                return trustee;
            }

            set
            {
                trustee = value;
            }
        }

        internal static string Serialize(AdmExchangeCalendarPermission instance)
        {
            string strTrustee = string.Empty;
            if (instance.trustee != null)
            {
                strTrustee = instance.trustee.Serialize();
            }

            // The invariant culture keeps the number parseable by Deserialize on any machine. For
            // example, right value 2 with trustee text "T" gives "2|T", and a null trustee gives
            // "2|".
            return ((int)instance.accessRight).ToString(CultureInfo.InvariantCulture)
                    + separator
                    + strTrustee;
        }

        internal static AdmExchangeCalendarPermission Deserialize(string str)
        {
            int separatorPos = str.IndexOf(separator);

            // The separator must be present and not first: "|T" and text with no '|' both throw
            // FormatException.
            if (separatorPos <= 0)
            {
                throw new FormatException();
            }

            // int.Parse throws FormatException if the part before '|' is not a number, and the
            // number is cast to the enum unchecked.
            int accessRight = int.Parse(str.Substring(0, separatorPos), CultureInfo.InvariantCulture);

            AdmObjectReference trustee = null;
            // Nothing after the separator means no trustee, so "2|" yields right 2 with a null
            // trustee.
            if (separatorPos < str.Length - 1)
            {
                trustee = new AdmObjectReference(str.Substring(separatorPos + 1));
            }

            return new AdmExchangeCalendarPermission(trustee, (ADM_EXCHANGE_CALENDAR_RIGHT_ENUM)accessRight);
        }

        private AdmObjectReference trustee;
        private ADM_EXCHANGE_CALENDAR_RIGHT_ENUM accessRight;
    }
}
