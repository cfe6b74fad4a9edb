/*
 * Decides whether authentication tickets are revoked, using invalidation objects stored one level
 * below a directory container and a per-account in-memory cache. Callers revoke one ticket id or
 * every SAML ticket from a provider issued until now; each revocation is written to the directory
 * and, if the account is cached, applied to the cache at once. IsTicketInvalid checks expiry, then
 * the account cache, falling back to directory searches and memorizing the answer. A four-minute
 * timer drops idle accounts, refreshes cached ones by uSNChanged when several servers exist, and
 * periodically deletes expired invalidation objects.
 */
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.AccessControl.Auth;

internal sealed class AuthenticationTicketInvalidationManager : IAuthenticationTicketInvalidationManager, IDisposable
{
	internal static readonly TimeSpan UpdateCacheInterval = TimeSpan.FromMinutes(4);

	/// <summary>
	/// Default idle lifetime: an account not checked for longer than this is evicted at the next
	/// timer run.
	/// </summary>
	internal static readonly TimeSpan IdleCacheItemDefaultLifetime = TimeSpan.FromMinutes(5);

	internal static readonly TimeSpan RemoveOutDatedInvalidationInterval = TimeSpan.FromHours(2);

	internal const string SamlTicketsInvalidationElement = "samlTicketsInvalidation";

	/// <summary>
	/// Invalidation objects live directly under this container in the replicated partition; the
	/// singleton uses it as baseObjectPath.
	/// </summary>
	internal static readonly AdsPath InvalidationContainerPath = Backend.BackendInfo.Instance.ReplicatedPartition.PartitionPath.CreateChildPath("CN=Auth Ticket Invalidations");

	private static readonly object instanceSyncRoot = new();

	/// <summary>
	/// isDisposed changes from 0 to this value once, through Interlocked.Exchange in Dispose.
	/// </summary>
	private const int isDisposedValue = 1;

	private static AuthenticationTicketInvalidationManager instance;

	private readonly IDisposable timer;
	private readonly IAdamInfrastructureQueries adamInfrastructureQueries;
	private readonly TimeSpan idleCacheItemLifetime;

	private readonly AdsPath baseObjectPath;
	/// <summary>
	/// Keyed by account SID; the dictionary is guarded by locking on itself, while each entry
	/// guards its own state by locking on the entry.
	/// </summary>
	private readonly Dictionary<Sid, AccountInvalidationCache> cacheMap = [];

	private int isDisposed;

	/// <summary>
	/// Set only after a full removal pass succeeds, so after a failed or interrupted pass the next
	/// timer run tries again.
	/// </summary>
	private DateTime removeOutDatedInvalidationsLastTime;

	/// <summary>
	/// Set by Init and bound by GetInvalidationContainer, so Init must run before either Invalidate
	/// method.
	/// </summary>
	private AdmSearchResult baseContainerSearchResult;

	public AuthenticationTicketInvalidationManager(AdsPath baseObjectPath, ITimerFactory timerFactory, IAdamInfrastructureQueries adamInfrastructureQueries, TimeSpan idleCacheItemLifetime)
	{
		this.baseObjectPath = baseObjectPath;
		// The timer starts here, so UpdateCache can run every four minutes from the moment the
		// object exists, before Init.
		this.timer = timerFactory.Create(UpdateCache, UpdateCacheInterval, false);
		this.adamInfrastructureQueries = adamInfrastructureQueries;
		this.idleCacheItemLifetime = idleCacheItemLifetime;
	}

