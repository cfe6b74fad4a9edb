/*
 * Finds the credential for operations on a directory object: the domain is taken from the object's
 * DN, its managed domain is looked up, and that domain's network credential is returned; the cast
 * throws if the domain is not an on-premise one.
 */
using System.Net;
using Daldalio.Adaxes.Directory.Configuration;

namespace Daldalio.Adaxes.Adsi
{
    internal class AdmObjectOperationCredentialProvider : IAdmObjectOperationCredentialProvider
    {
        public NetworkCredential GetCredential(IAdmObject targetObject)
        {
            if (targetObject == null)
            {
                throw new System.ArgumentNullException(nameof(targetObject));
            }

            return ((OnPremiseManagedDomain)ManagedDomainServices
                .GetManagedDomain(Utils.AdsiHelper
                    .GetObjectDomain(targetObject.ObjectInfo.DN)))
                .NetworkCredential;
        }
    }
}
