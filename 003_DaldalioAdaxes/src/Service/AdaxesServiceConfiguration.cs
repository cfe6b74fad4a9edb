/*
 * Exposes the service's configuration stores as typed interfaces, each one a proxy from the
 * injected factory bound to its own ServiceApiDispatcherId with no dispatcher arguments. All nine
 * proxies are built once in the constructor and kept in get-only properties, so every caller of a
 * given instance shares the same store proxies for its lifetime.
 */
using Daldalio.Adaxes.Service.RemoteExecution;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Service
{
	public class AdaxesServiceConfiguration : IAdaxesServiceConfiguration
	{
		public AdaxesServiceConfiguration(IServiceApiProxyFactory proxyFactory)
		{
			// A null factory is rejected before any proxy is built, so a half-filled configuration
			// never exists.
			ExceptionHelper.ThrowIfNull(proxyFactory, nameof(proxyFactory));

			// Passing null args means the dispatcher is chosen by the id alone. With
			// ServiceApiProxyFactory, building these proxies does not contact the service, because
			// each one creates its dispatcher lazily on its first call.
			SecurityRoles = proxyFactory.Create<IRepoSecurityRoles>(ServiceApiDispatcherId.ConfigRootSecurityRoles, null);
			ManagedDomains = proxyFactory.Create<IRepoManagedDomains>(ServiceApiDispatcherId.ConfigRootManagedDomains, null);
			EmailSettings = proxyFactory.Create<IEmailSettingsStore>(ServiceApiDispatcherId.ConfigEmailSettings, null);
			Licensing = proxyFactory.Create<ILicensingSettingsStore>(ServiceApiDispatcherId.ConfigLicensingSettings, null);
			ApprovalSettings = proxyFactory.Create<IApprovalSettingsStore>(ServiceApiDispatcherId.ConfigApprovalSettings, null);
			UnmanagedAccounts = proxyFactory.Create<IUnmanagedAccountsStore>(ServiceApiDispatcherId.ConfigUnmanagedAccounts, null);
            AdmcSettings = proxyFactory.Create<IAdmcSettingsStore>(ServiceApiDispatcherId.ConfigAdmcSettings, null);
		    DocumentSettings = proxyFactory.Create<IDocumentSettingsStore>(ServiceApiDispatcherId.ConfigDocumentSettings, null);
		    CheckForUpdates = proxyFactory.Create<ICheckForUpdatesStore>(ServiceApiDispatcherId.ConfigCheckForUpdates, null);
		}

		public IRepoSecurityRoles SecurityRoles { get; }

		public IRepoManagedDomains ManagedDomains { get; }

		public IEmailSettingsStore EmailSettings { get; }

		public ILicensingSettingsStore Licensing { get; }

        public IApprovalSettingsStore ApprovalSettings { get; }

        public IUnmanagedAccountsStore UnmanagedAccounts { get;}

        public IAdmcSettingsStore AdmcSettings { get; }

        public IDocumentSettingsStore DocumentSettings { get; }

        public ICheckForUpdatesStore CheckForUpdates { get; }
    }
}
