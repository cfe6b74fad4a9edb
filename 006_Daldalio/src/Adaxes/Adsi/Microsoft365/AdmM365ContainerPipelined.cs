/*
 * Pipelined form of the Microsoft 365 container, visible to COM. Calls such as HasTenants,
 * parameter and credential creation, associated domains and tenant licenses are forwarded to the
 * wrapped AdmM365Container. SKU, service and license listings go straight to
 * AdmM365ContainerHelper, because their results depend only on the registered tenants.
 * Registration calls pass this wrapper itself to the helper, so the container handed to
 * M365TenantManager is the pipelined object.
 */
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Models.Directory;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
   [ComVisible(true)]
   public class AdmM365ContainerPipelined : AdmContainerPipelined, IAdmM365Container2, IM365TenantLicenseProvider
   {
      public AdmM365ContainerPipelined(AdmM365Container nonPipelinedObject)
         : base(nonPipelinedObject)
      {
      }

      public bool HasTenants()
      {
         // The cast needs the wrapped object to implement IAdmM365Container, which
         // AdmM365Container does.
         return ((IAdmM365Container)NonPipelinedObject).HasTenants();
      }

      public bool HasTenantsWithExchange()
      {
         return ((IAdmM365Container)NonPipelinedObject).HasTenantsWithExchange();
      }

      public void EnsureCanRegisterTenant()
      {
         // Passes this wrapper, not the wrapped object, so it must itself cast to IADsContainer in
         // the helper.
         AdmM365ContainerHelper.EnsureCanRegisterTenant(this);
      }

      public void EnsurePowerShellModuleInstalled()
      {
      }

      public IAdmM365Tenant RegisterTenant(IAdmM365TenantRegistrationParams registrationParamsArg, bool checkOnlyArg)
      {
         return AdmM365ContainerHelper.RegisterTenant(this, registrationParamsArg, checkOnlyArg);
      }

      public IAdmM365TenantRegistrationParams CreateRegistrationParams()
      {
         return ((IAdmM365Container)NonPipelinedObject).CreateRegistrationParams();
      }

      public IAdmM365TenantCredential CreateCredential(ADM_M365TENANT_CREDTYPE_ENUM credentialTypeArg)
      {
         return ((IAdmM365Container)NonPipelinedObject).CreateCredential(credentialTypeArg);
      }

      public IAdmM365SkuInfo[] GetRegisteredSkus(bool enabledOnlyArg)
      {
         return AdmM365ContainerHelper.GetRegisteredSkus(enabledOnlyArg);
      }

      public IAdmM365Service[] GetRegisteredServices(bool enabledOnlyArg)
      {
         return AdmM365ContainerHelper.GetRegisteredServices(enabledOnlyArg);
      }

      public IAdmM365License[] GetAllRegisteredLicenses(bool enabledOnlyArg)
      {
         return AdmM365ContainerHelper.GetAllRegisteredLicenses(enabledOnlyArg);
      }

      public string[] GetAllAssociatedDomains()
      {
         return ((IAdmM365Container2)NonPipelinedObject).GetAllAssociatedDomains();
      }

      public M365LicensesInfoDto GetTenantLicenses(string tenantDN)
      {
         // The DN is checked here as well, so a null or empty value fails before the call reaches
         // the wrapped container.
         ExceptionHelper.ThrowIfNullOrEmpty(tenantDN, nameof(tenantDN));

         return ((IM365TenantLicenseProvider)NonPipelinedObject).GetTenantLicenses(tenantDN);
      }
   }
}
