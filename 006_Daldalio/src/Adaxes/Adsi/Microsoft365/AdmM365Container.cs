/*
 * Exposes the Microsoft 365 configuration container as a directory object. It offers tenant checks
 * and registration, SKU, service and license listings, associated domains and per-tenant license
 * summaries. Most members delegate to AdmM365ContainerHelper or to the M365TenantManager
 * singleton, so results reflect tenant state held there rather than anything stored on this
 * object. CreatePipelinedObject returns an AdmM365ContainerPipelined wrapper, which forwards
 * several calls back to this class.
 */
namespace Daldalio.Adaxes.Adsi.Microsoft365
{
   using System.Collections.Generic;
   using System.Linq;

   using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
   using Daldalio.Adaxes.Interop.Adsi;
   using Daldalio.Adaxes.Utils;
   using Daldalio.Adaxes.Adsi.CloudServices;
   using Daldalio.Adaxes.Adsi.Metadata;
   using Daldalio.Adaxes.Adsi.Search;
   using Daldalio.Adaxes.Adsi.Utils;
   using Daldalio.Adaxes.Directory.Configuration;
   using Daldalio.Adaxes.Models.Directory;
   using Daldalio.Adaxes.Backend;

   [DirectoryObjectType("adm-O365Container")]
   public class AdmM365Container : AdmContainer, IAdmM365Container2, IM365TenantLicenseProvider
   {
      public AdmM365Container()
      {
      }

      public AdmM365Container(AdmObjectInfo objectInfo, AdmSearchResult entry)
         : base(objectInfo, entry)
      {
      }

      public bool HasTenants()
      {
         return M365TenantManager.Instance.HasTenants();
      }

      /// <summary>
      /// Returns true at the first registered tenant whose associated-object scope is non-empty and
      /// whose Exchange Online flag is set; a tenant with Exchange enabled but an empty scope does
      /// not count, and no tenants at all gives false.
      /// </summary>
      public bool HasTenantsWithExchange()
      {
         foreach (M365Tenant tenant in M365TenantManager.Instance.GetRegisteredTenants())
         {
            if (tenant.AssociatedObjectsScope.IsEmpty == false && tenant.IsExchangeOnlineEnabled)
            {
               return true;
            }
         }

         return false;
      }

      public void EnsureCanRegisterTenant()
      {
         AdmM365ContainerHelper.EnsureCanRegisterTenant(this);
      }

      public IAdmM365Tenant RegisterTenant(IAdmM365TenantRegistrationParams registrationParamsArg, bool checkOnlyArg)
      {
         return AdmM365ContainerHelper.RegisterTenant(this, registrationParamsArg, checkOnlyArg);
      }

      public IAdmM365TenantRegistrationParams CreateRegistrationParams()
      {
         return new AdmM365TenantRegistrationParams();
      }

      public IAdmM365TenantCredential CreateCredential(ADM_M365TENANT_CREDTYPE_ENUM credentialTypeArg)
      {
         return AdmM365TenantHelper.CreateCredentials(credentialTypeArg);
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

      /// <summary>
      /// Keeps a managed domain when at least one cached tenant's scope can hold objects in it; the
      /// result follows the order of AllManagedDomains and is empty when no tenants are cached.
      /// </summary>
      public string[] GetAllAssociatedDomains()
      {
         ManagedDomain[] allDomains = ManagedDomainServices.AllManagedDomains;
         M365Tenant[] tenants = M365TenantManager.Instance.Cache.GetTenants();

         var associatedDomains = new List<string>(allDomains.Length);
         foreach (ManagedDomain domain in allDomains)
         {
            bool hasObjects = false;
            foreach (M365Tenant tenant in tenants)
            {
               if (tenant.AssociatedObjectsScope.CanHaveObjectsInDomain(domain.Name))
               {
                  hasObjects = true;
                  // One matching tenant is enough, so the remaining tenants are skipped for this
                  // domain.
                  break;
               }
            }

            if (hasObjects)
            {
               associatedDomains.Add(domain.Name);
            }
         }

         return associatedDomains.ToArray();
      }

      /// <summary>
      /// Binds to the tenant at the given DN on the backend server under this object's client
      /// context and feeds each of its SKUs to the builder; a null or empty DN throws before
      /// binding, and an object that is not an IAdmM365Tenant fails the cast with
      /// InvalidCastException.
      /// </summary>
      public M365LicensesInfoDto GetTenantLicenses(string tenantDN)
      {
         ExceptionHelper.ThrowIfNullOrEmpty(tenantDN, nameof(tenantDN));

         AdsPath path = new AdsPath(BackendInfo.Instance.Server, tenantDN);
         IAdmM365Tenant tenant = (IAdmM365Tenant)AdmObjectBinder.BindToObject(path, ObjectInfo.ClientContext, false, null);

         var builder = new M365LicensesInfoDtoBuilder();
         foreach (IAdmM365Sku sku in tenant.Skus)
         {
            builder.Add(sku);
         }

         return builder.Build();
      }

      public override AdmObjectTypeInfo ObjectTypeInfo
      {
         get { return objectTypeInfo; }
      }

      /// <summary>
      /// The entry is created first and then given a configuration object id; the id step runs only
      /// if base creation did not throw.
      /// </summary>
      protected override void CreateObject(WritePropertiesContext writePropertiesContext)
      {
         base.CreateObject(writePropertiesContext);

         ConfigurationObjectIdHelper.EnsureConfigObjectHasObjectId(this);
      }

      protected override AdmObjectPipelined CreatePipelinedObject()
      {
         return new AdmM365ContainerPipelined(this);
      }

      /// <summary>
      /// Pairs the pipelined wrapper type with the public interface and is shared by every
      /// instance.
      /// </summary>
      private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmM365ContainerPipelined), typeof(IAdmM365Container));
   }
}
