/*
 * Builds an O365ExchangeOrganization for one Office 365 tenant. The base builder receives the DN
 * of the tenant's directory object, and the constructor binds to that object to copy its GUID and
 * description. BuildObject passes this builder to the organization, whose PreInit reads Tenant
 * back from it.
 */
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
    class O365ExchangeOrganizationBuilder : ExchangeOrganizationBuilder
    {
        private O365Tenant tenant;

        public O365ExchangeOrganizationBuilder(O365Tenant tenant)
            : base(GetTenantDN(tenant))
        {
            this.tenant = tenant;

            //load GUID and description
            IAdmObject tenantObject = AdmObjectBinder.BindToObject(tenant.BuildPathForDirectoryObject(), null, false, null);
            // Binds to the tenant's directory object so that the organization carries the same
            // GUID as that object.
            this.ObjectGuid = tenantObject.ObjectInfo.ObjectGuid;
            // Null is passed as the fallback value when the tenant object has no description.
            this.Description = AdsiHelper.GetAttributeValue<string>(tenantObject, "description", null);
        }      
        
        public override ExchangeOrganization BuildObject()
        {
            return new O365ExchangeOrganization(this);         
        }

        public O365Tenant Tenant
        {
            get { return tenant; }
        }

        private static DN GetTenantDN(O365Tenant tenant)
        {
            return new DN(tenant.BuildPathForDirectoryObject().DN);            
        }
    }
}
