/*
 * Limits a search scope to groups that the filter's directory object could be added to. The setter
 * loads that object once and resolves its domain. It builds filters with
 * PossibleParentGroupsFilterBuilder and picks one by the domain of the search base DN. That filter
 * is ANDed with the group-types filter, and an empty result yields a filter that matches nothing.
 * Search results are then passed through DirectorySearchResultAssignedGroupsFilter.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes.Filters
{
	public class PossibleParentGroupsDirectorySearchScopeFilter : GroupTypesDirectorySearchScopeFilter
	{
		#region Constants

		public const string TypeName = "PossibleParentGroups";

		#endregion

		#region Private: fields

		private DirectoryObjectKey directoryObject;

		#endregion

		#region Public: properties

		public DirectoryObjectKey DirectoryObject
		{
			get { return this.directoryObject; }
			set { this.directoryObject = value; }
		}

		#endregion
	}

	[Web.Core.Utils.DI.ServiceRegistration(typeof(IDirectorySearchScopeFilterHandler))]
	public class PossibleParentGroupsDirectorySearchScopeFilterHandler : GroupsDirectorySearchScopeFilterHandler<PossibleParentGroupsDirectorySearchScopeFilter>
	{
		protected override IDirectorySearchScopeFilterSetter[] CreateFilterSettersCore(
			PossibleParentGroupsDirectorySearchScopeFilter filter,
			string resolvedLdapFilter,
			ICreateDirectorySearcherContext context)
		{
			return new IDirectorySearchScopeFilterSetter[]
			{
				new PossibleParentGroupsDirectorySearchScopeFilterSetter(
					filter,
					resolvedLdapFilter,
					context)
			};
		}

		#region PossibleParentGroupsDirectorySearchScopeFilterSetter class

		private class PossibleParentGroupsDirectorySearchScopeFilterSetter : DirectorySearchScopeFilterSetter
		{
			/// <summary>
			/// Holds the object's DTO, loaded on the first filter build and reused for every later
			/// base DN handled by this setter.
			/// </summary>
			private DirectoryObjectDto directoryObject;

			public PossibleParentGroupsDirectorySearchScopeFilterSetter(
				PossibleParentGroupsDirectorySearchScopeFilter filter,
				string additionalLdapFilter,
				ICreateDirectorySearcherContext createSearcherContext)
				: base(filter, additionalLdapFilter, createSearcherContext)
			{
			}

			protected override string BuildLdapFilter(
				string baseObjectDN,
				IBuildLdapFilterContext buildFilterContext)
			{
				ExceptionHelper.ThrowIfNullOrEmpty(baseObjectDN, nameof(baseObjectDN));

				if (buildFilterContext == null)
				{
					throw new ArgumentNullException(nameof(buildFilterContext));
				}

				var groupTypeFilter = BuildGroupTypesFilter(base.Filter, buildFilterContext);

				ManagedDomain membersDomain = null;
				var membersDirectoryObject = this.GetDirectoryObject(buildFilterContext);
				// With no object key, the builder receives a null object and a null domain.
				if (membersDirectoryObject != null)
				{
					membersDomain = this.CreateSearcherContext.ManagedDomainsUtils.GetDomain(membersDirectoryObject.DomainName);
				}

				var filterBuilder = new PossibleParentGroupsFilterBuilder(membersDirectoryObject, membersDomain);
				filterBuilder.BuildSearchFilters();

				var groupDomain = this.CreateSearcherContext.ManagedDomainsUtils.GetObjectDomain(baseObjectDN);
				var memberOfFilter = filterBuilder.GetFilter(groupDomain);

				if (string.IsNullOrEmpty(memberOfFilter))
				{
					//no possible parent groups; return a filter that matches nothing
					return Ldap.FilterBuilder.CreateNoObjectFilter();
				}

				return Ldap.FilterBuilder.CreateAnded(groupTypeFilter, memberOfFilter);
			}

			protected override Adsi.DirectorySearchResultFilter GetSearchResultFilter()
			{
				return new Adsi.DirectorySearchResultAssignedGroupsFilter();
			}

			private DirectoryObjectDto GetDirectoryObject(IBuildLdapFilterContext context)
			{
				if (base.Filter.DirectoryObject == null)
				{
					return null;
				}

				if (this.directoryObject != null)
				{
					return this.directoryObject;
				}

				var directoryObject = this.CreateSearcherContext.DirectoryObjectProvider.GetObject(base.Filter.DirectoryObject);
				// The readability check runs only on first load, and later calls return the cached
				// DTO without consulting the new context. An object of an unreadable type is
				// reported as not found, which ends the filter build with that exception.
				if (!context.IsObjectTypeReadable(directoryObject.Class))
				{
					//object type cannot be read
					throw new Adsi.DirectoryObjectNotFoundException();
				}

				this.directoryObject = directoryObject.ToDto(new CreateDirectoryObjectDtoParameters());
				return this.directoryObject;
			}
		}

		#endregion
	}
}
