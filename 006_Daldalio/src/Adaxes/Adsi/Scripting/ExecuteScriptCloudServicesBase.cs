/*
 * Gives scripts cloud services for a directory object: Azure tenant details, access tokens and an
 * Exchange Online PowerShell connection. Each public method checks the object for null, then
 * CreateStrategy picks one of two private strategies. One serves objects in or synced to an Azure
 * AD domain; the other serves objects whose associated Microsoft 365 tenant has a credential. Both
 * strategies share the injected auth client for token requests. ConnectExchangeOnline does not
 * dispose the imported module itself; it registers that disposal with the parent context.
 */
using System;
using System.Collections.Generic;
using System.Security;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Scripting;

public class ExecuteScriptCloudServicesBase
{
    private readonly IAzureADAuthClient authClient;
    private readonly IM365TenantManager tenantManager;
    /// <summary>
    /// The owning script context, used here to bind tenant objects and to register cleanup actions.
    /// </summary>
    protected ExecuteScriptContextBase ParentContext { get; }

    internal ExecuteScriptCloudServicesBase(
        ExecuteScriptContextBase parentContext,
        IAzureADAuthClient authClient,
        IM365TenantManager tenantManager)
    {
        this.ParentContext = parentContext;
        this.authClient = authClient;
        this.tenantManager = tenantManager;
    }

    public AzureTenantInfo GetAzureTenant(IADs obj)
    {
        if (obj == null)
        {
            throw new ArgumentNullException("obj");
        }

        // Passing true means an object with no usable tenant or domain yields null instead of an
        // exception, and the null-conditional call then returns null to the script.
        var strategy = CreateStrategy((IAdmObject)obj, true);
        return strategy?.GetTenantInfo();
    }

    [Obsolete("Use the GetAzureTenant method instead.")]
    public IAdmM365Tenant GetO365Tenant(IADs obj)
    {
        if (obj == null)
        {
            throw new ArgumentNullException("obj");
        }

        // Unlike the other methods, this one reads the static tenant manager instance rather than
        // the injected one. It returns the tenant bound as a directory object through the parent
        // context, not an AzureTenantInfo.
        var tenant = M365TenantManager.Instance.GetAssociatedTenant((IAdmObject)obj);
        if (tenant == null)
        {
            return null;
        }

        var tenantPath = tenant.BuildPathForDirectoryObject();
        return (IAdmM365Tenant)this.ParentContext.BindToObject(tenantPath.ToString());
    }

    public string GetAzureAuthAccessToken(IADs obj, string resourceId = null)
    {
        if (obj == null)
        {
            throw new ArgumentNullException("obj");
        }

        // Passing false makes CreateStrategy throw when nothing fits, so the strategy here is
        // never null.
        var strategy = CreateStrategy((IAdmObject)obj, false);
        return strategy.GetAzureAuthAccessToken(resourceId);
    }

    public void ConnectExchangeOnline(
        IADs obj,
        ConnectExchangeOnlineOptions options = ConnectExchangeOnlineOptions.None)
    {
        if (obj == null)
        {
            throw new ArgumentNullException("obj");
        }

        var strategy = CreateStrategy((IAdmObject)obj, false);

        // The executor is disposed when this block ends. The runspace uses CurrentRunspace mode,
        // so the module is imported into the runspace the calling script already runs in.
        using (IExchangeOnlinePowerShellCommandExecutor executor = strategy.GetExchangeOnlinePSExecutor(options))
        {
            using (var runspace = System.Management.Automation.PowerShell.Create(System.Management.Automation.RunspaceMode.CurrentRunspace))
            {
                IDisposable cleanup = executor.ImportExchangeOnlineModule(runspace);
                // The import result is captured in a closure and disposed by the parent context
                // rather than here, so the imported commands remain available to the script after
                // this method returns.
                this.ParentContext.AddCleanupAction(() => cleanup.Dispose());
            }
        }
    }