	public bool IsTicketInvalid(AuthenticationTicketInfo ticketInfo)
	{
		// An expired ticket is invalid without touching the cache or the directory.
		if (ticketInfo.ExpiresAtUtc <= DateTime.UtcNow)
		{
			return true;
		}

		var sid = ticketInfo.UserInfo.SidInternal;
		AccountInvalidationCache accountCache;
		lock (cacheMap)
		{
			cacheMap.TryGetValue(sid, out accountCache);
		}

		if (accountCache != null)
		{
			return GetStatusFromCache(ticketInfo, accountCache);
		}

		// On a miss all of the account's invalidations are read outside the lock (no uSN filter),
		// so this directory work does not block other accounts.
		var invalidationsData = FetchAccountInvalidationsData(sid, null);

		lock (cacheMap)
		{
			// Another thread may have cached the account meanwhile; its entry is kept and these
			// fetched data are discarded.
			if (!cacheMap.TryGetValue(sid, out accountCache))
			{
				accountCache = new AccountInvalidationCache(invalidationsData);
				cacheMap.Add(sid, accountCache);
			}
		}

		return GetStatusFromCache(ticketInfo, accountCache);
	}

	public void InvalidateTicket(Sid accountSid, string ticketId)
	{
		// An existing invalidation for this ticket id, under any account, makes the call do
		// nothing.
		if (HasTicketIdInvalidation(ticketId))
		{
			return;
		}

		var container = GetInvalidationContainer();
		var rdn = CreateTicketIdInvalidationRdn(accountSid);
		var invalidation = (IAdmObject)container.Create("adm-AuthTicketIdInvalidation", rdn);
		PutInvalidationCommonProperties(invalidation, accountSid);
		invalidation.Put("adm-AuthTicketId", ticketId);

		try
		{
			invalidation.SetInfo();
		}
		catch (COMException ex)
		{
			// A failed save is only logged; the cache update below still runs, so this process
			// treats the ticket as invalid either way.
			Daldalio.Adaxes.Logger.Log(LogMessagesService.ErrorSaveAuthTicketInvalidation, new LogMessageOptions() { Exception = ex });
		}

		lock (cacheMap)
		{
			// Only an account already cached is updated; an uncached one reads the new object from
			// the directory on its first check.
			if (cacheMap.TryGetValue(accountSid, out var accountCache))
			{
				accountCache.AddInvalidStatusFor(ticketId);
			}
		}
	}

	/// <summary>
	/// Revokes every ticket issued up to now that carries a SAML application from the given
	/// provider entity id, storing the rule as serialized XML.
	/// </summary>
	public void InvalidateSamlTickets(Sid accountSid, string samlProviderEntityId)
	{
		var container = GetInvalidationContainer();
		var rdn = CreateTicketIdInvalidationRdn(accountSid);
		var invalidation = (IAdmObject)container.Create("adm-AuthTicketCustomInvalidation", rdn);
		PutInvalidationCommonProperties(invalidation, accountSid);

		var samlTicketsInvalidation = new SamlTicketsInvalidationDocument
		{
			IssuedBefore = DateTime.UtcNow,
			IssuedBy = samlProviderEntityId,
		};

		var serializedDoc = XmlSerializationHelper.SerializeObjectByXmlSerializer(samlTicketsInvalidation);
		invalidation.Put("adm-SerializedXmlData", serializedDoc);

		try
		{
			invalidation.SetInfo();
		}
		catch (COMException ex)
		{
			Daldalio.Adaxes.Logger.Log(LogMessagesService.ErrorSaveAuthTicketInvalidation, new LogMessageOptions() { Exception = ex });
		}

		lock (cacheMap)
		{
			if (cacheMap.TryGetValue(accountSid, out var accountCache))
			{
				// The cache receives a rule with the same values as the saved document, so local
				// checks agree with what other servers deserialize.
				var cache = new SamlTicketsInvalidation(samlTicketsInvalidation.IssuedBy, samlTicketsInvalidation.IssuedBefore);
				accountCache.AddCustomInvalidation(cache);
			}
		}
	}

	public void Dispose()
	{
		// Exchange returns the previous value, so only the first call disposes the timer; loops in
		// UpdateCache and RemoveOutDatedInvalidations poll IsDisposed to stop early.
		if (Interlocked.Exchange(ref isDisposed, isDisposedValue) == isDisposedValue)
		{
			return;
		}

		timer.Dispose();
	}

