/*
 * Immutable settings for an email verification message: address template, subject, body, and
 * whether verification passes when the user's address is empty. Equals and GetHashCode compare all
 * four fields by value, so equal settings behave as one key in hashed collections.
 * GetEmailPropertyName parses the address as a value-reference expression to find the single
 * directory property that supplies the address.
 */
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.PasswordSelfService
{
    class EmailVerificationInfo
    {
        readonly string address;
        readonly string subject;
        readonly string body;

        readonly bool emptyAddressBypassed;



        public EmailVerificationInfo(string address, string subject, string body, bool emptyAddressBypassed)
        {
            this.address = address;
            this.subject = subject;
            this.body = body;

            this.emptyAddressBypassed = emptyAddressBypassed;
        }



        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            EmailVerificationInfo emailVerificationInfo = obj as EmailVerificationInfo;
            if (emailVerificationInfo == null)
            {
                return false;
            }

            // Static object.Equals treats two null strings as equal and otherwise compares string
            // content case-sensitively.
            return Equals(emailVerificationInfo.address, address)
                   && Equals(emailVerificationInfo.subject, subject)
                   && Equals(emailVerificationInfo.body, body)
                   && emailVerificationInfo.emptyAddressBypassed == emptyAddressBypassed;
        }



        public override int GetHashCode()
        {
            // Combines fields with the multiply-by-397-then-XOR pattern, using 0 for null strings
            // so the hash agrees with the null handling in Equals.
            int hashCode = (address != null ? address.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (subject != null ? subject.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (body != null ? body.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ emptyAddressBypassed.GetHashCode();
            return hashCode;
        }



        #region Public Members

        public string Address
        {
            get { return address; }
        }



        public string Subject
        {
            get { return subject; }
        }



        public string Body
        {
            get { return body; }
        }



        /// <summary>
        /// Indicates whether the verification succeeded (and is not sent) because user's mail attribute is empty.
        /// </summary>
        public bool EmptyAddressBypassed
        {
            get { return emptyAddressBypassed; }
        }



        public string GetEmailPropertyName()
        {
            // Without an address template there is no property to resolve.
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }

            var reference = new ValueReferenceExpression(address);
            var plainPropertyAliasResolver = new PlainPropertyAliasResolver(AttributeAliasCache.Instance.GetAttributeAliases());
            // Aliases are resolved before references are collected so ResolvedPropertyName holds
            // the actual property name.
            reference.ResolveAllAliases(plainPropertyAliasResolver);
            var allValueReferences = reference.FindAllValueReferences();
            // Only an address made of exactly one value reference maps to one property; an address
            // with no references, or with two joined together, gives null.
            if (allValueReferences.Count != 1)
            {
                return null;
            }
            else
            {
                return allValueReferences[0].ResolvedPropertyName;
            }
        }
        #endregion
    }
}
