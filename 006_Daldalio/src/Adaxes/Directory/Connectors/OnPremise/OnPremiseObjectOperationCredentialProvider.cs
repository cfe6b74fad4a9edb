/*
 * Supplies the network credential for operating on an on-premises object. It finds the object's
 * domain from its path, looks up that managed domain and returns the domain's stored credential.
 * Azure AD domains get a NotSupportedException instead.
 */
using System;
using System.Net;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Resources;


namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
    internal class OnPremiseObjectOperationCredentialProvider : IOnPremiseObjectOperationCredentialProvider
    {
        public NetworkCredential GetCredential(AdsPath path)
        {
            var objectDomain = AdsiHelper.GetObjectDomain(path);
            ManagedDomain managedDomain = ManagedDomainServices.GetManagedDomain(objectDomain);

            if (managedDomain.DirectoryType == DirectoryType.AzureAD)
            {
                throw new NotSupportedException(DirectoryStrings.OperationNotSupportedAzureAD);
            }

            return ((OnPremiseManagedDomain)managedDomain).NetworkCredential;
        }
    }
}