	/// <summary>
	/// Lazily creates the process-wide instance with double-checked locking; the shutdown handler
	/// is attached once, together with the assignment.
	/// </summary>
	public static AuthenticationTicketInvalidationManager Instance
	{
		get
		{
			if (instance == null)
			{
				lock (instanceSyncRoot)
				{
					if (instance == null)
					{
						var instanceCopy = new AuthenticationTicketInvalidationManager(
							InvalidationContainerPath,
							new TimerFactory(),
							AdamInfrastructureQueries.Instance,
							IdleCacheItemDefaultLifetime);
						Thread.MemoryBarrier(); // ensure instance is not assigned before the constructor finishes
						instance = instanceCopy;

						// Stop the cache updating process when the service about to shut down.
						Initializer.ServiceShuttingDown += Initializer_ServiceShuttingDown;
					}
				}
			}

			return instance;
		}
	}

	private bool IsDisposed => isDisposedValue == Volatile.Read(ref isDisposed);

	/// <summary>
	/// Finds the base container, creating it when missing, then deletes expired invalidations; a
	/// creation failure becomes an InitializationException naming the container.
	/// </summary>
	public void Init()
	{
		baseContainerSearchResult = GetBaseContainerSearchResult();
		if (baseContainerSearchResult == null)
		{
			try
			{
				AdsiHelper.EnsureObjectExists(baseObjectPath, "adm-AuthTicketInvalidationContainer", null);
			}
			catch (Exception ex)
			{
				var baseObjectName = ObjectNameHelper.GetConfigObjectNameForErrorMessage(baseObjectPath);
				throw new InitializationException(string.Format(Strings.ErrorFailedToCreateContainerTemplate, baseObjectName), ex);
			}

			// The search is repeated so the stored result refers to the newly created object.
			baseContainerSearchResult = GetBaseContainerSearchResult();
		}

		RemoveOutDatedInvalidations();
	}

	private AdmSearchResult GetBaseContainerSearchResult()
	{
		var infraAdmSearch = DirectorySearcherBuilder.Default(baseObjectPath)
			.Scope(ADS_SCOPEENUM.ADS_SCOPE_BASE)
			.AddPropertiesToLoad("objectClass", "objectGuid")
			.Build();

		try
		{
			using var enumerator = infraAdmSearch.ExecuteSearch();

			var searchResults = enumerator.FetchAll();
			if (searchResults.Length == 0)
			{
				return null;
			}

			return searchResults[0];
		}
		catch (COMException ex)
		{
			// A missing base object yields null, which makes Init create it; any other COM error
			// propagates.
			if (ex.HResult == ComHresult.FromWin32(8240))
			{
				// Means "ERROR_DS_NO_SUCH_OBJECT"
				return null;
			}

			throw;
		}
	}

	private IADsContainer GetInvalidationContainer()
	{
		var baseObject = AdmObjectBinder.BindToObject(baseContainerSearchResult);
		return (IADsContainer)baseObject;
	}

	/// <summary>
	/// Every invalidation stores the account SID in binary form and a deletion time; e.g. with a
	/// 10-minute replication interval, an object written at 08:00 UTC becomes deletable at 08:00 +
	/// 720 + 10 + 4 minutes = 20:14 UTC.
	/// </summary>
	private static void PutInvalidationCommonProperties(IAdmObject invalidation, Sid accountSid)
	{
		// Account object Sid
		var accountSidBinary = new byte[accountSid.BinaryLength];
		accountSid.GetBinaryForm(accountSidBinary, 0);
		invalidation.Put("adm-AuthTicketAccountSid", accountSidBinary);

		// Object deletion time
		DateTime deletionTime;

		DateTime nowUtcWithClockTolerance = DateTime.UtcNow.AddMinutes(720);
		nowUtcWithClockTolerance = nowUtcWithClockTolerance.Add(Backend.BackendInfo.Instance.CalculateReplicationInterval());

		// To track the objects on the replica we must take a cache update interval as well.
		deletionTime = nowUtcWithClockTolerance.Add(UpdateCacheInterval);

		invalidation.Put("adm-WhenCanBeDeleted", deletionTime);
	}

