/*
 * Computes a user's transitive security group memberships over two LDAP connections: one to the
 * user's own domain, which chases referrals through custom callbacks, and one to a target domain,
 * which does not. GetParentGroups resolves the user by SID. It then gathers global and universal
 * groups in the user's domain, either from tokenGroupsGlobalAndUniversal or by walking memberOf,
 * and afterwards gathers domain-local groups in the target domain, including ones reached through
 * foreign security principals. All results go into a per-call QueryContext keyed by objectGuid,
 * which removes duplicates and stops recursion. The public queries then keep only security-enabled
 * groups that have a SID.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Net;
using System.Text;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
namespace Daldalio.Adaxes.Adsi
{
	internal class LdapGroupMembershipHelper : IDisposable
	{
		/// <summary>
		/// The user-domain server is derived from the credential's user name, so the same
		/// credential binds to both domains.
		/// </summary>
		public LdapGroupMembershipHelper(string targetDomain, NetworkCredential credential)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(targetDomain, "targetDomain");
			this.credential = credential;
			targetDomainConnection = new LdapConnection(new LdapDirectoryIdentifier(targetDomain), this.credential);
			targetDomainConnection.SessionOptions.ReferralChasing = ReferralChasingOptions.None;
			targetDomainSearchHelper = new LdapSearchHelper(targetDomainConnection);
			PrincipalCracker principalCracker = new PrincipalCracker(NetworkCredentialHelper.ExtractUserName(credential));
			userDomainConnection = new LdapConnection(new LdapDirectoryIdentifier(principalCracker.NormalizedDomainName), this.credential);
			userDomainConnection.SessionOptions.ReferralChasing = ReferralChasingOptions.All;
			userDomainConnection.SessionOptions.ReferralCallback = CreateReferralCallback();
			userDomainSearchHelper = new LdapSearchHelper(userDomainConnection);
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// When true, the tokenGroupsGlobalAndUniversal read is skipped and the memberOf walk is
		/// used directly.
		/// </summary>
		internal bool DoNotUseTokenGroupsGlobalAndUniversal
		{
			get
			{
				return doNotUseTokenGroupsGlobalAndUniversal;
			}
			set
			{
				doNotUseTokenGroupsGlobalAndUniversal = value;
			}
		}
		/// <summary>
		/// Resolves the principal to its SID and scans only the returned groups; the user's own SID
		/// is never compared with group.
		/// </summary>
		public bool IsInGroup(string userPrincipal, Sid group)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(userPrincipal, "userPrincipal");
			if (group == null)
			{
				throw new ArgumentNullException("group");
			}
			byte[] userSidBinary = FetchUserSid(userPrincipal);
			using (IEnumerator<Sid> enumerator = GetParentGroups(userSidBinary).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current.Equals(group))
					{
						return true;
					}
				}
			}
			return false;
		}
		public IList<Sid> GetParentGroups(Sid userSid)
		{
			if (userSid == null)
			{
				throw new ArgumentNullException("userSid");
			}
			byte[] array = new byte[userSid.BinaryLength];
			userSid.GetBinaryForm(array, 0);
			return GetParentGroups(array);
		}
		/// <summary>
		/// Replaces context for this call and loads primaryGroupID through a "&lt;SID=hex&gt;"
		/// lookup. The two fetch phases must run in this order, because the domain-local search
		/// uses the global and universal groups already in context as member candidates.
		/// </summary>
		public IList<Sid> GetParentGroups(byte[] userSidBinary)
		{
			if (userSidBinary == null)
			{
				throw new ArgumentNullException("userSidBinary");
			}
			IList<Sid> list;
			try
			{
				UserInfo user = new UserInfo(userDomainSearchHelper.FetchSingleEntry("<SID=" + Transform.ToHexString(userSidBinary) + ">", true, new string[]
				{
					"primaryGroupID"
				}), userSidBinary);
				context = new QueryContext(user);
				FetchGlobalAndUniversalGroups();
				FetchDomainLocalGroups();
			}
			catch (DirectoryException e)
			{
				// Directory errors from these phases are reported against the target-domain
				// connection.
				throw new DirectoryErrorExceptionBuilder(e, targetDomainConnection).CreateException();
			}
			List<Sid> list2 = new List<Sid>(context.Groups.Count);
			foreach (KeyValuePair<byte[], GroupInfo> keyValuePair in context.Groups)
			{
				// -2147483648 is the top bit of groupType, the ADSI security-enabled flag. This
				// drops distribution groups and groups with no objectSid.
				if (keyValuePair.Value.ObjectSid != null && ((int)keyValuePair.Value.GroupType & -2147483648) != 0)
				{
					list2.Add(new Sid(keyValuePair.Value.ObjectSid, 0));
				}
			}
			list = list2;
			return list;
		}
		/// <summary>
		/// Puts the user's own SID first, followed by its security groups, so a successful call
		/// never returns an empty list.
		/// </summary>
		public IList<Sid> GetUserAndGroupsSids(string userPrincipal)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(userPrincipal, "userPrincipal");
			byte[] objectSid = FetchUserSid(userPrincipal);
			IList<Sid> parentGroups = GetParentGroups(objectSid);
			List<Sid> list = new List<Sid>(parentGroups.Count + 1);
			list.Add(new Sid(objectSid, 0));
			list.AddRange(parentGroups);
			return list;
		}
		/// <summary>
		/// Runs only once. A call with disposing false only sets the flag; a disposing call
		/// releases both connections and drops the helpers.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
			{
				return;
			}
			if (disposing)
			{
				targetDomainSearchHelper = null;
				credential = null;
				targetDomainConnection.Dispose();
				targetDomainConnection = null;
				userDomainSearchHelper = null;
				userDomainConnection.Dispose();
				userDomainConnection = null;
			}
			disposed = true;
		}
		private ReferralCallback CreateReferralCallback()
		{
			return new ReferralCallback
			{
				DereferenceConnection = new DereferenceConnectionCallback(DereferenceConnection),
				NotifyNewConnection = new NotifyOfNewConnectionCallback(NotifyNewConnection),
				QueryForConnection = new QueryForConnectionCallback(QueryForConnection)
			};
		}
		/// <summary>
		/// Token path: each SID in tokenGroupsGlobalAndUniversal is looked up in the user domain,
		/// and SIDs whose lookup fails are skipped. A failure to read the attribute itself falls
		/// through to the memberOf walk.
		/// </summary>
		private void FetchGlobalAndUniversalGroups()
		{
			if (!DoNotUseTokenGroupsGlobalAndUniversal)
			{
				try
				{
					byte[][] binaryValues = userDomainSearchHelper.GetBinaryValues(context.User.DN, "tokenGroupsGlobalAndUniversal", false);
					// A null attribute result returns with no groups added and without falling
					// back to memberOf.
					if (binaryValues == null)
					{
						return;
					}
					for (int i = 0; i < binaryValues.Length; i++)
					{
						try
						{
							GroupInfo groupInfo = new GroupInfo(userDomainSearchHelper.FetchSingleEntry("<SID=" + Transform.ToHexString(binaryValues[i]) + ">", true, LdapGroupMembershipHelper.groupRequiredProperties));
							if (groupInfo.ObjectGuid != null && !context.Groups.ContainsKey(groupInfo.ObjectGuid))
							{
								context.Groups.Add(groupInfo.ObjectGuid, groupInfo);
							}
						}
						catch (DirectoryException)
						{
						}
					}
					// Success on the token path skips the memberOf walk entirely.
					return;
				}
				catch (DirectoryException)
				{
				}
			}
			try
			{
				string[] textValues = userDomainSearchHelper.GetTextValues(context.User.DN, "memberOf", false);
				List<string> list;
				if (textValues != null)
				{
					list = new List<string>(textValues.Length + 1);
					list.AddRange(textValues);
				}
				else
				{
					list = new List<string>(1);
				}
				// The primary group is added as a "<SID=hex>" DN built from the domain SID and
				// primaryGroupID, next to the user's memberOf DNs.
				Sid primaryGroupSid = context.User.PrimaryGroupSid;
				if (primaryGroupSid != null)
				{
					byte[] array = new byte[primaryGroupSid.BinaryLength];
					primaryGroupSid.GetBinaryForm(array, 0);
					list.Add("<SID=" + Transform.ToHexString(array) + ">");
				}
				FetchGroupsByDNsRecursive(list);
			}
			catch (DirectoryException e)
			{
				throw new DirectoryErrorExceptionBuilder(e, targetDomainConnection).CreateException();
			}
		}
		/// <summary>
		/// Builds the member candidates: the user's DN, each group found so far, and every foreign
		/// security principal in the target domain whose objectSid matches the user or one of those
		/// groups.
		/// </summary>
		private void FetchDomainLocalGroups()
		{
			List<string> list = new List<string>(context.Groups.Count + 1);
			list.Add(context.User.DN);
			foreach (KeyValuePair<byte[], GroupInfo> keyValuePair in context.Groups)
			{
				list.Add(keyValuePair.Value.DN);
			}
			List<byte[]> list2 = new List<byte[]>();
			list2.Add(context.User.ObjectSid);
			foreach (KeyValuePair<byte[], GroupInfo> keyValuePair2 in context.Groups)
			{
				if (keyValuePair2.Value.ObjectSid != null)
				{
					list2.Add(keyValuePair2.Value.ObjectSid);
				}
			}
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("(&");
			stringBuilder.Append(FilterBuilder.Create("objectCategory", "foreignSecurityPrincipal"));
			stringBuilder.Append(FilterBuilder.CreateOrred("objectSid", list2));
			stringBuilder.Append(")");
			// An empty base reads the target domain's RootDSE. FSPs are searched only under
			// CN=ForeignSecurityPrincipals of its default naming context, and "1.1" fetches no
			// attributes because only the DNs are needed.
			NtdsRootDse ntdsRootDse = new NtdsRootDse(targetDomainSearchHelper.FetchSingleEntry("", true, new string[0]));
			string rootNamingContext = "CN=ForeignSecurityPrincipals," + ntdsRootDse.DefaultNamingContext;
			SearchResultEntryCollection searchResultEntryCollection = targetDomainSearchHelper.FetchSubtree(rootNamingContext, stringBuilder.ToString(), false, new string[]
			{
				"1.1"
			});
			if (searchResultEntryCollection != null)
			{
				foreach (SearchResultEntry searchResultEntry in searchResultEntryCollection)
				{
					list.Add(searchResultEntry.DistinguishedName);
				}
			}
			FetchDomainLocalGroups(list);
		}
		/// <summary>
		/// Finds target-domain groups whose groupType has all the bits of -2147483644, the security
		/// bit plus the domain-local bit 4, and whose member is any given DN. It then recurses with
		/// only the newly added groups, so nesting is followed, and stops after a pass that adds
		/// nothing.
		/// </summary>
		private void FetchDomainLocalGroups(ICollection<string> memberDNs)
		{
			List<string> list = new List<string>();
			try
			{
				string defaultNamingContext = NtdsRootDse.GetRootDse((LdapDirectoryIdentifier)targetDomainConnection.Directory).DefaultNamingContext;
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append("(&");
				stringBuilder.Append(FilterBuilder.Create("objectCategory", "group"));
				stringBuilder.Append(FilterBuilder.CreateBitAndMatch("groupType", -2147483644));
				stringBuilder.Append(FilterBuilder.CreateOrred("member", memberDNs));
				stringBuilder.Append(")");
				SearchResultEntryCollection searchResultEntryCollection = targetDomainSearchHelper.FetchSubtree(defaultNamingContext, stringBuilder.ToString(), false, null);
				if (searchResultEntryCollection != null)
				{
					foreach (object obj in searchResultEntryCollection)
					{
						SearchResultEntry entry = (SearchResultEntry)obj;
						GroupInfo groupInfo = new GroupInfo(entry);
						if (groupInfo.ObjectGuid != null && !context.Groups.ContainsKey(groupInfo.ObjectGuid))
						{
							context.Groups.Add(groupInfo.ObjectGuid, groupInfo);
							list.Add(groupInfo.DN);
						}
					}
				}
			}
			catch (DirectoryException e)
			{
				throw new DirectoryErrorExceptionBuilder(e, targetDomainConnection).CreateException();
			}
			if (list.Count > 0)
			{
				FetchDomainLocalGroups(list);
			}
		}
		/// <summary>
		/// Walks memberOf upward one level per call. Each DN is fetched and kept only if it is a
		/// security-enabled, non-domain-local group not yet in context; entries not found are
		/// skipped. Parent DNs are gathered case-insensitively for the next round, and groups
		/// already in context are not expanded again, which ends cycles.
		/// </summary>
		private void FetchGroupsByDNsRecursive(ICollection<string> groupDNs)
		{
			Dictionary<string, bool> dictionary = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
			foreach (string text in groupDNs)
			{
				SearchResultEntry searchResultEntry = userDomainSearchHelper.FetchSingleEntry(text, false, LdapGroupMembershipHelper.groupRequiredProperties);
				if (searchResultEntry != null)
				{
					GroupInfo groupInfo = new GroupInfo(searchResultEntry);
					if ((groupInfo.GroupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) == 0 && (groupInfo.GroupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED) != 0 && groupInfo.ObjectGuid != null && !context.Groups.ContainsKey(groupInfo.ObjectGuid))
					{
						context.Groups.Add(groupInfo.ObjectGuid, groupInfo);
						foreach (string key in groupInfo.MemberOf)
						{
							if (!dictionary.ContainsKey(key))
							{
								dictionary.Add(key, false);
							}
						}
					}
				}
			}
			if (dictionary.Count > 0)
			{
				FetchGroupsByDNsRecursive(dictionary.Keys);
			}
		}
		/// <summary>
		/// Translates the account name into a path using the stored credential, then reads the
		/// required objectSid from that DN in the user domain. Errors are reported against the
		/// user-domain connection.
		/// </summary>
		private byte[] FetchUserSid(string userPrincipal)
		{
			byte[] binaryValue;
			try
			{
				AdsPath adsPath = ObjectNameTranslator.TranslateAccountNameToPath(userPrincipal, credential);
				SearchResultEntry searchResultEntry = userDomainSearchHelper.FetchSingleEntry(adsPath.DN, true, new string[]
				{
					"objectSid"
				});
				binaryValue = LdapSearchHelper.GetBinaryValue(searchResultEntry, "objectSid", true);
			}
			catch (DirectoryException e)
			{
				throw new DirectoryErrorExceptionBuilder(e, userDomainConnection).CreateException();
			}
			return binaryValue;
		}
		/// <summary>
		/// Referral callback: opens and binds a connection to the referred server using the stored
		/// credential, not the argument c. It copies the primary connection's referral settings so
		/// that later referrals are chased the same way.
		/// </summary>
		private LdapConnection QueryForConnection(LdapConnection primaryConnection, LdapConnection referralFromConnection, string newDistinguishedName, LdapDirectoryIdentifier identifier, NetworkCredential c, long currentUserToken)
		{
			LdapConnection connection = new LdapConnection(identifier, credential)
			{
				SessionOptions = 
				{
					ReferralCallback = primaryConnection.SessionOptions.ReferralCallback,
					ReferralChasing = primaryConnection.SessionOptions.ReferralChasing
				}
			};
			connection.Bind();
			return connection;
		}
		/// <summary>
		/// Disposes referral connections when the LDAP library releases them.
		/// </summary>
		private static void DereferenceConnection(LdapConnection primaryConnection, LdapConnection connectionToDereference)
		{
			connectionToDereference.Dispose();
		}
		/// <summary>
		/// Accepts every new referral connection whatever its bind result.
		/// </summary>
		private static bool NotifyNewConnection(LdapConnection primaryConnection, LdapConnection referralFromConnection, string newDistinguishedName, LdapDirectoryIdentifier identifier, LdapConnection newConnection, NetworkCredential credential, long currentUserToken, int errorCodeFromBind)
		{
			return true;
		}
		/// <summary>
		/// Per-call state set by GetParentGroups and read by every fetch method.
		/// </summary>
		private QueryContext context;
		private NetworkCredential credential;
		private bool disposed;
		private bool doNotUseTokenGroupsGlobalAndUniversal;
		private LdapConnection targetDomainConnection;
		private LdapSearchHelper targetDomainSearchHelper;
		private LdapConnection userDomainConnection;
		private LdapSearchHelper userDomainSearchHelper;
		/// <summary>
		/// objectGuid keys the dictionary, objectSid goes into the output, groupType drives
		/// filtering and memberOf drives recursion.
		/// </summary>
		private static readonly string[] groupRequiredProperties = new string[]
		{
			"objectGuid",
			"objectSid",
			"groupType",
			"memberOf"
		};
		private class QueryContext
		{
			public QueryContext(LdapGroupMembershipHelper.UserInfo user)
			{
				this.user = user;
				// ByteArrayComparer.Default lets two distinct arrays with equal GUID bytes count
				// as the same group.
				groups = new Dictionary<byte[], LdapGroupMembershipHelper.GroupInfo>(ByteArrayComparer.Default);
			}
			public Dictionary<byte[], LdapGroupMembershipHelper.GroupInfo> Groups
			{
				get
				{
					return groups;
				}
			}
			public LdapGroupMembershipHelper.UserInfo User
			{
				get
				{
					return user;
				}
			}
			private Dictionary<byte[], LdapGroupMembershipHelper.GroupInfo> groups;
			private LdapGroupMembershipHelper.UserInfo user;
		}
		private class UserInfo
		{
			public UserInfo(SearchResultEntry entry, byte[] objectSid)
			{
				dn = entry.DistinguishedName;
				// primaryGroupId stays 0 when the attribute is absent, which PrimaryGroupSid
				// treats as having no primary group.
				if (entry.Attributes.Contains("primaryGroupID"))
				{
					primaryGroupId = int.Parse(LdapSearchHelper.GetTextValue(entry, "primaryGroupID", true), NumberStyles.Number, CultureInfo.InvariantCulture);
				}
				this.objectSid = objectSid;
			}
			public string DN
			{
				get
				{
					return dn;
				}
			}
			public byte[] ObjectSid
			{
				get
				{
					return objectSid;
				}
			}
			public int PrimaryGroupId
			{
				get
				{
					return primaryGroupId;
				}
			}
			public Sid PrimaryGroupSid
			{
				get
				{
					if (PrimaryGroupId == 0)
					{
						return null;
					}
					// Appends the id to the domain SID text; for example, a domain SID
					// S-1-5-21-1-2-3 with primaryGroupID 600 gives S-1-5-21-1-2-3-600.
					return new Sid(new Sid(ObjectSid, 0).AccountDomainSid.ToString() + "-" + PrimaryGroupId.ToString(CultureInfo.InvariantCulture));
				}
			}
			private string dn;
			private byte[] objectSid;
			private int primaryGroupId;
		}
		private class GroupInfo
		{
			public GroupInfo(SearchResultEntry entry)
			{
				dn = entry.DistinguishedName;
				objectGuid = LdapSearchHelper.GetBinaryValue(entry, "objectGuid", false);
				objectSid = LdapSearchHelper.GetBinaryValue(entry, "objectSid", false);
				// A missing groupType stays 0, which fails the security-enabled checks. objectGuid
				// or objectSid may be null, and callers skip such entries.
				if (entry.Attributes.Contains("groupType"))
				{
					groupType = (ADS_GROUP_TYPE_ENUM)int.Parse(LdapSearchHelper.GetTextValue(entry, "groupType", true), NumberStyles.Number, CultureInfo.InvariantCulture);
				}
				memberOf = new List<string>();
				if (entry.Attributes.Contains("memberOf"))
				{
					memberOf.AddRange(LdapSearchHelper.GetTextValues(entry, "memberOf", true));
				}
			}
			public string DN
			{
				get
				{
					return dn;
				}
			}
			public ADS_GROUP_TYPE_ENUM GroupType
			{
				get
				{
					return groupType;
				}
			}
			public IList<string> MemberOf
			{
				get
				{
					return memberOf;
				}
			}
			public byte[] ObjectGuid
			{
				get
				{
					return objectGuid;
				}
			}
			public byte[] ObjectSid
			{
				get
				{
					return objectSid;
				}
			}
			private string dn;
			private ADS_GROUP_TYPE_ENUM groupType;
			private List<string> memberOf;
			private byte[] objectGuid;
			private byte[] objectSid;
		}
	}
}
