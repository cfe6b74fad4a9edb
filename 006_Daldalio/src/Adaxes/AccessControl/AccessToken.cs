using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.AccessControl
{
	/// <summary>
	/// Contains information about groups to which a user belongs for creating access tokens.
	/// </summary>
	[XmlSchemaProvider("GetSchema")]
	public sealed class AccessToken : IXmlSerializable
	{
		#region constructors

		/// <summary>
		/// Creates a blank instance of the class. Required for serialization.
		/// </summary>
		public AccessToken()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AccessToken"/> class.
		/// </summary>
		/// <param name="user">The security ID of the user for whom to initialize access token.</param>
		/// <exception cref="ArgumentNullException">Parameter <paramref name="user"/> is <c>null</c>.</exception>
		/// <remarks>The constructor will try to get the user, his or her sync partner (if any) and parent groups.</remarks>
		public AccessToken(Sid user) : this()
		{
			if (user == null)
				throw new ArgumentNullException(attrUser);

			// User info comes first because all three build steps read the user and sync partner
			// from it.
			userInfo = new AccessTokenUserInfo(user, this);

			globalGroups = BuildGlobalGroups(userInfo);
			// Backend global groups depend on the global groups, and local groups depend on both,
			// so this order must be kept.
			backendGlobalGroups = BuildBackendGlobalGroups(userInfo, globalGroups);
			localGroups = BuildLocalGroups(userInfo, globalGroups, backendGlobalGroups);
		}

		#endregion

		/// <summary>
		/// Returns an <see cref="XmlSchema"/> that describes the XML representation of the object 
		/// that is produced by the <see cref="IXmlSerializable.WriteXml"/> method
		/// and consumed by the <see cref="IXmlSerializable.ReadXml"/> method.
		/// </summary>
		/// <returns>The <see cref="XmlSchema"/> that describes the XML representation.
		/// This is not supported by this class. The method always throws an exception.</returns>
		/// <exception cref="NotSupportedException">Always.</exception>
		public XmlSchema GetSchema()
		{
			// Schema is supplied by the static GetSchema named in XmlSchemaProvider, not by this
			// method.
			throw new NotSupportedException();
		}

		#region public methods

		/// <summary>
		/// Gets the security ID of the user for which this access token was built.
		/// </summary>
		public Sid UserSid
		{
			get { return userInfo.UserSid; }
		}

		/// <summary>
		/// Gets a value that indicates whether the user is authenticated. A user is considered authenticated if it was retrieved from a managed domain.
		/// </summary>
		/// <value>A <see cref="bool"/> value that indicates whether the user is authenticated.</value>
		public bool IsAuthenticated
		{
			get { return userInfo.IsUserFromManagedDomains(); }
		}

		/// <summary>
		/// Gets a value that indicates whether the user is an internal trustee, i.e. an Lorverio account.
		/// </summary>
		/// <value>A <see cref="bool"/> value that indicates whether the user is an internal trustee.</value>
		public bool IsInternalTrustee
		{
			get { return userInfo.IsUserInternalTrustee(); }
		}

		internal AccessTokenUserInfo UserInfo
		{
			get { return userInfo; }
		}

		/// <summary>
		/// Gets the user for whom this access token was built.
		/// </summary>
		/// <returns>The user object.</returns>
		public IAdmObject GetUser()
		{
			return userInfo.GetUser();
		}

		/// <summary>
		/// Gets a value that indicates whether this object represents current information about current user.
		/// </summary>
		/// <returns><c>true</c> if information about the user's memberships has not changed since the moment when the object was created; otherwise, <c>false</c>.</returns>
		/// <remarks>This method will compare information stored in this object with the user's memberships retrieved as of the time when the method is called.
		/// This makes the method a fairly expensive one that should be called only when updated information is required.</remarks>
		public bool IsUpToDate()
		{
			// A COM failure during the rebuild is reported as out of date, so callers rebuild the
			// token instead of seeing an exception.
			try
			{
				CollectionEqualityComparer<Sid> comparer = new CollectionEqualityComparer<Sid>();

				AccessTokenUserInfo currentInfo = new AccessTokenUserInfo(userInfo.UserSid, this);
				// The sync partner is compared first because it feeds every later step; a change
				// there makes the token out of date without any group search.
				if (!Object.Equals(userInfo.UserSyncPartnerSid, currentInfo.UserSyncPartnerSid))
					return false;

				Sid[] currentGlobalGroups = BuildGlobalGroups(currentInfo);
				if (!comparer.AreEquivalent(globalGroups, currentGlobalGroups))
					return false;

				Sid[] currentBackendGlobalGroups = BuildBackendGlobalGroups(currentInfo, currentGlobalGroups);
				if (!comparer.AreEquivalent(backendGlobalGroups, currentBackendGlobalGroups))
					return false;

				Dictionary<string, Sid[]> currentLocalGroups = BuildLocalGroups(userInfo, currentGlobalGroups, currentBackendGlobalGroups);

				// Equal counts plus every current key found with equivalent contents means the two
				// dictionaries hold the same domains.
				if (currentLocalGroups.Count != localGroups.Count)
					return false;
				foreach (KeyValuePair<string, Sid[]> pair in currentLocalGroups)
				{
					Sid[] storedLocalGroups;
					if (!localGroups.TryGetValue(pair.Key, out storedLocalGroups))
						return false;

					if (!comparer.AreEquivalent(storedLocalGroups, pair.Value))
						return false;
				}
				return true;
			}
			catch (COMException)
			{
				// for example, if current user does not exist anymore
				return false;
			}
		}

		/// <summary>
		/// Returns all Sids contained in the access token.
		/// </summary>
		/// <returns>A <see cref="HashSet{Sid}"/> that contains all Sids which are in the token.</returns>
		public HashSet<Sid> BuildAllSids()
		{
			// The set removes SIDs found in more than one collection, for example a group that
			// appears under several domains.
			var allSids = new HashSet<Sid>() {userInfo.UserSid};
			if (userInfo.UserSyncPartnerSid != null)
				allSids.Add(userInfo.UserSyncPartnerSid);

			allSids.UnionWith(globalGroups);
			allSids.UnionWith(backendGlobalGroups);

			foreach (var localGroup in localGroups)
				allSids.UnionWith(localGroup.Value);

			return allSids;
		}

		/// <summary>
		/// Builds collection of Sids of global and universal groups to which focus objects are members of.
		/// </summary>
		/// <returns>SIDs of global and universal groups to which focus objects are members of.</returns>
		public IList<Sid> BuildGlobalAndUniversalGroups()
		{
			// Global and backend global groups are kept in separate arrays, so one SID can appear
			// twice in this list.
			List<Sid> allSids = new List<Sid>(globalGroups.Length + backendGlobalGroups.Length);
			allSids.AddRange(globalGroups);
			allSids.AddRange(backendGlobalGroups);
			return allSids.AsReadOnly();
		}

		/// <summary>
		/// Builds collection of Sids of domain local groups of a given managed domain to which focus objects are members of.
		/// </summary>
		/// <param name="domainName">Name of the managed domain. An empty string stands for the backend.</param>
		/// <returns>SIDs of local groups from <paramref name="domainName"/> to which focus objects are members.</returns>
		public IList<Sid> BuildLocalGroupsForDomain(string domainName)
		{
			if (domainName == null)
				throw new ArgumentNullException("domainName");

			// A non-empty name must be a managed domain that is operating; the empty name skips
			// the check and selects the backend.
			if (domainName.Length != 0 && !ManagedDomainServices.GetManagedDomain(domainName).Status.IsOperating)
				throw new InvalidDomainException(domainName, ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_INACTIVE);

			return new List<Sid>(GetLocalGroupsForDomain(domainName));
		}

		private Sid[] GetLocalGroupsForDomain(string domainName)
		{
			Sid[] result;
			// A domain that was skipped while building or loading gives an empty array rather than
			// an error.
			if (!localGroups.TryGetValue(domainName, out result))
				return Array.Empty<Sid>();

			return result;
		}

		#endregion

		#region private methods

		#region XML serialization

		private static void WriteGroups(XmlWriter writer, Sid[] groups)
		{
			foreach (Sid sid in groups)
				writer.WriteElementString(elementGroup, xmlNamespace, sid.ToString());
		}

		private static Sid[] ReadGroups(XmlReader reader)
		{
			List<Sid> result = new List<Sid>();
			// An empty element such as <globalGroups/> has no end tag, so ReadStartElement is
			// skipped and an empty array is returned.
			if (!reader.IsEmptyElement)
			{
				reader.ReadStartElement();

				// Stops at the first node that is not a group element in this namespace, which
				// leaves the reader on the section's end tag for the caller's next Read.
				while (reader.LocalName == elementGroup && reader.NamespaceURI == xmlNamespace && reader.NodeType == XmlNodeType.Element)
					result.Add(new Sid(reader.ReadElementString()));
			}

			return result.ToArray();
		}

		#endregion

		/// <summary>
		/// Builds collection of all well-known global groups and recursively adds groups with membership information.
		/// </summary>
		/// <param name="userInfo">Information about the user for whom to build token.</param>
		/// <returns>All global groups to which <paramref name="userInfo"/> belongs.</returns>
		private static Sid[] BuildGlobalGroups(AccessTokenUserInfo userInfo)
		{
			// Everyone is always in the token, even when the user cannot be found; Authenticated
			// Users is added only once the user object exists.
			HashSet<Sid> set = new HashSet<Sid>() {new Sid(WellKnownSidType.WorldSid, null)};

			IAdmObject user = userInfo.GetUser();
			// With no user object only the Everyone SID is returned, and no membership search is
			// made.
			if (user == null)
				return set.ToArray();

			set.Add(new Sid(WellKnownSidType.AuthenticatedUserSid, null));

			AddObjectParentGlobalAndUniversalGroups(user, set);

			// The sync partner's groups go into the same set, so groups shared by both appear
			// once.
			IAdmObject userSyncPartner = userInfo.GetUserSyncPartner();
			if (userSyncPartner != null)
				AddObjectParentGlobalAndUniversalGroups(userSyncPartner, set);

			return set.ToArray();
		}

		private static void AddObjectParentGlobalAndUniversalGroups(IAdmObject admObject, HashSet<Sid> set)
		{
			byte[][] tokenGroups;
			try
			{
				tokenGroups = AdsiHelper.GetAttributeValues<byte[]>(admObject, "tokenGroupsGlobalAndUniversal", false);
			}
			catch (COMException ex)
			{
				// A missing object is passed to the caller unchanged; any other failure to read
				// the attribute is logged and the groups are found by search instead.
				if (ex.HResult != ComHresult.FromWin32(errorDsNoSuchObject))
				{
					string objectName = ObjectNameHelper.GetObjectNameForErrorMessage(admObject);
					var enclosedPropertyName = FormattedMessageUtils.EnclosePropertyName("tokenGroupsGlobalAndUniversal", false);
					Logger.Log(messageTokenGroupsRetrievalFailed, objectName, enclosedPropertyName,
						new LogMessageOptions {Exception = ex});

					AddObjectParentGlobalAndUniversalGroupsViaSearch(admObject, set);
					return;
				}
				throw;
			}

			// A null result means the attribute has no values, which adds nothing.
			if (tokenGroups == null)
				return;

			HashSet<Sid> managedForestDomains = new HashSet<Sid>();
			foreach (ManagedDomain managedDomain in ManagedDomainServices.AllManagedDomains)
			{
				if (managedDomain.Status.IsOperating)
					managedForestDomains.Add(managedDomain.SecurityIdentifier);
			}

			foreach (byte[] sidBytes in tokenGroups)
			{
				Sid sid = new Sid(sidBytes, 0);

				// Non-account SIDs are always kept; account SIDs only when their domain is an
				// operating managed domain, so groups from unmanaged domains never enter the
				// token.
				if (!sid.IsAccountSid() || managedForestDomains.Contains(sid.AccountDomainSid))
					set.Add(sid);
			}
		}

		private static void AddObjectParentGlobalAndUniversalGroupsViaSearch(IAdmObject admObject, HashSet<Sid> set)
		{
			byte[][] groupGuids = AdsiHelper.GetAttributeValues<byte[]>(admObject, "adm-MemberOfGuid", false);
			// Without group GUIDs there is nothing to search for, which leaves the set unchanged.
			if (groupGuids == null || groupGuids.Length == 0)
				return;

			Dictionary<string, CompoundCriteriaItem> criteriaItems = new Dictionary<string, CompoundCriteriaItem>();
			criteriaItems.Add(elementGroup,
				new CompoundCriteriaItem {
					LogicalOperator = LogicalOperator.And,
					Items =
					{
						new SimpleCriteriaItem {
							Property = "adm-SearchAttrGroupType",
							Operator = "eq",
							Values = {"security"}
						},
						new SimpleCriteriaItem {
							Property = "adm-SearchAttrGroupType",
							Operator = "eq",
							ValueLogicalOperator = LogicalOperator.Or,
							Values = {"global", "universal"}
						},
						new SimpleCriteriaItem {
							Property = "objectGuid",
							Operator = "eq",
							ValueLogicalOperator = LogicalOperator.Or
						}.AddValues(groupGuids)
					}
				});

			// Searches across the managed forests and loads only objectSid, since only SIDs go
			// into the set.
			IEnumerable<AdmSearchResult> enumerable = InterForestQueries.FindObjects(new Criteria(criteriaItems), false,
				new string[] {"objectSid"});

			foreach (AdmSearchResult searchResult in enumerable)
			{
				Sid sid = searchResult.GetSidValue("objectSid");
				if (sid != null)
					set.Add(sid);
			}
		}

		/// <summary>
		/// Builds collection of all backend global groups.
		/// </summary>
		/// <param name="userInfo">Information about the user for whom to build token.</param>
		/// <param name="globalGroups">Global groups obtained for current user.</param>
		/// <returns>All backend global groups to which <paramref name="userInfo"/> belongs.</returns>
		private static Sid[] BuildBackendGlobalGroups(AccessTokenUserInfo userInfo, Sid[] globalGroups)
		{
			var allSids = new List<Sid>();

			// Capacity leaves room for the user and the sync partner on top of the global groups.
			var groupSids = new List<Sid>(globalGroups.Length + 2) { userInfo.UserSid };
			if (userInfo.UserSyncPartnerSid != null)
				groupSids.Add(userInfo.UserSyncPartnerSid);

			foreach (Sid globalGroup in globalGroups)
			{
				// Everyone and Authenticated Users are not real directory objects, so they are
				// left out of the foreign security principal search.
				if (!IsArtificialWellKnownSid(globalGroup))
					groupSids.Add(globalGroup);
			}

			List<string> memberDNs = new List<string>();
			// Global groups from managed domains appear in the backend only as foreign security
			// principals, so their DNs are found first and then used as members for the group
			// search.
			FindFspDNs(BackendInfo.Instance.Server, BackendInfo.Instance.ReplicatedPartition.PartitionDN, groupSids, memberDNs);

			HashSet<Sid> currentGlobalSids = new HashSet<Sid>();
			string[] groupTypes = new string[] {"global", "universal"};
			FindGroups(BackendInfo.Instance.Server, BackendInfo.Instance.ReplicatedPartition.PartitionDN, memberDNs, groupTypes, null, currentGlobalSids);
			allSids.AddRange(currentGlobalSids);

			return allSids.ToArray();
		}

		/// <summary>
		/// Builds collection of local groups to which the user belongs grouped by managed domain for which the groups are.
		/// </summary>
		/// <param name="userInfo">Information about the user for whom to build token.</param>
		/// <param name="globalGroups">Global groups to which the user and his or her sync partner belong. 
		/// This parameter should be an output from <see cref="BuildGlobalGroups"/> method.</param>
		/// <param name="backendGlobalGroups">Backend global groups to which the user and his or her sync partner belong. 
		/// This parameter should be an output from <see cref="BuildBackendGlobalGroups"/> method.</param>
		/// <returns>Dictionary where keys are managed domains and values are arrays of local, or domain local, group security IDs.</returns>
		private static Dictionary<string, Sid[]> BuildLocalGroups(AccessTokenUserInfo userInfo, Sid[] globalGroups, Sid[] backendGlobalGroups)
		{
			// Domain names are compared without regard to case, both here and in ReadXml.
			Dictionary<string, Sid[]> result = new Dictionary<string, Sid[]>(StringComparer.OrdinalIgnoreCase);

			// local groups from managed domains
			foreach (ManagedDomain managedDomain in ManagedDomainServices.AllManagedDomains)
			{
				// Only operating domains of the Ad directory type are searched; other domains get
				// no entry in the result.
				if (managedDomain.Status.IsOperating && managedDomain.DirectoryType == DirectoryType.OnPremise)
				{
					try
					{
						Sid[] localGroups = BuildDomainLocalGroups(userInfo, globalGroups, managedDomain);
						result.Add(managedDomain.Name, localGroups);
					}
					catch (COMException ex)
					{
						// skip domains that are currently unavailable
						if (ex.ErrorCode == ComHresult.FromWin32(errorDsUnavailable) ||
							ex.ErrorCode == ComHresult.FromWin32(errorDsServerDown))
							continue;

						throw;
					}
				}
			}

			// backend local groups
			Sid[] backendLocalGroups = BuildBackendLocalGroups(userInfo, globalGroups, backendGlobalGroups);
			// The backend is always present under the empty key; BuildLocalGroupsForDomain uses an
			// empty name to reach it.
			result.Add(String.Empty, backendLocalGroups);

			return result;
		}

		private static Sid[] BuildBackendLocalGroups(AccessTokenUserInfo userInfo, Sid[] globalGroups,
			Sid[] backendGlobalGroups)
		{
			var allSids = new List<Sid>();

			var groupSids = new List<Sid>(globalGroups.Length + 2) {userInfo.UserSid};
			if (userInfo.UserSyncPartnerSid != null)
				groupSids.Add(userInfo.UserSyncPartnerSid);

			foreach (Sid globalGroup in globalGroups)
			{
				if (!IsArtificialWellKnownSid(globalGroup))
					groupSids.Add(globalGroup);
			}

			List<string> memberDNs = new List<string>();
			FindFspDNs(BackendInfo.Instance.Server,
				BackendInfo.Instance.ReplicatedPartition.PartitionDN, groupSids, memberDNs);
			// Backend global groups are backend objects themselves, so their DNs are looked up
			// directly by SID and added to the member list; this lets local groups that contain
			// them be found.
			FindDNsBySids(BackendInfo.Instance.Server, BackendInfo.Instance.ReplicatedPartition.PartitionDN, backendGlobalGroups, memberDNs);

			HashSet<Sid> currentBackendLocalSids = new HashSet<Sid>();
			string[] groupTypes = {"local"};
			FindGroups(BackendInfo.Instance.Server,
				BackendInfo.Instance.ReplicatedPartition.PartitionDN, memberDNs, groupTypes, null,
				currentBackendLocalSids);
			allSids.AddRange(currentBackendLocalSids);

			return allSids.ToArray();
		}

		private static Sid[] BuildDomainLocalGroups(AccessTokenUserInfo userInfo, Sid[] globalGroups,
			ManagedDomain managedDomain)
		{
			// Returns an empty array instead of failing when the domain is not operating; the
			// caller already checks this, so this mainly covers direct calls.
			if (!managedDomain.Status.IsOperating)
			{
				Logger.Log(messageDomainNotOperating, managedDomain.Name, ObjectNameHelper.GetUserDisplayName(userInfo.UserSid), null);
				return Array.Empty<Sid>();
			}

			ManagedForest managedForest = ManagedDomainServices.GetManagedForest(managedDomain.ForestName);

			// SIDs from the domains of the managed forest are searched by SID in their domains,
			// all other SIDs are searched as foreign security principals.
			Dictionary<string, List<Sid>> innerForestSids = new Dictionary<string, List<Sid>>(StringComparer.OrdinalIgnoreCase);
			List<Sid> outerForestSids = new List<Sid>();

			Dictionary<Sid, ManagedDomain> forestDomains = new Dictionary<Sid, ManagedDomain>(managedForest.ManagedDomains.Count);
			foreach (ManagedDomain managedHost in managedForest.ManagedDomains)
			{
				// Only operating domains are used, and the first domain with a given SID wins so a
				// repeated SID does not throw on Add.
				if (managedHost.Status.IsOperating && !forestDomains.ContainsKey(managedHost.SecurityIdentifier))
					forestDomains.Add(managedHost.SecurityIdentifier, managedHost);
			}

			ArrangeSid(userInfo.UserSid, innerForestSids, outerForestSids, forestDomains);
			if (userInfo.UserSyncPartnerSid != null)
				ArrangeSid(userInfo.UserSyncPartnerSid, innerForestSids, outerForestSids, forestDomains);
			foreach (Sid globalGroup in globalGroups)
			{
				ArrangeSid(globalGroup, innerForestSids, outerForestSids, forestDomains);
			}

			List<string> memberDNs = new List<string>();

			// SIDs from outside the forest exist in this domain only as foreign security
			// principals, so they are searched in its own container.
			FindFspDNs(managedDomain.Name, managedDomain.DefaultNamingContext, outerForestSids, memberDNs);
			foreach (KeyValuePair<string, List<Sid>> memberSids in innerForestSids)
			{
				// Inner forest SIDs are searched in their own domain, where the actual objects
				// live, and their DNs are then used as members in this domain.
				ManagedDomain forestHost = ManagedDomainServices.GetManagedDomain(memberSids.Key);
				FindDNsBySids(forestHost.Name, forestHost.DefaultNamingContext, memberSids.Value, memberDNs);
			}

			HashSet<Sid> resultSids = new HashSet<Sid>();
			string[] groupTypes = {"local"};
			FindGroups(managedDomain.Name, managedDomain.DefaultNamingContext, memberDNs, groupTypes,
				managedDomain.SecurityIdentifier, resultSids);

			List<Sid> result = new List<Sid>(resultSids.Count);
			result.AddRange(resultSids);
			return result.ToArray();
		}

		private static void ArrangeSid(Sid sid,
			Dictionary<string, List<Sid>> innerForestSids,
			List<Sid> outerForestSids,
			Dictionary<Sid, ManagedDomain> forestDomains)
		{
			if (IsArtificialWellKnownSid(sid))
				return;

			// A non-account SID or one whose domain is not an operating forest domain is treated
			// as foreign.
			if (!sid.IsAccountSid() || !forestDomains.ContainsKey(sid.AccountDomainSid))
			{
				outerForestSids.Add(sid);
				return;
			}

			ManagedDomain domain = forestDomains[sid.AccountDomainSid];
			if (!innerForestSids.ContainsKey(domain.Name))
				innerForestSids.Add(domain.Name, new List<Sid>());
			innerForestSids[domain.Name].Add(sid);
		}

		/// <summary>
		/// Finds memberships recursively in a single domain starting from groups that contain specified objects as members.
		/// </summary>
		/// <param name="server">Domain server name.</param>
		/// <param name="partition">Distinguished name of the partition in which to search.</param>
		/// <param name="memberDNs">Distinguished names of the members of the groups to find.</param>
		/// <param name="groupTypes">Collection of strings that represent accepted adm-SearchAttrGroupType values.</param>
		/// <param name="domainSid">SID of current domain, used to fully qualify builtin groups. If <c>null</c>, builtin groups are skipped.</param>
		/// <param name="result">Collection to which found group SIDs should be added. Duplicates will be omitted.</param>
		private static void FindGroups(string server, string partition,
			ICollection<string> memberDNs, ICollection<string> groupTypes, Sid domainSid, HashSet<Sid> result)
		{
			// An empty member list would build a filter with no member values, so the search is
			// skipped.
			if (memberDNs.Count == 0)
				return;

			DirectorySearcher searcher = DirectorySearcherBuilder.Default(new AdsPath(adsiProvider, server, partition))
				.AddPropertiesToLoad(new string[] {"objectSid", "distinguishedName"})
				.Criteria(new Criteria(
				new Dictionary<string, CompoundCriteriaItem> { { elementGroup, new CompoundCriteriaItem {
				LogicalOperator = LogicalOperator.And,
				Items =
					{
						new SimpleCriteriaItem {
							Property = "adm-SearchAttrGroupType",
							Operator = "eq",
							Values = { "security" }
						},
						new SimpleCriteriaItem {
							Property = "adm-SearchAttrGroupType",
							Operator = "eq",
							ValueLogicalOperator = LogicalOperator.Or,
						}.AddValues(groupTypes),
						new SimpleCriteriaItem {
							Property = "member",
							Operator = "eq",
							ValueLogicalOperator = LogicalOperator.Or
						}.AddValues(memberDNs)
					}
			}} }
			)).Build();

			List<string> currentMemberDNs = new List<string>();
			foreach (AdmSearchResult searchResult in searcher)
			{
				Sid sid = new Sid((byte[])searchResult.Properties["objectSid"].Values[0], 0);
				// Builtin SIDs are the same in every domain, so they are qualified with the domain
				// SID to keep one domain's builtin groups apart from another's; without a domain
				// SID they are dropped.
				if (sid.IsBuiltin())
				{
					if (domainSid == null)
						continue;

					sid = new FullQualifiedBuiltinSid(sid.SecurityIdentifier, domainSid.SecurityIdentifier);
				}

				// A group seen on an earlier pass is neither added again nor searched again; e.g.
				// if A contains B and B contains A, the second visit to A stops that branch.
				if (!result.Contains(sid))
				{
					result.Add(sid);
					currentMemberDNs.Add((string)searchResult.Properties["distinguishedName"].Values[0]);
				}
			}

			// Recursion walks nesting one level per call: only groups not already in the result
			// pass their DNs on, so the set both collects the answer and stops cycles, and the
			// walk ends once a pass finds nothing new.
			if (currentMemberDNs.Count > 0)
				FindGroups(server, partition, currentMemberDNs, groupTypes, domainSid, result);
		}

		/// <summary>
		/// Gets the distinguished names of foreign security principals in a given naming context by their SIDs.
		/// </summary>
		/// <param name="server">Domain server name.</param>
		/// <param name="partition">Partition in which to search.</param>
		/// <param name="sids">Security IDs of objects that should be found</param>
		/// <param name="result">Collection to which distinguished names should be added.</param>
		private static void FindFspDNs(string server, string partition, ICollection<Sid> sids, List<string> result)
		{
			// Without SIDs there is nothing to match, so no search is made.
			if (sids.Count == 0)
				return;

			// Search is limited to one level under the well-known container found through this
			// GUID in the given partition.
			WellKnownGuid container = new WellKnownGuid("22b70c67d56e4efb91e9300fca3dc1aa", partition);
			DirectorySearcher searcher = DirectorySearcherBuilder.Default(new AdsPath(adsiProvider, server, container))
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
				.AddPropertiesToLoad(new string[] {"distinguishedName"})
				.Criteria(new Criteria(
				new Dictionary<string, CompoundCriteriaItem> { { "foreignSecurityPrincipal", new CompoundCriteriaItem {
				Items =
					{
						new SimpleCriteriaItem {
							Property = "objectSid",
							Operator = "eq",
							ValueLogicalOperator = LogicalOperator.Or
						}.AddValues(sids)
					}
			}} }
			)).Build();

			try
			{
				foreach (AdmSearchResult foreignSecurityPrincipal in searcher)
					result.Add((string)foreignSecurityPrincipal.Properties["distinguishedName"].Values[0]);
			}
			catch (COMException e)
			{
				// A missing container means no foreign security principals exist there, which
				// gives an empty result instead of an error.
				if (e.ErrorCode != ComHresult.FromWin32(errorDsNoSuchObject))
					throw;
			}
		}

		private static void FindDNsBySids(string server, string partition, ICollection<Sid> sids, List<string> result)
		{
			// Without SIDs there is nothing to match, so no search is made.
			if (sids.Count == 0)
				return;

			DirectorySearcherBuilder searcherBuilder = DirectorySearcherBuilder.Default(new AdsPath(adsiProvider, server, partition))
				.AddPropertiesToLoad(new string[] {"distinguishedName"});

			Dictionary<string, CompoundCriteriaItem> criteriaItems = new Dictionary<string, CompoundCriteriaItem>();
			// The "*" key allows any object class, since the SIDs can belong to users or groups.
			criteriaItems.Add("*", new CompoundCriteriaItem
			{
				Items = {
							new SimpleCriteriaItem {
								Property = "objectSid",
								Operator = "eq",
								ValueLogicalOperator = LogicalOperator.Or
							}.AddValues(sids)
						}
			}
			);

			foreach (AdmSearchResult searchResult in searcherBuilder.Criteria(new Criteria(criteriaItems)).Build())
			{
				result.Add((string)searchResult.Properties["distinguishedName"].Values[0]);
			}
		}

		private static bool IsArtificialWellKnownSid(Sid sid)
		{
			return sid.IsWellKnown(WellKnownSidType.WorldSid) || sid.IsWellKnown(WellKnownSidType.AuthenticatedUserSid);
		}

		#endregion

		// xml serialization
		private const string xsdTypeAccessToken = "AccessToken";
		private const string currentVersion = "1.0";

		private const string elementGlobalGroups = "globalGroups";
		private const string elementBackendGlobalGroups = "backendGlobalGroups";
		private const string elementLocalGroups = "localGroups";
		private const string elementGroup = "group";

		private const string attrUser = "user";
		private const string attrDomain = "domain";

		private const string xmlNamespace = "http://daldalio.com/adaxes";
		private const string adsiProvider = "Adaxes";

		// Win32 error codes
		private const int errorDsUnavailable = 8207;
		private const int errorDsNoSuchObject = 8240;
		private const int errorDsServerDown = 8250;

		// log message IDs
		private const int messageTokenGroupsRetrievalFailed = 1001;
		private const int messageDomainNotOperating = 1500;

		/// <summary>
		/// Generates an object from its XML representation.
		/// </summary>
		/// <param name="reader">The stream from which the object is deserialized.</param>
		/// <exception cref="ArgumentNullException">Parameter <paramref name="reader"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException">The reader is positioned in an invalid location.</exception>
		public void ReadXml(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");
			if (reader.NodeType != XmlNodeType.Element)
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");

			Sid userSid = new Sid(XmlSerializationHelper.ReadStringAttribute(reader, attrUser, null, true));
			userInfo = new AccessTokenUserInfo(userSid, this);

			// Each Read steps past the current element so the reader sits on the next section's
			// start tag; ReadGroups relies on being positioned on its element.
			reader.Read();
			globalGroups = ReadGroups(reader);

			reader.Read();
			backendGlobalGroups = ReadGroups(reader);

			reader.Read();
			localGroups = new Dictionary<string, Sid[]>(StringComparer.OrdinalIgnoreCase);
			// Reads consecutive localGroups elements until the reader reaches a node that is not
			// one, so the order written by WriteXml must be kept: user attribute, globalGroups,
			// backendGlobalGroups, then any number of localGroups.
			while (reader.LocalName == elementLocalGroups && reader.NamespaceURI == xmlNamespace && reader.NodeType == XmlNodeType.Element)
			{
				string domainName = XmlSerializationHelper.ReadStringAttribute(reader, attrDomain, null, true);

				Sid[] sids = ReadGroups(reader);
				reader.Read();

				// An empty or missing domain name marks the backend entry, matching the
				// String.Empty key written by BuildLocalGroups.
				if (String.IsNullOrEmpty(domainName))
					localGroups.Add(String.Empty, sids);

				// current domain is managed and is operating
				else if (ManagedDomainServices.IsManagedDomain(domainName))
				{
					ManagedDomain domain = ManagedDomainServices.GetManagedDomain(domainName);
					if (domain.Status.IsOperating)
					{
						// fully-qualify builtin sids
						for (int i = 0; i < sids.Length; ++i)
						{
							Sid sid = sids[i];
							if (sid.IsBuiltin())
								sids[i] = new FullQualifiedBuiltinSid(sid.SecurityIdentifier, domain.SecurityIdentifier.SecurityIdentifier);
						}

						// Entries for domains that are no longer managed or not operating are
						// dropped, so a loaded token can hold fewer domains than the one that was
						// saved.
						localGroups.Add(domainName, sids);
					}// else : domain is not operating: skip group info
				}// else: domain is no longer managed: skip group info
			}
		}

		/// <summary>
		/// Serializes the object to an XML.
		/// </summary>
		/// <param name="writer">The stream to which the object is serialized.</param>
		/// <exception cref="ArgumentNullException">Parameter <paramref name="writer"/> is <c>null</c>.</exception>
		public void WriteXml(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			XmlSerializationHelper.WriteXsiTypeAttribute(writer, new XmlQualifiedName(xsdTypeAccessToken, xmlNamespace));
			XmlSerializationHelper.WriteVersionAttribute(writer, currentVersion);

			writer.WriteAttributeString(attrUser, null, userInfo.UserSid.ToString());

			writer.WriteStartElement(elementGlobalGroups, xmlNamespace);
			WriteGroups(writer, globalGroups);
			writer.WriteEndElement();

			writer.WriteStartElement(elementBackendGlobalGroups, xmlNamespace);
			WriteGroups(writer, backendGlobalGroups);
			writer.WriteEndElement();

			// Locking on the dictionary keeps writers that also lock it from changing it while it
			// is enumerated.
			lock (localGroups)
			{
				foreach (KeyValuePair<string, Sid[]> localGroup in localGroups)
				{
					writer.WriteStartElement(elementLocalGroups, xmlNamespace);
					// The backend entry is written with an empty domain attribute, which ReadXml
					// maps back to the empty key.
					writer.WriteAttributeString(attrDomain, localGroup.Key);
					WriteGroups(writer, localGroup.Value);
					writer.WriteEndElement();
				}
			}
		}

		/// <summary>
		/// Gets the name of the type in an XML schema (XSD) to which this class maps.
		/// </summary>
		/// <param name="schemas">The XML schema (XSD) set for the schema document to which the 
		/// XmlSchemaProviderAttribute maps.</param>
		/// <returns>Fully-qualified name, which consists of the name and namespace attributes of 
		/// the <c>XmlTypeAttribute</c> applied.</returns>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
				throw new ArgumentNullException("schemas");

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
			return new XmlQualifiedName(xsdTypeAccessToken, xmlNamespace);
		}

		#region fields

		private AccessTokenUserInfo userInfo;

		private Sid[] globalGroups;
		private Sid[] backendGlobalGroups;
		private Dictionary<string, Sid[]> localGroups;

		#endregion
	}

}
