/*
 * Exposes the unmanaged-accounts list held on the configuration set settings object. Get returns
 * DTOs for the listed accounts, and GetCount returns only their number. Update rebuilds the full
 * SID list from the current entries, the removals and the additions, then writes it back in one
 * call. Every operation binds the settings object again through the base class's client context.
 * Set is not supported.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Service
{
	/// <summary>
	/// Represents a storage of unmanaged accounts settings.
	/// </summary>
	internal class UnmanagedAccountsStore : SettingsStoreBase<DirectoryObjectDto[]>,
		IUnmanagedAccountsStore
	{
		private readonly IDirectoryObjectDtoFactory directoryObjectDtoFactory = new DirectoryObjectDtoFactory();

		public UnmanagedAccountsStore(ClientContext clientContext) : base(clientContext)
		{
		}

		public override DirectoryObjectDto[] Get()
		{
			// Loads the properties that the DTO factory needs for the user and inetOrgPerson
			// classes.
			string[] propertiesToLoad = directoryObjectDtoFactory.GetPropertiesToLoad(new string[]
			{
				"user",
				"inetOrgPerson"
			});

			var unmanagedAccountsInfo = GetUnmanagedAccountsInfo();
			IAdmKeyValuePair[] unmanagedAccounts = unmanagedAccountsInfo.GetUnmanagedAccounts(propertiesToLoad);
			if (unmanagedAccounts == null)
			{
				// A null list from the store is treated as empty.
				return Array.Empty<DirectoryObjectDto>();
			}

			var unmanagedAccountDtos = new List<DirectoryObjectDto>();
			foreach (IAdmKeyValuePair keyValuePair in unmanagedAccounts)
			{
				// Entries whose value is not an AdmSearchResult are skipped without error.
				var unmanagedAccountInfo = keyValuePair.Value as AdmSearchResult;
				if (unmanagedAccountInfo != null)
				{
					unmanagedAccountDtos.Add(directoryObjectDtoFactory.CreateObject(unmanagedAccountInfo));
				}
			}

			return unmanagedAccountDtos.ToArray();
		}

		public int GetCount()
		{
			var unmanagedAccountsInfo = GetUnmanagedAccountsInfo();
			// No properties are requested, since only the count is used.
			IAdmKeyValuePair[] unmanagedAccounts = unmanagedAccountsInfo.GetUnmanagedAccounts(null);
			return unmanagedAccounts?.Length ?? 0;
		}

		public override void Set(DirectoryObjectDto[] value)
		{
			throw new NotSupportedException();
		}

		public void Update(Guid[] guidsToAdd, Guid[] guidsToRemove)
		{
			var unmanagedAccountSids = new HashSet<Sid>();

			IAdmUnmanagedAccountsInfo unmanagedAccountsInfo = GetUnmanagedAccountsInfo();
			// Each pair's key is parsed as the account's SID string, and objectGuid is loaded for
			// matching against guidsToRemove.
			IAdmKeyValuePair[] unmanagedAccounts = unmanagedAccountsInfo.GetUnmanagedAccounts(new string[]
			{
				"objectSid",
				"objectGuid"
			});
			if (unmanagedAccounts != null && unmanagedAccounts.Length > 0)
			{
				foreach (IAdmKeyValuePair unmanagedAccount in unmanagedAccounts)
				{
					// This direct cast requires every entry value to be an AdmSearchResult, unlike
					// Get, which skips other values.
					var accountAdmSearchResult = (AdmSearchResult)unmanagedAccount.Value;

					// Skip the accounts listed in guidsToRemove
					if (guidsToRemove != null && guidsToRemove.Length > 0)
					{
						// When removals are requested, an account without an objectGuid cannot be
						// matched and is kept in the list.
						Guid? accountGuid = accountAdmSearchResult.GetGuidValue("objectGuid");
						if (accountGuid == null)
						{
							unmanagedAccountSids.Add(new Sid(unmanagedAccount.Key));
							continue;
						}
						bool removeAccount = false;
						bool isAccountGuidDefined = accountGuid.HasValue;
						foreach (Guid guid in guidsToRemove)
						{
							if (isAccountGuidDefined && guid == accountGuid.Value)
							{
								removeAccount = true;
								break;
							}
						}
						if (removeAccount)
						{
							continue;
						}
					}
					// This point is reached when no removals were requested or the GUID matched
					// none of them.
					unmanagedAccountSids.Add(new Sid(unmanagedAccount.Key));
				}
			}

			if (guidsToAdd != null && guidsToAdd.Length > 0)
			{
				// Find the SIDs of the accounts listed in guidsToAdd
				object[] guidValues = new object[guidsToAdd.Length];
				for (int i = 0; i < guidsToAdd.Length; i++)
				{
					// GUIDs are turned into byte arrays for the objectGuid search.
					guidValues[i] = guidsToAdd[i].ToByteArray();
				}

				// The search looks everywhere without caching and loads only objectSid. A GUID
				// that matches no object adds nothing.
				var searcher = DirectorySearcherBuilder.Everywhere()
					.DoNotCacheResults()
					.SearchResultSourceFactory(new ObjectGuidSearchResultSourceFactory(guidValues, false))
					.AddPropertiesToLoad(new string[] { "objectSid" })
					.Build();

				foreach (AdmSearchResult accountAdmSearchResult in searcher)
				{
					Sid accountSid = accountAdmSearchResult.GetSidValue("objectSid");
					// Found objects without a SID are skipped.
					if (accountSid != null)
					{
						unmanagedAccountSids.Add(accountSid);
					}
				}
			}

			// The set is copied into an array in the set's enumeration order.
			string[] unmanagedAccountSidStrs = new string[unmanagedAccountSids.Count];
			int iAccountSid = 0;
			foreach (Sid accountSid in unmanagedAccountSids)
			{
				unmanagedAccountSidStrs[iAccountSid++] = accountSid.ToString();
			}

			// The whole list is replaced. For example, if the stored list is A and B, B is removed
			// and C is added, the result is A and C.
			unmanagedAccountsInfo.SetUnmanagedAccounts(unmanagedAccountSidStrs);
		}

		private IAdmUnmanagedAccountsInfo GetUnmanagedAccountsInfo()
		{
			AdsPath configSetPath = AdmConfigurationSetSettings.ConfigurationSetSettingsPath;
			// The configuration set settings object is cast to IAdmUnmanagedAccountsInfo to read
			// and write the list.
			return (IAdmUnmanagedAccountsInfo)BindToObject(configSetPath);
		}
	}
}
