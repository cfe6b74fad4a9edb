/*
 * Builds an LDAP filter that limits a directory search scope to user accounts that are currently
 * locked out. The handler creates one nested setter per filter, and the setter caches one filter
 * string per base DN. For a known domain below the ADM_FUNCTIONAL_LEVEL_2K8 level, the setter
 * compares lockoutTime with the domain's lockout duration. For a null domain or a newer level, it
 * first runs a search, reads each candidate's computed account-control value, and then returns a
 * filter that lists the locked users by GUID.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes.Filters
{
	[ServiceRegistration(typeof(IDirectorySearchScopeFilterHandler))]
	public class LockedOutAccountsDirectorySearchScopeFilterHandler: DirectorySearchScopeFilterHandler<LockedOutAccountsDirectorySearchScopeFilter>
	{
		#region Protected: overrides

		/// <summary>
		/// Returns exactly one setter. The resolved LDAP filter becomes the setter's additional
		/// filter, which the setter ANDs into every result that can match an object.
		/// </summary>
		protected override IDirectorySearchScopeFilterSetter[] CreateFilterSettersCore(
			LockedOutAccountsDirectorySearchScopeFilter filter,
			string resolvedLdapFilter,
			ICreateDirectorySearcherContext context)
		{
			if (filter == null)
			{
				throw new ArgumentNullException(nameof(filter));
			}

			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			return new IDirectorySearchScopeFilterSetter[]
			{
				new LockedOutAccountsDirectorySearchScopeFilterSetter(
					filter,
					resolvedLdapFilter,
					context)
			};
		}

		protected override Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters.IDirectorySearchScopeFilterSetter CreateDomainDnsFilterSetter(
			LockedOutAccountsDirectorySearchScopeFilter filter,
			string resolvedLdapFilter,
			ICreateDirectorySearcherContext context)
		{
			return null;
		}

		#endregion

		#region LockedOutAccountsDirectorySearchScopeFilterSetter class

		private class LockedOutAccountsDirectorySearchScopeFilterSetter : DirectorySearchScopeFilterSetter
		{
			#region Constants

			private const string UserFilterPart =
				"(&(sAMAccountType=805306368)(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202))))";
			private const string LockoutTimeAttribute = "lockoutTime";
			private const string ObjectGuidAttribute = "objectGuid";
			private const string UserAccountControlComputedAttribute = "msDS-User-Account-Control-Computed";
			private const int LockoutFlag = 16;
			private const int MaxLockedUserGuids = 10000;

			#endregion

			#region Private: fields

			/// <summary>
			/// Keys are base DNs compared case-insensitively. A built filter, including any time
			/// cutoff taken from the current time, is reused for the life of this setter instance.
			/// </summary>
			private Dictionary<string, string> cachedFilters = new Dictionary<string, string>(
				StringComparer.OrdinalIgnoreCase);

			#endregion

			#region Public: constructors

			public LockedOutAccountsDirectorySearchScopeFilterSetter(
				LockedOutAccountsDirectorySearchScopeFilter filter,
				string additionalLdapFilter,
				ICreateDirectorySearcherContext createSearcherContext)
				: base(filter, additionalLdapFilter, createSearcherContext)
			{

			}
			#endregion

			#region Protected: overrides

			protected override string BuildLdapFilter(string baseObjectDN, IBuildLdapFilterContext buildFilterContext)
			{
				ExceptionHelper.ThrowIfNullOrEmpty(baseObjectDN, nameof(baseObjectDN));
				if (buildFilterContext == null)
				{
					throw new ArgumentNullException(nameof(buildFilterContext));
				}

				// A caller who may not read user objects gets a filter that no object satisfies.
				// This check runs before the cache lookup, so it applies on every call.
				if (!buildFilterContext.IsObjectTypeReadable("user"))
				{
					return "(!(objectClass=*))";
				}

				string existingFilter;
				if (!this.cachedFilters.TryGetValue(baseObjectDN, out existingFilter))
				{
					existingFilter = this.BuildFilterCore(baseObjectDN, buildFilterContext);
					this.cachedFilters.Add(baseObjectDN, existingFilter);
				}

				return existingFilter;
			}

			private string BuildFilterCore(string baseObjectDN, IBuildLdapFilterContext buildFilterContext)
			{
				var domain = this.CreateSearcherContext.ManagedDomainsUtils.GetObjectDomain(baseObjectDN);

				if (domain != null && domain.Mode < Interop.Adsi.PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_FUNCTIONAL_LEVEL_2K8)
				{
					var lockoutDuration = this.GetDomainLockoutDuration(domain);

					var builder = new StringBuilder("(&");
					builder.Append(UserFilterPart);
					builder.Append("(" + LockoutTimeAttribute + "=*)");
					builder.Append("(!(" + LockoutTimeAttribute + "=0))");

					// Example: with a 30-minute duration, the cutoff is the current UTC time minus
					// 30 minutes as a file time, and lockoutTime must be at or after it. Without a
					// duration, any non-zero lockoutTime matches.
					if (lockoutDuration.HasValue)
					{
						var lockoutEndTime = DateTime.UtcNow.Add(-lockoutDuration.Value);
						var lockoutEndTimeInLong = lockoutEndTime.ToFileTimeUtc();

						builder.Append("(" + LockoutTimeAttribute + ">=" +
							lockoutEndTimeInLong.ToString(CultureInfo.InvariantCulture) + ")");
					}

					if (!string.IsNullOrEmpty(base.AdditionalLdapFilter))
					{
						builder.Append(base.AdditionalLdapFilter);
					}

					builder.Append(")");

					return builder.ToString();
				}

				var lockedUserGuids = this.GetLockedUserGuids(baseObjectDN, buildFilterContext);
				// Above MaxLockedUserGuids the GUID list is dropped and the broader lockoutTime
				// filter is returned, which can also match users whose computed value lacks
				// LockoutFlag.
				if (lockedUserGuids.Count > MaxLockedUserGuids)
				{
					return this.CreateUsersWithLockoutTimeFilter();
				}

				if (lockedUserGuids.Count == 0)
				{
					return "(!(objectClass=*))";
				}

				// Example: GUID clauses G1 and G2 with additional filter (x) give (&(|G1G2)(x)).
				// Without an additional filter the result is just (|G1G2).
				var guidsBuilder = new StringBuilder();
				if (!string.IsNullOrEmpty(base.AdditionalLdapFilter))
				{
					guidsBuilder.Append("(&");
				}

				guidsBuilder.Append("(|");
				foreach (var lockedUserGuid in lockedUserGuids)
				{
					guidsBuilder.Append(FilterBuilder.Create(lockedUserGuid));
				}
				guidsBuilder.Append(")");

				if (!string.IsNullOrEmpty(base.AdditionalLdapFilter))
				{
					guidsBuilder.Append(base.AdditionalLdapFilter);
					guidsBuilder.Append(")");
				}

				return guidsBuilder.ToString();
			}

			private TimeSpan? GetDomainLockoutDuration(ManagedDomain managedDomain)
			{
				// Asks the default domain controller for the password policy of a new user under
				// the domain's naming context, using a placeholder DN, and returns its lockout
				// duration, which can be null.
				var defaultDomainController = base.CreateSearcherContext.DirectoryObjectProvider
				   .GetWellKnownObject(WellKnownDirectoryObject.DefaultDomainController)
				   .As<IPasswordOps>();

				var dummyUserDN = new DN(managedDomain.DefaultNamingContext);
				dummyUserDN.AddLeaf("CN=FakeUser");
				var dummyUserKey = new DNDirectoryObjectKey(dummyUserDN);

				return defaultDomainController.GetPasswordPolicyInfoForNewUser(dummyUserKey).LockoutDuration;
			}

			private List<Guid> GetLockedUserGuids(string baseObjectDN, IBuildLdapFilterContext context)
			{
				var searcher = base.CreateSearcherContext.DirectoryObjectProvider
					.GetObjectFast((DirectoryObjectKey)new DNDirectoryObjectKey(baseObjectDN))
					.FindChildObject(true);
				searcher.PageSize = 500;
				// The candidate search reuses the lockoutTime filter, so the additional filter
				// already narrows the candidates here.
				searcher.SearchFilter = this.CreateUsersWithLockoutTimeFilter();

				var searchResults = searcher.ExecuteAsSearchResults(
					new string[] { ObjectGuidAttribute, UserAccountControlComputedAttribute });

				var lockedUserGuids = new List<Guid>();
				foreach (AdmSearchResult searchResult in searchResults)
				{
					// A hit is kept only if it returned both attributes and its computed value has
					// the LockoutFlag bit set. Hits missing either attribute are skipped.
					if (searchResult.ContainsProperty(ObjectGuidAttribute) &&
						searchResult.ContainsProperty(UserAccountControlComputedAttribute) &&
						((int)searchResult.Properties[UserAccountControlComputedAttribute].Value & LockoutFlag) != 0)
					{
						var userGuid = new Guid((byte[])searchResult.Properties[ObjectGuidAttribute].Value);
						lockedUserGuids.Add(userGuid);
					}
				}

				return lockedUserGuids;
			}

			/// <summary>
			/// Matches users with lockoutTime greater than 1, ANDed with the additional filter when
			/// one is set. Serves both as the candidate search and as the fallback result.
			/// </summary>
			private string CreateUsersWithLockoutTimeFilter()
			{
				var builder = new StringBuilder();
				builder.Append("(&");
				builder.Append(UserFilterPart);
				builder.Append(FilterBuilder.CreateGreater(LockoutTimeAttribute, 1));

				if (!string.IsNullOrEmpty(base.AdditionalLdapFilter))
				{
					builder.Append(base.AdditionalLdapFilter);
				}

				builder.Append(")");

				return builder.ToString();
			}


			#endregion
		}

		#endregion
	}
}
