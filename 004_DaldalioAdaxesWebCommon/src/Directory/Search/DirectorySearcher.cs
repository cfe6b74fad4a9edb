/*
 * Defines search scopes and descriptors that say where and what to search. A list-view provider
 * factory turns a directory-search request into a searcher and loaded items, and a wrapper turns
 * an aggregated search result into a searcher. PossibleMemberFilterBuilder.BuildSearchFilters
 * fills up to three filters held by its base class: one for other forests, one for the context
 * domain's forest and one for the context domain itself. GetFilter then picks one of them by
 * comparing a search domain with that context domain. Most scope and descriptor classes are
 * settable property bags that report their kind through an overridden enumeration property.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Directory.Common;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Common.Directory.Attributes;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	/// <summary>
	/// Wraps an aggregator together with a factory that turns its combined result into an
	/// IDirectorySearcher; the constructor requires both.
	/// </summary>
	public class DirectorySearcherAggregator : IDirectorySearcherAggregator
	{
		private IAdmDirectorySearchAggregator aggregator;
		public Func<Daldalio.Adaxes.Adsi.IAdmDirectorySearcher2, IDirectorySearcher> searcherFactory;

		public DirectorySearcherAggregator(IAdmDirectorySearchAggregator aggregator, Func<IAdmDirectorySearcher2, IDirectorySearcher> searcherFactory)
		{
			if (aggregator == null)
			{
				throw new ArgumentNullException("aggregator");
			}

			if (searcherFactory == null)
			{
				throw new ArgumentNullException("searcherFactory");
			}

			this.aggregator = aggregator;
			this.searcherFactory = searcherFactory;
		}

		public IAdmDirectorySearchAggregator WrappedAggregator
		{
			get
			{
				return aggregator;
			}
		}

		public IDirectorySearcher GetResultSearcher()
		{
			// The result must implement IAdmDirectorySearcher2, or the cast throws
			// InvalidCastException before the factory runs.
			var adsiAggregator = (IAdmDirectorySearcher2)aggregator.GetResult();
			return searcherFactory(adsiAggregator);
		}
	}

	/// <summary>
	/// Combines several scopes into one of Aggregate type. The array reference is stored as passed,
	/// and only a null array is rejected, not an empty array or null elements.
	/// </summary>
	public class AggregateSearchScope : DirectorySearchScope
	{
		private DirectorySearchScope[] innerScopes;
		private bool trackDuplicates;
		private bool ignoreBaseObjectNotFoundException;

		public AggregateSearchScope(DirectorySearchScope[] innerScopes, bool trackDuplicates, bool ignoreBaseObjectNotFoundException)
		{
			if (innerScopes == null)
			{
				throw new ArgumentNullException("innerScopes");
			}

			this.innerScopes = innerScopes;
			this.trackDuplicates = trackDuplicates;
			this.ignoreBaseObjectNotFoundException = ignoreBaseObjectNotFoundException;
		}

		public override DirectorySearchScopeType ScopeType
		{
			get { return DirectorySearchScopeType.Aggregate; }
		}

		public DirectorySearchScope[] InnerScopes
		{
			get { return innerScopes; }
		}

		public bool TrackDuplicates
		{
			get { return trackDuplicates; }
		}

		public bool IgnoreBaseObjectNotFoundException
		{
			get { return ignoreBaseObjectNotFoundException; }
		}
	}

	public class DirectorySearchListViewDataProviderFactory : ListViewDataProviderFactory
	{
		private IDirectorySearcherFactory directorySearcherFactory;
		private Func<IAdmListItemsWrapper, PlainListViewDataProvider> plainDataProviderCreator;

		public DirectorySearchListViewDataProviderFactory(IDirectorySearcherFactory directorySearcherFactory, Func<IAdmListItemsWrapper, PlainListViewDataProvider> plainDataProviderCreator, CreateDirectoryObjectParametersFactory createDirectoryObjectParamsFactory)
			: base(createDirectoryObjectParamsFactory)
		{
			if (directorySearcherFactory == null)
			{
				throw new ArgumentNullException("directorySearcherFactory");
			}

			if (plainDataProviderCreator == null)
			{
				throw new ArgumentNullException("plainDataProviderCreator");
			}

			this.directorySearcherFactory = directorySearcherFactory;
			this.plainDataProviderCreator = plainDataProviderCreator;
		}

		public override Task<IListViewDataProvider> CreateAsync(CreateListViewDataProviderInfo createInfo)
		{
			if (createInfo == null)
			{
				throw new ArgumentNullException("createInfo");
			}

			// Requests for any other provider type get a completed task holding null rather than
			// an exception.
			if (createInfo.ProviderParams.ProviderType != ListViewDataProviderType.DirectorySearch)
			{
				return Task.FromResult<IListViewDataProvider>(null);
			}

			var providerParams = (DirectrorySearchListViewDataProviderParams)createInfo.ProviderParams;
			ListViewItemFetchInfo fetchInfo = BuildFetchInfo(createInfo);

			// A null scope in the parameters means searching everywhere.
			DirectorySearchScope scope = providerParams.Scope ?? new EverywhereSearchScope();
			CreateDirectoryObjectParameters createParams = GetCreateDirectoryObjectParameters(fetchInfo);

			var searcher = directorySearcherFactory.CreateSearcher(scope, createParams, providerParams.ObjectName, providerParams.LdapFilter);
			// The search runs synchronously here and loads createInfo.InitialItemLoadCount items;
			// the resulting provider is returned in an already completed task.
			return Task.FromResult<IListViewDataProvider>(plainDataProviderCreator.Invoke(searcher.ExecuteAsItems(createInfo.InitialItemLoadCount)));
		}
	}

	/// <summary>
	/// Adds the objects whose direct parent groups are searched to the group-type flags it
	/// inherits, and reports DirectParentGroups instead of GroupTypes.
	/// </summary>
	public class DirectParentGroupsSearchScopeDescriptor : GroupTypesSearchScopeDescriptor
	{
		public override DirectoryObjectSearchScopeDescriptorType DescriptorType
		{
			get { return DirectoryObjectSearchScopeDescriptorType.DirectParentGroups; }
		}

		private DirectoryObjectKey[] directoryObjects;

		public DirectoryObjectKey[] DirectoryObjects
		{
			get { return directoryObjects; }
			set { directoryObjects = value; }
		}
	}

	public class ExchangeRecipientsSearchScopeDescriptor : DirectoryObjectSearchScopeDescriptor
	{
		public override DirectoryObjectSearchScopeDescriptorType DescriptorType
		{
			get { return DirectoryObjectSearchScopeDescriptorType.ExchangeRecipients; }
		}

		private bool isArchiveOnly;

		public bool IsArchiveOnly
		{
			get { return isArchiveOnly; }
			set { isArchiveOnly = value; }
		}

		/// <summary>
		/// Nullable, so the recipient location can stay unset, unlike the non-nullable location in
		/// EditExchangePropertySearchScopeDescriptor.
		/// </summary>
		private ADM_EXCHANGERECIPIENTLOCATION_ENUM? recipientLocation;

		public ADM_EXCHANGERECIPIENTLOCATION_ENUM? RecipientLocation
		{
			get { return recipientLocation; }
			set { recipientLocation = value; }
		}

		private ExchangeRecipientTypes recipientTypes;

		public ExchangeRecipientTypes RecipientTypes
		{
			get { return recipientTypes; }
			set { recipientTypes = value; }
		}
	}

	public class EditExchangePropertySearchScopeDescriptor : DirectoryObjectSearchScopeDescriptor
	{
		public override DirectoryObjectSearchScopeDescriptorType DescriptorType
		{
			get { return DirectoryObjectSearchScopeDescriptorType.EditExchangeProperty; }
		}

		private EditExchangePropertyFilterType filterType;

		public EditExchangePropertyFilterType FilterType
		{
			get { return filterType; }
			set { filterType = value; }
		}

		private ADM_EXCHANGERECIPIENTLOCATION_ENUM recipientLocation;

		public ADM_EXCHANGERECIPIENTLOCATION_ENUM RecipientLocation
		{
			get { return recipientLocation; }
			set { recipientLocation = value; }
		}

		private string linkedMailboxDomain;

		public string LinkedMailboxDomain
		{
			get { return linkedMailboxDomain; }
			set { linkedMailboxDomain = value; }
		}
	}

	public class GroupMemberTypesSearchScopeDescriptor : DirectoryObjectSearchScopeDescriptor
	{
		public override DirectoryObjectSearchScopeDescriptorType DescriptorType
		{
			get { return DirectoryObjectSearchScopeDescriptorType.GroupMemberTypes; }
		}

		private bool enabledUsersOnly;

		public bool EnabledUsersOnly
		{
			get { return enabledUsersOnly; }
			set { enabledUsersOnly = value; }
		}
		
		private bool disabledUsersOnly;

		public bool DisabledUsersOnly
		{
			get { return disabledUsersOnly; }
			set { disabledUsersOnly = value; }
		}
		
		private bool groupsOnly;

		public bool GroupsOnly
		{
			get { return groupsOnly; }
			set { groupsOnly = value; }
		}
		
		private bool contactsOnly;

		public bool ContactsOnly
		{
			get { return contactsOnly; }
			set { contactsOnly = value; }
		}
		
		private bool computersOnly;

		public bool ComputersOnly
		{
			get { return computersOnly; }
			set { computersOnly = value; }
		}
		
		private bool linkedMailboxesOnly;

		public bool LinkedMailboxesOnly
		{
			get { return linkedMailboxesOnly; }
			set { linkedMailboxesOnly = value; }
		}

		private bool roomMailboxesOnly;

		public bool RoomMailboxesOnly
		{
			get { return roomMailboxesOnly; }
			set { roomMailboxesOnly = value; }
		}

		private bool equipmentMailboxesOnly;

		public bool EquipmentMailboxesOnly
		{
			get { return equipmentMailboxesOnly; }
			set { equipmentMailboxesOnly = value; }
		}
		
		/// <summary>
		/// True only when all eight flags are false, as on a freshly constructed descriptor.
		/// </summary>
		public bool IsEmpty()
		{
			return !enabledUsersOnly
				&& !disabledUsersOnly
				&& !groupsOnly
				&& !contactsOnly
				&& !computersOnly
				&& !linkedMailboxesOnly
				&& !roomMailboxesOnly
				&& !equipmentMailboxesOnly;
		}
	}

	public class GroupMembersSearchScope : DirectorySearchScope
	{
		public override DirectorySearchScopeType ScopeType
		{
			get { return DirectorySearchScopeType.GroupMembers; }
		}

		private DirectoryObjectKey group;

		public DirectoryObjectKey Group
		{
			get { return group; }
			set { group = value; }
		}
		
		private bool directMemebersOnly;

		public bool DirectMemebersOnly
		{
			get { return directMemebersOnly; }
			set { directMemebersOnly = value; }
		}
	}

	public class GroupTypesSearchScopeDescriptor : DirectoryObjectSearchScopeDescriptor
	{
		public override DirectoryObjectSearchScopeDescriptorType DescriptorType
		{
			get { return DirectoryObjectSearchScopeDescriptorType.GroupTypes; }
		}

		private bool localGroupsOnly;

		public bool LocalGroupsOnly
		{
			get { return localGroupsOnly; }
			set { localGroupsOnly = value; }
		}
		
		private bool globalGroupsOnly;

		public bool GlobalGroupsOnly
		{
			get { return globalGroupsOnly; }
			set { globalGroupsOnly = value; }
		}
		
		private bool universalGroupsOnly;
		
		public bool UniversalGroupsOnly
		{
			get { return universalGroupsOnly; }
			set { universalGroupsOnly = value; }
		}
		
		private bool securityGroupsOnly;
		
		public bool SecurityGroupsOnly
		{
			get { return securityGroupsOnly; }
			set { securityGroupsOnly = value; }
		}
		
		private bool distributionGroupsOnly;
		
		public bool DistributionGroupsOnly
		{
			get { return distributionGroupsOnly; }
			set { distributionGroupsOnly = value; }
		}
		
		/// <summary>
		/// True only when all five group flags are false.
		/// </summary>
		public bool IsEmpty()
		{
			return !localGroupsOnly
				&& !globalGroupsOnly
				&& !universalGroupsOnly
				&& !securityGroupsOnly
				&& !distributionGroupsOnly;
		}
	}

	/// <summary>
	/// Base for scopes that carry an optional descriptor in IncludeOnly; the setter accepts null.
	/// </summary>
	public abstract class IncludeOnlyDirectorySearchScope : DirectorySearchScope
	{
		private DirectoryObjectSearchScopeDescriptor includeOnly;

		public DirectoryObjectSearchScopeDescriptor IncludeOnly
		{
			get { return includeOnly; }
			set { includeOnly = value; }
		}
	}

	public class LockedOutAccountsSearchScopeDescriptor : DirectoryObjectSearchScopeDescriptor
	{
		public override DirectoryObjectSearchScopeDescriptorType DescriptorType
		{
			get { return DirectoryObjectSearchScopeDescriptorType.LockedOutAccounts; }
		}
	}
	
	public class MyDepartmentSearchScope : DirectorySearchScope
	{
		public override DirectorySearchScopeType ScopeType
		{
			get { return DirectorySearchScopeType.MyDepartment; }
		}
	}
	
	public class MyManagedObjectsSearchScope : DirectorySearchScope
	{
		public override DirectorySearchScopeType ScopeType
		{
			get { return DirectorySearchScopeType.MyManagedObjects; }
		}
	}
	
	public class MyTeamSearchScope : DirectorySearchScope
	{
		public override DirectorySearchScopeType ScopeType
		{
			get {return DirectorySearchScopeType.MyTeam; }
		}
	}

	/// <summary>
	/// Inherits the member-type flags and adds the target group's details and the name of its
	/// domain.
	/// </summary>
	public class PossibleGroupMembersSearchScopeDescriptor : GroupMemberTypesSearchScopeDescriptor
	{
		public override DirectoryObjectSearchScopeDescriptorType DescriptorType
		{
			get { return DirectoryObjectSearchScopeDescriptorType.PossibleGroupMembers; }
		}
		
		private PossibleGroupMembersSearchScopeDescriptorGroupInfo groupInfo;

		public PossibleGroupMembersSearchScopeDescriptorGroupInfo GroupInfo
		{
			get { return groupInfo; }
			set { groupInfo = value; }
		}

		private string groupDomainName;

		public string GroupDomainName
		{
			get { return groupDomainName; }
			set { groupDomainName = value; }
		}
	}

	/// <summary>
	/// Immutable description of the group whose possible members are sought; the group key is
	/// required, while scope and type are stored unchecked.
	/// </summary>
	public class PossibleGroupMembersSearchScopeDescriptorGroupInfo
	{
		private DirectoryObjectKey group;
		private DirectoryGroupScope groupScope;
		private DirectoryGroupType groupType;

		public PossibleGroupMembersSearchScopeDescriptorGroupInfo(DirectoryObjectKey group, DirectoryGroupScope groupScope, DirectoryGroupType groupType)
		{
			if (group == null)
			{
				throw new ArgumentNullException("group");
			}

			this.group = group;
			this.groupScope = groupScope;
			this.groupType = groupType;
		}

		public DirectoryObjectKey Group
		{
			get { return group; }
		}

		public DirectoryGroupScope GroupScope
		{
			get { return groupScope; }
		}

		public DirectoryGroupType GroupType
		{
			get { return groupType; }
		}
	}

	/// <summary>
	/// Builds filters for objects that may be added to the group in groupInfo, choosing the filters
	/// by the group's scope and by the mode of the context domain.
	/// </summary>
	public class PossibleMemberFilterBuilder : PossibleMembershipFilterBuilder
	{
		private PossibleGroupMembersSearchScopeDescriptorGroupInfo groupInfo;
		/// <summary>
		/// Two samAccountType equality tests that must sit inside an enclosing OR, since they have
		/// no parentheses of their own.
		/// </summary>
		private const string samAccountsFilterPart = "(samAccountType=805306369)(samAccountType=805306368)";
		/// <summary>
		/// Matches person objects that have no objectSid value.
		/// </summary>
		private const string accountsFilterPart = "(&(objectCategory=person)(!(objectSid=*)))";

		public PossibleMemberFilterBuilder(PossibleGroupMembersSearchScopeDescriptorGroupInfo groupInfo, ManagedDomain contextDomain)
			: base(contextDomain)
		{
			this.groupInfo = groupInfo;
		}

		public override void BuildSearchFilters()
		{
			// With no group information, a single Filter accepts accounts and groups of every
			// scope except builtin ones, and nothing is excluded.
			if (groupInfo == null)
			{
				Filter = String.Format(
						CultureInfo.InvariantCulture,
						"(|{0}{1}(&{2}{3}))",
						samAccountsFilterPart,
						accountsFilterPart,
						AllGroupsFilterPart,
						ExcludeBuiltinGroupsFilterPart);

				return;
			}

			bool excludeGroupFromResults = true;
			bool isContextDomainInMixedMode = IsContextDomainInMixedMode();
			bool isSecurityGroup = groupInfo.GroupType == DirectoryGroupType.Security;
			// Extensible match on groupType against GlobalGroupFlag | UniversalGroupFlag, which is
			// 2 | 8 = 10.
			string allowedGroupScopesFilterPart = FilterBuilder.CreateExtensible("groupType", "1.2.840.113556.1.4.804", (GlobalGroupFlag | UniversalGroupFlag).ToString(CultureInfo.InvariantCulture));

			if (groupInfo.GroupScope == DirectoryGroupScope.Global)
			{
				// In a mixed-mode context domain, a global group's filter holds only the account
				// parts, and the group itself is not excluded.
				if (isContextDomainInMixedMode)
				{
					Filter = "(|" + samAccountsFilterPart + accountsFilterPart + ")";
					excludeGroupFromResults = false;
				}
				else
				{
					// Otherwise the context domain also allows global groups, and every other
					// domain uses Filter, which holds only person objects without objectSid. No
					// forest filter is set, so other domains in the same forest get Filter too.
					string globalGroupFilterPart = FilterBuilder.CreateExtensible("groupType", "1.2.840.113556.1.4.804", GlobalGroupFlag.ToString(CultureInfo.InvariantCulture));

					CurrentDomainFilter = String.Format(
							CultureInfo.InvariantCulture,
							"(|{0}{1}(&{2}{3}))",
							samAccountsFilterPart,
							accountsFilterPart,
							globalGroupFilterPart,
							ExcludeBuiltinGroupsFilterPart);

					Filter = accountsFilterPart;
				}
			}
			else if ((groupInfo.GroupScope == DirectoryGroupScope.LocalDomain))
			{
				// Filters for Other Forests
				Filter = String.Format(
						CultureInfo.InvariantCulture,
						"(|{0}(&{1}{2}))",
						samAccountsFilterPart,
						allowedGroupScopesFilterPart,
						ExcludeBuiltinGroupsFilterPart);

				// Filters for Current Forest
				CurrentForestFilter = String.Format(
						CultureInfo.InvariantCulture,
						"(|{0}{1}(&{2}{3}))",
						samAccountsFilterPart,
						accountsFilterPart,
						allowedGroupScopesFilterPart,
						ExcludeBuiltinGroupsFilterPart);

				// Filters for Current Domain
				if (!(isContextDomainInMixedMode && isSecurityGroup))
				{
					// Skipped when the context domain is in mixed mode and the group is a security
					// group. GetFilter then gives the context domain CurrentForestFilter, which
					// allows only global and universal groups.
					CurrentDomainFilter = String.Format(
							CultureInfo.InvariantCulture,
							"(|{0}{1}(&{2}{3}))",
							samAccountsFilterPart,
							accountsFilterPart,
							AllGroupsFilterPart,
							ExcludeBuiltinGroupsFilterPart);
				}
			}
			else if (groupInfo.GroupScope == DirectoryGroupScope.Universal)
			{
				// Only Filter is set for universal groups, so GetFilter returns it for every
				// search domain.
				Filter = String.Format(
						CultureInfo.InvariantCulture,
						"(|{0}{1}(&{2}{3}))",
						samAccountsFilterPart,
						accountsFilterPart,
						allowedGroupScopesFilterPart,
						ExcludeBuiltinGroupsFilterPart);
			}
			else
			{
				// Any other scope sets no filter and excludes nothing, so GetFilter returns null
				// unless filters were set before.
				return;
			}

			if (excludeGroupFromResults)
			{
				// Removes the group itself from every filter that was set above.
				AddObjectExclusion(groupInfo.Group);
			}
		}
	}

	/// <summary>
	/// Holds the three filters that a subclass fills in BuildSearchFilters. GetFilter must be
	/// called afterwards to pick one of them.
	/// </summary>
	public abstract class PossibleMembershipFilterBuilder
	{
		protected const int BuiltinGroupFlag = 0x1;
		protected const int GlobalGroupFlag = 0x2;
		protected const int DomainLocalGroupFlag = 0x4;
		protected const int UniversalGroupFlag = 0x8;
		/// <summary>
		/// Declared uint so its decimal text is 2147483648; as an int, the same bits would print as
		/// a negative number.
		/// </summary>
		protected const uint SecurityGroupFlag = 0x80000000;

		protected static readonly string SecurityGroupsFilterPart = FilterBuilder.CreateExtensible("groupType", "1.2.840.113556.1.4.803", SecurityGroupFlag.ToString(CultureInfo.InvariantCulture));
		/// <summary>
		/// Rejects builtin groups through a bitwise AND test on groupType for BuiltinGroupFlag (1).
		/// </summary>
		protected static readonly string ExcludeBuiltinGroupsFilterPart = "(!" + FilterBuilder.CreateBitAndMatch("groupType", BuiltinGroupFlag) + ")";
		/// <summary>
		/// Extensible match against all three scope flags: 2 | 4 | 8 = 14.
		/// </summary>
		protected static readonly string AllGroupsFilterPart = FilterBuilder.CreateExtensible("groupType", "1.2.840.113556.1.4.804", (GlobalGroupFlag | DomainLocalGroupFlag | UniversalGroupFlag).ToString(CultureInfo.InvariantCulture));
		protected static readonly string LocalGroupsFilterPart = FilterBuilder.CreateBitORMatch("groupType", DomainLocalGroupFlag);

		private readonly ManagedDomain contextDomain;
		private string filter;
		private string currentDomainFilter;
		private string currentForestFilter;

		public abstract void BuildSearchFilters();

		protected PossibleMembershipFilterBuilder(ManagedDomain contextDomain)
		{
			this.contextDomain = contextDomain;
		}

		protected ManagedDomain ContextDomain
		{
			get { return contextDomain; }
		}

		protected string Filter
		{
			get { return filter; }
			set { filter = value; }
		}
		
		protected string CurrentDomainFilter
		{
			get { return currentDomainFilter; }
			set { currentDomainFilter = value; }
		}
		
		protected string CurrentForestFilter
		{
			get { return currentForestFilter; }
			set { currentForestFilter = value; }
		}

		/// <summary>
		/// Picks the most specific filter that is set. For a context domain A in forest F,
		/// searching A returns CurrentDomainFilter, else CurrentForestFilter, else Filter.
		/// Searching domain B in F returns CurrentForestFilter or Filter. A domain in another
		/// forest, a null search domain or a null context domain gets Filter. Names are compared
		/// ordinally, ignoring case.
		/// </summary>
		public string GetFilter(ManagedDomain searchDomain)
		{
			if (searchDomain == null)
			{
				return filter;
			}

			if (ContextDomain == null)
			{
				return Filter;
			}

			if (StringComparer.OrdinalIgnoreCase.Equals(ContextDomain.Name, searchDomain.Name))
			{
				if (!String.IsNullOrEmpty(CurrentDomainFilter))
				{
					return CurrentDomainFilter;
				}

				if (!String.IsNullOrEmpty(CurrentForestFilter))
				{
					return CurrentForestFilter;
				}

				return Filter;
			}

			if (StringComparer.OrdinalIgnoreCase.Equals(ContextDomain.ForestName, searchDomain.ForestName))
			{
				if (!String.IsNullOrEmpty(CurrentForestFilter))
				{
					return CurrentForestFilter;
				}

				return Filter;
			}

			return Filter;
		}

		/// <summary>
		/// Wraps each non-empty filter as (&amp;filter exclusion); for example, Filter "(|X)"
		/// becomes "(&amp;(|X)" plus the negated key filter and ")". Empty filters stay empty, so
		/// GetFilter still falls through past them.
		/// </summary>
		protected void AddObjectExclusion(DirectoryObjectKey objectKey)
		{
			if (objectKey == null)
			{
				throw new ArgumentNullException("objectKey");
			}

			string objectExclusion = FilterBuilder.CreateNegation(objectKey.ToSearchFilter());

			if (!String.IsNullOrEmpty(Filter))
			{
				Filter = "(&" + Filter + objectExclusion + ")";
			}

			if (!String.IsNullOrEmpty(CurrentForestFilter))
			{
				CurrentForestFilter = "(&" + CurrentForestFilter + objectExclusion + ")";
			}

			if (!String.IsNullOrEmpty(CurrentDomainFilter))
			{
				CurrentDomainFilter = "(&" + CurrentDomainFilter + objectExclusion + ")";
			}
		}

		protected bool IsContextDomainInMixedMode()
		{
			if (ContextDomain == null)
			{
				// accessing the root object, mixed mode makes no sense then
				return false;
			}

			// True only when the context domain's functional level is FL_MIXED.
			return ContextDomain.Mode == ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.FL_MIXED;
		}
	}
}
