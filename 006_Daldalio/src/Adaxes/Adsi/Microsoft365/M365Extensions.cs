/*
 * Decides whether an account's pending license changes should leave Exchange Online enabled,
 * disabled or unchanged. The public extension scans the licenses being modified and asks the
 * private overload about each one. That overload inspects Exchange services and skips names listed
 * in the IgnoreExchangeServices setting.
 */
using System;
using System.Linq;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
    internal static class M365Extensions
    {
        public static bool? GetExchangeOnlineServiceNewState(this IAdmM365AccountProperties instance, M365Tenant tenant)
        {
            // Null means no modified license gave a verdict. A true result stops the scan at once,
            // while false is kept unless a later license yields true. For example, verdicts false,
            // null, true give true, and false, null give false.
            bool? result = null;
            foreach (var license in instance.Licenses)
            {
                if (!license.AssignedModificationEnabled)
                {
                    continue;
                }

                var res = GetExchangeOnlineServiceNewState(license, tenant);
                if (res.HasValue)
                {
                    if (res.Value)
                    {
                        result = true;
                        break;
                    }

                    result = false;
                }
            }

            return result;
        }

        private static bool? GetExchangeOnlineServiceNewState(IAdmM365License license, M365Tenant tenant)
        {
            var ignoreExchangeServices = M365ConfigurationSettings.Instance.IgnoreExchangeServices;
            if (license.Assigned)
            {
                // This is true only when no individual service assignment in the license is being
                // modified. In that case the service state comes from the tenant's stored SKU
                // snapshot; otherwise it comes from the first Exchange service whose assignment is
                // being modified.
                var isLicenseFullyModifiable = !license.Services.Any(srv => srv.AssignedModificationEnabled);
                foreach (var serviceAssignment in license.Services)
                {
                    var service = AdmM365Service.ToAdmService(serviceAssignment.Service);
                    if (!service.IsExchangeService(ignoreExchangeServices))
                    {
                        continue;
                    }

                    if (isLicenseFullyModifiable)
                    {
                        // The Guid constructor throws on a SKU id that is not a valid Guid string.
                        // If the tenant lacks the SKU or the service, the loop moves on to the
                        // next Exchange service.
                        var skuId = new Guid(license.Sku.SkuId);
                        var sku = tenant.Skus.FirstOrDefault(sku2 => sku2.SkuId == skuId);
                        if (sku != null)
                        {
                            var extrServSnapshot = sku.Services.FirstOrDefault(srv => StringComparer.OrdinalIgnoreCase.Equals(srv.ServiceName, service.ServiceName));
                            if (extrServSnapshot != null)
                            {
                                return extrServSnapshot.Enabled;
                            }
                        }
                    }
                    else
                    {
                        if (serviceAssignment.AssignedModificationEnabled)
                        {
                            return serviceAssignment.Assigned;
                        }
                    }
                }
            }
            else
            {
                // A license being removed yields false as soon as it contains any Exchange service
                // that is not ignored.
                foreach (var serviceAssignment in license.Services)
                {
                    var service = AdmM365Service.ToAdmService(serviceAssignment.Service);
                    if (service.IsExchangeService(ignoreExchangeServices))
                    {
                        return false;
                    }
                }
            }

            return null;
        }
    }
}
