/*
 * Limits a search scope to objects that could be added as members of a given group. The setter
 * ANDs a member-types filter with a possible-membership filter from PossibleMemberFilterBuilder,
 * which receives the group's scope, type and domain. BuildSearchFilters must run before GetFilter:
 * it fills up to three alternatives (Filter, CurrentDomainFilter, CurrentForestFilter). GetFilter
 * then picks one by comparing the group's domain with the search base's domain. Every scope branch
 * except mixed-mode Global and an unknown scope also excludes the group itself.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes.Filters
{
	public class PossibleGroupMembersDirectorySearchScopeFilter: GroupMemberTypesDirectorySearchScopeFilter
	{
		#region Constants

		public const string TypeName = "PossibleGroupMembers";

		#endregion

		#region Private: fields

		/// <summary>
		/// Null group info means no group-specific rules, and the builder produces one general
		/// filter. An empty domain name leaves the group domain null, so GetFilter returns Filter.
		/// </summary>
		private PossibleGroupMembersDirectorySearchScopeFilterGroupInfo groupInfo;
		private string groupDomainName;

		#endregion

		#region Public: properties

		public PossibleGroupMembersDirectorySearchScopeFilterGroupInfo GroupInfo
		{
			get { return this.groupInfo; }
			set { this.groupInfo = value; }
		}

		public string GroupDomainName
		{
			get { return this.groupDomainName; }
			set { this.groupDomainName = value; }
		}

		#endregion
	}

	public class PossibleGroupMembersDirectorySearchScopeFilterGroupInfo
	{
		private DirectoryObjectKey group;
		private DirectoryGroupScope groupScope;
		private DirectoryGroupType groupType;

		/// <summary>
		/// Only the group key is required; scope and type are stored as given.
		/// </summary>
		public PossibleGroupMembersDirectorySearchScopeFilterGroupInfo(
			DirectoryObjectKey group,
			DirectoryGroupScope groupScope,
			DirectoryGroupType groupType)
		{
			if (group == null)
			{
				throw new ArgumentNullException(nameof(group));
			}

			this.group = group;
			this.groupScope = groupScope;
			this.groupType = groupType;
		}

		public DirectoryObjectKey Group
		{
			get { return this.group; }
		}

		public DirectoryGroupScope GroupScope
		{
			get { return this.groupScope; }
		}

		public DirectoryGroupType GroupType
		{
			get { return this.groupType; }
		}
	}

	[Daldalio.Adaxes.Web.Core.Utils.DI.ServiceRegistration(typeof(IDirectorySearchScopeFilterHandler))]
	public class PossibleGroupMembersDirectorySearchScopeFilterHandler : GroupMembersDirectorySearchScopeFilterHandler<PossibleGroupMembersDirectorySearchScopeFilter>
	{
		protected override IDirectorySearchScopeFilterSetter[] CreateFilterSettersCore(
			PossibleGroupMembersDirectorySearchScopeFilter filter,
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
				new PossibleGroupMembersDirectorySearchScopeFilterSetter(
					filter,
					resolvedLdapFilter,
					context)
			};
		}
		#region PossibleGroupMembersDirectorySearchScopeFilterSetter class

		private class PossibleGroupMembersDirectorySearchScopeFilterSetter : DirectorySearchScopeFilterSetter
		{
			public PossibleGroupMembersDirectorySearchScopeFilterSetter(
				PossibleGroupMembersDirectorySearchScopeFilter filter,
				string additionalLdapFilter,
				ICreateDirectorySearcherContext createSearcherContext)
				: base(filter, additionalLdapFilter, createSearcherContext)
			{
			}

			protected override string BuildLdapFilter(
				string baseObjectDN,
				IBuildLdapFilterContext buildFilterContext)
			{
				Utils.ExceptionHelper.ThrowIfNullOrEmpty(baseObjectDN, nameof(baseObjectDN));

				if (buildFilterContext == null)
				{
					throw new ArgumentNullException(nameof(buildFilterContext));
				}

				var memberTypesFilter =  BuildGroupMemberTypesFilter(base.Filter, buildFilterContext);

				ManagedDomain groupDomain = null;
				// The builder's ContextDomain is the group's domain, resolved by name. The search
				// base's domain is resolved separately below and passed to GetFilter as the search
				// domain.
				if (!string.IsNullOrEmpty(base.Filter.GroupDomainName))
				{
					groupDomain = this.CreateSearcherContext.ManagedDomainsUtils.GetDomain(base.Filter.GroupDomainName);
				}

				var filterBuilder = new PossibleMemberFilterBuilder(base.Filter.GroupInfo, groupDomain);
				filterBuilder.BuildSearchFilters();

				var contextDomain = this.CreateSearcherContext.ManagedDomainsUtils.GetObjectDomain(baseObjectDN);
				var possibleMembershipFilter = filterBuilder.GetFilter(contextDomain);

				return Ldap.FilterBuilder.CreateAnded(
					memberTypesFilter,
					possibleMembershipFilter);
			}
		}

		#endregion
	}

	#region PossibleMemberFilterBuilder class

	public class PossibleMemberFilterBuilder : PossibleMembershipFilterBuilder
	{
		private PossibleGroupMembersDirectorySearchScopeFilterGroupInfo groupInfo;
		private const string samAccountsFilterPart = "(samAccountType=805306369)(samAccountType=805306368)";
		private const string accountsFilterPart = "(&(objectCategory=person)(!(objectSid=*)))";


		public PossibleMemberFilterBuilder(PossibleGroupMembersDirectorySearchScopeFilterGroupInfo groupInfo, ManagedDomain contextDomain)
			: base(contextDomain)
		{
			this.groupInfo = groupInfo;
		}

		public override void BuildSearchFilters()
		{
			// Without group info only Filter is set, with no domain or forest variants and no
			// exclusion, so GetFilter returns it for every search domain.
			if (this.groupInfo == null)
			{
				/*(|
				  (samAccountType=805306369)(samAccountType=805306368) 
				  (&(objectCategory=person)(!(objectSid=*)))
				  (&(|<AllGroups>)(!<ExcludeBuiltIn>))
				 )*/
				this.Filter = string.Format(CultureInfo.InvariantCulture, "(|{0}{1}(&{2}{3}))",
					samAccountsFilterPart,
					accountsFilterPart,
					PossibleMembershipFilterBuilder.AllGroupsFilterPart,
					PossibleMembershipFilterBuilder.ExcludeBuiltinGroupsFilterPart);
				return;
			}

			// Only the mixed-mode Global branch clears this. The unknown-scope branch returns
			// before the exclusion step.
			var addExclusion = true;

		    var mixedMode = IsContextDomainInMixedMode();
			var isDistribution = this.groupInfo.GroupType == DirectoryGroupType.Distribution;

			var globalOrUniversalGroupsFilterPart = Ldap.FilterBuilder.CreateExtensible("groupType",
				"1.2.840.113556.1.4.804",
				10.ToString(CultureInfo.InvariantCulture));

			switch (this.groupInfo.GroupScope)
			{
				case DirectoryGroupScope.Global:
					if (mixedMode)
					{
						//if we are in win 2k mixed mode then global groups can have members only from the same domain
						//(|{samAccountsFilterPart}{accountsFilterPart})
						this.Filter = 
							"(|" + samAccountsFilterPart + 
							accountsFilterPart + ")";
						addExclusion = false;
					}
					else
					{
						//otherwise global groups of the same domain can be members as well
						var globalGroupsFilterPart = Ldap.FilterBuilder.CreateExtensible("groupType",
							"1.2.840.113556.1.4.804",
							2.ToString(CultureInfo.InvariantCulture));
						//(|{samAccountsFilterPart}{accountsFilterPart}(&{globalGroupsFilterPart}<ExcludeBuiltIn>))
						this.CurrentDomainFilter = string.Format(CultureInfo.InvariantCulture, "(|{0}{1}(&{2}{3}))",
							samAccountsFilterPart,
							accountsFilterPart,
							globalGroupsFilterPart,
							PossibleMembershipFilterBuilder.ExcludeBuiltinGroupsFilterPart);

						//{accountsFilterPart}
						this.Filter = accountsFilterPart;
					}
					break;
				// Filter, used for other forests or unknown domains, leaves out sid-less person
				// objects. CurrentForestFilter adds them. CurrentDomainFilter, used in the group's
				// own domain, widens the group clause to AllGroupsFilterPart.
				case DirectoryGroupScope.DomainLocal:
					//(|{samAccountsFilterPart}(&{x}<ExcludeBuiltIn>))
					this.Filter = string.Format(CultureInfo.InvariantCulture, "(|{0}(&{1}{2}))",
						samAccountsFilterPart,
						globalOrUniversalGroupsFilterPart,
						PossibleMembershipFilterBuilder.ExcludeBuiltinGroupsFilterPart
						);

					//(|{samAccountsFilterPart}{accountsFilterPart}(&{x}<ExcludeBuiltIn>))
					this.CurrentForestFilter = string.Format(CultureInfo.InvariantCulture, "(|{0}{1}(&{2}{3}))",
						samAccountsFilterPart, accountsFilterPart, globalOrUniversalGroupsFilterPart,
						PossibleMembershipFilterBuilder.ExcludeBuiltinGroupsFilterPart);

					// A distribution group in a mixed-mode domain skips CurrentDomainFilter, so
					// GetFilter falls back to CurrentForestFilter for its own domain.
					if (!(mixedMode && isDistribution))
					{
						//(|{samAccountsFilterPart}{accountsFilterPart}(&<AllGroups><ExcludeBuiltIn>))
						this.CurrentDomainFilter = string.Format(CultureInfo.InvariantCulture, "(|{0}{1}(&{2}{3}))",
							samAccountsFilterPart, accountsFilterPart, 
							PossibleMembershipFilterBuilder.AllGroupsFilterPart,
							PossibleMembershipFilterBuilder.ExcludeBuiltinGroupsFilterPart);
					}
					break;
				// Only Filter is set, so every search domain gets the same filter.
				case DirectoryGroupScope.Universal:
					//(|{samAccountsFilterPart}{accountsFilterPart}(&{x}<ExcludeBuiltIn>))
					this.Filter = string.Format(CultureInfo.InvariantCulture, "(|{0}{1}(&{2}{3}))",
						samAccountsFilterPart, accountsFilterPart, globalOrUniversalGroupsFilterPart,
						PossibleMembershipFilterBuilder.ExcludeBuiltinGroupsFilterPart);
					break;
				// All alternatives stay null and no exclusion is added, so GetFilter returns null.
				default:
					return; // unknown scope
			}

			if (addExclusion == true)
			{
				//exclude the group from all filters
				this.AddObjectExclusion(this.groupInfo.Group);
			}
		}


	}
	#endregion

	#region PossibleMembershipFilterBuilder class


	public abstract class PossibleMembershipFilterBuilder
	{
		protected static readonly string SecurityGroupsFilterPart =
			Ldap.FilterBuilder.CreateExtensible(
				"groupType",
				"1.2.840.113556.1.4.803",
				2147483648u.ToString(CultureInfo.InvariantCulture));

		protected static readonly string ExcludeBuiltinGroupsFilterPart =
			 string.Concat(
				"(!",
				Ldap.FilterBuilder.CreateBitAndMatch("groupType", 1),
				")");

		protected static readonly string AllGroupsFilterPart =
			 Ldap.FilterBuilder.CreateExtensible("groupType",
				"1.2.840.113556.1.4.804",
				14u.ToString(CultureInfo.InvariantCulture));

		protected static readonly string LocalGroupsFilterPart =
			Ldap.FilterBuilder.CreateBitORMatch("groupType", 4);


		private readonly ManagedDomain contextDomain;
		private string filter;
		private string currentDomainFilter;
		private string currentForestFilter;

		protected PossibleMembershipFilterBuilder(ManagedDomain contextDomain)
		{
			this.contextDomain = contextDomain;
		}

		protected ManagedDomain ContextDomain
		{
			get { return this.contextDomain; }
		}

		protected string Filter
		{
			get { return this.filter; }
			set { this.filter = value; }
		}

		protected string CurrentDomainFilter
		{
			get { return this.currentDomainFilter; }
			set { this.currentDomainFilter = value; }
		}

		protected string CurrentForestFilter
		{
			get { return this.currentForestFilter; }
			set { this.currentForestFilter = value; }
		}

		public abstract void BuildSearchFilters();

		/// <summary>
		/// Example for a domain-local group outside mixed mode: a base in the group's domain gets
		/// CurrentDomainFilter, another domain of the same forest gets CurrentForestFilter, and a
		/// different forest gets Filter. Names are compared case-insensitively, and a null search
		/// or context domain returns Filter.
		/// </summary>
		public string GetFilter(ManagedDomain searchDomain)
		{
			if (searchDomain == null)
			{
				// container parent is not a domain
				return this.filter;
			}

			if (this.ContextDomain == null)
			{
				// search scope is not in the context of any domain
				return Filter;
			}

			if (StringComparer.OrdinalIgnoreCase.Equals(this.ContextDomain.Name, searchDomain.Name))
			{
				if (!string.IsNullOrEmpty(this.CurrentDomainFilter))
				{
					return this.CurrentDomainFilter;
				}
				else if (!string.IsNullOrEmpty(this.CurrentForestFilter))
				{
					return this.CurrentForestFilter;
				}

				return Filter;
			}

			// search in child domain
			if (StringComparer.OrdinalIgnoreCase.Equals(this.ContextDomain.ForestName, searchDomain.ForestName))
			{
				if (!string.IsNullOrEmpty(this.CurrentForestFilter))
				{
					return this.CurrentForestFilter;
				}

				return Filter;
			}

			// search in different forest
			return Filter;
		}

		/// <summary>
		/// Add group exclusion from all the possible memberships filter strings (manager, owners, members)
		/// </summary>
		/// <param name="objectKey">directory object key</param>
		/// <exception cref="ArgumentNullException">thrown when objectKey is null</exception>
		protected void AddObjectExclusion(DirectoryObjectKey objectKey)
		{
			if (objectKey == null)
			{
				throw new ArgumentNullException(nameof(objectKey));
			}

			// Each non-empty alternative F becomes (&F(!K)), where K is the group's own search
			// filter, so the group cannot match as its own candidate. Null or empty alternatives
			// are left as they are.
			var groupExclusion = Ldap.FilterBuilder.CreateNegation(objectKey.ToSearchFilter());
			if (!string.IsNullOrEmpty(this.Filter))
			{
				this.Filter = "(&" + this.Filter + groupExclusion + ")";
			}
			if (!string.IsNullOrEmpty(this.CurrentForestFilter))
			{
				this.CurrentForestFilter = "(&" + this.CurrentForestFilter + groupExclusion + ")";
			}
			if (!string.IsNullOrEmpty(this.CurrentDomainFilter))
			{
				this.CurrentDomainFilter = "(&" + this.CurrentDomainFilter + groupExclusion + ")";
			}
		}

		/// <summary>
		/// Returns false when the context domain is unknown, and otherwise true only at the
		/// ADM_FUNCTIONAL_LEVEL_WINDOWS level.
		/// </summary>
		protected bool IsContextDomainInMixedMode()
		{
			if (this.ContextDomain == null)
			{
				return false;
			}

			return this.ContextDomain.Mode ==
				Interop.Adsi.PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_FUNCTIONAL_LEVEL_WINDOWS;
		}
	}

	#endregion
}