	/// <summary>
	/// With lastUsnChanged null every invalidation for the SID is returned; otherwise only newer
	/// ones, e.g. 1500 returns objects with uSNChanged 1501 and above.
	/// </summary>
	private AccountInvalidationsData FetchAccountInvalidationsData(Sid accountSid, long? lastUsnChanged)
	{
		var baseSidFilter =
			new SimpleCriteriaItem
			{
				Property = "adm-AuthTicketAccountSid",
				Operator = "eq",
				Values = { accountSid }
			};

		SimpleCriteriaItem usnFilter = null;
		if (lastUsnChanged != null)
		{
			usnFilter =
				new SimpleCriteriaItem
				{
					Property = "uSNChanged",
					Operator = "gt",
					Values = { lastUsnChanged.Value }
				};
		}

		CriteriaItem filter;
		if (usnFilter != null)
		{
			filter = new CompoundCriteriaItem { LogicalOperator = LogicalOperator.And };
			((CompoundCriteriaItem)filter).Items.Add(baseSidFilter);
			((CompoundCriteriaItem)filter).Items.Add(usnFilter);
		}
		else
		{
			filter = baseSidFilter;
		}

		var criteria = new Directory.Criteria.Criteria()
			.AddType("*", filter);

		var change = DirectorySearcherBuilder.Default(baseObjectPath)
			.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
			.AddPropertiesToLoad("uSNChanged", "adm-SerializedXmlData")
			.Criteria(criteria)
			.Build();

		// LastUsnChanged starts at 0 and stays 0 when nothing matches, which ApplyData then
		// ignores.
		var res = new AccountInvalidationsData();

		foreach (var invalidation in change)
		{
			if (invalidation.ContainsProperty("uSNChanged"))
			{
				// The highest uSNChanged seen becomes the starting point of this account's next
				// incremental fetch.
				var usn = (long)AdmSearchResult.ExtractValue(invalidation, "uSNChanged");
				if (usn > res.LastUsnChanged)
				{
					res.LastUsnChanged = usn;
				}
			}

			if (invalidation.ContainsProperty("adm-SerializedXmlData"))
			{
				// Sure, we do not support other custom invalidations except ones related to SAML for now.

				var xmlData = (string)AdmSearchResult.ExtractValue(invalidation, "adm-SerializedXmlData");

				try
				{
					var xmlDoc = XmlSerializationHelper.DeserializeObjectByXmlSerializer<SamlTicketsInvalidationDocument>(xmlData);
					// Documents without a provider or with a default IssuedBefore are skipped, and
					// unparsable ones are swallowed below; neither adds a rule nor sets
					// HasTicketIdInvalidations.
					if (string.IsNullOrEmpty(xmlDoc.IssuedBy) || xmlDoc.IssuedBefore == DateTime.MinValue)
					{
						continue;
					}

					var customInvalidation = new SamlTicketsInvalidation(xmlDoc.IssuedBy, xmlDoc.IssuedBefore);
					res.AddCustomInvalidation(customInvalidation);
				}
				catch (Exception)
				{
					// Just ignore for now
				}
			}
			else
			{
				// Means "adm-AuthTicketId" or its another new less frequently used siblings
				res.HasTicketIdInvalidations = true;
			}
		}

		return res;
	}

	/// <summary>
	/// A memorized answer or a matching custom rule decides at once; otherwise one directory search
	/// for the ticket id settles it and the result is memorized.
	/// </summary>
	private bool GetStatusFromCache(AuthenticationTicketInfo ticketInfo, AccountInvalidationCache accountCache)
	{
		var statusFromCacheMaybe = accountCache.IsTicketInvalid(ticketInfo);
		if (statusFromCacheMaybe.HasValue)
		{
			return statusFromCacheMaybe.Value;
		}

		var hasTicketIdInvalidation = HasTicketIdInvalidation(ticketInfo.Id);
		return accountCache.SetInvalidationStatus(ticketInfo.Id, hasTicketIdInvalidation);
	}

