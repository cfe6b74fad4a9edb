using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using System.Security.AccessControl;
using Daldalio.Adaxes.Interop;
using System.Security.Principal;


namespace Daldalio.Adaxes.Adsi.Exchange.Security
{
    internal class PrincipalReferenceEqualityComparer : System.Collections.Generic.EqualityComparer<Daldalio.Adaxes.Adsi.AdmObjectReference>
    {
        private static readonly PrincipalReferenceEqualityComparer instance = new PrincipalReferenceEqualityComparer();
        private PrincipalReferenceEqualityComparer() {}
        public override bool Equals(Daldalio.Adaxes.Adsi.AdmObjectReference x, Daldalio.Adaxes.Adsi.AdmObjectReference y)
        {
            // Two nulls are equal; a null never equals a non-null reference.
            if (x is null || y is null) return x is null && y is null;

            Sid sid1 = ExtractSid(x);
            Sid sid2 = ExtractSid(y);

            // When either side carries a SID, only the SIDs decide: a SID-bearing reference never
            // equals one without a SID, even if both otherwise match.
            if (sid1 != null || sid2 != null)
            {
                return object.Equals(sid1, sid2);
            }
            return x.Equals(y);
        }
        public override int GetHashCode(Daldalio.Adaxes.Adsi.AdmObjectReference obj)
        {
            // Unlike Equals, null is rejected here rather than given a hash.
            if (obj == null)
            {
                throw new System.ArgumentNullException(nameof(obj));
            }
            // Hashes by SID whenever Equals would compare by SID, so references equal under this
            // comparer land in the same bucket.
            var sid = ExtractSid(obj);
            if (sid != null)
            {
                return sid.GetHashCode();
            }
            return obj.GetHashCode();
        }
        public static PrincipalReferenceEqualityComparer Instance { get { return instance; } }
        /// <summary>
        /// The string SID takes precedence over the objectSid bytes from the search result; returns
        /// null when neither is present.
        /// </summary>
        private static Sid ExtractSid(AdmObjectReference obj)
        {
            if (!string.IsNullOrEmpty(obj.ObjectSid))
            {
                return new Sid(obj.ObjectSid);
            }
            if (obj.SearchResult != null && obj.SearchResult.Properties.Contains("objectSid"))
            {
                // The objectSid property holds the binary SID, read from offset 0.
                return new Sid((byte[])obj.SearchResult.Properties["objectSid"].Value, 0);
            }
            return null;
        }
    }

    internal abstract class SecurityDescriptorBase
    {
        private const int ErrorDsUnwillingToPerform = 8245;

        /// <summary>
        /// Resolves in order: string SID, binary objectSid from the search result, then the unknown
        /// object id. Throws when none is present.
        /// </summary>
        public static string ConvertObjectReferenceToPrincipalName(AdmObjectReference objectReference)
        {
            if (!string.IsNullOrEmpty(objectReference.ObjectSid))
            {
                return objectReference.ObjectSid;
            }
            if (objectReference.SearchResult != null && objectReference.SearchResult.Properties.Contains("objectSid"))
            {
                return new Sid((byte[])objectReference.SearchResult.Properties["objectSid"].Value, 0).ToString();
            }
            if (!string.IsNullOrEmpty(objectReference.UnknownObjectId))
            {
                return objectReference.UnknownObjectId;
            }
            string message = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Daldalio.Adaxes.Resources.AdsiStrings.ErrorConvertToSecurityIdentifierTemplate, objectReference);
            // The error code 8245 is wrapped as an HRESULT so callers see a directory COM failure
            // rather than a plain argument error.
            throw new Daldalio.Adaxes.Adsi.Exceptions.DirectoryComException(message, ComHresult.FromWin32(ErrorDsUnwillingToPerform));
        }

        protected SecurityDescriptorBase()
        {
        }
    }

    internal abstract class SecurityDescriptorProvider : ISecurityDescriptorProvider
    {
        private readonly Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters.IAdmObjectReferenceConverter principalReferenceProvider;

        protected SecurityDescriptorProvider(Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters.IAdmObjectReferenceConverter principalReferenceProvider)
        {
            this.principalReferenceProvider = principalReferenceProvider;
        }

        protected Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters.IAdmObjectReferenceConverter PrincipalReferenceConverter
        {
            get { return principalReferenceProvider; }
        }

        /// <summary>
        /// Queues only names that do not parse as SIDs, since SIDs are converted directly in
        /// ToObjectReference without a lookup.
        /// </summary>
        protected void AddUsernameToResolve(string username)
        {
            //Don't search for SIDs
            if (!Sid.TryParse(username, out _))
            {
                principalReferenceProvider.AddApiSpecificObjectId(username);
            }
        }

        /// <summary>
        /// Converts the specified username string into an <see cref="AdmObjectReference"/>.
        /// The string can be a SID or the name of an object in Active Directory.
        /// </summary>
        /// <param name="username">A <see cref="String"/> value that represents a SID or a name of a user or group.</param>
        /// <returns>An <see cref="AdmObjectReference"/> value that represents the provided object identifier.</returns>
        protected virtual AdmObjectReference ToObjectReference(string username)
        {
            // Try as SID first
            if (Sid.TryParse(username,out var securityIdentifier))
            {
                return AdmObjectReference.CreateFromSid(securityIdentifier);
            }
            // Then look up in the Active Directory
            if (principalReferenceProvider.TryGetObjectReference(username, out var admObjectReference))
            {
                return admObjectReference;
            }
            //Create a soft reference for the object in the AD
            return AdmObjectReference.CreateFromCustomId(username);            
        }
        
        /// <summary>
        /// Returns the <see cref="ADObjectSecurityDescriptor"/> of the specified <paramref name="admObject"/>.
        /// </summary>
        /// <param name="admObject">Some <see cref="IAdmObject"/> that holds a reference</param>
        /// <returns>The <see cref="ADObjectSecurityDescriptor"/> of the object.</returns>
        public abstract ADObjectSecurityDescriptor GetADObjectSecurityDescriptor(IAdmObject admObject);
        /// <summary>
        /// Returns the <see cref="MailboxSecurityDescriptor"/> of the specified <paramref name="admObject"/>.
        /// </summary>
        /// <param name="admObject">Some <see cref="IAdmObject"/> that holds a reference</param>
        /// <returns>The <see cref="MailboxSecurityDescriptor"/> of the object.</returns>
        public abstract MailboxSecurityDescriptor GetMailboxSecurityDescriptor(IAdmObject admObject);        
    }
}
