/*
 * Contract for reading an account's Microsoft 365 info and writing its properties, each call
 * scoped to one given tenant.
 */
#nullable enable
using Daldalio.Adaxes.Adsi.CloudServices;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

internal interface IM365Account
{
    M365AccountInfo GetAccountInfo(M365Tenant tenant);
    void SetProperties(AdmM365AccountProperties properties, M365Tenant tenant);
}
