/*
 * Supplies ASP.NET role names for a user by combining the Everyone well-known group, Authenticated
 * Users for users from managed domains, and the user's directory token groups, keeping only names
 * that appear in the authorization rules of the web configuration. The constructor gathers those
 * rule roles once, and GetRolesForUser hands them to a nested fetcher that resolves the user's
 * path, reads tokenGroups and turns unresolved SIDs into domain-qualified group names by searching
 * the managed domains in turn. Every other role operation apart from ApplicationName throws
 * ProviderException. Failures while fetching groups are logged, and the roles gathered so far are
 * still returned.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Provider;
using System.Globalization;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Common;
using HttpContext = System.Web.HttpContext;
using System.DirectoryServices;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Authentication
{
	/// <summary>
	/// <see cref="RoleProvider"/> for providing user roles based on the 
	/// user's security tokens from the identity store.
	/// </summary>
	public class ActiveDirectoryRoleProvider : RoleProvider
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public ActiveDirectoryRoleProvider()
		{
			// Built once per provider instance and shared with every fetcher; it is null when
			// reading the authorization section fails, which turns off filtering in
			// AddToResultRoles.
			authorizationRuleRoles = BuildAuthorizationRuleRoles();
		}

		public override bool IsUserInRole(string username, string roleName)
		{
			throw new ProviderException(Strings.ErrorMethodNotSupportedProvider);
		}

		public override string[] GetRolesForUser(string username)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(username, "username");

			List<string> roles = new List<string>();

			// Everyone is offered twice, as its SID string (S-1-1-0) and as its translated account
			// name, so a rule can name it either way.
			var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
			AddToResultRoles(everyone.Value, authorizationRuleRoles, roles);
			var everyoneNT = (NTAccount)everyone.Translate(typeof(NTAccount));
			AddToResultRoles(everyoneNT.Value, authorizationRuleRoles, roles);
			
			// Any exception from path resolution, directory reads or searches is logged instead of
			// thrown, so the caller still gets the Everyone roles plus whatever groups were added
			// before the failure.
			try
			{
				UserDirectoryGroupFetcher fetcher = new UserDirectoryGroupFetcher(username, roles, authorizationRuleRoles);
				fetcher.FetchGroups();
			}
			catch (Exception ex)
			{
				string message = String.Format(CultureInfo.CurrentCulture, Strings.ErrorFetchUserGroupsTemplate, username);
				LogMessageWrapperException messageEx = new LogMessageWrapperException(message, ex);
				Logger.Log(MessageType.Error, messageEx);
			}

			return roles.ToArray();
		}

		public override void CreateRole(string roleName)
		{
			throw new ProviderException(Strings.ErrorMethodNotSupportedProvider);
		}

		public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
		{
			throw new ProviderException(Strings.ErrorMethodNotSupportedProvider);
		}

		public override bool RoleExists(string roleName)
		{
			throw new ProviderException(Strings.ErrorMethodNotSupportedProvider);
		}

		public override void AddUsersToRoles(string[] usernames, string[] roleNames)
		{
			throw new ProviderException(Strings.ErrorMethodNotSupportedProvider);
		}

		public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
		{
			throw new ProviderException(Strings.ErrorMethodNotSupportedProvider);
		}

		public override string[] GetUsersInRole(string roleName)
		{
			throw new ProviderException(Strings.ErrorMethodNotSupportedProvider);
		}

		public override string[] GetAllRoles()
		{
			throw new ProviderException(Strings.ErrorMethodNotSupportedProvider);
		}

		public override string[] FindUsersInRole(string roleName, string usernameToMatch)
		{
			throw new ProviderException(Strings.ErrorMethodNotSupportedProvider);
		}

		#region Properties

		/// <summary> Application name. </summary>
		public override string ApplicationName
		{
			get { return applicationName; }
			set { applicationName = value; }
		}

		#endregion // Properties

		#region Helper methods

		private static HashSet<string> BuildAuthorizationRuleRoles()
		{
			try
			{
				// The case-insensitive comparer lets a rule role written in any case match a
				// resolved group name.
				HashSet<string> result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				AuthorizationSection authSection = AuthenticationUtils.GetAuthorizationSection();
				if (authSection != null)
				{
					foreach (AuthorizationRule rule in authSection.Rules)
					{
						foreach (string role in rule.Roles)
						{
							result.Add(role);
						}
					}
				}

				return result;
			}
			catch (Exception)
			{
				// Returning null rather than an empty set means every candidate role passes the
				// filter instead of none.
				return null;
			}
		}

		private static void AddToResultRoles(string role, HashSet<string> allowedRoles, IList<string> targetContainer)
		{
			// With no rule set every role is kept; otherwise a role is kept only when some
			// authorization rule names it, so the result holds only names the rules can match.
			if (allowedRoles == null || allowedRoles.Contains(role))
			{
				targetContainer.Add(role);
			}
		}

		#endregion // Helper methods

		#region Nested class UserDirectoryGroupFetcher

		/// <summary>
		/// Encapsulates methods for fetching user directory groups.
		/// </summary>
		class UserDirectoryGroupFetcher
		{
			/// <summary>
			/// Resolves the user name to a directory path using the current request's credential;
			/// when a credential exists, its user name and password are kept for every
			/// DirectoryEntry this fetcher opens, otherwise both stay null.
			/// </summary>
			public UserDirectoryGroupFetcher(string username, List<string> roleContainer, HashSet<string> authorizationRuleRoles)
			{
				this.roleContainer = roleContainer;

				IHttpContext context = HttpContextImpl.GetCurrent(HttpContext.Current);
				managedDomainCache = new ManagedDomainCache(context);

				var credential = context.CurrentUser.Credential;

				userPath = AccountNameResolver.Instance.ResolveAccountName(username, credential, context);

				if (credential != null)
				{
					credentialUserName = NetworkCredentialHelper.ExtractUserName(credential);
					credentialPassword = credential.Password;
				}

				this.authorizationRuleRoles = authorizationRuleRoles;
			}

			/// <summary>
			/// <para>
			/// Fetches user groups a user is a member of from the user store 
			/// and stores them internally.
			/// </para>
			/// <para>
			/// Searching of user groups is performed in all managed domains.
			/// </para>
			/// </summary>
			/// <exception cref="ProviderException"> User groups could not be fetched. </exception>
			public void FetchGroups()
			{
				// Authenticated Users is added, again as SID string and account name, only when
				// the user's DN lies in a managed domain; other users get just Everyone and their
				// token groups.
				if (IsUserFromManagedDomain())
				{
					var auth = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
					AddToResultRoles(auth.Value);
					var authNT = (NTAccount)auth.Translate(typeof(NTAccount));
					AddToResultRoles(authNT.Value);
				}

				AddRolesFromTokenGroups();
			}

			/// <summary>
			/// Returns true if the user is from a managed domain.
			/// </summary>
			private bool IsUserFromManagedDomain()
			{
				// Only a DN-form path can be checked; the domain name comes from the DN, and
				// InvalidDomainException from the cache means the domain is not managed.
				if (userPath.PathType == AdsPathType.DN)
				{
					DN dn = new DN(userPath.DN);
					string domainName = Transform.ExtractDomainNameFromDN(dn);
					try
					{
						managedDomainCache.GetDomain(domainName);
						return true;
					}
					catch (InvalidDomainException) { }
				}

				return false;
			}

			/// <summary>
			/// <para>
			/// Fetches tokens from the user's tokenGroups attribute,
			/// converts them to the roles of NT Account type and adds them to the result roles.
			/// </para>
			/// </summary>
			/// <remarks> The method uses <see cref="DirectoryEntry"/> to fetch user groups. </remarks>
			private void AddRolesFromTokenGroups()
			{
				// Every token group SID starts mapped to null, and resolution fills in names of
				// the form NETBIOS\sAMAccountName.
				Dictionary<SecurityIdentifier, string> tokenGroupMap = CreateTokenGroupMap();
				ResolveTokenGroups(tokenGroupMap);

				StringBuilder unresolvedSidsBuilder = new StringBuilder();
				foreach (var tokenGroup in tokenGroupMap)
				{
					// The SID string is always offered; the name is offered only when resolved,
					// and unresolved SIDs are joined with ", " into a single warning entry.
					AddToResultRoles(tokenGroup.Key.Value);

					if (!string.IsNullOrEmpty(tokenGroup.Value))
					{
						AddToResultRoles(tokenGroup.Value);
					}
					else
					{
						if (unresolvedSidsBuilder.Length > 0)
						{
							unresolvedSidsBuilder.Append(", ");
						}

						unresolvedSidsBuilder.Append(tokenGroup.Key.Value);
					}
				}

				if (unresolvedSidsBuilder.Length > 0)
				{
					var context = HttpContextImpl.GetCurrent(HttpContext.Current);
					string message = string.Format(ic, Strings.CouldNotResolveSidToGroupNameMessage, context.CurrentUser.Name, unresolvedSidsBuilder, context.Request.PhysicalApplicationPath);
					Logger.Log(MessageType.Warning, message);
				}
			}

			private Dictionary<SecurityIdentifier, string> CreateTokenGroupMap()
			{
				string userObjectAdsPath = new AdsPath(AdsPathService.Ldap, userPath.Server, userPath.Path).ToString();
				Dictionary<SecurityIdentifier, string> tokenGroupMap = new Dictionary<SecurityIdentifier, string>();

				using (DirectoryEntry userEntry = CreateDirectoryEntry(userObjectAdsPath))
				{
					// tokenGroups is a constructed attribute, so it has to be requested explicitly
					// through RefreshCache before Properties contains it.
					userEntry.RefreshCache(new string[] { "tokenGroups" });
					
					if (userEntry.Properties.Contains("tokenGroups"))
					{
						foreach (object obj in userEntry.Properties["tokenGroups"])
						{
							byte[] sid = obj as byte[];
							if (sid != null)
							{
								var tokenGroup = new SecurityIdentifier(sid, 0);											

								// The ContainsKey check keeps a repeated SID from making Add
								// throw.
								if (!tokenGroupMap.ContainsKey(tokenGroup))
								{
									tokenGroupMap.Add(tokenGroup, null);
								}
							}
						}
					}
				}

				return tokenGroupMap;
			}

			private void ResolveTokenGroups(Dictionary<SecurityIdentifier, string> tokenGroupMap)
			{
				// Domains are searched one after another; the loop ends early only when
				// ResolveTokenGroupsInDomain returns false, which happens once no unresolved SIDs
				// remain.
				foreach (var managedDomain in managedDomainCache.GetDomains(true))
				{
					bool next = ResolveTokenGroupsInDomain(tokenGroupMap, managedDomain);

					if (!next)
					{
						break;
					}
				}
			}

			private bool ResolveTokenGroupsInDomain(Dictionary<SecurityIdentifier, string> tokenGroupMap,
				ManagedDomain managedDomain)
			{
				// The filter is rebuilt for each domain from only the still-unresolved SIDs, so
				// groups resolved in an earlier domain are not searched for again; null means all
				// are resolved.
				string filter = BuildResolveGroupFilter(tokenGroupMap);

				if (filter == null)
				{
					return false;
				}

				try
				{
					string defaultNamingContextAdsPath = new AdsPath(AdsPathService.Ldap, managedDomain.Name, managedDomain.DefaultNamingContext).ToString();

					using (DirectoryEntry domainEntry = CreateDirectoryEntry(defaultNamingContextAdsPath))
					using (DirectorySearcher searcher = new DirectorySearcher(domainEntry, filter,
						new string[] { "sAMAccountName", "objectSid" }, SearchScope.Subtree))
					using (var results = searcher.FindAll())
					{
						foreach (SearchResult result in results)
						{
							ResolveGroup(tokenGroupMap, result, managedDomain);
						}
					}
				}
				catch (System.Runtime.InteropServices.COMException)
				{
				}

				return true;
			}

			private static string BuildResolveGroupFilter(Dictionary<SecurityIdentifier, string> tokenGroupMap)
			{
				List<byte[]> guids = new List<byte[]>();

				foreach (var tokenGroupEntry in tokenGroupMap)
				{
					if (string.IsNullOrEmpty(tokenGroupEntry.Value))
					{
						// Each unresolved SID is converted to its binary form for an objectSid
						// match; for example, two unresolved SIDs yield one objectCategory group
						// clause ANDed with an OR of two objectSid clauses.
						byte[] data = new byte[tokenGroupEntry.Key.BinaryLength];
						tokenGroupEntry.Key.GetBinaryForm(data, 0);
						guids.Add(data);
					}
				}

				if (guids.Count == 0)
				{
					return null;
				}

				StringBuilder filter = new StringBuilder("(&");
				filter.Append(FilterBuilder.Create("objectCategory", "group"));
				filter.Append(FilterBuilder.CombineWithOr("objectSid", guids));
				filter.Append(")");

				return filter.ToString();
			}

			private static void ResolveGroup(Dictionary<SecurityIdentifier, string> tokenGroupMap,
				SearchResult searchResult, ManagedDomain managedDomain)
			{
				// Results lacking sAMAccountName or objectSid are skipped, and a SID not already
				// in the map is ignored, so only the user's own token groups get names.
				if (!searchResult.Properties.Contains("sAMAccountName"))
				{
					return;
				}

				string accountName = (string)searchResult.Properties["sAMAccountName"][0];

				if (!searchResult.Properties.Contains("objectSid"))
				{
					return;
				}

				byte[] data = (byte[])searchResult.Properties["objectSid"][0];

				var groupToken = new SecurityIdentifier(data, 0);

				if (!tokenGroupMap.ContainsKey(groupToken))
				{
					return;
				}

				// For example, account Sales found in a domain whose NetBIOS name is CORP is
				// stored as CORP\Sales.
				string fullAccountName = managedDomain.NetbiosName + @"\" + accountName;

				tokenGroupMap[groupToken] = fullAccountName;
			}

			private void AddToResultRoles(string role)
			{
				ActiveDirectoryRoleProvider.AddToResultRoles(role, authorizationRuleRoles, roleContainer);
			}

			private DirectoryEntry CreateDirectoryEntry(string entryAdsPath)
			{
				// Secure requests Windows-negotiated authentication and ReadonlyServer permits a
				// read-only domain controller; with null user name and password the entry binds as
				// the process identity.
				return new DirectoryEntry(entryAdsPath, credentialUserName, credentialPassword,
					AuthenticationTypes.Secure | AuthenticationTypes.ReadonlyServer);
			}

			private List<string> roleContainer;
			private ManagedDomainCache managedDomainCache;
			private string credentialUserName;
			private string credentialPassword;
			private AdsPath userPath;
			private HashSet<string> authorizationRuleRoles;

			/// <summary>
			/// Invariant culture is used when formatting the unresolved-SID warning.
			/// </summary>
			private static readonly CultureInfo ic = CultureInfo.InvariantCulture;
		}

		#endregion

		private string applicationName;
		private HashSet<string> authorizationRuleRoles;
	}
}
