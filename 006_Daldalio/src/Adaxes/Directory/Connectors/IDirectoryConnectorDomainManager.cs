/*
 * Domain lifecycle hooks for a connector: set up a managed domain from connection info and
 * optional settings, build its forest, check a service account, test whether domain data is
 * outdated, and react to unregistration.
 */
#nullable enable
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Directory.Connectors;

internal interface IDirectoryConnectorDomainManager
{
    ManagedDomain InitializeDomain(string domainName, DomainConnectionInfoBase connectionInfo, ManagedDomainSettings? settings);
    ManagedForest CreateForest(ManagedDomain domain);
    IVerifyCredentialResult? ValidateServiceAccount(DomainConnectionInfoBase connectionInfo);
    bool IsDomainDataOutdated(ManagedDomain domain);
    void OnDomainUnregistered(ManagedDomain domain);
}