    private CloudServicesStrategy CreateStrategy(IAdmObject obj, bool suppressException)
    {
        // The order of checks matters. An object stored in Azure AD always uses its managed
        // domain, and the cast assumes that domain is an AzureADManagedDomain.
        if (obj.DirectoryType == Daldalio.Adaxes.Directory.DirectoryType.AzureAD)
        {
            return new AzureADDomainStrategy(
                (AzureADManagedDomain)ManagedDomainServices.GetManagedDomainFor(obj),
                this.authClient);
        }

        var tenant = this.tenantManager.GetAssociatedTenant(obj);
        string exceptionMessage = null;
        // A tenant without a credential does not fail at once. Its message is kept and the
        // synced-domain check still runs, so a synced domain can still serve the object.
        if (tenant != null)
        {
            if (tenant.Credential != null)
            {
                return new M365TenantStrategy(tenant, this.authClient);
            }
            else
            {
                exceptionMessage = string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Microsoft365Strings.ErrorNoCredentialForTenantTemplate,
                    tenant.Name);
            }
        }

        var azureADSyncedDomain = obj.GetAzureADSyncedObjectDomain();
        if (azureADSyncedDomain != null)
        {
            return new AzureADDomainStrategy(azureADSyncedDomain, this.authClient);
        }

        // For example, a tenant with no credential and no synced domain throws the message naming
        // that tenant, while an object with no tenant at all gets the generic no-tenant message.
        if (suppressException)
        {
            return null;
        }

