/*
 * Supplies the read-only, case-insensitive string property `adm-AssociatedO365TenantDisplayName`.
 * Its value is the name of the Microsoft 365 tenant that `M365TenantManager` associates with the
 * object being read.
 */
using System;

using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
    /// <summary>
    /// Provides the <c>adm-AssociatedO365TenantDisplayName</c> property.
    /// </summary>
    internal class AdmAssociatedM365TenantDisplayNamePropertyHandler : SingleCustomPropertyHandler
    {
        public AdmAssociatedM365TenantDisplayNamePropertyHandler() :
            base("adm-AssociatedO365TenantDisplayName", isReadOnly: true, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING)
        { }

        protected override object[] FetchPropertyValues(ReadPropertiesContext context)
        {
            ArgumentNullException.ThrowIfNull(context, nameof(context));

            var tenant = M365TenantManager.Instance.GetAssociatedTenant(context.TargetObject);
            if (tenant is null)
            {
                // When no tenant is associated, null is returned instead of an empty array.
                return null;
            }

            return new object[] { tenant.Name };
        }
    }
}
