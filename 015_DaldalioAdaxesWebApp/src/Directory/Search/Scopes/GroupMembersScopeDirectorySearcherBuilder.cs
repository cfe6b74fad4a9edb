/*
 * Builds a searcher over all managed domains that matches the members of one group, read from a
 * GUID-list property of the group object. The member GUIDs are fetched once and cached in a field,
 * so later builds on the same instance reuse them. The GUID match is ANDed with the scope's own
 * criteria settings and then passed through the app-specific restrictions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes
{
	[ServiceRegistration]
	public class
		GroupMembersScopeDirectorySearcherBuilder : ScopeDirectorySearcherBuilder<GroupMembersScopeDto>
	{
		private List<Guid> groupMemberGuids;

		public GroupMembersScopeDirectorySearcherBuilder(GroupMembersScopeDto scope, ICreateDirectorySearcherContext context)
			: base(scope, context)
		{
		}

		protected override IDirectorySearcher BuildSearcherCore()
		{
			var forest = Context.DirectoryObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.ManagedDomains);
			var allDomainsSearcher = forest.As<ICrossDomainSearch>().FindInAllDomains();

			List<Guid> guids = GetGroupMemberGuids();
			// A group with no members gets a void criteria, and neither the scope criteria nor the
			// restrictions are applied.
			if (guids.Count == 0)
			{
				allDomainsSearcher.Criteria = Criteria.CreateVoid();
			}
			else
			{
				// The GUID match is registered under the "*" type so it can cover members of any
				// class.
				Criteria originalCriteria =
					new Criteria().AddType("*", new CompoundCriteriaItem().Add("objectGuid", guids));

				Criteria searchCriteria = Context.CriteriaUtils.ToCriteria(Scope.CriteriaSettings);
				// When ToCriteria returns null, only the GUID match is kept.
				if (searchCriteria != null)
				{
					originalCriteria = originalCriteria.MergeWith(searchCriteria, LogicalOperator.And);
				}

				originalCriteria = ApplyAppSpecificCriteria(originalCriteria, null);
				allDomainsSearcher.Criteria = originalCriteria;
			}

			return allDomainsSearcher;
		}

		/// <summary>
		/// DirectMembersOnly selects adm-DirectMembersGuid over adm-MembersGuid. A null array is
		/// cached as an empty list, so the property is not read again.
		/// </summary>
		private List<Guid> GetGroupMemberGuids()
		{
			if (groupMemberGuids == null)
			{
				var group = Context.DirectoryObjectProvider.GetObject(Scope.Group);

				var propertyName =
					Scope.DirectMembersOnly ? "adm-DirectMembersGuid" : "adm-MembersGuid";

				Guid[] groupMemberGuidsArray =
					group.GetPropertyValues<Guid>(propertyName);

				if (groupMemberGuidsArray == null)
				{
					groupMemberGuids = new List<Guid>(0);
				}
				else
				{
					groupMemberGuids = groupMemberGuidsArray.ToList();
				}
			}

			return groupMemberGuids;
		}
	}
}
