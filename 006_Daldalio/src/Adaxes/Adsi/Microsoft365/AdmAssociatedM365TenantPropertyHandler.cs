/*
 * Supplies the read-only DN-string property `adm-AssociatedO365Tenant`. It looks up the Microsoft
 * 365 tenant associated with the object being read and returns the distinguished name of that
 * tenant's directory object.
 */
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;

using System;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
    /// <summary>
    /// Provides the <c>adm-AssociatedO365Tenant</c> property.
    /// </summary>
    internal class AdmAssociatedM365TenantPropertyHandler : SingleCustomPropertyHandler
    {
        public AdmAssociatedM365TenantPropertyHandler() :
            base("adm-AssociatedO365Tenant", isReadOnly: true, ADSTYPEENUM.ADSTYPE_DN_STRING)
        { }

        protected override object[] FetchPropertyValues(ReadPropertiesContext context)
        {
            if (context is null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            var tenant = M365TenantManager.Instance.GetAssociatedTenant(context.TargetObject);
            if (tenant is null)
            {
                // Null here means no tenant is associated with the object.
                return null;
            }

            // Only the DN part of the built path goes into the value, because the property is
            // typed as a DN string.
            var path = tenant.BuildPathForDirectoryObject();
            return new object[] { path.DN };
        }
    }
}
