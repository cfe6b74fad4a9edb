/*
 * Computes the adm-AssociatedO365Tenant property on demand. The target object is resolved to its
 * associated tenant through the tenant manager singleton, and the DN of that tenant's directory
 * object becomes the property's single value.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Adsi.PropertyHandlers;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    internal class AdmAssociatedO365TenantPropertyHandler : SingleCustomPropertyHandler
    {
        public AdmAssociatedO365TenantPropertyHandler()
            : base("adm-AssociatedO365Tenant", true, ADSTYPEENUM.ADSTYPE_DN_STRING)
        {
        }

        protected override object[] FetchPropertyValues(ReadPropertiesContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            // The lookup reads context.TargetObject, so the null check on context has to come
            // first.
            O365Tenant o365Tenant = O365TenantManager.Instance.GetAssociatedTenant(context.TargetObject);

			if (o365Tenant == null)
            {
                return null; //empty, no values
            }
            // Only the DN of the built path is returned, which matches the DN string syntax given
            // to the base constructor.
            AdsPath tenantPath = o365Tenant.BuildPathForDirectoryObject();
            return new object[] { tenantPath.DN };
        }
    }
}
