using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;

namespace Daldalio.Adaxes.Utils.Security
{
	/// <summary>
	/// Manages credentials for connections to different domains in the background and cleans up
	/// credentials for unavailable domains.
	/// </summary>
	internal class DomainCredentialManager : CredentialManager<string>
	{
		#region Public/internal singleton instance

		/// <summary>
		/// The singleton instance of this class.
		/// </summary>
		public static DomainCredentialManager Instance
		{
			get { return instance; }
		}

		#endregion

		#region Constructors/Destructors

		/// <summary>
		/// Creates a new instance of the <see cref="DomainCredentialManager"/> class.
		/// </summary>
		/// <param name="currentDate">Object to obtain current date and time.</param>
		public DomainCredentialManager(ICurrentDateTime currentDate = null)
			: base(currentDate)
		{
		}

		#endregion

		#region Private member variables

		private static readonly DomainCredentialManager instance = new DomainCredentialManager();

		#endregion

		#region Public/internal methods

		/// <summary>
		/// Returns valid domain credential if it exists.
		/// </summary>
		/// <param name="key">Key which is name of the domain.</param>
		/// <param name="domainType">Type of the domain.</param>
		/// <returns>
		/// Domain credential or null if it is expired or not found.
		/// </returns>
		public DomainCredentialBase GetDomainCredential(string key, DirectoryType domainType)
		{
			CredentialManagerItem item;
			return TryGetCredentialItem(key, out item) ? ToDomainCredential(item, domainType) : null;
		}

		/// <summary>
		/// Returns valid domain credential if it exists.
		/// </summary>
		/// <param name="credentialId">Identifier of the domain credential.</param>
		/// <param name="domainType">Type of the domain.</param>
		/// <returns>
		/// Domain credential or null if it is expired or not found.
		/// </returns>
		public DomainCredentialBase GetDomainCredential(Guid credentialId, DirectoryType domainType)
		{
			CredentialManagerItem item;
			return TryGetCredentialItem(credentialId, out item) ? ToDomainCredential(item, domainType) : null;
		}

		/// <summary>
		/// Sets domain credential into the cache. Returns the same credential with assigned Id.
		/// </summary>
		/// <param name="domainName">Name of the domain.</param>
		/// <param name="credential">Domain credential object.</param>
		/// <returns>Assigned domain credential.</returns>
		public DomainCredentialBase SetDomainCredential(string domainName, DomainCredentialBase credential)
		{
			// A null credential means the domain should no longer have one, so any cached entry is
			// removed instead of stored.
			if (credential == null)
			{
				RemoveCredential(domainName);
				return null;
			}

			NetworkCredential networkCredential = ToNetworkCredential(credential);
			Guid id = SetCredential(domainName, networkCredential);
			// Stores the credential under the domain name and returns it carrying the identifier
			// the cache assigned.
			return credential.SetId(id);
		}

		#endregion

		#region Private utilities

		private void CleanupUnusedCredentials(object state)
		{
			// Wait until managed domains have been loaded
			while (!ManagedDomainServices.IsInitialized)
			{
				// Polls once a second until managed domains are loaded, because removing entries
				// earlier would treat every domain as unmanaged.
				Thread.Sleep(1000);

				// Leaves the loop without cleaning up if the service shuts down before domains
				// finish loading, so this pool thread does not spin forever.
				if (ServiceStatusObservable.GetServiceStatus() == Interop.Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN)
					return;
			}

			try
			{
				// Holds the cache lock across both the scan and the removals so no entry is added
				// or changed between the decision and the removal.
				lock (SyncRoot)
				{
					// Find all domains that we don't manage anymore.
					//   Note that we have no control which domain name will be used to request a credential
					//   (even the same domain could be requested in different ways, e.g. WinNT://domain, LDAP://domain, LDAP://domain.fqdn)
					HashSet<string> domainsToRemove = new HashSet<string>(KeyComparer);
					// Keys to remove are gathered first and removed in a second pass, so the
					// cached key collection is not changed while it is being enumerated.
					foreach (string key in CachedCredentialKeys)
					{
						if (!ManagedDomainServices.IsManagedDomain(key))
						{
							domainsToRemove.Add(key);
						}
					}

					foreach (string domain in domainsToRemove)
					{
						RemoveCredential(domain);
					}
				}
			}
			catch (Exception exc)
			{
				// Cleanup runs on a pool thread, so any failure is logged here rather than
				// escaping that thread.
				Logger.Log(Utils.SystemLog.LogMessagesService.ErrorCleanOrphanedCredentials, Name, new Utils.SystemLog.LogMessageOptions { Exception = exc });
			}
		}

