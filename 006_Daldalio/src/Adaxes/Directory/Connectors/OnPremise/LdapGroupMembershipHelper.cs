#if PE_BUILD_ENTERPRISE

using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Net;
using System.Text;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
	internal class LdapGroupMembershipHelper : IDisposable
	{
		private static readonly string[] groupRequiredProperties =
			new string[] { "objectGuid", "objectSid", "groupType", "memberOf" };
		
		private QueryContext context;
		private readonly ServerInfo.NtdsDirectoryIdentifier targetDomainIdentifier;
		private NetworkCredential credential;
		private bool disposed;
		private bool doNotUseTokenGroupsGlobalAndUniversal;
		private LdapConnection targetDomainConnection;

		private LdapSearchHelper targetDomainSearchHelper;

		public LdapGroupMembershipHelper(String targetDomain, NetworkCredential credential)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(targetDomain, "targetDomain");

			targetDomainIdentifier = DirectoryIdentifierPortResolver.Resolve(targetDomain);
			this.credential = credential;

			targetDomainConnection =
				new LdapConnectionBuilder(targetDomainIdentifier, this.credential)
					.ReferralChasing(ReferralChasingOptions.None)
				  .Build();

			targetDomainSearchHelper = new LdapSearchHelper(targetDomainConnection);
		} // ctor

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		} // Dispose

		/// <summary>
		/// Indicates whether tokenGroupsGlobalAndUniversal attribute of user Dne
		/// will be used to retrieve groups or groups will be explored manually 
		/// through memberOf attributes.
		/// </summary>
		/// <remarks>
		/// The default value is <lang>false</lang>, which means that
		/// tokenGroupsGlobalAndUniversal will be used. 
		/// <para>
		/// Appiling the returned by GetParentGroups groups to user Dn can
		/// fail in Windows Server 2008 if it turns out the tokenGroupsGlobalAndUniversal
		/// does not contain all parent groups as result of cross-domain query.
		/// </para>
		/// <para>
		/// You can set <lang>DoNotUseTokenGroupsGlobalAndUniversal</lang> to <lang>true</lang>
		/// to explore parent groups through memberOf attributes.
		/// </para>
		/// </remarks>
		internal bool DoNotUseTokenGroupsGlobalAndUniversal
		{
			get { return doNotUseTokenGroupsGlobalAndUniversal; }
			set { doNotUseTokenGroupsGlobalAndUniversal = value; }
		} // DoNotUseTokenGroupsGlobalAndUniversal

		/// <summary>
		/// Gets list of parent groups SIDs for a given user.
		/// </summary>
		/// <param name="userPrincipal">
		/// (format: 'user@domain' or 'DOMAIN\user')
		/// </param>
		public IList<Sid> GetParentGroups(String userPrincipal)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(userPrincipal, "userPrincipal");

			ServerInfo.NtdsDirectoryIdentifier userDomainIdentifier;
			string userDN;

			try
			{
				userDN = ObjectNameTranslator.TranslateAccountNameToDN(userPrincipal, credential, targetDomainIdentifier.Server);
				userDomainIdentifier = DirectoryIdentifierPortResolver.Resolve(Transform.ExtractDomainNameFromDN(new DN(userDN)));
			}
			catch
			{
				userDomainIdentifier = DirectoryIdentifierPortResolver.Resolve((new PrincipalCracker(userPrincipal)).NormalizedDomainName);
				userDN = ObjectNameTranslator.TranslateAccountNameToDN(userPrincipal, credential, userDomainIdentifier.Server);
			}

			using ( var userDomainConnection = CreateUserDomainConnection(userDomainIdentifier) )
			{
				var userDomainSearchHelper = new LdapSearchHelper(userDomainConnection);

				SearchResultEntry userEntry;
				byte[] userSid;

				try
				{
					userEntry = userDomainSearchHelper.FetchSingleEntry(userDN, true, "objectSid", "primaryGroupID");
					userSid = LdapSearchHelper.GetBinaryValue(userEntry, "objectSid", true);
				}
				catch (DirectoryException e)
				{
					throw new DirectoryErrorExceptionBuilder(e, targetDomainConnection).CreateException();
				}

				return GetParentGroups(userDomainSearchHelper, userEntry, userSid);
			}
		} // GetParentGroups

		/// <summary>
		/// Gets list of parent groups SIDs for a given user.
		/// </summary>
		/// <param name="userSid">User's SID.</param>
		public IList<Sid> GetParentGroups(Sid userSid)
		{
			if ( userSid == null ) throw new ArgumentNullException("userSid");

			String userDN = new ObjectNameTranslator(targetDomainIdentifier.Server, credential)
				.Translate(userSid.ToString(), ObjectNameType.SidOrSidHistoryName, ObjectNameType.Rfc1779);

			var userDomainIdentifier = DirectoryIdentifierPortResolver.Resolve(Transform.ExtractDomainNameFromDN(new DN(userDN)));

			using ( var userDomainConnection = CreateUserDomainConnection(userDomainIdentifier) )
			{
				var sidBinary = new Byte[userSid.BinaryLength];
				userSid.GetBinaryForm(sidBinary, 0);

				LdapSearchHelper userDomainSearchHelper = new LdapSearchHelper(userDomainConnection);
				SearchResultEntry userEntry;
				try
				{
					userEntry =
						userDomainSearchHelper.FetchSingleEntry("<SID=" + Transform.ToHexString(sidBinary) + ">", true,
						  "primaryGroupID");
				}
				catch (DirectoryException e)
				{
					throw new DirectoryErrorExceptionBuilder(e, targetDomainConnection).CreateException();
				}

				return GetParentGroups(userDomainSearchHelper, userEntry, sidBinary);
			}
		} // GetParentGroups

		private IList<Sid> GetParentGroups(LdapSearchHelper userDomainSearchHelper, SearchResultEntry userEntry, Byte[] userSidBinary)
		{
			if ( userDomainSearchHelper == null ) throw new ArgumentNullException("userDomainSearchHelper");
			if ( userEntry == null ) throw new ArgumentNullException("userEntry");
			if ( userSidBinary == null ) throw new ArgumentNullException("userSidBinary");

			try
			{
				var userInfo = new UserInfo(userEntry, userSidBinary);
				context = new QueryContext(userInfo);

				FetchGlobalAndUniversalGroups(userDomainSearchHelper);
				FetchDomainLocalGroups();
			}
			catch (DirectoryException e)
			{
				throw new DirectoryErrorExceptionBuilder(e, targetDomainConnection).CreateException();
			}

			IList<Sid> result = new List<Sid>(context.Groups.Count);

			foreach ( KeyValuePair<Byte[], GroupInfo> groupPair in context.Groups )
			{
				if ( groupPair.Value.ObjectSid != null &&
					((ADS_GROUP_TYPE_ENUM) groupPair.Value.GroupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED) != 0 )
				{
					result.Add(new Sid(groupPair.Value.ObjectSid, 0));
				}
			}

			return result;
		} // GetParentGroups

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if ( disposed ) return;

			if ( disposing )
			{
				// Free other state (managed objects).
				targetDomainSearchHelper = null;
				credential = null;
				
				targetDomainConnection.Dispose();
				targetDomainConnection = null;
			}

			disposed = true;
		} // Dispose

		private LdapConnection CreateUserDomainConnection(ServerInfo.NtdsDirectoryIdentifier userDomainIdentifier)
		{
			ExceptionHelper.ThrowIfNull(userDomainIdentifier, "userDomainIdentifier");

			return
				new LdapConnectionBuilder(userDomainIdentifier, credential)
					.ReferralChasing(ReferralChasingOptions.Subordinate | ReferralChasingOptions.External)
					.ReferralCallback(CreateReferralCallback())
				  .Build();
		} // CreateUserDomainConnection

		private ReferralCallback CreateReferralCallback()
		{
			return new ReferralCallback()
					{
						DereferenceConnection = DereferenceConnection,
						NotifyNewConnection = NotifyNewConnection,
						QueryForConnection = QueryForConnection
					};
		} // CreateReferralCallback

		private void FetchGlobalAndUniversalGroups(LdapSearchHelper userDomainSearchHelper)
		{
			if ( ! DoNotUseTokenGroupsGlobalAndUniversal )
			{
				Byte[][] globalAndUniversalGroupSids = null;
				Boolean tokenGroupsAvailable = true;
				try
				{
					// Note: ADAM userDomain does not contain the tokenGroupsGlobalAndUniversal
					// attribute and GetBinaryValues throws exception with status code 1
					// ("operation error") if the specified in <lang>userDn</lang> entry
					// does not contain the attribute.
					globalAndUniversalGroupSids =
						userDomainSearchHelper.GetBinaryValues(context.User.DN, "tokenGroupsGlobalAndUniversal", false);
				}
				catch (DirectoryException)
				{
					tokenGroupsAvailable = false;
				}

				if ( tokenGroupsAvailable )
				{
					if ( globalAndUniversalGroupSids == null ) return;

					foreach ( Byte[] globalAndUniversalGroupSid in globalAndUniversalGroupSids )
						try
						{
							GroupInfo groupInfo =
								new GroupInfo(
								userDomainSearchHelper.FetchSingleEntry("<SID=" + Transform.ToHexString(globalAndUniversalGroupSid) + ">", true,
												groupRequiredProperties));

							if ( groupInfo.ObjectGuid != null && 
									! context.Groups.ContainsKey(groupInfo.ObjectGuid) )
							{
								context.Groups.Add(groupInfo.ObjectGuid, groupInfo);
							}
						}
						catch (DirectoryException)
						{
						}

					return;
				}
			}

			// Explore parent groups through memberOf attributes.
			try
			{
				var userMemberOf = userDomainSearchHelper.GetTextValues(context.User.DN, "memberOf", false);

				var refs1 =
					userMemberOf == null ? new List<String>(1) : new List<String>(userMemberOf.Length + 1);

				if ( userMemberOf != null ) refs1.AddRange(userMemberOf);

				Sid primaryGroupSid = context.User.PrimaryGroupSid;
				if ( primaryGroupSid != null )
				{
					Byte[] primaryGroupSidBinary = new Byte[primaryGroupSid.BinaryLength];
					primaryGroupSid.GetBinaryForm(primaryGroupSidBinary, 0);

					refs1.Add("<SID=" + Transform.ToHexString(primaryGroupSidBinary) + ">");
				}

				FetchGroupsByDNsRecursive(userDomainSearchHelper, refs1);
			}
			catch (DirectoryException e)
			{
				throw new DirectoryErrorExceptionBuilder(e, targetDomainConnection).CreateException();
			}
		} // FetchGlobalAndUniversalGroups

		private void FetchDomainLocalGroups()
		{
			List<String> refs1 = new List<String>(context.Groups.Count + 1) { context.User.DN };

			foreach ( KeyValuePair<Byte[], GroupInfo> groupPair in context.Groups )
				refs1.Add(groupPair.Value.DN);

			List<Byte[]> membersSids = new List<Byte[]> { context.User.ObjectSid };

			foreach ( KeyValuePair<Byte[], GroupInfo> groupPair in context.Groups )
				if ( groupPair.Value.ObjectSid != null ) membersSids.Add(groupPair.Value.ObjectSid);

			StringBuilder filterBuilder = new StringBuilder();

			filterBuilder.Append("(&");
			filterBuilder.Append(FilterBuilder.Create("objectCategory", "foreignSecurityPrincipal"));
			filterBuilder.Append(FilterBuilder.CombineWithOr("objectSid", membersSids));
			filterBuilder.Append(")");

			NtdsRootDse rootDse = new NtdsRootDse(targetDomainSearchHelper.FetchSingleEntry("", true));

			String defaultNamingContext = "CN=ForeignSecurityPrincipals," + rootDse.DefaultNamingContext;

			SearchResultEntryCollection findedEntries1 =
				targetDomainSearchHelper.FetchSubtree(defaultNamingContext, filterBuilder.ToString(), false, "1.1");

			if ( findedEntries1 != null )
			{
				foreach ( SearchResultEntry resultEntry in findedEntries1 )
					refs1.Add(resultEntry.DistinguishedName);
			}

			FetchDomainLocalGroups(refs1);
		} // FetchDomainLocalGroups

		private void FetchDomainLocalGroups(ICollection<String> memberDNs)
		{
			List<String> foundedGroupDNs = new List<String>();

			try
			{
				String localRootDSE = NtdsRootDse.GetRootDse((LdapDirectoryIdentifier) targetDomainConnection.Directory).DefaultNamingContext;

				StringBuilder filterBuilder = new StringBuilder();

				filterBuilder.Append("(&");
				filterBuilder.Append(FilterBuilder.Create("objectCategory", "group"));
				filterBuilder.Append(FilterBuilder.CreateBitAndMatch("groupType",
					unchecked((int) (ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED | ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP))));
				filterBuilder.Append(FilterBuilder.CombineWithOr("member", memberDNs));
				filterBuilder.Append(")");

				SearchResultEntryCollection foundedEntries =
					targetDomainSearchHelper.FetchSubtree(localRootDSE, filterBuilder.ToString(), false, attributes: null);

				if ( foundedEntries != null )
				{
					foreach ( SearchResultEntry resultEntry in foundedEntries )
					{
						GroupInfo groupInfo = new GroupInfo(resultEntry);

						if ( groupInfo.ObjectGuid != null && ! context.Groups.ContainsKey(groupInfo.ObjectGuid) )
						{
							context.Groups.Add(groupInfo.ObjectGuid, groupInfo);
							foundedGroupDNs.Add(groupInfo.DN);
						}
					}
				}
			}
			catch (DirectoryException e)
			{
				throw new DirectoryErrorExceptionBuilder(e, targetDomainConnection).CreateException();
			}

			if ( foundedGroupDNs.Count > 0 )
			{
				FetchDomainLocalGroups(foundedGroupDNs);
			}
		} // FetchDomainLocalGroups

		private void FetchGroupsByDNsRecursive(LdapSearchHelper userDomainSearchHelper, ICollection<String> groupDNs)
		{
			Dictionary<String, Boolean> checkedGroupDNs =
				new Dictionary<String, Boolean>(StringComparer.OrdinalIgnoreCase);

			foreach ( String groupDN in groupDNs )
			{
				SearchResultEntry groupEntry =
					userDomainSearchHelper.FetchSingleEntry(groupDN, false, groupRequiredProperties);

				if ( groupEntry != null )
				{
					GroupInfo groupInfo = new GroupInfo(groupEntry);

					if ( (groupInfo.GroupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) == 0 &&
							(groupInfo.GroupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED) != 0 &&
							groupInfo.ObjectGuid != null && ! context.Groups.ContainsKey(groupInfo.ObjectGuid) )
					{
						context.Groups.Add(groupInfo.ObjectGuid, groupInfo);

						foreach ( String memberOfDN in groupInfo.MemberOf )
						{
							if ( ! checkedGroupDNs.ContainsKey(memberOfDN) )
							{
								checkedGroupDNs.Add(memberOfDN, false);
							}
						}
					}
				}
			}

			if ( checkedGroupDNs.Count > 0 )
			{
				FetchGroupsByDNsRecursive(userDomainSearchHelper, checkedGroupDNs.Keys);
			}
		} // FetchGroupsByDNsRecursive

		private LdapConnection QueryForConnection(LdapConnection primaryConnection, LdapConnection referralFromConnection,
			String newDistinguishedName, LdapDirectoryIdentifier identifier, NetworkCredential c, Int64 currentUserToken)
		{
			identifier = Ldap.AdmReferralCallback.FixReferralServerIdentifier(identifier);
			identifier = DirectoryIdentifierPortResolver.Resolve(identifier);

			LdapConnection resultConnection =
				new LdapConnectionBuilder(identifier, credential)
					.ReferralChasing(primaryConnection.SessionOptions.ReferralChasing)
					.ReferralCallback(primaryConnection.SessionOptions.ReferralCallback)
				  .Build();

			resultConnection.Bind();

			return resultConnection;
		} // QueryForConnection

		private static void DereferenceConnection(LdapConnection primaryConnection, LdapConnection connectionToDereference)
		{
			connectionToDereference.Dispose();
		} // DereferenceConnection

		private static Boolean NotifyNewConnection(LdapConnection primaryConnection, LdapConnection referralFromConnection,
			String newDistinguishedName, LdapDirectoryIdentifier identifier, LdapConnection newConnection, NetworkCredential credential,
			Int64 currentUserToken, Int32 errorCodeFromBind)
		{
			return true;
		} // NotifyNewConnection

		#region Inner types

		private class QueryContext
		{
			private readonly Dictionary<Byte[], GroupInfo> groups;
			private readonly UserInfo user;

			public QueryContext(UserInfo user)
			{
				this.user = user;

				groups = new Dictionary<Byte[], GroupInfo>(ByteArrayComparer.Default);
			} // ctor

			public Dictionary<Byte[], GroupInfo> Groups
			{
				get { return groups; }
			} // Groups

			public UserInfo User
			{
				get { return user; }
			} // User
		} // QueryContext

		private class GroupInfo
		{
			private readonly string dn;
			private readonly ADS_GROUP_TYPE_ENUM groupType;
			private readonly List<String> memberOf;

			private readonly Byte[] objectGuid;
			private readonly Byte[] objectSid;

			public GroupInfo(SearchResultEntry entry)
			{
				dn = entry.DistinguishedName;
				objectGuid = LdapSearchHelper.GetBinaryValue(entry, "objectGuid", false);
				objectSid = LdapSearchHelper.GetBinaryValue(entry, "objectSid", false);

				if ( entry.Attributes.Contains("groupType") )
				{
					groupType =
						(ADS_GROUP_TYPE_ENUM) Int32.Parse(LdapSearchHelper.GetTextValue(entry, "groupType", true),
						                                  NumberStyles.Number, CultureInfo.InvariantCulture);
				}

				memberOf = new List<string>();

				if ( entry.Attributes.Contains("memberOf") )
				{
					memberOf.AddRange(LdapSearchHelper.GetTextValues(entry, "memberOf", true));
				}
			} // ctor

			public String DN
			{
				get { return dn; }
			} // DN

			public ADS_GROUP_TYPE_ENUM GroupType
			{
				get { return groupType; }
			} // GroupType

			public IList<String> MemberOf
			{
				get { return memberOf; }
			} // MemberOf

			public Byte[] ObjectGuid
			{
				get { return objectGuid; }
			} // ObjectGuid

			public Byte[] ObjectSid
			{
				get { return objectSid; }
			} // ObjectSid
		} // GroupInfo

		private class UserInfo
		{
			private readonly string dn;
			private readonly Byte[] objectSid;

			private readonly Int32 primaryGroupId;

			public UserInfo(SearchResultEntry entry, Byte[] objectSid)
			{
				dn = entry.DistinguishedName;

				if ( entry.Attributes.Contains("primaryGroupID") )
				{
					primaryGroupId =
						Int32.Parse(LdapSearchHelper.GetTextValue(entry, "primaryGroupID", true), NumberStyles.Number, CultureInfo.InvariantCulture);
				}

				this.objectSid = objectSid;
			} // ctor

			public String DN
			{
				get { return dn; }
			} // DN

			public Byte[] ObjectSid
			{
				get { return objectSid; }
			} // ObjectSid

			public Sid PrimaryGroupSid
			{
				get
				{
					if ( PrimaryGroupId == 0 ) return null;

					return
						new Sid(
							new Sid(ObjectSid, 0).AccountDomainSid + "-" + PrimaryGroupId.ToString(CultureInfo.InvariantCulture));
				}
			} // PrimaryGroupSid

			private Int32 PrimaryGroupId
			{
				get { return primaryGroupId; }
			} // PrimaryGroupId
		} // UserInfo

		#endregion Inner types
	} // LdapGroupMembershipHelper
}

#endif
