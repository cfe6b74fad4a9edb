/*
 * Result of the tenants query: one flag telling whether any Microsoft 365 tenant exists.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Microsoft365.Dto;

public class M365TenantsInfoDto
{
    public bool HasTenants { get; set; }
}
