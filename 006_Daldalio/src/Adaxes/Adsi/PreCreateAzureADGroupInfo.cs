/*
 * Group form of the pre-creation info. It adds the email address and the Azure AD group type that
 * PreCreateAzureADObjectInfo.GetFor derives from the on-premises group.
 */
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi
{
    internal class PreCreateAzureADGroupInfo : PreCreateAzureADObjectInfo
    {
        public string Email { get; }
        public AzureADGroupType GroupType { get; }

        public PreCreateAzureADGroupInfo(M365Tenant tenant, AzureADManagedDomain azureDomain, string email, AzureADGroupType groupType)
            : base(tenant, azureDomain)
        {
            this.Email = email;
            this.GroupType = groupType;
        }
    }
}
