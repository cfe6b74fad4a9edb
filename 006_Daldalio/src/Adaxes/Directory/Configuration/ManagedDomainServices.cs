/*
 * Keeps the process-wide registry of managed domains and their forests, keyed by name with case
 * ignored, and keeps it in step with the adm-ManagedDomain objects stored under the ManagedDomains
 * backend container. Register, Unregister, NotifySettingsChanged and a one-minute timer running
 * UpdateManagedDomains all go through InitializeDomainCore and CleanupDomainCore. These ask the
 * directory connector for the domain's type to build a ManagedDomain and store it in place of the
 * previous entry. The old and new entries are then compared to raise StatusChanged and
 * Registration events and to notify the Azure AD sync task client. Startup must run before the
 * timer and task clients exist, and Shutdown clears both dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.Ldap;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Directory.Configuration
{
	internal static class ManagedDomainServices
	{
		/// <summary>
		/// Pair of dictionary references captured by GetState and restored by SetState; it holds
		/// the live dictionaries themselves, so later changes to them are visible through a saved
		/// state.
		/// </summary>
		internal readonly struct DomainServicesState
		{
			private readonly Dictionary<string, ManagedForest> forests;
			private readonly Dictionary<string, ManagedDomain> domains;

			public DomainServicesState(Dictionary<string, ManagedForest> forests, Dictionary<string, ManagedDomain> domains)
			{
				this.forests = forests;
				this.domains = domains;
			}

			public Dictionary<string, ManagedForest> Forests => forests;

			public Dictionary<string, ManagedDomain> Domains => domains;
		}
		/// <summary>
		/// Registered forests keyed by forest name, ignoring case; entries come from
		/// EnsureForestIsRegistered and SetDomainUnsafe and are dropped by CleanupDomainCore when
		/// no domain of the forest remains. The dictionary itself is the lock object.
		/// </summary>
		private static Dictionary<string, ManagedForest> managedForests =
			new Dictionary<string, ManagedForest>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Registered domains keyed by domain name, ignoring case, so "A.B" and "a.b" are one
		/// entry. The dictionary itself is the lock object and is held only around lookups and
		/// writes, not during the directory calls made by InitializeDomainCore.
		/// </summary>
		private static Dictionary<string, ManagedDomain> managedDomains =
			new Dictionary<string, ManagedDomain>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Serializes whole read-initialize-store sequences (registration, unregistration, settings
		/// changes, the periodic update) so they cannot interleave. Where both are held, it is
		/// taken before the dictionary locks.
		/// </summary>
		private static readonly object updateSyncRoot = new object();

		private static bool isInitialized;
		private static IDisposable refreshTimer;
		/// <summary>
		/// Interval of the periodic UpdateManagedDomainsAsync run in milliseconds: 60000 ms is one
		/// minute.
		/// </summary>
		private const int refreshTime = 60000;
		/// <summary>
		/// Set in Startup and cleared in Shutdown; the event helpers call it through ?., so changes
		/// made outside that window reach no sync client.
		/// </summary>
		private static AzureADSyncTaskManagerClient syncTaskClient;

		public static event EventHandler<ManagedDomainRegistrationEventArgs> Registration;
		public static event EventHandler<ManagedDomainStatusEventArgs> StatusChanged;

		/// <summary>
		/// Snapshot copied under the lock; the returned array does not follow later additions or
		/// replacements.
		/// </summary>
		public static ManagedDomain[] AllManagedDomains
		{
			get
			{
				ManagedDomain[] all;
				lock (managedDomains)
				{
					all = new ManagedDomain[managedDomains.Count];
					managedDomains.Values.CopyTo(all, 0);
				}
				return all;
			}
		}

		public static ManagedForest[] AllManagedForests
		{
			get
			{
				ManagedForest[] all;

				lock (managedForests)
				{
					all = new ManagedForest[managedForests.Count];
					managedForests.Values.CopyTo(all, 0);
				}
				return all;
			}
		}

		/// <summary>
		/// ORs each domain's directory type into flags. With domains of types OnPremise, AzureAD
		/// and OnPremise, the loop stops after the second one because both bits are already set.
		/// With no domains the result is None.
		/// </summary>
		public static DirectoryTypes AllDirectoryTypes
		{
			get
			{
				DirectoryTypes types = DirectoryTypes.None;

				lock (managedDomains)
				{
					foreach (ManagedDomain domain in managedDomains.Values)
					{
						types |= (DirectoryTypes)domain.DirectoryType;

						if (types == (DirectoryTypes.OnPremise | DirectoryTypes.AzureAD))
						{
							break;
						}
					}
				}
				return types;
			}
		}

		internal static bool IsInitialized => isInitialized;

		public static bool HasAnyManagedDomain()
		{
			lock (managedDomains)
			{
				return managedDomains.Count > 0;
			}
		}

		public static bool IsManagedDomain(string name)
		{
			lock (managedDomains)
			{
				return managedDomains.ContainsKey(name);
			}
		}

		/// <summary>
		/// Returns true at the first listed name that is registered and whose status is operating;
		/// unknown names are skipped, and an empty list gives false.
		/// </summary>
		public static bool IsAnyManagedDomainOperational(IEnumerable<string> domainNames)
		{
			lock (managedDomains)
			{
				foreach (string domainName in domainNames)
				{
					if (managedDomains.TryGetValue(domainName, out ManagedDomain domain) && domain.Status.IsOperating)
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// A missing name is reported as InvalidDomainException with the unregistered status
		/// instead of KeyNotFoundException.
		/// </summary>
		public static ManagedDomain GetManagedDomain(string name)
		{
			try
			{
				lock (managedDomains)
				{
					return managedDomains[name];
				}
			}
			catch (KeyNotFoundException)
			{
				throw new InvalidDomainException(name, Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED);
			}
		}

		public static ManagedDomain GetManagedDomainFor(IAdmObject admObject)
		{
			return GetManagedDomainFor(admObject.ObjectInfo.Path);
		}

		/// <summary>
		/// Resolves the owning domain in order: the server part (unless skipServer is set), then by
		/// DN, SID or GUID depending on the path type. A server whose domain name is empty ends the
		/// search with null. A server in an unmanaged domain falls through to the path-type checks.
		/// </summary>
		public static ManagedDomain GetManagedDomainFor(AdsPath objectPath, bool skipServer = false)
		{
			if (!skipServer && !string.IsNullOrEmpty(objectPath.Server))
			{
				IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(objectPath.Server);

				if (string.IsNullOrEmpty(serverInfo.DomainName))
				{
					return null;
				}

				if (TryGetManagedDomain(serverInfo.DomainName, out ManagedDomain managedDomain))
				{
					return managedDomain;
				}
			}
			// A DN is mapped to its domain name first; if that name is not managed, the replica
			// server name derived from the same DN is tried as a key.
			if (objectPath.PathType == AdsPathType.DN)
			{
				DN objectDn = new DN(objectPath.DN);
				string objectDomain = AdsiHelper.GetObjectDomain(objectDn);

				if (string.IsNullOrEmpty(objectDomain))
				{
					return null;
				}
				if (TryGetManagedDomain(objectDomain, out ManagedDomain managedDomain))
				{
					return managedDomain;
				}
				objectDomain = AdsiHelper.GetObjectReplicaServerName(objectDn);
				if (objectDomain != null && TryGetManagedDomain(objectDomain, out managedDomain))
				{
					return managedDomain;
				}
				return null;
			}
			// SID paths are matched on the account domain part of the SID, compared with each
			// domain's SecurityIdentifier by a linear scan.
			if (objectPath.PathType == AdsPathType.Sid)
			{
				Sid domainSid = objectPath.Sid.AccountDomainSid;

				if (domainSid == null)
				{
					return null;
				}
				lock (managedDomains)
				{
					foreach (KeyValuePair<string, ManagedDomain> pair in managedDomains)
					{
						if (object.Equals(pair.Value.SecurityIdentifier, domainSid))
						{
							return pair.Value;
						}
					}
				}
				return null;
			}
			// GUID paths need a directory search across all directory types; the path of the found
			// object is then resolved by a recursive call.
			if (objectPath.PathType == AdsPathType.Guid)
			{
				AdmSearchResult result = InterForestQueries.GetObjectByGuid(objectPath.Guid, null,
					DirectoryTypes.All, false, true);
				if (result == null)
				{
					return null;
				}
				return GetManagedDomainFor(result.AdsPath);
			}
			return null;
		}

		public static bool TryGetManagedDomain(string name, out ManagedDomain managedDomain)
		{
			lock (managedDomains)
			{
				return managedDomains.TryGetValue(name, out managedDomain);
			}
		}

		/// <summary>
		/// Linear scan that returns the first domain whose Guid matches, or null with false.
		/// </summary>
		public static bool TryGetManagedDomain(Guid id, out ManagedDomain managedDomain)
		{
			lock (managedDomains)
			{
				foreach (KeyValuePair<string, ManagedDomain> pair in managedDomains)
				{
					if (pair.Value.Guid == id)
					{
						managedDomain = pair.Value;
						return true;
					}
				}
			}

			managedDomain = null;
			return false;
		}

		public static bool TryGetManagedDomain(Sid domainSid, out ManagedDomain managedDomain)
		{
			lock (managedDomains)
			{
				foreach (KeyValuePair<string, ManagedDomain> pair in managedDomains)
				{
					if (object.Equals(pair.Value.SecurityIdentifier, domainSid))
					{
						managedDomain = pair.Value;
						return true;
					}
				}
			}

			managedDomain = null;
			return false;
		}

		/// <summary>
		/// Exact match on the directory type; the list is built under the lock and belongs to the
		/// caller.
		/// </summary>
		public static IList<ManagedDomain> GetManagedDomains(DirectoryType domainType)
		{
			lock (managedDomains)
			{
				var domains = new List<ManagedDomain>(managedDomains.Count);

				foreach (KeyValuePair<string, ManagedDomain> pair in managedDomains)
				{
					if (pair.Value.DirectoryType == domainType)
					{
						domains.Add(pair.Value);
					}
				}
				return domains;
			}
		}

		/// <summary>
		/// Returns, in input order, the domains whose names are registered and skips the rest. An
		/// empty collection returns the shared empty array, which cannot be added to. A name given
		/// twice appears twice.
		/// </summary>
		public static IList<ManagedDomain> GetManagedDomains(IEnumerable<string> domainNames)
		{
			List<ManagedDomain> domains;

			if (domainNames is ICollection<string> domainNamesCollection)
			{
				if (domainNamesCollection.Count == 0)
				{
					return Array.Empty<ManagedDomain>();
				}
				domains = new List<ManagedDomain>(domainNamesCollection.Count);
			}
			else
			{
				domains = new List<ManagedDomain>();
			}

			lock (managedDomains)
			{
				foreach (string domainName in domainNames)
				{
					if (managedDomains.TryGetValue(domainName, out ManagedDomain managedDomain))
					{
						domains.Add(managedDomain);
					}
				}
			}

			return domains;
		}

		/// <summary>
		/// Builds the backend path of a stored domain object: domain name "a.b" becomes child
		/// "dc=a.b" of the ManagedDomains container.
		/// </summary>
		public static AdsPath GetManagedDomainPath(string domainName)
		{
			AdsPath containerPath = BackendInfo.GetContainerPath("ManagedDomains");

			return containerPath.CreateChildPath("dc" + "=" + domainName);
		}

		public static bool IsManagedForest(string name)
		{
			lock (managedForests)
			{
				if (managedForests.ContainsKey(name))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// As with GetManagedDomain, a missing forest is reported as an unregistered
		/// InvalidDomainException.
		/// </summary>
		public static ManagedForest GetManagedForest(string name)
		{
			try
			{
				lock (managedForests)
				{
					return managedForests[name];
				}
			}
			catch (KeyNotFoundException)
			{
				throw new InvalidDomainException(name, Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED);
			}
		}

		public static bool TryGetManagedForest(string name, out ManagedForest managedForest)
		{
			lock (managedForests)
			{
				return managedForests.TryGetValue(name, out managedForest);
			}
		}

		public static IList<ManagedForest> GetManagedForests(DirectoryType forestType)
		{
			lock (managedForests)
			{
				var forests = new List<ManagedForest>(managedForests.Count);

				foreach (KeyValuePair<string, ManagedForest> pair in managedForests)
				{
					if (pair.Value.DirectoryType == forestType)
					{
						forests.Add(pair.Value);
					}
				}
				return forests;
			}
		}

		public static IList<ManagedForest> GetManagedForests(IEnumerable<string> forestNames)
		{
			List<ManagedForest> forests;

			if (forestNames is ICollection<string> forestNamesCollection)
			{
				if (forestNamesCollection.Count == 0)
				{
					return Array.Empty<ManagedForest>();
				}
				forests = new List<ManagedForest>(forestNamesCollection.Count);
			}
			else
			{
				forests = new List<ManagedForest>();
			}

			lock (managedForests)
			{
				foreach (string forestName in forestNames)
				{
					if (managedForests.TryGetValue(forestName, out ManagedForest managedForest))
					{
						forests.Add(managedForest);
					}
				}
			}

			return forests;
		}

		/// <summary>
		/// Registers a domain and, when a credential is given, initializes it. A null credential
		/// only adds a not-initialized entry and returns without raising events. With a credential,
		/// initialization runs with the SID/GUID duplicate check and without suppressing
		/// exceptions, so a failure propagates and the credential is not saved.
		/// </summary>
		[SuppressMessage(
			"Microsoft.Design",
			"CA1062:ValidateArgumentsOfPublicMethods",
			MessageId = "1",
			Justification = "Nullable credential is discussed.")]
		public static void Register(AdmManagedDomain admManagedDomain, DomainCredentialBase credential)
		{
			string domainName = AdmManagedDomainHelper.GetDomainName(admManagedDomain);
			ManagedDomain prevManagedDomain, newManagedDomain;

			lock (updateSyncRoot)
			{
				lock (managedDomains)
				{
					if (!managedDomains.TryGetValue(domainName, out prevManagedDomain))
					{
						// A name that is already registered keeps its current object; only a new
						// name gets a placeholder built from the stored settings.
						prevManagedDomain = CreateNotInitializedDomain(domainName, admManagedDomain);

						managedDomains.Add(domainName, prevManagedDomain);
					}
				}

				// Runs before the credential check, so the Azure AD entries are rebuilt even when
				// only a placeholder was added.
				RecreateAzureADDomains();

				if (credential == null)
				{
					return;
				}
				newManagedDomain = InitializeDomainCore(
					prevManagedDomain,
					prevManagedDomain.CreateConnectionInfo(credential),
					true,
					false);

				// The credential manager's return value replaces the given credential and is
				// attached to the initialized domain, which is then stored again.
				credential = DomainCredentialManager.Instance.SetDomainCredential(newManagedDomain.Name, credential);

				newManagedDomain = newManagedDomain.SetCredential(credential);
				lock (managedDomains)
				{
					managedDomains[newManagedDomain.Name] = newManagedDomain;
				}
			}

			// Events are raised after updateSyncRoot is released, so handlers run outside the
			// update lock.
			PostDomainRegistration(prevManagedDomain, newManagedDomain);
		}

		public static void NotifySettingsChanged(Interop.Adsi.PersistentObjects.IAdmManagedDomain domainObj)
		{
			string domainName = AdmManagedDomainHelper.GetDomainName((IAdmObject)domainObj);

			// Best effort to avoid deadlocks: the method could be called from COM callback during lock(managedDomains) acquisition
			if (!IsManagedDomain(domainName))
			{
				return;
			}

			// Settings are built before updateSyncRoot is taken and then applied to whatever
			// object is registered at that point.
			ManagedDomainSettings newSettings = CreateSettings(domainObj);
			ManagedDomain newManagedDomain = null;

			ManagedDomain prevManagedDomain;
			lock (updateSyncRoot)
			{
				// Checked again under the lock because the domain may have been removed since the
				// first check.
				if (!TryGetManagedDomain(domainName, out prevManagedDomain))
				{
					return;
				}
				prevManagedDomain = SetManagedDomainSettings(prevManagedDomain, newSettings);

				// An inactive domain only receives the new settings. Any other domain is
				// re-initialized with its existing connection info; without connection info
				// nothing is re-initialized.
				if (domainObj.Status != Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_INACTIVE)
				{
					DomainConnectionInfoBase connectionInfo = prevManagedDomain.GetConnectionInfo(false);

					if (connectionInfo != null)
					{
						newManagedDomain = InitializeDomainCore(prevManagedDomain, connectionInfo, false, true);
					}
				}
			}

			// prevManagedDomain already carries the new settings here, so the event reflects only
			// the status change.
			if (newManagedDomain != null)
			{
				RaiseDomainStatusChangeEvent(prevManagedDomain, newManagedDomain);
			}
		}

		public static void Unregister(string domainName)
		{
			// Quick exit outside updateSyncRoot; the lookup is repeated under the lock.
			if (!IsManagedDomain(domainName))
			{
				return;
			}
			ManagedDomain prevManagedDomain, newManagedDomain;

			lock (updateSyncRoot)
			{
				lock (managedDomains)
				{
					if (!managedDomains.TryGetValue(domainName, out prevManagedDomain))
					{
						return;
					}
				}
				// Final removal drops the entry and, when no other domain shares its forest, the
				// forest entry too.
				newManagedDomain = CleanupDomainCore(prevManagedDomain, true);

				// Passing null clears the stored credential for the domain.
				DomainCredentialManager.Instance.SetDomainCredential(newManagedDomain.Name, null);
				RecreateAzureADDomains();
			}

			RaiseDomainUnregistrationEvents(prevManagedDomain, newManagedDomain, true);
			// The connector is told of the removal using the object that was registered before
			// cleanup.
			DirectoryConnectorProvider.Instance.GetConnector(prevManagedDomain.DirectoryType)
				.DomainManager.OnDomainUnregistered(prevManagedDomain);
		}

		/// <summary>
		/// Switches an operating domain to inactive, with an error built from a fixed Win32 code;
		/// the domain stays registered.
		/// </summary>
		public static void MarkDomainAsInactive(string domainName)
		{
			ManagedDomain prevManagedDomain, newManagedDomain;

			lock (updateSyncRoot)
			{
				lock (managedDomains)
				{
					if (!managedDomains.TryGetValue(domainName, out prevManagedDomain))
					{
						return;
					}
					if (!prevManagedDomain.Status.IsOperating)
					{
						// an already marked domain
						return;
					}

					newManagedDomain = prevManagedDomain.SetStatus(
						ManagedDomainStatusInfo.GetInactive(
							new ComExceptionBuilder(ComHresult.FromWin32(8250))
								.CreateException()));

					managedDomains[newManagedDomain.Name] = newManagedDomain;
				}
			}

			RaiseDomainStatusChangeEvent(prevManagedDomain, newManagedDomain);
		}

		/// <summary>
		/// Timer entry point: any exception from the update is logged with event 1013 and
		/// swallowed, so it does not escape the timer callback.
		/// </summary>
		public static void UpdateManagedDomainsAsync()
		{
			try
			{
				UpdateManagedDomains();
			}
			catch (Exception ex)
			{
				Logger.Log(1013,
					new Utils.SystemLog.LogMessageOptions { Exception = ex }
				);
			}
		}

		/// <summary>
		/// Reconciles the registry with the backend objects. Under updateSyncRoot each stored
		/// object is matched to its registered domain and the needed change is applied at once,
		/// while old/new pairs are queued. After the lock is released, events are raised for status
		/// changes, then re-initializations, then removals.
		/// </summary>
		private static void UpdateManagedDomains()
		{
			var registeredAdmObjectsMap = ReadRegisteredAdmObjectsMap();

			// Null means the service began shutting down while the backend was being read.
			if (registeredAdmObjectsMap == null)
			{
				return;
			}

			bool hasNewDomains = false;
			List<Tuple<ManagedDomain, ManagedDomain>> statusChangedDomains = null;
			List<Tuple<ManagedDomain, ManagedDomain>> reinitializedDomains = null;
			List<Tuple<ManagedDomain, ManagedDomain>> removedDomains = null;

			lock (updateSyncRoot)
			{
				foreach (KeyValuePair<string, Interop.Adsi.PersistentObjects.IAdmManagedDomain> pair in registeredAdmObjectsMap)
				{
					// Stops mid-run during shutdown; changes already applied stay, and the queued
					// events are not raised.
					if (ServiceStatusObservable.GetServiceStatus() == Interop.Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN)
					{
						return;
					}

					ManagedDomain prevManagedDomain;
					DomainCredentialBase credential;

					if (TryGetManagedDomain(pair.Key, out prevManagedDomain))
					{
						// BUG-2488: Domain structure could be recreated by the method, if all credentials are not found
						var azureADDomainToCheck = prevManagedDomain as AzureADManagedDomain;
						// An Azure AD domain that is not ready is left untouched in this run.
						if (azureADDomainToCheck != null && !azureADDomainToCheck.IsReady())
						{
							continue;
						}

						// Three cases follow: no credential, a credential other than the one the
						// domain holds, or the same credential.
						credential = DomainCredentialManager.Instance.GetDomainCredential(
							prevManagedDomain.Name, prevManagedDomain.DirectoryType);

						// Without a credential, the domain is reset to a not-initialized entry
						// that stays registered. A domain already waiting for init is left as it
						// is.
						if (credential == null)
						{
							if (!prevManagedDomain.Status.IsWaitingForInit)
							{
								ManagedDomain newManagedDomain = CleanupDomainCore(prevManagedDomain, false);

								if (removedDomains == null)
								{
									removedDomains = new List<Tuple<ManagedDomain, ManagedDomain>>();
								}
								removedDomains.Add(
									new Tuple<ManagedDomain, ManagedDomain>(prevManagedDomain, newManagedDomain));
							}
						}
						else if (credential.Id != prevManagedDomain.GetCredential(false)?.Id)
						{
							// A changed credential Id, including a domain that held none, triggers
							// full re-initialization. It is queued as a re-initialization, so
							// PostDomainRegistration raises Registration events for it.
							ManagedDomain newManagedDomain = InitializeDomainCore(
								prevManagedDomain, prevManagedDomain.CreateConnectionInfo(credential), false, true);

							if (reinitializedDomains == null)
							{
								reinitializedDomains = new List<Tuple<ManagedDomain, ManagedDomain>>();
							}
							reinitializedDomains.Add(
									new Tuple<ManagedDomain, ManagedDomain>(prevManagedDomain, newManagedDomain));
						}
						else
						{
							// With the same credential, an inactive domain is retried on every
							// run, and changed backend settings or connector-reported outdated
							// data also force re-initialization.
							bool domainNeedsReInit = prevManagedDomain.Status.IsInactive;

							// IsUpToDate compares the cached settings with the stored object; new
							// settings are read and applied only when they differ.
							if (!prevManagedDomain.Settings.IsUpToDate(pair.Value))
							{
								ManagedDomainSettings newSettings = CreateSettings(pair.Value);

								prevManagedDomain = SetManagedDomainSettings(prevManagedDomain, newSettings);
								domainNeedsReInit = true;
							}

							if (!domainNeedsReInit
								&& DirectoryConnectorProvider.Instance.GetConnector(prevManagedDomain.DirectoryType)
										.DomainManager.IsDomainDataOutdated(prevManagedDomain))
							{
								domainNeedsReInit = true;
							}

							if (domainNeedsReInit)
							{
								ManagedDomain newManagedDomain = InitializeDomainCore(
									prevManagedDomain, prevManagedDomain.CreateConnectionInfo(credential), false, true);

								if (statusChangedDomains == null)
								{
									statusChangedDomains = new List<Tuple<ManagedDomain, ManagedDomain>>();
								}

								statusChangedDomains.Add(new Tuple<ManagedDomain, ManagedDomain>(prevManagedDomain, newManagedDomain));
							}
						}
					}
					else
					{
						// A backend object with no registry entry gets a placeholder and is
						// initialized at once if a credential is already stored.
						var managedDomain = CreateNotInitializedDomain(pair.Key, pair.Value);

						lock (managedDomains)
						{
							managedDomains[managedDomain.Name] = managedDomain;
						}
						hasNewDomains = true;

						credential = DomainCredentialManager.Instance.GetDomainCredential(managedDomain.Name, managedDomain.DirectoryType);
						if (credential != null)
						{
							ManagedDomain newManagedDomain = InitializeDomainCore(
								managedDomain, managedDomain.CreateConnectionInfo(credential), false, true);

							if (reinitializedDomains == null)
							{
								reinitializedDomains = new List<Tuple<ManagedDomain, ManagedDomain>>();
							}
							reinitializedDomains.Add(
								new Tuple<ManagedDomain, ManagedDomain>(managedDomain, newManagedDomain));
						}
					}
				}

				// Iterates a snapshot, since CleanupDomainCore removes entries; domains whose
				// backend object is gone are removed for good.
				foreach (ManagedDomain domain in AllManagedDomains)
				{
					if (!registeredAdmObjectsMap.ContainsKey(domain.Name))
					{
						ManagedDomain newManagedDomain = CleanupDomainCore(domain, true);

						hasNewDomains = true;
						if (removedDomains == null)
						{
							removedDomains = new List<Tuple<ManagedDomain, ManagedDomain>>();
						}
						removedDomains.Add(
							new Tuple<ManagedDomain, ManagedDomain>(domain, newManagedDomain));
					}
				}
			}

			// New or removed domains change the domain set, so the Azure AD entries are rebuilt.
			if (hasNewDomains)
			{
				RecreateAzureADDomains();
			}

			if (statusChangedDomains != null)
			{
				foreach (Tuple<ManagedDomain, ManagedDomain> tuple in statusChangedDomains)
				{
					RaiseDomainStatusChangeEvent(tuple.Item1, tuple.Item2);
				}
			}

			if (reinitializedDomains != null)
			{
				foreach (Tuple<ManagedDomain, ManagedDomain> tuple in reinitializedDomains)
				{
					PostDomainRegistration(tuple.Item1, tuple.Item2);
				}
			}

			if (removedDomains != null)
			{
				foreach (Tuple<ManagedDomain, ManagedDomain> tuple in removedDomains)
				{
					// A removal is final only when the backend object is gone; a domain reset for
					// lack of a credential keeps its entry and reports finalRemove as false.
					RaiseDomainUnregistrationEvents(tuple.Item1, tuple.Item2, !registeredAdmObjectsMap.ContainsKey(tuple.Item1.Name));
				}
			}
		}

		/// <summary>
		/// Must be called once before the registry is used; a second call throws. It creates the
		/// ManagedDomains container if missing, runs the first update synchronously so its
		/// exceptions reach the caller, then starts the timer and registers the task clients.
		/// </summary>
		internal static void Startup()
		{
			if (isInitialized)
			{
				throw new InvalidOperationException(ConfigurationStrings.ErrorObjectIsAlreadyInitialized);
			}

			try
			{
				WellKnownContainerManager.EnsureExistsAndRegisteredFixObjectClass(
					BackendInfo.GetContainerPath("ManagedDomains"),
					"adm-ManagedDomainsContainer",
					BackendStrings.BackendContainerDescriptionManagedDomains,
					"ManagedDomains");
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				// A COM failure while creating the container becomes an InitializationException
				// naming the container.
				throw new InitializationException(String.Format(
					System.Globalization.CultureInfo.CurrentCulture,
					Strings.ErrorFailedToCreateContainerTemplate,
					FormattedMessageUtils.EncloseConfigObjectName(
						"CN=Managed Domains")),
						ex);
			}

			UpdateManagedDomains();

			// If shutdown began during the first update, nothing else starts and isInitialized
			// stays false, so Shutdown does nothing.
			if (ServiceStatusObservable.GetServiceStatus() == Interop.Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN)
			{
				return;
			}

			refreshTimer = new TimerFactory().Create(
				UpdateManagedDomainsAsync, TimeSpan.FromMilliseconds(refreshTime), false);

			// The sync client starts with the Azure AD domains known after the first update; later
			// changes reach it through NotifyDomainChanged.
			syncTaskClient = new AzureADSyncTaskManagerClient(GetManagedDomains(DirectoryType.AzureAD));
			TaskManager.Instance.RegisterClient(syncTaskClient);
			TaskManager.Instance.RegisterClient(DeletedObjectsCleanupTaskManagerClient.Instance);
			TaskManager.Instance.RegisterClient(DeletePreCreatedAzureADSyncedObjectTaskClient.Instance);
			ManageDomainBackupsStore.CreateBackupsContainer();
			AzureBackendMailParamsSyncHandler.Instance.Init();

			// Set last, so an exception anywhere above leaves isInitialized false.
			isInitialized = true;
		}

		/// <summary>
		/// Stops the sync client, the mail parameter handler and the timer, then empties both
		/// dictionaries. It does nothing unless Startup completed.
		/// </summary>
		internal static void Shutdown()
		{
			if (!isInitialized)
			{
				return;
			}

			isInitialized = false;

			TaskManager.Instance.UnregisterClient(syncTaskClient);
			syncTaskClient = null;

			AzureBackendMailParamsSyncHandler.Instance.Cleanup();

			refreshTimer.Dispose();

			lock (managedDomains)
			{
				managedDomains.Clear();
			}

			lock (managedForests)
			{
				managedForests.Clear();
			}
		}

		/// <summary>
		/// Re-initializes a domain with its current connection info and raises a status event only
		/// if the status changed. An unknown name or missing connection info does nothing.
		/// Initialization errors are logged and turn the domain inactive instead of throwing.
		/// </summary>
		internal static void TryReInitDomain(string name)
		{
			if (!TryGetManagedDomain(name, out ManagedDomain managedDomain))
			{
				return;
			}

			DomainConnectionInfoBase connectionInfo = managedDomain.GetConnectionInfo(false);

			if (connectionInfo != null)
			{
				ManagedDomain newManagedDomain = InitializeDomainCore(managedDomain, connectionInfo, false, true);

				RaiseDomainStatusChangeEvent(managedDomain, newManagedDomain);
			}
		}

		/// <summary>
		/// Folds each domain's name, status and last known USN into one hash value, which changes
		/// when any of them changes, barring collisions. With no domains the result is 0. HashCode
		/// and the string hash are seeded per process, so values are only comparable within one
		/// process, and dictionary order affects the result.
		/// </summary>
		public static long GetLastKnownUsnChanged()
		{
			lock (managedDomains)
			{
				long result = 0;

				foreach (KeyValuePair<string, ManagedDomain> pair in managedDomains)
				{
					ManagedDomain domain = pair.Value;

					result = HashCode.Combine(
						result,
						StringComparer.OrdinalIgnoreCase.GetHashCode(domain.Name),
						domain.Status.GetHashCode(),
						domain.Settings?.LastKnownUsnChanged ?? 0L);
				}
				return result;
			}
		}

		/// <summary>
		/// Initializes a domain through the connector for its directory type and stores the result
		/// under its name. checkDomainInfo adds the duplicate SID/GUID check. With
		/// suppressException false, a failure is logged and rethrown before the dictionary is
		/// touched; with true, the domain is stored inactive or unchanged.
		/// </summary>
		private static ManagedDomain InitializeDomainCore(ManagedDomain managedDomain,
			DomainConnectionInfoBase connectionInfo, bool checkDomainInfo, bool suppressException)
		{
			IDirectoryConnector connector = DirectoryConnectorProvider.Instance.GetConnector(managedDomain.DirectoryType);
			ManagedDomain initializedDomain = null;

			try
			{
				try
				{
					initializedDomain = connector.DomainManager.InitializeDomain(managedDomain.Name, connectionInfo, managedDomain.Settings);
				}
				catch (DomainInitializationException dnie)
				{
					initializedDomain = dnie.NotInitializedDomain;
					throw;
				}

				if (checkDomainInfo)
				{
					CheckDomainInfo(initializedDomain);
				}
			}
			catch (Exception ex)
			{
				Logger.Log(1000, managedDomain.Name, new Utils.SystemLog.LogMessageOptions { Exception = ex });

				if (!suppressException)
				{
					throw;
				}
				// When there is no result, an inactive domain keeps its previous object. Any other
				// domain is marked inactive with the error.
				if (initializedDomain == null)
				{
					initializedDomain = managedDomain.Status.IsInactive
						? managedDomain
						: managedDomain.SetStatus(ManagedDomainStatusInfo.GetInactive(ex));
				}
			}

			// Only an operating domain gets its forest registered; a failure there turns the new
			// domain inactive rather than throwing, even when suppressException is false.
			if (initializedDomain.Status.IsOperating)
			{
				try
				{
					EnsureForestIsRegistered(initializedDomain, connector);
				}
				catch (Exception ex)
				{
					Logger.Log(1000, managedDomain.Name, new Utils.SystemLog.LogMessageOptions { Exception = ex });

					initializedDomain = initializedDomain.SetStatus(ManagedDomainStatusInfo.GetInactive(ex));
				}
			}

			// The dictionary lock is taken only here, so readers are not blocked while the
			// connector works.
			lock (managedDomains)
			{
				managedDomains[initializedDomain.Name] = initializedDomain;
			}

			return initializedDomain;
		}

		/// <summary>
		/// Releases a domain's initialized state. A domain still waiting for init has nothing to
		/// release and is removed only when finalRemove is true. Any other domain is replaced by a
		/// fresh not-initialized copy, or removed, and its forest entry is dropped if no remaining
		/// domain names the same forest.
		/// </summary>
		private static ManagedDomain CleanupDomainCore(ManagedDomain managedDomain, bool finalRemove)
		{
			if (managedDomain.Status.IsWaitingForInit)
			{
				if (finalRemove)
				{
					lock (managedDomains)
					{
						managedDomains.Remove(managedDomain.Name);
					}
				}
				return managedDomain;
			}

			ManagedDomain newManagedDomain = CreateNotInitializedDomain(managedDomain);
			bool forestIsEmpty = true;

			lock (managedDomains)
			{
				if (!finalRemove)
				{
					managedDomains[managedDomain.Name] = newManagedDomain;
				}
				else
				{
					managedDomains.Remove(managedDomain.Name);
				}

				// The scan runs after the write, so it sees the remaining entries: on final
				// removal of the only domain in forest F there is no match and F is dropped. An
				// empty forest name never removes a forest.
				if (!String.IsNullOrEmpty(managedDomain.ForestName))
				{
					foreach (KeyValuePair<string, ManagedDomain> prevManagedDomainPair in managedDomains)
					{
						if (StringComparer.OrdinalIgnoreCase.Equals(
							managedDomain.ForestName, prevManagedDomainPair.Value.ForestName))
						{
							forestIsEmpty = false;
							break;
						}
					}
				}
				else
				{
					forestIsEmpty = false;
				}
			}

			if (forestIsEmpty)
			{
				lock (managedForests)
				{
					managedForests.Remove(managedDomain.ForestName);
				}
			}

			return newManagedDomain;
		}

		/// <summary>
		/// Throws if any other registered domain (by name, ignoring case) has the same
		/// SecurityIdentifier or Guid as the one just initialized; it runs before the new object is
		/// stored.
		/// </summary>
		private static void CheckDomainInfo(ManagedDomain domainToCheck)
		{
			foreach (ManagedDomain domain in AllManagedDomains)
			{
				if (!StringComparer.OrdinalIgnoreCase.Equals(domain.Name, domainToCheck.Name))
				{
					if (object.Equals(domain.SecurityIdentifier, domainToCheck.SecurityIdentifier))
					{
						throw new InvalidDomainException(
							string.Format(
								System.Globalization.CultureInfo.CurrentCulture,
								ConfigurationStrings.ErrorRegisterDomainSameSidTemplate,
								domainToCheck.Name,
								domain.Name,
								domainToCheck.SecurityIdentifier));
					}
					if (object.Equals(domain.Guid, domainToCheck.Guid))
					{
						throw new InvalidDomainException(
							string.Format(
								System.Globalization.CultureInfo.CurrentCulture,
								ConfigurationStrings.ErrorRegisterDomainSameGuidTemplate,
								domainToCheck.Name,
								domain.Name,
								domainToCheck.Guid));
					}
				}
			}
		}

		/// <summary>
		/// Raises registration and status events, then records the NetBIOS name of an operating
		/// on-premises domain.
		/// </summary>
		private static void PostDomainRegistration(ManagedDomain prevManagedDomain, ManagedDomain newManagedDomain)
		{
			RaiseDomainRegisteredEvents(prevManagedDomain, newManagedDomain);

			if (newManagedDomain.Status.IsOperating)
			{
				if (newManagedDomain is OnPremiseManagedDomain onPremiseManagedDomain)
				{
					NetbiosNameResolver.Update(onPremiseManagedDomain.Name, onPremiseManagedDomain.NetbiosName);
				}
			}
		}

		private static void RaiseDomainRegisteredEvents(ManagedDomain prevManagedDomain, ManagedDomain newManagedDomain)
		{
			// A previous object waiting for init means first registration; otherwise the action is
			// re-initialization.
			ManagedDomainRegistrationAction action = prevManagedDomain.Status.IsWaitingForInit ? ManagedDomainRegistrationAction.Registration : ManagedDomainRegistrationAction.Initialization;

			OnRegistration(new ManagedDomainRegistrationEventArgs(newManagedDomain, action, false));
			RaiseDomainStatusChangeEvent(prevManagedDomain, newManagedDomain);
			syncTaskClient?.NotifyDomainChanged(newManagedDomain, prevManagedDomain, false);
		}

		/// <summary>
		/// The status event comes first, then Unregistration carrying the object as it was before
		/// cleanup.
		/// </summary>
		private static void RaiseDomainUnregistrationEvents(ManagedDomain prevManagedDomain, ManagedDomain newManagedDomain, bool finalRemove)
		{
			RaiseDomainStatusChangeEvent(prevManagedDomain, newManagedDomain);
			OnRegistration(new ManagedDomainRegistrationEventArgs(prevManagedDomain, ManagedDomainRegistrationAction.Unregistration, finalRemove));

			syncTaskClient?.NotifyDomainChanged(newManagedDomain, prevManagedDomain, finalRemove);
		}

		/// <summary>
		/// No event when the statuses are equal, for example for an inactive domain that fails
		/// again and keeps its previous object.
		/// </summary>
		private static void RaiseDomainStatusChangeEvent(ManagedDomain prevManagedDomain, ManagedDomain newManagedDomain)
		{
			if (!prevManagedDomain.Status.Equals(newManagedDomain.Status))
			{
				OnStatusChanged(new ManagedDomainStatusEventArgs(newManagedDomain, prevManagedDomain.Status, newManagedDomain.Status));
			}
		}

		private static ManagedDomainSettings CreateSettings(Interop.Adsi.PersistentObjects.IAdmManagedDomain admManagedDomain)
		{
			// Any type other than AzureAD gets on-premises settings.
			if (admManagedDomain.DomainType == DirectoryType.AzureAD)
			{
				return new AzureADManagedDomainSettings(admManagedDomain);
			}
			return new OnPremiseManagedDomainSettings(admManagedDomain);
		}

		private static ManagedDomain CreateNotInitializedDomain(string domainName, Interop.Adsi.PersistentObjects.IAdmManagedDomain admManagedDomain)
		{
			var settings = CreateSettings(admManagedDomain);

			if (settings is AzureADManagedDomainSettings azureADSettings)
			{
				return new AzureADManagedDomain(domainName, azureADSettings);
			}
			return new OnPremiseManagedDomain(domainName, (OnPremiseManagedDomainSettings)settings);
		}

		/// <summary>
		/// Builds a placeholder with the same name and settings; the cast expects settings that
		/// match the directory type.
		/// </summary>
		private static ManagedDomain CreateNotInitializedDomain(ManagedDomain managedDomain)
		{
			if (managedDomain.DirectoryType == DirectoryType.AzureAD)
			{
				return new AzureADManagedDomain(managedDomain.Name, (AzureADManagedDomainSettings)managedDomain.Settings);
			}
			return new OnPremiseManagedDomain(managedDomain.Name, (OnPremiseManagedDomainSettings)managedDomain.Settings);
		}

		/// <summary>
		/// Stores a copy of the domain with the new settings and returns it; the local named
		/// prevManagedDomain is that copy. If the name was removed meanwhile, nothing is stored or
		/// notified and the input object is returned.
		/// </summary>
		private static ManagedDomain SetManagedDomainSettings(ManagedDomain managedDomain, ManagedDomainSettings settings)
		{
			ManagedDomain prevManagedDomain = managedDomain.SetSettings(settings);

			lock (managedDomains)
			{
				if (!managedDomains.ContainsKey(managedDomain.Name))
				{
					return managedDomain;
				}

				managedDomains[managedDomain.Name] = prevManagedDomain;
			}

			HandleManagedDomainSettingsChanged(prevManagedDomain, managedDomain);

			return prevManagedDomain;
		}

		/// <summary>
		/// Here managedDomain holds the new settings and prevManagedDomain the old ones. A change
		/// in on-premises SSL usage discards the cached server info and pooled LDAP connections
		/// that were made under the old setting.
		/// </summary>
		private static void HandleManagedDomainSettingsChanged(ManagedDomain managedDomain, ManagedDomain prevManagedDomain)
		{
			if (prevManagedDomain.Settings is OnPremiseManagedDomainSettings prevSettings)
			{
				var newSettings = (OnPremiseManagedDomainSettings)managedDomain.Settings;

				if (prevSettings.SslUsage != newSettings.SslUsage)
				{
					ClearCachedServerInformation();
				}
			}

			syncTaskClient?.NotifyDomainChanged(managedDomain, prevManagedDomain, false);
		}

		private static void RecreateAzureADDomains()
		{
			lock (managedDomains)
			{
				// Iterates a copied key array so values can be replaced inside the loop.
				string[] managedDomainsNames = Enumerable.ToArray(managedDomains.Keys);

				foreach (string managedDomainName in managedDomainsNames)
				{
					// Each Azure AD entry is replaced by a new object built from the current one;
					// other types are left alone.
					if (managedDomains[managedDomainName] is AzureADManagedDomain azureADManagedDomain)
					{
						managedDomains[managedDomainName] = new AzureADManagedDomain(azureADManagedDomain);
					}
				}
			}
		}
		/// <summary>
		/// Same logging wrapper around UpdateManagedDomains as UpdateManagedDomainsAsync.
		/// </summary>
		private static void UpdateDomainTaskCallback()
		{
			try
			{
				UpdateManagedDomains();
			}
			catch (Exception ex)
			{
				Logger.Log(1013,
					new Utils.SystemLog.LogMessageOptions { Exception = ex }
				);
			}
		}
		/// <summary>
		/// Lists the adm-ManagedDomain children of the ManagedDomains container into a map keyed by
		/// domain name, ignoring case. Returns null on shutdown. Any failure reading an entry,
		/// including two objects with the same domain name, is wrapped in
		/// AdaxesConfigurationException.
		/// </summary>
		private static Dictionary<string, Interop.Adsi.PersistentObjects.IAdmManagedDomain> ReadRegisteredAdmObjectsMap()
		{
			var managedDomainsContainer = (Interop.Adsi.IADsContainer)AdmObjectBinder.BindToObject(BackendInfo.GetContainerPath("ManagedDomains"));

			managedDomainsContainer.Filter = new object[] { "adm-ManagedDomain" };
			// Hinting required attributes for performance purposes
			managedDomainsContainer.Hints = new object[] {
				"dc",
				"uSNChanged",
				"adm-DirectoryType"
			};

			var currentAdmObjects = new Dictionary<string, Interop.Adsi.PersistentObjects.IAdmManagedDomain>(StringComparer.OrdinalIgnoreCase);

			foreach (Interop.Adsi.IADs obj in managedDomainsContainer)
			{
				if (ServiceStatusObservable.GetServiceStatus() == Interop.Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN)
				{
					return null;
				}
				try
				{
					string domainName = AdmManagedDomainHelper.GetDomainName((IAdmObject)obj);
					var admManagedDomain = (Interop.Adsi.PersistentObjects.IAdmManagedDomain)obj;

					currentAdmObjects.Add(domainName, admManagedDomain);
				}
				catch (Exception ex)
				{
					throw new AdaxesConfigurationException(ConfigurationStrings.ErrorReadingManagedDomainsInformationFromBackend, ex);
				}
			}
			return currentAdmObjects;
		}

		/// <summary>
		/// Creates the forest through the connector only if it is not registered yet; an existing
		/// entry is kept.
		/// </summary>
		private static void EnsureForestIsRegistered(ManagedDomain managedDomain, IDirectoryConnector directoryConnector)
		{
			if (!IsManagedForest(managedDomain.ForestName))
			{
				ManagedForest forest = directoryConnector.DomainManager.CreateForest(managedDomain);

				lock (managedForests)
				{
					managedForests[managedDomain.ForestName] = forest;
				}
			}
		}

		private static void ClearCachedServerInformation()
		{
			OnPremiseServerInfoFactory.ClearServerInfoCache();
			LdapConnectionPool.Instance.UnbindAllHostPortItems();
		}

		/// <summary>
		/// The handler is copied to a local first, so an unsubscribe between the null check and the
		/// call cannot cause a NullReferenceException; the sender is null because the class is
		/// static.
		/// </summary>
		private static void OnStatusChanged(ManagedDomainStatusEventArgs eventArgs)
		{
			EventHandler<ManagedDomainStatusEventArgs> handler = StatusChanged;

			if (handler != null)
			{
				handler(null, eventArgs);
			}
		}

		private static void OnRegistration(ManagedDomainRegistrationEventArgs eventArgs)
		{
			EventHandler<ManagedDomainRegistrationEventArgs> handler = Registration;

			if (handler != null)
			{
				handler(null, eventArgs);
			}
		}

		/// <summary>
		/// Returns the live dictionaries, not copies, taking the forest lock before the domain
		/// lock.
		/// </summary>
		internal static DomainServicesState GetState()
		{
			lock (managedForests)
			{
				lock (managedDomains)
				{
					return new DomainServicesState(managedForests, managedDomains);
				}
			}
		}

		/// <summary>
		/// Swaps in the dictionaries from a saved state; later lock statements use the new
		/// instances as lock objects.
		/// </summary>
		internal static void SetState(DomainServicesState state)
		{
			lock (managedForests)
			{
				managedForests = state.Forests;
			}

			lock (managedDomains)
			{
				managedDomains = state.Domains;
			}
		}

		/// <summary>
		/// Stores an Azure AD domain as given, without initialization or checks, and writes a new
		/// forest entry for its forest name, replacing any existing one. The events then compare it
		/// with a not-initialized copy of itself.
		/// </summary>
		internal static void SetDomainUnsafe(AzureADManagedDomain domain)
		{
			lock (updateSyncRoot)
			{
				lock (managedDomains)
				{
					managedDomains[domain.Name] = domain;
				}

				lock (managedForests)
				{
					managedForests[domain.ForestName] = new AzureADManagedForest(new ForestDirectoryInfo(domain.ForestName));
				}
			}

			RaiseDomainRegisteredEvents(CreateNotInitializedDomain(domain), domain);
		}
	}
}