        throw new DirectoryComException(exceptionMessage ?? Microsoft365Strings.ErrorNoTenantAssociatedWithObject);
    }

    private abstract class CloudServicesStrategy
    {
        public abstract AzureTenantInfo GetTenantInfo();
        public abstract string GetAzureAuthAccessToken(string resourceId);
        public abstract IExchangeOnlinePowerShellCommandExecutor GetExchangeOnlinePSExecutor(ConnectExchangeOnlineOptions options);
        protected abstract ExchangeOnlinePSCommandExecutorParams CreatePSCommandExecutorParams();
        protected IAzureADAuthClient AuthClient { get; }

        protected CloudServicesStrategy(IAzureADAuthClient authClient)
        {
            this.AuthClient = authClient;
        }
    }

    private class M365TenantStrategy : CloudServicesStrategy
    {
        private readonly M365Tenant tenant;
        public M365TenantStrategy(M365Tenant tenant, IAzureADAuthClient authClient)
             : base(authClient)
        {
            this.tenant = tenant;
        }

        public override AzureTenantInfo GetTenantInfo()
        {
            string appId = null;
            // Only an app-secret credential supplies an application ID; any other credential type
            // leaves appId null.
            if (this.tenant.Credential is M365AppSecretTenantCredential appSecretM365)
            {
                appId = appSecretM365.AppId;
            }

            // Only verified domains are reported. The initial domain is set only if it is also
            // verified, otherwise it stays null; if several verified domains are marked initial,
            // the last one wins.
            var domainsToConvert = new List<string>(this.tenant.Domains.Count);

            string initialDomain = null;
            foreach (var d in this.tenant.Domains)
            {
                if (d.Status != M365DomainStatus.Verified)
                {
                    continue;
                }
                domainsToConvert.Add(d.Name);
                if (d.IsInitial)
                {
                    initialDomain = d.Name;
                }
            }

            return new AzureTenantInfo(
                this.tenant.Id,
                this.tenant.CompanyInfo.OrganizationName,
                M365NationalCloudInfo.ToAzureEnum(this.tenant.NationalCloud),
                domainsToConvert.ToArray(),
                initialDomain,
                appId);
        }

        public override string GetAzureAuthAccessToken(string resourceId)
        {
            var cloudInfo = new M365NationalCloudInfo(this.tenant.NationalCloud);
            // A null or empty resourceId falls back to the Graph API URL of the tenant's national
            // cloud, and the token is requested from that cloud's authority.
            var tokenResponse = AuthClient.AcquireToken(
                cloudInfo.AuthUrl,
                this.tenant.Credential,
                string.IsNullOrEmpty(resourceId) ? cloudInfo.GraphApiUrl : resourceId,
                AzureADAuthOptions.None);

            return tokenResponse.AccessToken;
        }

        public override IExchangeOnlinePowerShellCommandExecutor GetExchangeOnlinePSExecutor(
            ConnectExchangeOnlineOptions options)
        {
            // Exchange Online needs an organization in the cached Exchange configuration that
            // matches this tenant; without one, the same no-tenant error the caller sees from
            // CreateStrategy is thrown.
            if (!Daldalio.Adaxes.Adsi.Exchange.Configuration.ExchangeConfigurationCache.Instance.ExchangeConfiguration.Queries.TryGetM365Organization(this.tenant, out var org))
            {
                throw new DirectoryComException(Microsoft365Strings.ErrorNoTenantAssociatedWithObject);
            }

            // The IPPSSession bit of the options flags is tested with a bitwise AND. The tenant
            // manager argument is passed as an explicitly typed null.
            return (IExchangeOnlinePowerShellCommandExecutor)ExchangeOnlinePowerShellCommandExecutorFactory.Singleton.CreateExecutor(
                org,
                (options & ConnectExchangeOnlineOptions.IPPSSession) != 0,
                (IM365TenantManager)null);
        }

        protected override ExchangeOnlinePSCommandExecutorParams CreatePSCommandExecutorParams()
        {
            return new ExchangeOnlinePSCommandExecutorParams(this.tenant);
        }
    }

    private class AzureADDomainStrategy : CloudServicesStrategy
    {
        private readonly AzureADManagedDomain domain;
        public AzureADDomainStrategy(
            AzureADManagedDomain domain,
            IAzureADAuthClient authClient)
            : base(authClient)
        {
            this.domain = domain;
        }

        public override AzureTenantInfo GetTenantInfo()
        {
            // Passing true to GetCredential is required here, and the result is cast to an app
            // credential whose application ID is reported as the app ID.
            var credential = (AzureAppDomainCredential)domain.GetCredential(true);

            return new AzureTenantInfo(
                domain.Guid,
                domain.TenantName,
                domain.Settings.NationalCloud,
                domain.VerifiedDomains.AllDomains,
                domain.VerifiedDomains.InitialDomain,
                credential.ApplicationId);
        }

        public override string GetAzureAuthAccessToken(string resourceId)
        {
            var cloudInfo = new M365NationalCloudInfo(domain.Settings.NationalCloud);

            var credential = (AzureAppDomainCredential)domain.GetCredential(true);
            // The domain's app credential is repackaged as an app-secret tenant credential, with
            // the secret converted to a SecureString, so the same AcquireToken call as the tenant
            // strategy can be used.
            var m365Credential = new M365AppSecretTenantCredential(
                credential.ApplicationId,
                AdsiConvert.ConvertToSecureString(credential.Secret),
                credential.TenantId,
                null);

            var tokenResponse = AuthClient.AcquireToken(
                cloudInfo.AuthUrl,
                m365Credential,
                string.IsNullOrEmpty(resourceId) ? cloudInfo.GraphApiUrl : resourceId,
                AzureADAuthOptions.None);

            return tokenResponse.AccessToken;
        }

        public override IExchangeOnlinePowerShellCommandExecutor GetExchangeOnlinePSExecutor(
            ConnectExchangeOnlineOptions options)
        {
            // No organization lookup is needed here because the factory builds the executor
            // directly from the managed domain.
            return (IExchangeOnlinePowerShellCommandExecutor)ExchangeOnlinePowerShellCommandExecutorFactory.Singleton.CreateExecutor(
                domain,
                (options & ConnectExchangeOnlineOptions.IPPSSession) != 0);
        }

        protected override ExchangeOnlinePSCommandExecutorParams CreatePSCommandExecutorParams()
        {
            return new ExchangeOnlinePSCommandExecutorParams(domain);
        }
    }
}
