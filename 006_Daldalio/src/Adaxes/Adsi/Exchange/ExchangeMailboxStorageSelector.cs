/*
 * Picks an Exchange mailbox database for a directory object using one of two strategies: fewest
 * mailboxes or round robin. GetSelector hands out shared instances of each. Both strategies first
 * resolve the object's domain, check that the Exchange configuration container there can be bound,
 * and search it for msExchPrivateMDB objects, optionally limited to the allowed GUIDs. The round
 * robin selector remembers the last used database per forest and allowed-GUID set in a locked
 * dictionary. It only advances when a caller reports its choice through NotifyMailboxStorageIsUsed
 * after SelectMailboxStorage. The fewest-mailboxes strategy keeps no state.
 */
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	internal abstract class ExchangeMailboxStorageSelector
	{
		public abstract IAdmExchangeStorageDatabase SelectMailboxStorage(IAdmTop targetObject, Guid[] allowedStoreGuids);
		public abstract void NotifyMailboxStorageIsUsed(IAdmTop targetObject, Guid[] allowedStoreGuids, IAdmExchangeStorageDatabase storageDatabase);

		/// <summary>
		/// Every call returns one of the same two static instances, so all callers share the round
		/// robin memory. Any other enum value throws ArgumentOutOfRangeException.
		/// </summary>
		public static ExchangeMailboxStorageSelector GetSelector(ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM selectionType)
		{
			switch (selectionType)
			{
				case ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_ROUNDROBIN:
					return roundRobinSelector;

				case ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_LEASTMAILBOXNUMBER:
					return leastMailboxesSelector;

				default:
					throw new ArgumentOutOfRangeException(nameof(selectionType));
			}
		}

		private readonly static LeastMailboxesSelector leastMailboxesSelector = new LeastMailboxesSelector();
		private readonly static RoundRobinSelector roundRobinSelector = new RoundRobinSelector();

		private static void ThrowIfNoExchangeConfigContainerInDomain(AdsPath configContainerPath, string domainName)
		{
			try
			{
				AdmObjectBinder.BindToObject(configContainerPath, null, false);
			}
			catch (COMException ex)
			{
				// Only a bind failure with the Win32 code 8240 is translated. It becomes a
				// DirectoryComException carrying 8245, a message naming the domain's display name,
				// and the original exception as inner. Any other COMException propagates
				// unchanged.
				if (ex.ErrorCode == ComHresult.FromWin32(8240))
				{
					throw new DirectoryComException(
						String.Format(
							CultureInfo.CurrentCulture,
							Strings.ErrorNoExchangeOrganizationFoundInDomain,
							DomainDisplayNameProvider.GetDomainDisplayName(Adsi.Utils.ServiceContext.Instance, domainName)),
						ComHresult.FromWin32(8245),
						ex);
				}
				else
					throw;
			}
		}

		/// <summary>
		/// Searches under searchBasePath and returns every matching store's ADsPath. When
		/// resultData is given, it is cleared first and filled with objectGuid-to-path pairs. A
		/// result lacking objectGuid still appears in the returned list but is left out of the map.
		/// </summary>
		private static List<AdsPath> FindAllMailboxStores(
							AdsPath searchBasePath,
							ICollection<Guid> allowedStoreGuids,
							Dictionary<Guid, AdsPath> resultData)
		{
			Criteria criteria;
			// A null or empty allowed list means no GUID filter, so every msExchPrivateMDB object
			// under the base qualifies.
			if (allowedStoreGuids != null && allowedStoreGuids.Count > 0)
			{
				criteria = Criteria.Create(allowedStoreGuids, "msExchPrivateMDB");
			}
			else
			{
				criteria = new Criteria().AddType("msExchPrivateMDB");
			}

			DirectorySearcher searcher = Adsi.Search.DirectorySearcherBuilder.Default(searchBasePath).Criteria(criteria).Build();

			if (resultData != null)
			{
				searcher.SearchParameters.PropertiesToLoad.Add("objectGuid");
			}

			resultData?.Clear();

			List<AdsPath> storePaths = new List<AdsPath>();

			foreach (AdmSearchResult result in searcher)
			{
				AdsPath storePath = result.AdsPath;
				storePaths.Add(storePath);

				if (resultData != null && result.Properties.Contains("objectGuid"))
				{
					// objectGuid arrives as a byte array and is turned into a Guid with the
					// byte-array constructor.
					Guid storeGuid = new Guid((byte[])result.Properties["objectGuid"].Values[0]);
					resultData.Add(storeGuid, storePath);
				}
			}

			return storePaths;
		}

		protected ExchangeMailboxStorageSelector()
		{
		}

		/// <summary>
		/// Chooses the store whose homeMDBBL values are fewest. It stops early when there is only
		/// one store, or when a store reads as empty.
		/// </summary>
		private class LeastMailboxesSelector : ExchangeMailboxStorageSelector
		{
			public override IAdmExchangeStorageDatabase SelectMailboxStorage(IAdmTop targetObject, Guid[] allowedStoreGuids)
			{
				if (targetObject == null)
					throw new ArgumentNullException(nameof(targetObject));

				IAdmObject targetAdmObj = (IAdmObject)targetObject;

				string domain = Utils.AdsiHelper.GetObjectDomain(targetAdmObj.ObjectInfo.Path);
				AdsPath exchConfigPath = AdmExchangeHelper.GetExchangeConfigurationContainerPath(domain);
				ThrowIfNoExchangeConfigContainerInDomain(exchConfigPath, domain);

				List<AdsPath> storePaths = FindAllMailboxStores(exchConfigPath, allowedStoreGuids, null);

				if (storePaths.Count == 0)
				{
					throw new DirectoryComException(Adaxes.Resources.Strings.ErrorFindAppropriateExchangeMailboxStorages, ComHresult.FromWin32(8245));
				}

				IAdmObject targetStore = null;
				int mailboxesInTargetStoreCount = 0;

				foreach (AdsPath curStorePath in storePaths)
				{
					IAdmObject curStore = Adsi.AdmObjectBinder.BindToObject(curStorePath, targetAdmObj.ObjectInfo.ClientContext, false);
					// With a single candidate the count is never read, so the lone store is
					// returned even if reading its values would fail.
					if (storePaths.Count == 1)
					{
						//Server have only one storage
						targetStore = curStore;
						break;
					}

					int mailboxesInCurStoreCount;

					try
					{
						// The number of homeMDBBL values read here is the mailbox count compared
						// below.
						mailboxesInCurStoreCount = Utils.AdsiHelper.GetRangeValue<string>(curStore, "homeMDBBL").Length;
					}
					catch (COMException ex)
					{
						// A COMException with this HRESULT is treated as an empty store, which is
						// taken at once because no store can have fewer mailboxes. Any other COM
						// error aborts the selection.
						if (ex.ErrorCode == unchecked((int)0x8000500D))
						{
							//Mailbox store has no mailboxes
							targetStore = curStore;
							break;
						}
						else
							throw;
					}

					// The first store read always becomes the candidate. Later stores replace it
					// only with a strictly smaller count, so ties keep the earlier store. Example:
					// counts 5, 3, 3 pick the second store.
					if (targetStore == null || mailboxesInCurStoreCount < mailboxesInTargetStoreCount)
					{
						targetStore = curStore;
						mailboxesInTargetStoreCount = mailboxesInCurStoreCount;
					}
				}

				if (targetStore == null)
					throw new DirectoryComException(Adaxes.Resources.Strings.ErrorFindMailboxStorageWithLeastMailboxes, ComHresult.FromWin32(8245));

				// The chosen store is passed through GetPipelined with the target object's
				// Pipelined value before being returned.
				return
					(IAdmExchangeStorageDatabase)
					Utils.AdsiHelper.GetPipelined(targetStore, targetAdmObj.Pipelined);
			}

			/// <summary>
			/// Nothing is recorded, because each selection recounts mailboxes from the directory.
			/// </summary>
			public override void NotifyMailboxStorageIsUsed(IAdmTop targetObject, Guid[] allowedStoreGuids, IAdmExchangeStorageDatabase storageDatabase)
			{
			}
		}

		/// <summary>
		/// Cycles through the found databases. It returns the one after the last used database
		/// recorded for the same forest and allowed-GUID set, wrapping to the first.
		/// </summary>
		private class RoundRobinSelector : ExchangeMailboxStorageSelector
		{
			public override IAdmExchangeStorageDatabase SelectMailboxStorage(IAdmTop targetObject, Guid[] allowedStoreGuids)
			{
				if (targetObject == null)
					throw new ArgumentNullException(nameof(targetObject));

				IAdmObject targetAdmObj = (IAdmObject)targetObject;
				// Objects in Azure AD are rejected before any directory lookup.
				if (targetAdmObj.DirectoryType == Directory.DirectoryType.AzureAD)
					throw new NotSupportedException(DirectoryStrings.OperationNotSupportedAzureAD);

				string domain = Utils.AdsiHelper.GetObjectDomain(targetAdmObj.ObjectInfo.Path);
				AdsPath exchConfigPath = AdmExchangeHelper.GetExchangeConfigurationContainerPath(domain);
				ThrowIfNoExchangeConfigContainerInDomain(exchConfigPath, domain);


				Dictionary<Guid, AdsPath> storageDatabases = new Dictionary<Guid, AdsPath>();
				FindAllMailboxStores(exchConfigPath, allowedStoreGuids, storageDatabases);

				if (storageDatabases.Count == 0)
				{
					throw new DirectoryComException(Adaxes.Resources.Strings.ErrorFindAppropriateExchangeMailboxStorages, ComHresult.FromWin32(8245));
				}

				Guid mailboxStorageGuid = Guid.Empty;
				// Guid.Empty comes back when nothing has been recorded for this key yet, which
				// normally leads into the first-key branch below.
				Guid lastUsedGuid = GetLastUsedMailboxStorageGuid(targetObject, allowedStoreGuids);

				// If no database was recorded, or the recorded one is no longer among the results,
				// the first key in the dictionary's enumeration order is taken.
				if (!storageDatabases.ContainsKey(lastUsedGuid))
				{
					//just return the first one
					foreach (Guid guid in storageDatabases.Keys)
					{
						mailboxStorageGuid = guid;
						break;
					}
				}

				// Example with keys A, B, C in enumeration order: if B was last used,
				// nextAvailable is set at B and C is returned. If C was last used, the loop ends
				// without a pick, so the wrap below returns A.
				if (mailboxStorageGuid == Guid.Empty && storageDatabases.ContainsKey(lastUsedGuid))
				{
					//get next if it is possible
					bool nextAvailable = false;
					Guid firstGuid = Guid.Empty;

					foreach (Guid guid in storageDatabases.Keys)
					{
						if (firstGuid == Guid.Empty)
						{
							firstGuid = guid;
						}

						if (nextAvailable)
						{
							mailboxStorageGuid = guid;
							break;
						}

						if (guid == lastUsedGuid)
						{
							//if last used storage availble next in collection - is our store
							nextAvailable = true;
						}
					}

					if (mailboxStorageGuid == Guid.Empty && nextAvailable)
					{
						//last used storage store is last in collection - back to start
						mailboxStorageGuid = firstGuid;
					}
				}

				if (mailboxStorageGuid == Guid.Empty)
				{
					throw new DirectoryComException(Adaxes.Resources.Strings.ErrorFindNextMailboxStorageRoundRobin, ComHresult.FromWin32(8245));
				}

				// The database is bound with the target's client context and Pipelined value.
				return
					(IAdmExchangeStorageDatabase)
					Adsi.AdmObjectBinder.BindToObject(storageDatabases[mailboxStorageGuid], targetAdmObj.ObjectInfo.ClientContext, targetAdmObj.Pipelined, null);
			}

			/// <summary>
			/// Must follow SelectMailboxStorage with the same target and allowed GUIDs, so that the
			/// stored key matches. Without this call, the next selection returns the same database
			/// again.
			/// </summary>
			public override void NotifyMailboxStorageIsUsed(IAdmTop targetObject, Guid[] allowedStoreGuids, IAdmExchangeStorageDatabase storageDatabase)
			{
				SetLastUsedMailboxStorageGuid(targetObject, allowedStoreGuids, ((IAdmObject)storageDatabase).ObjectInfo.ObjectGuid);
			}

			/// <summary>
			/// Reads the recorded GUID under the map's lock and returns Guid.Empty when the key is
			/// absent.
			/// </summary>
			private Guid GetLastUsedMailboxStorageGuid(IAdmTop targetObject, IEnumerable<Guid> allowedGuid)
			{
				int key = GenerateHashKeyForRoundRobinMailboxStoreMap(targetObject, allowedGuid);

				lock (roundRobinMailboxStoreMap)
				{
					if (roundRobinMailboxStoreMap.ContainsKey(key))
					{
						return roundRobinMailboxStoreMap[key];
					}
				}

				return Guid.Empty;
			}

			private void SetLastUsedMailboxStorageGuid(IAdmTop targetObject, IEnumerable<Guid> allowedGuids, Guid usedGuid)
			{
				// An empty GUID is never stored, so the previous entry stays in place.
				if (usedGuid == Guid.Empty)
				{
					return;
				}

				int key = GenerateHashKeyForRoundRobinMailboxStoreMap(targetObject, allowedGuids);

				lock (roundRobinMailboxStoreMap)
				{
					if (roundRobinMailboxStoreMap.ContainsKey(key))
					{
						roundRobinMailboxStoreMap.Remove(key);
					}

					roundRobinMailboxStoreMap[key] = usedGuid;
				}
			}

			/// <summary>
			/// Keys on the forest name when the domain is a managed domain with a non-empty forest
			/// name, otherwise on the domain name. This way, domains of one managed forest share a
			/// rotation.
			/// </summary>
			private static int GenerateHashKeyForRoundRobinMailboxStoreMap(IAdmTop targetObject, IEnumerable<Guid> allowedGuids)
			{
				string domainName = Utils.AdsiHelper.GetObjectDomain(((IAdmObject)targetObject).ObjectInfo.Path);
				string forestName = null;

				if (ManagedDomainServices.IsManagedDomain(domainName))
				{
					forestName = ManagedDomainServices.GetManagedDomain(domainName).ForestName;
				}

				if (String.IsNullOrEmpty(forestName))
				{
					forestName = domainName;
				}

				int key = forestName.GetHashCode();

				if (allowedGuids != null)
				{
					foreach (Guid guid in allowedGuids)
					{
						// XOR makes the key independent of the order of the allowed GUIDs. A null
						// list leaves just the name's hash.
						key ^= guid.GetHashCode();
					}
				}

				return key;
			}

			/// <summary>
			/// Although this is an instance field, the selector is a static shared instance, so one
			/// entry per key serves all callers. Every access locks on this dictionary.
			/// </summary>
			private readonly Dictionary<int, Guid> roundRobinMailboxStoreMap = new Dictionary<int, Guid>();
		}
	}
}
