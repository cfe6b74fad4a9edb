/*
 * Merges the SKUs and services of every registered Microsoft 365 tenant into de-duplicated, sorted
 * lists and pairs each SKU with its services as a license. It also checks arguments before passing
 * tenant registration to M365TenantManager. SKUs are keyed by part number and services by name,
 * both case-insensitively, and conflicting display names from different tenants are settled by a
 * fixed rule instead of whichever tenant came first. GetAllRegisteredLicenses passes
 * GetRegisteredSkus the same tenant list it then walks, so both passes see one set of tenants.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.CloudServices;


namespace Daldalio.Adaxes.Adsi.Microsoft365
{
   internal static class AdmM365ContainerHelper
   {
      /// <summary>
      /// The object must implement IADsContainer, otherwise the cast throws InvalidCastException.
      /// </summary>
      public static void EnsureCanRegisterTenant(IAdmObject admObject)
      {
         if (admObject == null)
         {
            throw new ArgumentNullException(nameof(admObject));
         }
         M365TenantManager.Instance.EnsureCanRegisterTenant((IADsContainer)admObject);
      }

      /// <summary>
      /// Wraps the user name and password in a username/password credential for the default
      /// national cloud and performs a real registration, not a check-only one; an empty password
      /// is accepted, only null is rejected.
      /// </summary>
      public static IAdmM365Tenant RegisterTenant(IAdmObject admObject, string username, string password)
      {
         if (admObject == null)
         {
            throw new ArgumentNullException(nameof(admObject));
         }
         ExceptionHelper.ThrowIfNullOrEmpty(username, nameof(username));
         if (password == null)
         {
            throw new ArgumentNullException(nameof(password));
         }

         var credential = new AdmM365UsernamePwdTenantCredential(username, password);
         return RegisterTenant(admObject, new AdmM365TenantRegistrationParams(credential, ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_DEFAULT), checkOnly: false);
      }

      public static IAdmM365Tenant RegisterTenant(IAdmObject admObject, IAdmM365TenantRegistrationParams registrationParams, bool checkOnly)
      {
         if (admObject == null)
         {
            throw new ArgumentNullException(nameof(admObject));
         }
         if (registrationParams == null)
         {
            throw new ArgumentNullException(nameof(registrationParams));
         }

         // The cast throws InvalidCastException if the object is not an ADSI container.
         IADsContainer container = (IADsContainer)admObject;
         return M365TenantManager.Instance.RegisterTenant(container, registrationParams, checkOnly);
      }

      public static IAdmM365SkuInfo[] GetRegisteredSkus(bool enabledOnly)
      {
         return GetRegisteredSkus(M365TenantManager.Instance.GetRegisteredTenants(), enabledOnly);
      }

      /// <summary>
      /// Produces one entry per SKU part number across all given tenants, skipping disabled SKUs
      /// when enabledOnly is set. Entries carry zero total and consumed units and no account SKU
      /// id, so they describe the SKU itself rather than any tenant's counts.
      /// </summary>
      public static IAdmM365SkuInfo[] GetRegisteredSkus(IList<M365Tenant> tenants, bool enabledOnly)
      {
         if (tenants == null)
         {
            throw new ArgumentNullException(nameof(tenants));
         }

         var uniqueSkusByPartNumbers = new Dictionary<string, IAdmM365SkuInfo>(StringComparer.OrdinalIgnoreCase);
         foreach (M365Tenant tenant in tenants)
         {
            foreach (M365Sku sku in tenant.Skus)
            {
               if (!enabledOnly || sku.Enabled)
               {
                  IAdmM365SkuInfo skuInfo;
                  // Example: tenant A names part "P1" "Alpha", and tenant B names it "Beta" with
                  // default "Base". "Alpha" matches neither of B's names, so the entry is replaced
                  // by one named "Base". If B's default were "Alpha", A's entry would stay.
                  if (uniqueSkusByPartNumbers.TryGetValue(sku.SkuPartNumber, out skuInfo))
                  {
                     // If display names conflict, fall back to the default display name.
                     if (skuInfo.DisplayName != sku.DisplayName && skuInfo.DisplayName != sku.DefaultDisplayName)
                     {
                        // The replacement takes the SkuId of the SKU being read now, not that of
                        // the first one stored.
                        skuInfo = new AdmM365SkuInfo(sku.SkuId, accountSkuId: null, sku.SkuPartNumber, 0, 0, sku.DefaultDisplayName);
                        uniqueSkusByPartNumbers[sku.SkuPartNumber] = skuInfo;
                     }
                  }
                  else
                  {
                     skuInfo = new AdmM365SkuInfo(sku.SkuId, accountSkuId: null, sku.SkuPartNumber, 0, 0, sku.DisplayName);
                     uniqueSkusByPartNumbers.Add(sku.SkuPartNumber, skuInfo);
                  }
               }
            }
         }

         IAdmM365SkuInfo[] skus = uniqueSkusByPartNumbers.Values.ToArray();
         // Sorting with M365SkuComparer makes the order independent of tenant and dictionary
         // order.
         Array.Sort<IAdmM365SkuInfo>(skus, M365SkuComparer.Instance);
         return skus;
      }

      /// <summary>
      /// De-duplicates services by name across all SKUs of all registered tenants. If the kept copy
      /// is disabled and a later one is enabled, the enabled one wins regardless of its name;
      /// otherwise, when display names differ, the kept entry loses its custom display name so that
      /// one neutral name is shown. With enabledOnlyArg set, only enabled copies get this far.
      /// </summary>
      public static IAdmM365Service[] GetRegisteredServices(bool enabledOnlyArg)
      {
         var uniqueServicesByIds = new Dictionary<string, IAdmM365Service>(StringComparer.OrdinalIgnoreCase);
         foreach (M365Tenant tenant in M365TenantManager.Instance.GetRegisteredTenants())
         {
            foreach (M365Sku sku in tenant.Skus)
            {
               if (!enabledOnlyArg || sku.Enabled)
               {
                  foreach (AdmM365Service service in sku.Services)
                  {
                     if (!enabledOnlyArg || service.Enabled)
                     {
                        IAdmM365Service servicePerId;
                        if (uniqueServicesByIds.TryGetValue(service.ServiceName, out servicePerId))
                        {
                           if (!servicePerId.Enabled && service.Enabled)
                           {
                              uniqueServicesByIds[service.ServiceName] = service;
                           }
                           else if (servicePerId.ServiceDisplayName != service.ServiceDisplayName && !string.IsNullOrEmpty(servicePerId.CustomDisplayName))
                           {
                              // A new AdmM365Service is built from the kept one with an empty
                              // custom display name and stored in its place.
                              servicePerId = new AdmM365Service(servicePerId) { CustomDisplayName = string.Empty };
                              uniqueServicesByIds[service.ServiceName] = servicePerId;
                           }
                        }
                        else
                        {
                           uniqueServicesByIds.Add(service.ServiceName, service);
                        }
                     }
                  }
               }
            }
         }

         IAdmM365Service[] services = uniqueServicesByIds.Values.ToArray();
         // Sorted by service display name under the current culture, with nulls first.
         Array.Sort<IAdmM365Service>(services, AdmM365ServiceComparer.Instance);
         return services;
      }

      /// <summary>
      /// Builds one license per de-duplicated SKU, in the sorted order GetRegisteredSkus returns.
      /// Each license holds that SKU's services, sorted by display name. With enabledOnly set,
      /// disabled SKUs are excluded, but services inside an included SKU are taken whatever their
      /// own Enabled flag.
      /// </summary>
      public static IAdmM365License[] GetAllRegisteredLicenses(bool enabledOnly)
      {
         var tenants = M365TenantManager.Instance.GetRegisteredTenants();

         IAdmM365SkuInfo[] currentSkus = GetRegisteredSkus(tenants, enabledOnly);
         if (currentSkus == null || currentSkus.Length == 0)
         {
            // With no SKUs there can be no licenses, so the service pass is skipped.
            return [];
         }

         // serviceNamesPerSku collects the union of service names per part number across tenants;
         // servicesPerIds maps each SKU-specific service id to the service object first recorded
         // for it.
         var serviceNamesPerSku = new Dictionary<string, List<string> >(StringComparer.OrdinalIgnoreCase);
         var servicesPerIds = new Dictionary<string, AdmM365Service>(StringComparer.OrdinalIgnoreCase);
         foreach (M365Tenant tenant in tenants)
         {
            foreach (M365Sku sku in tenant.Skus)
            {
               if (!enabledOnly || sku.Enabled)
               {
                  if (!serviceNamesPerSku.TryGetValue(sku.SkuPartNumber, out List<string> servicesPerSku))
                  {
                     servicesPerSku = [];
                     serviceNamesPerSku.Add(sku.SkuPartNumber, servicesPerSku);
                  }

                  // other tenants may have more/less services associated with SKU
                  foreach (AdmM365Service serviceInSku in sku.Services)
                  {
                     bool serviceAlreadyAssociated = false;
                     // A linear, case-insensitive scan over the names already gathered for this
                     // one part number.
                     foreach (string serviceNameInSku in servicesPerSku)
                     {
                        if (StringComparer.OrdinalIgnoreCase.Equals(serviceNameInSku, serviceInSku.ServiceName))
                        {
                           // already present in associations, check display names
                           serviceAlreadyAssociated = true;
                           string existingServiceId = sku.GetServiceId(serviceNameInSku);
                           if (servicesPerIds.TryGetValue(existingServiceId, out AdmM365Service existingServiceInfo)
                              && existingServiceInfo.ServiceDisplayName != serviceInSku.ServiceDisplayName
                              && !string.IsNullOrEmpty(existingServiceInfo.CustomDisplayName))
                           {
                              // Uses the same rule as GetRegisteredServices: when tenants show
                              // different display names, the custom name is dropped, here directly
                              // on the stored service object.
                              existingServiceInfo.CustomDisplayName = string.Empty;
                           }
                           break;
                        }
                     }

                     if (!serviceAlreadyAssociated)
                     {
                        servicesPerSku.Add(serviceInSku.ServiceName);
                        string serviceId = sku.GetServiceId(serviceInSku.ServiceName);
                        servicesPerIds[serviceId] = serviceInSku;
                     }
                  }
               }
            }
         }

         IAdmM365License[] licenses = new IAdmM365License[currentSkus.Length];
         for (int i = 0; i < currentSkus.Length; ++i)
         {
            var sku = new AdmM365SkuInfo(currentSkus[i]);

            AdmM365ServiceAssignment[] assignments;
            if (serviceNamesPerSku.TryGetValue(sku.SkuPartNumber, out List<string> serviceNamesPerCurrentSku))
            {
               List<AdmM365ServiceAssignment> assignmentsPerCurrentSKu = new List<AdmM365ServiceAssignment>(serviceNamesPerCurrentSku.Count);
               foreach (string serviceName in serviceNamesPerCurrentSku)
               {
                  // The lookup relies on this static form giving the same key that
                  // sku.GetServiceId produced when the map was filled; a name with no stored
                  // service is dropped from the license.
                  string serviceId = M365Sku.GetServiceId(sku.SkuPartNumber, serviceName);
                  if (servicesPerIds.TryGetValue(serviceId, out AdmM365Service serviceInfo))
                  {
                     assignmentsPerCurrentSKu.Add(new AdmM365ServiceAssignment(serviceInfo));
                  }
               }

               // use comparer by service display name
               assignmentsPerCurrentSKu.Sort((AdmM365ServiceAssignment x, AdmM365ServiceAssignment y) =>
                  AdmM365ServiceComparer.Instance.Compare(x.Service, y.Service));

               assignments = assignmentsPerCurrentSKu.ToArray();
            }
            else
            {
               // A SKU with no recorded services still gets a license, with an empty assignment
               // list.
               assignments = [];
            }

            var license = new AdmM365License(sku, assignments);
            licenses[i] = license;
         }

         return licenses;
      }
   }
}