		private static NetworkCredential ToNetworkCredential(DomainCredentialBase credential)
		{
			// Every credential type is carried as a NetworkCredential; an unrecognized type maps
			// to null.
			return credential.Type switch
			{
				DomainCredentialType.OnPremiseNetworkCredential => ToNetworkCredential((OnPremiseDomainCredential)credential),
				DomainCredentialType.AzureApplicationCredential => ToNetworkCredential((AzureAppDomainCredential)credential),
				_ => null,
			};
		}

		private static NetworkCredential ToNetworkCredential(OnPremiseDomainCredential credential)
		{
			return credential.NetworkCredential;
		}

		private static NetworkCredential ToNetworkCredential(AzureAppDomainCredential credential)
		{
			// The tenant identifier goes into the Domain field, the application identifier into
			// UserName and the secret into Password; ToAzureDomainCredential reads them back from
			// those same fields.
			return new NetworkCredential(credential.ApplicationId, credential.Secret, credential.TenantId);
		}

		private static DomainCredentialBase ToDomainCredential(CredentialManagerItem item, DirectoryType domainType)
		{
			// The cache does not record the directory type, so the caller's domainType decides how
			// the stored item is read back; an unknown type yields null.
			return domainType switch
			{
				DirectoryType.OnPremise => ToOnPremiseDomainCredential(item),
				DirectoryType.AzureAD => ToAzureDomainCredential(item),
				_ => null,
			};
		}

		private static OnPremiseDomainCredential ToOnPremiseDomainCredential(CredentialManagerItem item)
		{
			NetworkCredential credential = item.Credential;
			return new OnPremiseDomainCredential(credential, item.CredentialId);
		}

		private static AzureAppDomainCredential ToAzureDomainCredential(CredentialManagerItem item)
		{
			NetworkCredential credential = item.Credential;
			return new AzureAppDomainCredential(credential.Domain, credential.UserName, credential.Password, item.CredentialId);
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Gets the name of this credential manager.
		/// </summary>
		protected override string Name
		{
			get { return nameof(DomainCredentialManager); }
		}

		/// <summary>
		/// Gets comparer for internal cache keys used by <see cref="CredentialManager{TKey}"/>.
		/// </summary>
		protected override IEqualityComparer<string> KeyComparer
		{
			// Case-insensitive keys make "DOMAIN" and "domain" share one cached entry, and the
			// removal set uses the same comparer.
			get { return StringComparer.OrdinalIgnoreCase; }
		}

		/// <summary>
		/// Starts the cleanup thread.
		/// </summary>
		public override void Startup(InitializationContext context)
		{
			// Cleanup is queued only after the base startup, and it runs once per startup, not on
			// a timer.
			base.Startup(context);

			// Setup a callback to clean up unused credentials
			ThreadPool.QueueUserWorkItem(CleanupUnusedCredentials);
		}

		/// <summary>
		/// Shuts down the service.
		/// </summary>
		/// <returns>
		/// Returns true is the service was shut down successfully or false if shutdown has failed.
		/// </returns>
		public override bool Shutdown()
		{
			if (!base.Shutdown())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Keys are already strings, so both conversions return the value unchanged.
		/// </summary>
		protected override string ConvertStringToKey(string str)
		{
			return str;
		}

		protected override string ConvertKeyToString(string key)
		{
			return key;
		}

		#endregion
	}
}
