/*
 * Turns an on-premise Exchange organization, an Exchange Online organization, a Microsoft 365
 * tenant or a managed Azure AD domain into executor parameters and passes them to the factory.
 * On-premise organizations go straight through with the given credential. For online organizations
 * and tenants, an operating managed domain registered under the Azure domain name wins, and the
 * call is forwarded to the managed-domain overload. Otherwise the tenant's credential is used. The
 * ipPsSession flag is copied unchanged into the online parameters.
 */
using System;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
    internal static class PSCommandExecutorFactoryExtensions
    {
        public static IPowerShellCommandExecutor CreateExecutor(
            this IPowerShellCommandExecutorFactory factory,
            OnPremiseExchangeOrganization exchangeOrganization,
            System.Net.NetworkCredential credential)
        {
            var executorParams = new OnPremiseExchangePSCommandExecutorParams(
                exchangeOrganization, credential);
            return factory.CreateExecutor(executorParams);
        }

        public static IPowerShellCommandExecutor CreateExecutor(
            this IPowerShellCommandExecutorFactory factory,
            ExchangeOnlineOrganization exchangeOrganization,
            bool ipPsSession = false, IM365TenantManager tenantManager = null)
        {
            ManagedDomain managedDomain;
            // All three conditions must hold to take the managed-domain route: a non-empty name, a
            // registered managed domain and an operating status. A domain that is not operating
            // falls back to the tenant credential.
            if (!string.IsNullOrEmpty(exchangeOrganization.AzureDomainName) &&
                ManagedDomainServices.TryGetManagedDomain(exchangeOrganization.AzureDomainName,
                    out managedDomain) && managedDomain.Status.IsOperating)
            {
                // The cast expects any managed domain found under an Azure domain name to be an
                // AzureADManagedDomain; any other type throws InvalidCastException.
                var adManagedDomain = (AzureADManagedDomain)managedDomain;
                return CreateExecutor(factory, adManagedDomain, ipPsSession);
            }

            // Callers that pass no manager get the shared instance, so the tenant is looked up in
            // its cache.
            tenantManager ??= M365TenantManager.Instance;
            var tenant = tenantManager.Cache.GetTenant(exchangeOrganization.TenantId);
            // Covers both a tenant missing from the cache and one cached without a credential.
            if (tenant?.Credential == null)
                throw new ArgumentException(Microsoft365Strings.ErrorNoCredentialForTenant);
            var executorParams = new ExchangeOnlinePSCommandExecutorParams(tenant)
            {
                IpPsSession = ipPsSession
            };
            return factory.CreateExecutor(executorParams);
        }

        public static IPowerShellCommandExecutor CreateExecutor(
            this IPowerShellCommandExecutorFactory factory,
            M365Tenant tenant, bool ipPsSession = false)
        {
            // The tenant's initial domain stands in the place that AzureDomainName takes for an
            // organization.
            var azureDomainName = tenant.GetInitialDomain();

            ManagedDomain managedDomain;
            if (!string.IsNullOrEmpty(azureDomainName) &&
                ManagedDomainServices.TryGetManagedDomain(azureDomainName, out managedDomain)
                && managedDomain.Status.IsOperating)
            {
                var adManagedDomain = (AzureADManagedDomain) managedDomain;
                return CreateExecutor(factory, adManagedDomain, ipPsSession);
            }

            if (tenant?.Credential == null)
                throw new ArgumentException(Microsoft365Strings.ErrorNoCredentialForTenant);
            var executorParams = new ExchangeOnlinePSCommandExecutorParams(tenant)
            {
                IpPsSession = ipPsSession
            };
            return factory.CreateExecutor(executorParams);
        }

        public static IPowerShellCommandExecutor CreateExecutor(
            this IPowerShellCommandExecutorFactory factory,
            AzureADManagedDomain domain, bool ipPsSession = false)
        {
            // No credential check is made here; the domain alone seeds the parameters.
            var executorParams = new ExchangeOnlinePSCommandExecutorParams(domain)
            {
                IpPsSession = ipPsSession
            };
            return factory.CreateExecutor(executorParams);
        }

    }
}
