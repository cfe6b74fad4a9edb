/*
 * Manages the Office 365 tenants registered under the configured top container. It finds them in
 * the directory, registers new ones from a credential, checks credentials, and merges fresh tenant
 * data from the cloud API into what the directory holds. One process-wide instance is created
 * lazily; it owns a tenant cache and registers a task that reloads every tenant with a stored
 * credential every six hours. On service shutdown the instance is disposed, which unregisters that
 * task and disposes the cache. Tenant lists are read fresh from the directory on each call and
 * sorted by ascending Priority.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Utils;
using Task = Daldalio.Adaxes.Utils.Task;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    internal sealed class O365TenantManager : IO365TenantManager, IDisposable
    {
        /// <summary>
        /// Interval used for the periodic reload when the manager is built through Instance.
        /// </summary>
        private static readonly TimeSpan DefaultReloadTenantPeriod = TimeSpan.FromHours(6);
        private static readonly object instanceSyncRoot = new object();

        private IO365ApiFactory apiFactory;
        private IO365ConfigurationSettings configurationSettings;

        private ReloadO365TenantTask reloadTenantTask;
        private O365TenantCache cache;

        private static O365TenantManager instance;

        /// <summary>
        /// Registers its reload task with TaskManager as soon as it is built; Dispose unregisters
        /// it.
        /// </summary>
        public O365TenantManager(IO365ApiFactory apiFactory, IO365ConfigurationSettings configurationSettings, TimeSpan reloadTenantPeriod)
        {
            this.apiFactory = apiFactory;
            this.configurationSettings = configurationSettings;

            this.cache = new O365TenantCache();

            reloadTenantTask = new ReloadO365TenantTask(this);
            TaskManager.Instance.RegisterPeriodicalTask(reloadTenantTask, reloadTenantPeriod);
        }

        public IO365TenantCache Cache
        { 
            get { return cache; }
        }

        public static O365TenantManager Instance
        {
            get
            {
                // Double-checked locking: the unlocked test skips the lock once the instance
                // exists, and the test inside the lock stops two threads from both building a
                // manager.
                if (instance == null)
                {
                    lock (instanceSyncRoot)
                    {
                        if (instance == null)
                        {
                            O365TenantManager newInstance = new O365TenantManager(O365ApiFactory.Instance, O365ConfigurationSettings.Instance, DefaultReloadTenantPeriod);

                            // Keeps the constructor's writes from being reordered after the
                            // publication below, so a thread that sees a non-null instance without
                            // locking also sees its fields set.
                            Thread.MemoryBarrier();

                            instance = newInstance;
                            // Subscribed inside the creation branch, so the shutdown handler is
                            // attached once, for the one published instance.
                            Initializer.ServiceShuttingDown += Initializer_ServiceShuttingDown;
                        }
                    }
                }
                return instance;
            }
        }

        public bool HasTenants()
        {
            // A one-level scope with SizeLimit 1 makes this an existence test for tenant objects
            // directly under the top container.
            IAdmSearchResultIterator iterator = new DirectorySearcher(null, false)
            {
                SearchParameters =
                {
                    BaseObjectPath = O365ConfigurationSettings.Instance.TopContainerPath,
                    Filter = FilterBuilder.CreateObjectTypesFilter(new[] { ObjectTypeNames.O365Tenant }),
                    SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL,
                    SizeLimit = 1
                }
            }.ExecuteSearch();

            using (iterator) return (iterator.FetchAll().Length != 0);
        }

        public void EnsureCanRegisterTenant(Interop.Adsi.IADsContainer office365Container)
        {
            Interop.Adsi.IAdmAllowedOperationsInfo allowedOperationsInfo = office365Container as Interop.Adsi.IAdmAllowedOperationsInfo;

            // A container that does not expose allowed-operation info passes without a check. One
            // that does must list the tenant type (compared case-insensitively) among the types
            // the caller may create, or access is denied.
            if (allowedOperationsInfo != null)
            {
                if (Array.Exists((string[])allowedOperationsInfo.ObjectTypesAllowedToCreate, x => StringComparer.OrdinalIgnoreCase.Equals(x, ObjectTypeNames.O365Tenant)))
                    return;

                throw new ComExceptionBuilder(ComHresult.E_ACCESSDENIED, null).CreateException();
            }
        }

        public O365Tenant GetAssociatedTenant(Adsi.IAdmObject admObject)
        {
            // Tenants arrive sorted by ascending Priority, so when scopes overlap the tenant with
            // the lowest Priority value wins.
            IList<O365Tenant> registeredTenants = LoadTenantsFromDirectory();

            foreach (O365Tenant tenant in registeredTenants)
            {
                if (tenant.AssociatedObjectsScope.IsInScope(admObject))
                    return tenant;
            }

            return null;
        }
   
        public IList<O365Tenant> GetRegisteredTenants()
        {
            return LoadTenantsFromDirectory();
        }

        public Interop.Adsi.CloudServices.Office365.IAdmO365Tenant RegisterTenant(Interop.Adsi.IADsContainer office365Container, NetworkCredential credential)
        {
            IList<O365Tenant> registeredTenants = LoadTenantsFromDirectory();

            O365Tenant loadedTenant;
            // All cloud calls finish before anything is created in the directory, so a rejected
            // credential or missing rights leaves the container unchanged.
            using (IO365Api o365Api = apiFactory.CreateApi(credential, CreateO365ApiOptions.IgnoreCredentialCache))
            {
                if (configurationSettings.CheckTenantCredentialRights)
                    EnsureUserHasNecessaryPermissions(o365Api, credential.UserName);

                loadedTenant = o365Api.GetTenantInfo();
                loadedTenant.Credential = credential;
            }

            // A duplicate is detected by cloud Id whatever its name, so registering the same
            // tenant twice fails here.
            foreach (O365Tenant tenant in registeredTenants)
            {
                if (tenant.Id == loadedTenant.Id)
                    throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture, Office365Strings.ErrorUserBelongToManagedTenantTemplate, tenant.Name), ComHresult.FromWin32(8245));
            }

            // Name clashes are resolved instead of rejected. The tenant is rebuilt with the new
            // name and every other field copied, and the credential is set again on the new
            // instance.
            string generatedName = GenerateUniqueName(loadedTenant.Name, registeredTenants);
            if (!StringComparer.OrdinalIgnoreCase.Equals(generatedName, loadedTenant.Name))
            {
                loadedTenant = new O365Tenant(
                        loadedTenant.Id,
                        generatedName,
                        loadedTenant.AssociatedObjectsScope,
                        loadedTenant.CompanyInfo,
                        loadedTenant.Priority,
                        loadedTenant.SynchronizePasswords,
                        loadedTenant.DisplayTemporaryPasswords,
                        loadedTenant.EmailTemporaryPasswords,
                        loadedTenant.TemporaryPasswordsRecipients,
                        loadedTenant.Skus,
                        loadedTenant.Domains,
                        loadedTenant.EnableRemoteMailboxes,
                        loadedTenant.RemoteMailboxesRemoteRoutingAddress,
                        loadedTenant.DisableRemoteMailboxes,
                        loadedTenant.SourceAnchor
                    );
                loadedTenant.Credential = credential;
            }

            // The new object gets cn set to the unique name, so the generated name is also its
            // relative name in the directory.
            IAdmObject tenantDirectoryObject = (IAdmObject)office365Container.Create(
                ObjectTypeNames.O365Tenant, 
                new Rdn("cn", loadedTenant.Name).ToString()
            );
            loadedTenant.SaveToAdmObject(tenantDirectoryObject, true);
            loadedTenant.EnsureStampingTaskObjectCreated();

            return (Interop.Adsi.CloudServices.Office365.IAdmO365Tenant)tenantDirectoryObject;
        }

        public void SetTenantCredential(IAdmObject tenantAdmObject, NetworkCredential newCredential, bool checkOnly)
        {
            O365Tenant tenant = new O365Tenant(AdsiHelper.GetPipelined<IAdmObject>(tenantAdmObject, false));
            EnsureCredentialValid(tenant, newCredential);

            // With checkOnly the credential is only validated and nothing is saved.
            if (!checkOnly)
            {
                tenant.Credential = newCredential;
                tenant.SaveCredential(tenantAdmObject);
            }
        }

        public void ReloadTenantData(IAdmObject tenantAdmObject)
        {
            // Current settings are read from the pipelined form of the object; the merged result
            // is saved back onto the object passed in.
            O365Tenant oldTenant = new O365Tenant(AdsiHelper.GetPipelined<IAdmObject>(tenantAdmObject, false));

            O365Tenant newTenant = ReloadTenantFromCloud(oldTenant);
            newTenant.SaveToAdmObject(tenantAdmObject, false);            
        }

        public void ReloadTenantsDataAsync()
        {
            // Runs a one-off instance of the periodic reload task, so the same per-tenant error
            // logging applies.
            TaskManager.Instance.ExecuteTaskAsync(new ReloadO365TenantTask(this));
        }

        public IDirectoryChangesTracker CreateAssociatedObjectChangesTracker()
        {
            return new O365TenantAssociatedObjectChangesTracker(configurationSettings.TopContainerPath);
        }

        /// <summary>
        /// A tenant that fails to bind or to be read is skipped without logging, so the list can be
        /// shorter than the number of objects found; the order follows the Priority sort of the
        /// search.
        /// </summary>
        internal static IList<O365Tenant> LoadTenantsFromDirectory()
        {
            AdmSearchResult[] registeredTenantsEntries = FindRegisteredTenants();

            List<O365Tenant> registeredTenants = new List<O365Tenant>(registeredTenantsEntries.Length);
            foreach (AdmSearchResult tenantEntry in registeredTenantsEntries)
            {
                try
                {
                    IAdmObject tenantObject = AdmObjectBinder.BindToObject(tenantEntry, (ClientContext)null, false);
                    O365Tenant oldTenant = new O365Tenant(tenantObject);
                    registeredTenants.Add(oldTenant);
                }
                catch (Exception)
                {}
            }
            return registeredTenants;
        }

        /// <summary>
        /// Merges cloud data with directory settings. Id, company info, domains and SKUs come from
        /// the cloud; name, scope, priority, password and remote-mailbox settings and the source
        /// anchor are kept from the directory. SKUs missing from the cloud response are dropped.
        /// </summary>
        private O365Tenant ReloadTenantFromCloud(O365Tenant existentTenant)
        {
            if (existentTenant.Credential == null)
            {
                throw new DirectoryComException(Office365Strings.ErrorNoCredentialForTenant, ComHresult.FromWin32(8245));
            }

            O365Tenant loadedTenant;
            using (IO365Api o365Api = apiFactory.CreateApi(existentTenant.Credential))
            {
                loadedTenant = o365Api.GetTenantInfo();
            }

            List<O365Sku> loadedSkus = new List<O365Sku>();

            foreach (O365Sku loadedSku in loadedTenant.Skus)
            {
                // SKUs are matched by part number and services by service name, both
                // case-insensitively.
                O365Sku existentSku = existentTenant.Skus.FirstOrDefault(
                    x => StringComparer.OrdinalIgnoreCase.Equals(x.SkuPartNumber, loadedSku.SkuPartNumber)
                );

                List<AdmO365Service> loadedServices = new List<AdmO365Service>(loadedSku.Services.Count);

                foreach (AdmO365Service loadedService in loadedSku.Services)
                {
                    string loadedServiceName = loadedService.ServiceName;
                    bool loadedIsAutoAssignable = loadedService.IsAutoAssignable;

                    bool loadedEnabled;
                    string loadedCustomDisplayName = null;

                    if (existentSku != null)
                    {
                        AdmO365Service existentService = existentSku.Services.FirstOrDefault(
                            x => StringComparer.OrdinalIgnoreCase.Equals(x.ServiceName, loadedService.ServiceName)
                        );

                        // For a known SKU, auto-assignable services are always enabled and others
                        // keep their previous state, so a service new to a known SKU starts
                        // disabled. Example: stored X is off and Y is on; the cloud returns X, Y
                        // and a new Z, none auto-assignable, which gives X off, Y on, Z off.
                        if (loadedIsAutoAssignable)
                        {
                            loadedEnabled = true;
                        }
                        else
                        {
                            loadedEnabled = existentService?.Enabled == true;
                        }

                        if (existentService != null)
                            loadedCustomDisplayName = existentService.CustomDisplayName;
                    }
                    else
                    {
                        // For a SKU not seen before, every service starts enabled.
                        loadedEnabled = true;
                    }

                    AdmO365Service newService = new AdmO365Service(loadedServiceName, loadedEnabled, loadedIsAutoAssignable);
                    // Only a non-empty custom display name is carried over.
                    if (!string.IsNullOrEmpty(loadedCustomDisplayName))
                    {
                        newService.CustomDisplayName = loadedCustomDisplayName;
                    }

                    loadedServices.Add(newService);
                }

                // The SKU custom display name is kept. SKU Enabled is kept for known SKUs and is
                // false for new ones, unlike the services of a new SKU.
                O365Sku newSku = new O365Sku(loadedSku.SkuId, loadedSku.AccountSkuId, loadedSku.SkuPartNumber, loadedSku.TotalUnits, loadedSku.ConsumedUnits, 
                    existentSku == null ? null : existentSku.CustomDisplayName, existentSku != null && existentSku.Enabled, loadedServices);

                loadedSkus.Add(newSku);
            }

            O365Tenant newTenant = new O365Tenant(
                loadedTenant.Id,
                existentTenant.Name,
                existentTenant.AssociatedObjectsScope,
                loadedTenant.CompanyInfo,
                existentTenant.Priority,
                existentTenant.SynchronizePasswords,
                existentTenant.DisplayTemporaryPasswords,
                existentTenant.EmailTemporaryPasswords,
                existentTenant.TemporaryPasswordsRecipients,
                loadedSkus,
                loadedTenant.Domains,
                existentTenant.EnableRemoteMailboxes,
                existentTenant.RemoteMailboxesRemoteRoutingAddress,
                existentTenant.DisableRemoteMailboxes,
                existentTenant.SourceAnchor
            )
            {
                Credential = existentTenant.Credential
            };

            return newTenant;
        }

        private void EnsureCredentialValid(O365Tenant tenant, NetworkCredential credential)
        {
            using (IO365Api o365Api = apiFactory.CreateApi(credential, CreateO365ApiOptions.IgnoreCredentialCache))
            {
                // A tenant Id of Guid.Empty skips the same-tenant test, leaving only the rights
                // check; otherwise the credential must belong to this tenant.
                if (tenant.Id != Guid.Empty && o365Api.GetTenantInfo().Id != tenant.Id)
                    throw new DirectoryComException(Office365Strings.ErrorAccountNotBelongTenant, ComHresult.FromWin32(8245));

                if (configurationSettings.CheckTenantCredentialRights)
                    EnsureUserHasNecessaryPermissions(o365Api, credential.UserName);
            }
        }

        private static void EnsureUserHasNecessaryPermissions(IO365Api o365Api, string username)
        {
            bool hasManagementRights = o365Api.DoesUserAccountHasManagementRights(username);

            if (!hasManagementRights)
                throw new DirectoryComException(Office365Strings.ErrorAccountIsNotMemberAdminRoles, ComHresult.E_ACCESSDENIED);
        }

        private static string GenerateUniqueName(string originalName, IList<O365Tenant> registeredTenants)
        {
            // Has no upper bound: it tries the name as is, then name1, name2 and so on, until no
            // registered name matches case-insensitively. Example: if "Sales" and "Sales1" are
            // taken, the result is "Sales2".
            for (int index = 0; ; ++index)
            {
                string generatedName;
                if (index == 0)
                {
                    generatedName = originalName;
                }
                else
                {
                    generatedName = originalName + index.ToString(CultureInfo.InvariantCulture);
                }

                if (!registeredTenants.Any(x => StringComparer.OrdinalIgnoreCase.Equals(x.Name, generatedName)))
                {
                    return generatedName;
                }
            }
        }

        private static AdmSearchResult[] FindRegisteredTenants()
        {
            IAdmSearchResultIterator iterator = new DirectorySearcher(null, false)
            {
                SearchParameters =
                {
                    BaseObjectPath = O365ConfigurationSettings.Instance.TopContainerPath,
                    Filter = FilterBuilder.CreateObjectTypesFilter(new[] { ObjectTypeNames.O365Tenant }),                    
                    PageSize = AdsiHelper.GetServerMaxPageSize(O365ConfigurationSettings.Instance.TopContainerPath),
                    PropertiesToLoad = { AdmPropertyNames.ObjectClass, AdmPropertyNames.ObjectGuid },
                    ReferralChasing = Interop.Adsi.ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER,
                    SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL,
                    Sort = new AdmSortOption(AdmPropertyNames.Priority, AdmSortDirection.Ascending)
                }
            }.ExecuteSearch();

            using (iterator) return iterator.FetchAll();
        }

        private static void Initializer_ServiceShuttingDown(object sender, EventArgs eventArgs)
        {
            // Uses the static instance, which is set before this handler is subscribed.
            instance.Dispose();
        }

        public void Dispose()
        {
            TaskManager.Instance.UnregisterPeriodicalTask(reloadTenantTask);
            cache.Dispose();
        }

        /// <summary>
        /// For each tenant with a stored credential, merges cloud data and saves it; a failure for
        /// one tenant is logged and the loop goes on.
        /// </summary>
        private class ReloadO365TenantTask : Task
        {
            #region Private Constants

            private const string TaskName = "ReloadO365TenantTask";

            #endregion

            #region Private Objects

            private O365TenantManager owner;

            #endregion

            #region Constructors

            public ReloadO365TenantTask(O365TenantManager owner)
            {
                this.owner = owner;
            }

            #endregion

            #region Public Properties

            public override TaskExecutionMode ExecutionMode
            {
                get { return TaskExecutionMode.ThreadPool; }
            }

            #endregion

            #region Public Methods

            public override void Execute()
            {
                var tenants = O365TenantManager.LoadTenantsFromDirectory();

                foreach (O365Tenant tenant in tenants)
                {
                    if (tenant.Credential != null)
                    {
                        try
                        {
                            var oldTenant = owner.ReloadTenantFromCloud(tenant);
                            // Binds a fresh object by the tenant's path and writes the merged data
                            // back to it.
                            IAdmObject admObject = AdmObjectBinder.BindToObject(tenant.BuildPathForDirectoryObject(), (ClientContext)null, false, (string[])null);
                            oldTenant.SaveToAdmObject(admObject, false);
                        }
                        catch (Exception ex)
                        {
                            string errorMessage = string.Format(CultureInfo.CurrentCulture, Office365Strings.ErrorUpdateTenantDataTemplate, tenant.Name);
                            Logger.Log(MessageType.Error, errorMessage, ex);
                        }
                    }
                }
            }

            public override string ToString()
            {
                return TaskName;
            }

            #endregion
        }
    }
}