	private bool HasTicketIdInvalidation(string ticketId)
	{
		// Stops at one match and loads no attributes, since only existence matters; the filter is
		// the ticket id alone, not the account.
		var searcher = DirectorySearcherBuilder.Default(baseObjectPath)
			.SizeLimit(1)
			.DoNotLoadProperties()
			.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
			.Criteria(Directory.Criteria.Criteria.Create("adm-AuthTicketId", ticketId, "*"))
			.Build();

		using var enumerator = searcher.ExecuteSearch();

		try
		{
			// A failed search is passed to the caller, so no status is cached for the ticket.
			return enumerator.FetchAll().Length != 0;
		}
		catch (Exception)
		{
			throw;
		}
	}

	/// <summary>
	/// Deletes every invalidation whose adm-WhenCanBeDeleted lies before now, stopping between
	/// deletions once disposed; any error is logged and leaves the last-run time unchanged.
	/// </summary>
	private void RemoveOutDatedInvalidations()
	{
		try
		{
			var filter =
				new SimpleCriteriaItem
				{
					Property = "adm-WhenCanBeDeleted",
					Operator = "lt",
					Values = { DateTime.UtcNow }
				};

			var criteria = new Directory.Criteria.Criteria()
				.AddType("*", filter);

			var change = DirectorySearcherBuilder.Default(baseObjectPath)
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
				.Criteria(criteria)
				.DoNotLoadProperties()
				.Build();

			foreach (var invalidation in change)
			{
				AdsiHelper.DeleteEntryIfExist(invalidation.AdsPath);

				if (IsDisposed)
				{
					return;
				}
			}

			removeOutDatedInvalidationsLastTime = DateTime.Now;
		}
		catch (Exception ex)
		{
			Daldalio.Adaxes.Logger.Log(LogMessagesService.ErrorDeleteOutdatedAuthTicketInvalidations, new LogMessageOptions() { Exception = ex });
		}
	}

	private static string CreateTicketIdInvalidationRdn(Sid accountSid)
	{
		return "cn=" + accountSid + ":" + DateTime.UtcNow.Ticks;
	}

	private void UpdateCache()
	{
		try
		{
			// Removal therefore runs at most about every two hours, riding on the four-minute
			// timer.
			if (removeOutDatedInvalidationsLastTime + RemoveOutDatedInvalidationInterval < DateTime.Now)
			{
				RemoveOutDatedInvalidations();
			}

			var servers = adamInfrastructureQueries.GetInstancesDnsHostNames();
			// With a single directory instance no incremental refresh is fetched; cached accounts
			// then change only through this object's own Invalidate calls.
			var isMultiDC = servers.Length > 1;

			var scheduledSidsForUpdate = new List<KeyValuePair<Sid, AccountInvalidationCache>>();
			lock (cacheMap)
			{
				var keysForRemoving = new List<Sid>();
				foreach (var entry in cacheMap)
				{
					// Eviction uses the last check time; with the default five minutes an account
					// unchecked since 10:00 is dropped by the first run after 10:05.
					if (entry.Value.LastUsageTime + idleCacheItemLifetime < DateTime.Now)
					{
						keysForRemoving.Add(entry.Key);
						continue;
					}

					if (isMultiDC)
					{
						scheduledSidsForUpdate.Add(entry);
					}
				}

				foreach (var item in keysForRemoving)
				{
					cacheMap.Remove(item);
				}
			}

			// Entries were copied out under the lock, so the directory searches here run without
			// holding it.
			foreach (var entry in scheduledSidsForUpdate)
			{
				if (IsDisposed)
				{
					return;
				}

				var invalidationsData = FetchAccountInvalidationsData(entry.Key, entry.Value.LastUsnChanged);
				entry.Value.ApplyData(invalidationsData);
			}
		}
		catch (Exception ex)
		{
			Daldalio.Adaxes.Logger.Log(LogMessagesService.ErrorUpdateCacheAuthTicketInvalidations, new LogMessageOptions() { Exception = ex });
		}
	}

