using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Adsi.CloudServices
{
    /// <summary>
    /// Licenses are looked up per tenant, and the tenant is identified by a distinguished name
    /// string.
    /// </summary>
    public interface IM365TenantLicenseProvider
    {
        /// <summary>
        /// Retrieves all license DTO.
        /// </summary>
        /// <param name="tenantDN">Tenant to use to find the license.</param>
        /// <returns>The tenant's <see cref="M365LicensesInfoDto"/>.</returns>
        M365LicensesInfoDto GetTenantLicenses(string tenantDN);
    }
}
