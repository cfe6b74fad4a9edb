/*
 * Creates a dispatcher over one settings store chosen by id. Every store is built on a
 * ClientContext taken from the caller's logon session or, when none is given, from a new
 * secure-authentication session for the current user. Each store is passed to CreateCore typed as
 * its interface, so the dispatcher's allowed types come from that interface and its base
 * interfaces, not from the concrete class. Unknown ids throw ServiceNotSupportFeatureException.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Service.RemoteExecution;
using Daldalio.Adaxes.Utils;
using Daldalio.Remoting;

namespace Daldalio.Adaxes.Service
{
	/// <summary>
	/// A class responsible for creating instances of ServiceApiDispatcher.
	/// </summary>
	public class ServiceApiDispatcherFactory : MarshalByRefObjectBase, IServiceApiDispatcherFactory
	{
		public IServiceApiDispatcher Create(ServiceApiDispatcherId id, object args, IAdmLogonSession logonSession)
		{
			IClientLogonSession innerLogonSession;
			if (logonSession != null)
			{
				AdmLogonSession admLogonSession;
				// Only AdmLogonSession instances are accepted, because the inner client session is
				// read from them.
				if ((admLogonSession = logonSession as AdmLogonSession) is null)
				{
					throw new ArgumentException(AdsiStrings.ErrorLogonSessionInvalid, nameof(logonSession));
				}

				// An expired session is rejected before any client context is created.
				if (admLogonSession.IsExpired())
				{
					throw new ArgumentException(Strings.ErrorLogonSessionIsExpired, nameof(logonSession));
				}

				innerLogonSession = admLogonSession.InnerSession;
			}
			else
			{
				innerLogonSession = logonService.CreateForCurrentUser(ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
			}

			// The context carries the client version from ClientVersionHolder.
			ClientContext clientContext = innerLogonSession.GetClientContext(new ClientContextParams()
			{
				ClientVersion = ClientVersionHolder.Get()
			});
			return id switch
			{
				ServiceApiDispatcherId.ConfigRootManagedDomains => CreateCore((IRepoManagedDomains)new RepoManagedDomains(clientContext, null)),
				ServiceApiDispatcherId.ConfigEmailSettings => CreateCore((IEmailSettingsStore)new EmailSettingsStore(clientContext)),
				ServiceApiDispatcherId.ConfigLicensingSettings => CreateCore((ILicensingSettingsStore)new LicensingSettingsStore(clientContext)),
				ServiceApiDispatcherId.ConfigApprovalSettings => CreateCore((IApprovalSettingsStore)new ApprovalSettingsStore(clientContext)),
				ServiceApiDispatcherId.ConfigUnmanagedAccounts => CreateCore((IUnmanagedAccountsStore)new UnmanagedAccountsStore(clientContext)),
				ServiceApiDispatcherId.ConfigAdmcSettings => CreateCore((IAdmcSettingsStore)new AdmcSettingsStore(clientContext)),
				ServiceApiDispatcherId.ConfigDocumentSettings => CreateCore((IDocumentSettingsStore)new DocumentSettingsStore(clientContext)),
				ServiceApiDispatcherId.ConfigCheckForUpdates => CreateCore((ICheckForUpdatesStore)new CheckForUpdatesStore(clientContext)),
				_ => throw new ServiceNotSupportFeatureException(),
			};
		}

		/// <summary>
		/// Under .NET remoting, a null lease means this object's lifetime is not limited.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		private IServiceApiDispatcher CreateCore<T>(T delegatee) => new ServiceApiDispatcher<T>(delegatee, serializer);

		/// <summary>
		/// All dispatchers created by this factory instance share this JSON serializer.
		/// </summary>
		private readonly IServiceApiSerializer serializer = new JsonServiceApiSerializerService();

		private readonly IClientLogonService logonService = ClientLogonService.Instance;
	}
}