	private static void Initializer_ServiceShuttingDown(object sender, EventArgs e)
	{
		Instance.Dispose();
	}

	/// <summary>
	/// Per-account state: the highest uSN applied, custom rules such as SAML revocations, and
	/// memorized per-ticket answers where true means invalid and false valid; every member locks on
	/// the instance.
	/// </summary>
	private class AccountInvalidationCache
	{
		private const int sessionStatusMapLimit = 32;

		private List<CustomTicketInvalidation> customInvalidations;

		private long lastUsnChanged;

		private DateTime lastUsageTime = DateTime.Now;

		private readonly Dictionary<string, bool> sessionStatusMap = new Dictionary<string, bool>(StringComparer.Ordinal);

		public AccountInvalidationCache(AccountInvalidationsData data)
		{
			this.lastUsnChanged = data.LastUsnChanged;

			if (data.CustomInvalidations != null)
			{
				customInvalidations = [.. data.CustomInvalidations];
			}
		}

		public DateTime LastUsageTime
		{
			get
			{
				lock (this)
				{
					return lastUsageTime;
				}
			}
		}

		public long LastUsnChanged
		{
			get
			{
				lock (this)
				{
					return lastUsnChanged;
				}
			}
		}

		public void ApplyData(AccountInvalidationsData data)
		{
			lock (this)
			{
				// Data not newer than what was already applied are ignored, including an empty
				// fetch whose LastUsnChanged is 0.
				if (data.LastUsnChanged <= lastUsnChanged)
				{
					return;
				}

				lastUsnChanged = data.LastUsnChanged;

				if (data.HasTicketIdInvalidations || data.CustomInvalidations != null)
				{
					// It is pretty hard to distinguish what ticket Id is changed, so we will just remove all truthy statuses
					RemoveValidTicketStatusesUnsafe();
				}

				if (data.CustomInvalidations != null)
				{
					if (customInvalidations == null)
					{
						customInvalidations = [.. data.CustomInvalidations];
					}
					else
					{
						customInvalidations.AddRange(data.CustomInvalidations);
					}
				}
			}
		}

		public void AddInvalidStatusFor(string ticketId)
		{
			lock (this)
			{
				// Marks the ticket invalid unconditionally, replacing any memorized valid answer.
				sessionStatusMap[ticketId] = true;
			}
		}

		public void AddCustomInvalidation(CustomTicketInvalidation invalidation)
		{
			lock (this)
			{
				if (customInvalidations == null)
				{
					customInvalidations = [];
				}

				customInvalidations.Add(invalidation);
				// Memorized valid answers are dropped so those tickets are checked against the new
				// rule; invalid answers stay.
				RemoveValidTicketStatusesUnsafe();
			}
		}

		public bool? IsTicketInvalid(AuthenticationTicketInfo ticketInfo)
		{
			lock (this)
			{
				// Each check refreshes the usage time that UpdateCache uses for eviction.
				lastUsageTime = DateTime.Now;

				if (sessionStatusMap.TryGetValue(ticketInfo.Id, out var ticketIsInvalid))
				{
					return ticketIsInvalid;
				}

				// EvaluateStatus returns only true or null, so this path memorizes only invalid
				// answers; null tells the caller to search the directory.
				var ticketIsInvalidMaybe = EvaluateStatus(ticketInfo);
				if (ticketIsInvalidMaybe != null)
				{
					ClearStatusMapIfLimitReachedUnsafe();
					sessionStatusMap.Add(ticketInfo.Id, ticketIsInvalidMaybe.Value);
				}

				return ticketIsInvalidMaybe;
			}
		}

		/// <summary>
		/// Merges a directory result into the memo with invalid winning: a memorized true stays
		/// true even when status is false, and a memorized false becomes true.
		/// </summary>
		public bool SetInvalidationStatus(string ticketId, bool status)
		{
			lock (this)
			{
				if (sessionStatusMap.TryGetValue(ticketId, out var memorizedValue))
				{
					if (memorizedValue != status)
					{
						// If no invalidation for a ticket is found, the ticket is considered valid.
						// However, an invalidation may come later (as we update the cache frequently)
						if (!memorizedValue && status)
						{
							sessionStatusMap[ticketId] = true;
							return true;
						}
					}

					return memorizedValue;
				}

				ClearStatusMapIfLimitReachedUnsafe();
				sessionStatusMap.Add(ticketId, status);
				return status;
			}
		}

		/// <summary>
		/// A ticket matched by any custom rule is invalid; no match proves nothing, because
		/// ticket-id invalidations are not held here.
		/// </summary>
		private bool? EvaluateStatus(AuthenticationTicketInfo ticketInfo)
		{
			if (customInvalidations != null)
			{
				foreach (var invalidation in customInvalidations)
				{
					if (invalidation.IsTicketInvalid(ticketInfo))
					{
						return true;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Removes entries whose value is false, so those tickets get a fresh check; entries
		/// marking tickets invalid are kept.
		/// </summary>
		private void RemoveValidTicketStatusesUnsafe()
		{
			var invalidStatuses = new List<string>();
			foreach (var entry in sessionStatusMap)
			{
				if (entry.Value == false)
				{
					invalidStatuses.Add(entry.Key);
				}
			}

			foreach (var invalid in invalidStatuses)
			{
				sessionStatusMap.Remove(invalid);
			}
		}

		private void ClearStatusMapIfLimitReachedUnsafe()
		{
			// Clears everything once more than 32 entries exist; e.g. at 33 entries the next add
			// starts over at 1, and later checks refill it.
			if (sessionStatusMap.Count > sessionStatusMapLimit)
			{
				sessionStatusMap.Clear();
			}
		}
	}

	// Obtained changes of a single account.
	private class AccountInvalidationsData
	{
		/// <summary>
		/// Highest uSNChanged among the returned objects, or 0 when none.
		/// </summary>
		public long LastUsnChanged { get; set; }

		public bool HasTicketIdInvalidations { get; set; }

		/// <summary>
		/// Null rather than empty when no custom rule was found; callers test for null.
		/// </summary>
		public IEnumerable<CustomTicketInvalidation> CustomInvalidations => customInvalidations;

		public void AddCustomInvalidation(CustomTicketInvalidation invalidation)
		{
			customInvalidations ??= [];
			customInvalidations.Add(invalidation);
		}

		private List<CustomTicketInvalidation> customInvalidations;
	}

	private abstract class CustomTicketInvalidation
	{
		public abstract bool IsTicketInvalid(AuthenticationTicketInfo ticketInfo);
	}

	private class SamlTicketsInvalidation : CustomTicketInvalidation
	{
		private readonly string issuedBy;
		private readonly DateTime issuedBefore;

		public SamlTicketsInvalidation(string issuedBy, DateTime issuedBefore)
		{
			this.issuedBy = issuedBy;
			this.issuedBefore = issuedBefore;
		}

		public override bool IsTicketInvalid(AuthenticationTicketInfo ticketInfo)
		{
			// Only tickets issued at or before issuedBefore can match; e.g. with a rule at 10:00,
			// a ticket issued 09:59 with a matching SAML app is invalid and one issued 10:01 is
			// not.
			if (ticketInfo.IssuedAtUtc > issuedBefore)
			{
				// The ticket is created after the invalidation.
				return false;
			}

			foreach (var app in ticketInfo.Applications)
			{
				// SAML-type applications are cast to SamlAuthTicketApplicationInfo, and the
				// provider entity id is compared ignoring case.
				if (app.Value.AuthType == AuthenticationType.Saml)
				{
					var samlApp = (SamlAuthTicketApplicationInfo)app.Value;
					if (StringComparer.OrdinalIgnoreCase.Equals(issuedBy, samlApp.ProviderEntityId))
					{
						return true;
					}
				}
			}


			return false;
		}
	}
}
